namespace Life.Unity.Model.Graphic
{
	/// <summary>
	/// One frame of an Asset2DSpriteAnimation.
	/// </summary>
	public class Asset2DSpriteAnimationFrame
	{
	}
}
