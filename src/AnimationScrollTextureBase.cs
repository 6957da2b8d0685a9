/*
 * Scrolls the renderer's main texture every frame by setting its offset to elapsed game time times
 * the negated speeds, so the texture moves against SpeedX and SpeedY at that many UV units per
 * second.
 */
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
	public abstract class AnimationScrollTextureBase : MonoBehaviour
	{
		#region Public members

		public float SpeedX;
		public float SpeedY;

		#endregion

		#region Unity lifecycle methods

		private void Update()
		{
			float offsetX = Time.time * -SpeedX;
			float offsetY = Time.time * -SpeedY;

			GetComponent<Renderer>().material.mainTextureOffset = new Vector2(offsetX, offsetY);
		}

		#endregion
	}
}
