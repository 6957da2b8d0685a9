/*
 * Mirrors a tile sprite horizontally by negating its local x position and swapping the mesh UVs' x
 * values. Each call starts from the position and UVs saved on the first call, so repeated calls do
 * not build on each other. Any nonzero byte means flipped.
 */
using UnityEngine;
using Life.Unity.Utility;

public partial class LifeViewMonoBehaviour
{
	public abstract class TileSpriteBase : MonoBehaviour
	{
		#region Protected members

		protected Vector3 originalLocalPosition;
		protected Vector2[] originalUVs;

		#endregion

		#region Public functions
		
		public virtual void SetHorizontalFlip(byte horizontalFlip)
		{
			Mesh mesh = UnityComponentHelper.FindComponent<MeshFilter>(this, true).mesh;
			
			// The originals are captured only on the first call; later changes to position or UVs
			// made elsewhere are not picked up.
			if(originalUVs == null)
			{
				originalLocalPosition = transform.localPosition;
				originalUVs = mesh.uv;
			}
			
			ProcessLocalPosition(horizontalFlip);	
			ProcessUV(horizontalFlip);
				
		}
		
		#endregion
		
		#region Protected functions
		
		protected virtual void ProcessLocalPosition(byte horizontalFlip)
		{
			transform.localPosition = new Vector3(originalLocalPosition.x * (horizontalFlip!=0 ? -1f : 1f),
				originalLocalPosition.y,
				originalLocalPosition.z);
		}
		
		protected virtual void ProcessUV(byte horizontalFlip)
		{
			Mesh mesh = UnityComponentHelper.FindComponent<MeshFilter>(this, true).mesh;
			
			if( horizontalFlip == 0)
			{
				mesh.uv = originalUVs;
			}
			else
			{
				Vector2[] flippedUVs = originalUVs.Clone() as Vector2[];
				for (int i=0; i<originalUVs.Length; i++)
					flippedUVs[i].x = (originalUVs[originalUVs.Length-1-i]).x;
				mesh.uv = flippedUVs;		
			}
		}
		
		#endregion
	}
}
