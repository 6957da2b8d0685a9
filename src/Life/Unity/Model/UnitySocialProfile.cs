using Life.Model;
using UnityEngine;

namespace Life.Unity.Model
{
	/// <summary>
	/// A user's profile on a social network, with the picture once it has been fetched.
	/// </summary>
	public sealed class UnitySocialProfile : ISocialProfile
	{
		public string Network { get; set; }

		public string NetworkId { get; set; }

		public string Username { get; set; }

		public string Name { get; set; }

		public SocialProfileGender Gender { get; set; }

		public Texture2D ProfileImage { get; set; }

		public string TranslationKey { get { return Username; } }

		public string Key { get { return Network; } }

		public string ProfileUrl { get; set; }

		public object Icon { get { return ProfileImage; } }

		public long JoinDate { get; set; }
	}
}
