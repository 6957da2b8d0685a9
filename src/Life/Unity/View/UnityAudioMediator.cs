using System;
using Life.Unity.Common.Mvc;

namespace Life.Unity.View
{
	/// <summary>
	/// Creates the audio view component when registered and has it load the audio configuration.
	/// </summary>
	public sealed class UnityAudioMediator : UnityMediator<UnityAudioMediator>
	{
		private readonly Func<IUnityModuleMediator, UnityAudioToolkitViewComponent> viewComponentDelegate;

		public UnityAudioMediator(Func<IUnityModuleMediator, UnityAudioToolkitViewComponent> viewComponentDelegate)
		{
			this.viewComponentDelegate = viewComponentDelegate;
		}

		public override void OnRegister()
		{
			this.viewComponentDelegate(this).Load();
			base.OnRegister();
		}
	}
}
