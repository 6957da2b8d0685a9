/*
 * Turns a login notification into a job on the SocialModule queue. When the module starts the job,
 * it asks the network's implementor to log in, then releases the queue and forwards the outcome to
 * the controller as a connect request. The job needs no prior login, so it starts as soon as it
 * reaches the head of the queue.
 */
using System;
using Common.Mvc;
using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
	internal sealed class SocialLoginCommand : SimpleCommand
	{
		private readonly SocialModule module;

		public SocialLoginCommand(SocialModule module)
		{
			this.module = module;
		}

		public override void Execute(IControllerNotification notification)
		{
			try {
				// A notification of another type leaves this null, and the resulting exception is
				// rethrown as SocialModuleException.
				var loginNotification = notification as SocialLoginNotification;
				module.CreateJob(new LoginJob {
					Network = loginNotification.Network,
					Command = this
				});
			} catch (Exception ex) {
				throw new SocialModuleException("SocialLoginCommand: " + ex.Message, ex);
			}
		}
        
        internal class LoginJob : ISocialJob
		{
			private SocialModule module;

			public LoginJob()
			{
			}

			public string Network { get; set; }

			public ICommand Command { get; set; }

			public void OnBegin(SocialModule socialModule, ISocialNetworkImplementor implementor)
			{
				module = socialModule;
				implementor.Login(OnFinished);
			}

			public void OnCancel(SocialModule socialModule)
			{
				socialModule.FinishProgress(SocialResult.Cancel);
			}

			/// <summary>
			/// Releases the queue before sending, and sends a null token for any result other than
			/// success.
			/// </summary>
			private void OnFinished(SocialResult result, string token)
			{
				module.FinishProgress(result);
				if (result != SocialResult.Success) {
					token = null;
				}
				IController controller = Command.Controller;
				RemoteAccountConnectRequestNotification notification = new RemoteAccountConnectRequestNotification();
				notification.Action = Strings.PR_Connect;
				notification.Network = Network;
				notification.Token = token;
				controller.SendNotification(notification);
			}

			public bool ShouldProgressEnqueue(ISocialNetworkImplementor implementor)
			{
				return false;
			}
		}
	}
}
