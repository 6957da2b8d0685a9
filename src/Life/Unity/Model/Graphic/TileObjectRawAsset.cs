/*
 * Describes the raw form of a tile object asset: a required dictionary from integer keys to level
 * entries. Each level names its thumbnail, sprites and animations as strings and may carry named
 * tag groups. Unlike TileObjectAsset, sprites here are plain strings with no position, and tags
 * are grouped under a name rather than attached to each sprite.
 */
namespace Life.Unity.Model.Graphic
{
	using System.Collections.Generic;
	using System.Diagnostics;
	using global::Common.Serialization;
	
	public sealed class TileObjectRawAsset : Asset2DTexture
	{		
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private Dictionary<int, TileObjectRawLevelAsset> _levels;
		
		[Property(PropertyName = "levels", Required = Required.Always)]
		public Dictionary<int, TileObjectRawLevelAsset> levels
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
	
	public sealed class TileObjectRawLevelAsset : Asset2DTexture
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _thumbnail;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string[] _sprites;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string[] _animations;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private TileObjectRawTags[] _tags;

		[Property(PropertyName = "thumbnail", Required = Required.Always)]
		public string thumbnail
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
		
		[Property(PropertyName = "sprites", Required = Required.Always)]
		public string[] sprites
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
		
		[Property(PropertyName = "animations", Required = Required.Always)]
		public string[] animations
		{
			get
			{
				return _animations;
			}
			set
			{
				_animations = value;
			}
		}
		
		/// <summary>
		/// The only member of a level that is allowed to be null.
		/// </summary>
		[Property(PropertyName = "tags", Required = Required.AllowNull)]
		public TileObjectRawTags[] tags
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
	}
	
	/// <summary>
	/// One named group of tag strings, where both the name and the tags are marked as always
	/// required.
	/// </summary>
	public sealed class TileObjectRawTags
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string _name;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string[] _tags;

		[Property(PropertyName = "name", Required = Required.Always)]
		public string name
		{
			get
			{
				return _name;
			}
			set
			{
				_name = value;
			}
		}
		
		[Property(PropertyName = "tags", Required = Required.Always)]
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
	}
}
