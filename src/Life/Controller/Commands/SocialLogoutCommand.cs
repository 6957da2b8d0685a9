/*
 * Queues a logout job on the SocialModule. When started, the job logs the network out and releases
 * the queue at once, always reporting success.
 */
using System;
using Common.Mvc;
using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
	internal sealed class SocialLogoutCommand : SimpleCommand
	{
		private readonly SocialModule module;

		public SocialLogoutCommand(SocialModule module)
		{
			this.module = module;
		}
        
		public override void Execute(IControllerNotification notification)
		{
			try {
				// Any other notification type makes this null and ends in a SocialModuleException.
				var logoutNotification = notification as SocialLogoutNotification;
				module.CreateJob(new LogoutJob {
					Network = logoutNotification.Network,
					Command = this
				});
			} catch (Exception ex) {
				throw new SocialModuleException("SocialLogoutCommand: " + ex.Message, ex);
			}
		}
		internal class LogoutJob : ISocialJob
		{
			public LogoutJob()
			{
			}

			public string Network { get; set; }

			public ICommand Command { get; set; }

			public void OnBegin(SocialModule socialModule, ISocialNetworkImplementor implementor)
			{
				implementor.Logout();
				socialModule.FinishProgress(SocialResult.Success);
			}

			public void OnCancel(SocialModule socialModule)
			{
			}

			/// <summary>
			/// Returning false lets the module start the logout without logging in first.
			/// </summary>
			public bool ShouldProgressEnqueue(ISocialNetworkImplementor implementor)
			{
				return false;
			}
		}
	}
}
