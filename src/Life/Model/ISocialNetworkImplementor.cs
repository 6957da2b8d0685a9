namespace Life.Model
{
	using System;
	using Common.Math;

	/// <summary>
	/// Every operation except Logout reports its result through a callback rather than a return
	/// value.
	/// </summary>
	public interface ISocialNetworkImplementor
	{
		Boolean IsUseButton { get; }

		String Name { get; }

		Boolean LoggedIn { get; }

		Boolean Online { get; }

		void Login (Action<SocialResult, String> process);

		void Publish (Action<SocialResult> process, SocialPublishEntity publish);

		void Invite (Action<SocialResult> process, SocialInviteEntity invite);

		void Request (Action<SocialResult, ISocialProfile> process, String identifier, Vector2I dimension);

		void Logout ();
	}

	/// <summary>
	/// Read-only profile data returned by Request.
	/// </summary>
	public interface ISocialProfile
	{
		string TranslationKey{ get; }

		string Key{ get; }

		string Name{ get; }

		string ProfileUrl{ get; }

		SocialProfileGender Gender { get; }

		object Icon { get; }

		/// <summary>
		/// JoinDate is a long, and its unit and epoch are set by the implementor.
		/// </summary>
		long JoinDate{ get; }
	}
}
