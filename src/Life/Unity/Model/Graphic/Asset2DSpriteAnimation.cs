/*
 * Adds an array of animation frames to a sprite asset, serialized under "frames" and allowed to be
 * null; it is stored and returned as given.
 */
namespace Life.Unity.Model.Graphic
{
	using global::Common.Serialization;

	public class Asset2DSpriteAnimation : Asset2DSprite
	{		
		[global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
		private Asset2DSpriteAnimationFrame[] _frames;
		
		[Property(PropertyName = "frames", Required = Required.AllowNull)]
		public Asset2DSpriteAnimationFrame[] frames
		{
			get
			{
				return _frames;
			}
			set
			{
				_frames = value;
			}
		}
	}
}
