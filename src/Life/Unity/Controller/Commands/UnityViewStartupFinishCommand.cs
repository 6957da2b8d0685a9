/*
 * Command that calls the parameterless A on the view module's proxy when the startup-finish
 * notification is dispatched.
 */
using Common.Mvc;
using Life.Unity.Controller.Module;

namespace Life.Unity.Controller.Commands
{
	internal sealed class UnityViewStartupFinishCommand : SimpleCommand
	{
		private readonly UnityViewModule viewModule;



		public UnityViewStartupFinishCommand (UnityViewModule viewModule)
		{
			this.viewModule = viewModule;
		}



		public override void Execute (IControllerNotification notification)
		{
			this.viewModule.ViewProxy.A ();
		}
	}
}
