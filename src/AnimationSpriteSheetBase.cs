/*
 * Plays a sprite sheet of UVX columns by UVY rows: each frame it picks a cell from elapsed time
 * and FPS and points the material's main texture scale and offset at that cell.
 */
using UnityEngine;

public partial class LifeViewMonoBehaviour
{
	public abstract class AnimationSpriteSheetBase : MonoBehaviour
	{	
		#region Public members

		public int UVX = 4;
		public int UVY = 2;
		public float FPS = 24.0f;

		#endregion

		#region Unity lifecycle methods

		private void Update()
		{
			// The frame index wraps over all cells; at 24 FPS and 1.5 s the raw index is 36, which
			// is 4 in a 4 by 2 sheet.
			int index = (int)(Time.time * FPS);
			index = index % (UVX * UVY);

			
			Vector2 scale = new Vector2(1.0f/UVX, 1.0f/UVY);
			
			int x = index % UVX;
			int y = index / UVX;

			// Rows are counted down from the top because UV y starts at the bottom; index 5 of a 4
			// by 2 sheet gives x 1, y 1, scale (0.25, 0.5) and offset (0.25, 0).
			Vector2 offset = new Vector2(x * scale.x, 1.0f - scale.y - y*scale.y);
			GetComponent<Renderer>().material.SetTextureOffset("_MainTex", offset);
			GetComponent<Renderer>().material.SetTextureScale("_MainTex", scale);
		}

		#endregion
	}
}
