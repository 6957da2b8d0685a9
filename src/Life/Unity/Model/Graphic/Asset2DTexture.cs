namespace Life.Unity.Model.Graphic
{
	using global::Common.Serialization;

	/// <summary>
	/// Base of the 2D asset descriptions read from the asset bundles' JSON.
	/// </summary>
	public class Asset2DTexture
	{
		[Property(PropertyName = "asset", Required = Required.Default)]
		public string Asset { get; set; }
	}
}
