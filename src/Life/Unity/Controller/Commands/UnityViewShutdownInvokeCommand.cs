/*
 * Command that logs a notice and asks the view module to raise its shutdown event when the
 * shutdown-invoke notification is dispatched.
 */
using Common.Mvc;
using Life.Unity.Controller.Module;

namespace Life.Unity.Controller.Commands
{
	internal sealed class UnityViewShutdownInvokeCommand : SimpleCommand
	{
		private readonly UnityViewModule viewModule;



		public UnityViewShutdownInvokeCommand (UnityViewModule viewModule)
		{
			this.viewModule = viewModule;
		}



		public override void Execute (IControllerNotification notification)
		{
			Log.Notice (za.bhw.Yr ());

			this.viewModule.InvokeShutdown ();
		}
	}
}
