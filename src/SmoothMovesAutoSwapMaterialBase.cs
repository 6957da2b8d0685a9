/*
 * On Start, finds a SmoothMoves BoneAnimation through UnityComponentHelper's recursive search and
 * has it swap OriginalMaterial for SwapMaterial.
 */
using UnityEngine;
using SmoothMoves;
using Life.Unity.Utility;

public partial class LifeViewMonoBehaviour
{
	public abstract class SmoothMovesAutoSwapMaterialBase : MonoBehaviour
	{
		#region Public members

		public Material OriginalMaterial;
		public Material SwapMaterial;

		#endregion

		#region Unity lifecycle methods

		private void Start()
		{
			BoneAnimation animation = UnityComponentHelper.FindComponentRecursively<BoneAnimation>(this, true);
			animation.SwapMaterial(OriginalMaterial, SwapMaterial);
		}

		#endregion
	}
}
