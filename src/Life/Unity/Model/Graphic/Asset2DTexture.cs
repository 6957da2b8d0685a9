namespace Life.Unity.Model.Graphic
{
	/// <summary>
	/// Base of the 2D asset descriptions read from the asset bundles' JSON.
	/// </summary>
	public class Asset2DTexture
	{
	}
}
