using System;
namespace Life.Controller.Module
{
	using Life.Model;

	/// <summary>
	/// Social work applied to a SocialModule, with or without an explicit implementor.
	/// </summary>
	public interface ISocialJob
	{
		String TokenStored { get; set; }

		void Apply (SocialModule module, ISocialNetworkImplementor implementor);

		void Apply (SocialModule module);

		Boolean AllowBypass (ISocialNetworkImplementor bypass);
	}
}
