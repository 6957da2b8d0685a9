/*
 * Shows or hides every construct piece of a stacked tile object: the bottom, the middle with its
 * extra middle copies, and each top piece.
 */
using UnityEngine;

using Common.Math;
using Life.Unity.Application;
using Life.Unity.Utility;

public partial class LifeViewMonoBehaviour
{
	public abstract partial class TileObjectDisplayObjectStackableBase : MonoBehaviour
	{
		#region Private functions

		private void SetConstructActiveState(bool state)
		{
			if(null != constructBottom)
			{
				constructBottom.gameObject.SetActive(state);
			}

			if(null != constructMiddle)
			{
				constructMiddle.gameObject.SetActive(state);

				// The extra middle pieces are toggled only when constructMiddle is set.
				foreach(Transform t in listConstructsMiddle)
				{
					t.gameObject.SetActive(state);
				}
			}

			// Unlike the bottom and middle pieces, constructTop is enumerated without a null
			// check.
			foreach(Transform t in constructTop)
			{
				t.gameObject.SetActive(state);
			}
		}

		#endregion
	}
}
