using UnityEngine;

namespace Life.Unity.Utility
{
	/// <summary>
	/// Builds the quads that sprite animations are drawn on: one unit wide, standing on the origin.
	/// </summary>
	public static class UnityMeshHelper
	{
		public static Mesh CreateSimpleMesh()
		{
			var mesh = new Mesh();
			mesh.vertices = new[] { new Vector3(-0.5f, 0f, 0f), new Vector3(0.5f, 0f, 0f), new Vector3(-0.5f, 1f, 0f), new Vector3(0.5f, 1f, 0f) };
			mesh.uv = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
			mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
			return mesh;
		}

		/// <summary>
		/// Points the quad's texture coordinates at one sprite of the atlas, mirrored when flipped,
		/// and keeps the sprite's aspect ratio.
		/// </summary>
		public static Mesh CreateMeshFromSpriteData(UIAtlas atlas, UISpriteData sprite, bool isFlipped, Mesh mesh)
		{
			var texture = atlas.spriteMaterial.mainTexture;
			float left = (float)sprite.x / texture.width;
			float right = (float)(sprite.x + sprite.width) / texture.width;
			// Atlas rows count from the top, texture coordinates from the bottom.
			float bottom = 1f - (float)(sprite.y + sprite.height) / texture.height;
			float top = 1f - (float)sprite.y / texture.height;
			if (isFlipped)
			{
				float swap = left;
				left = right;
				right = swap;
			}
			float halfWidth = 0.5f * sprite.width / sprite.height;
			mesh.vertices = new[] { new Vector3(-halfWidth, 0f, 0f), new Vector3(halfWidth, 0f, 0f), new Vector3(-halfWidth, 1f, 0f), new Vector3(halfWidth, 1f, 0f) };
			mesh.uv = new[] { new Vector2(left, bottom), new Vector2(right, bottom), new Vector2(left, top), new Vector2(right, top) };
			mesh.triangles = new[] { 0, 2, 1, 2, 3, 1 };
			return mesh;
		}
	}
}
