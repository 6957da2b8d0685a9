/*
 * Extends a texture asset with a 2D size and position. Each is kept as a Vector2F and exposed to
 * the serializer through protected float-array properties named "size" and "position", and only
 * size is marked as always required. The public Get and Set methods read and write the same
 * fields, so serialized access and code access share one value.
 */
namespace Life.Unity.Model.Graphic
{
	using System.Diagnostics;
	using global::Common.Math;
	using global::Common.Serialization;
	
	public class Asset2DSprite : Asset2DTexture
	{		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Vector2F _size;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Vector2F _position;

		[Property(PropertyName = "size", Required = Required.Always)]
		protected float[] size
		{
			get
			{
				return (float[])GetSize();
			}
			set
			{
				// Only the first two elements are read, so a shorter array throws.
				SetSize(new Vector2F(value[0], value[1]));
			}
		}
		
		[global::System.Runtime.CompilerServices.SpecialName]
		public Vector2F GetSize()
		{
			return _size;
		}
		
		[global::System.Runtime.CompilerServices.SpecialName]
		public void SetSize(Vector2F value)
		{
			_size = value;
		}
		
		[Property(PropertyName = "position", Required = Required.Default)]
		protected float[] position
		{
			get
			{
				return (float[])GetPosition();
			}
			set
			{
				SetPosition(new Vector2F(value[0], value[1]));
			}
		}
		
		[global::System.Runtime.CompilerServices.SpecialName]
		public Vector2F GetPosition()
		{
			return _position;
		}
		
		[global::System.Runtime.CompilerServices.SpecialName]
		public void SetPosition(Vector2F value)
		{
			_position = value;
		}
	}
}
