/*
 * Describes a job tied to a named network that SocialModule starts with an implementor, can
 * cancel, and asks whether it should enqueue progress.
 */
using System;
namespace Life.Controller.Module
{
	using Life.Model;

	public interface ISocialJob
	{
		String Network { get; set; }

		void OnBegin (SocialModule module, ISocialNetworkImplementor implementor);

		void OnCancel (SocialModule module);

		Boolean ShouldProgressEnqueue (ISocialNetworkImplementor bypass);
	}
}
