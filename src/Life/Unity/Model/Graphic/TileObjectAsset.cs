/*
 * Describes a tile object asset as nested serializable data. It holds a required dictionary from
 * integer keys to level assets. Each level has a required thumbnail string and an array of
 * sprites, and each sprite has a required asset path, optional tags and a required local position.
 * The sprite's position is kept as a Vector2F but serialized as a single text value, which a
 * private property builds and parses.
 */
namespace Life.Unity.Model.Graphic
{
	using System.Collections.Generic;
	using System.Diagnostics;
	using global::Common.Serialization;
	
	public sealed class TileObjectAsset : Asset2DTexture
	{		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Dictionary<int, TileObjectLevelAsset> _levels;
		
		[Property(PropertyName = "levels", Required = Required.Always)]
		public Dictionary<int, TileObjectLevelAsset> LevelAssets
		{
			get
			{
				return _levels;
			}
			set
			{
				_levels = value;
			}
		}
	}
	
	public sealed class TileObjectLevelAsset : Asset2DTexture
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _thumbnail;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TileObjectSprite[] _sprites;

		[Property(PropertyName = "thumbnail", Required = Required.Always)]
		public string Thumbnail
		{
			get
			{
				return _thumbnail;
			}
			set
			{
				_thumbnail = value;
			}
		}
		
		[Property(PropertyName = "sprites", Required = Required.Default)]
		public TileObjectSprite[] Sprites
		{
			get
			{
				return _sprites;
			}
			set
			{
				_sprites = value;
			}
		}
	}
	
	public sealed class TileObjectSprite
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _asset;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string[] _tags;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private global::Common.Math.Vector2F _position;

		public string SpritePath { get { return SourcePath; } }

		/// <summary>
		/// Alias of tags, and it can be null because tags is marked AllowNull.
		/// </summary>
		public string[] TagList { get { return tags; } }

		[Property(PropertyName = "asset", Required = Required.Always)]
		public string SourcePath
		{
			get
			{
				return _asset;
			}
			set
			{
				_asset = value;
			}
		}
		
		[Property(PropertyName = "tags", Required = Required.AllowNull)]
		public string[] tags
		{
			get
			{
				return _tags;
			}
			set
			{
				_tags = value;
			}
		}
		
		[Property(PropertyName = "local_position", Required = Required.Always)]
		private string _localPosition
		{
			get
			{
				// Both coordinates are formatted with the invariant culture, so the decimal
				// separator is a dot whatever the machine's locale.
				return za.bhw.ACy() + GetPosition().X.ToString(global::System.Globalization.NumberFormatInfo.InvariantInfo) + za.bhw.ju() 
					+ GetPosition().Y.ToString(global::System.Globalization.NumberFormatInfo.InvariantInfo) + za.bhw.ACz();
			}
			set
			{
				// Splits on commas, drops the first character of the first part and the last
				// character of the second, and parses both with the invariant culture. For
				// example, in "x1.5,2y" the parts "x1.5" and "2y" yield X 1.5 and Y 2. Fewer than
				// two parts throws, and any further parts are ignored.
				string[] _array = value.Split(new char[] { ',' });
				
				SetPosition(new global::Common.Math.Vector2F(float.Parse(_array[0].Substring(1), global::System.Globalization.NumberFormatInfo.InvariantInfo), 
					float.Parse(_array[1].Substring(0, _array[1].Length - 1), global::System.Globalization.NumberFormatInfo.InvariantInfo)));
			}
		}
		
		[global::System.Runtime.CompilerServices.SpecialName]
		public global::Common.Math.Vector2F GetPosition()
		{
			return _position;
		}
		
		[global::System.Runtime.CompilerServices.SpecialName]
		public void SetPosition(global::Common.Math.Vector2F value)
		{
			_position = value;
		}
	}
}
