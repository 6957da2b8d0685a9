namespace Life.Model
{
	using System;
	using Common.Math;

	/// <summary>
	/// Every operation except Cleanup reports its result through a callback rather than a return
	/// value.
	/// </summary>
	public interface ISocialNetworkImplementor
	{
		Boolean IsConnected { get; }

		String TokenUsed { get; }

		Boolean IsLoginPremitted { get; }

		Boolean IsUserInfoPermitted { get; }

		void Connect (Action<SocialResult, String> process);

		void Publish (Action<SocialResult> process, SocialPublishEntity publish);

		void Invite (Action<SocialResult> process, SocialInviteEntity invite);

		void GetProfile (Action<SocialResult, ISocialProfile> process, String identifier, Vector2I dimension);

		void Cleanup ();
	}

	/// <summary>
	/// Read-only profile data returned by GetProfile.
	/// </summary>
	public interface ISocialProfile
	{
		string Identifier{ get; }

		string FirstName{ get; }

		string DisplayName{ get; }

		string LastName{ get; }

		SocialProfileGender Gender { get; }

		object OriginalSource { get; }

		/// <summary>
		/// Bday is a long, and its unit and epoch are set by the implementor.
		/// </summary>
		long Bday{ get; }
	}
}
