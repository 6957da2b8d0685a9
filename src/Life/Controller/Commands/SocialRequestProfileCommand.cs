/*
 * Queues a profile request for one network user. When started, the job asks the implementor for
 * the profile of Notification.NetworkId at the requested picture size. It then passes the result
 * and profile to the notification's callback, if one is set, and releases the queue.
 */
using System;
using Common.Mvc;
using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
	internal sealed class SocialRequestProfileCommand : SimpleCommand
	{
		private readonly SocialModule module;

		public SocialRequestProfileCommand(SocialModule module)
		{
			this.module = module;
		}

		public override void Execute(IControllerNotification notification)
		{
			try {
				// Another notification type leaves this null and surfaces as
				// SocialModuleException.
				SocialRequestProfileSingleNotification socialRequestProfileSingleNotification = notification as SocialRequestProfileSingleNotification;
                
				module.CreateJob(new RequestProfileJob {
					Network = socialRequestProfileSingleNotification.Network,
					Notification = socialRequestProfileSingleNotification
				});
			} catch (Exception ex) {
				throw new SocialModuleException("SocialRequestProfileCommand: " + ex.Message, ex);
			}
		}
		internal class RequestProfileJob : ISocialJob
		{
			public SocialRequestProfileSingleNotification Notification;

            private SocialModule module;

			public RequestProfileJob()
			{
			}

			public string Network { get; set; }

			public void OnBegin(SocialModule socialModule, ISocialNetworkImplementor implementor)
			{
				module = socialModule;
				implementor.Request(new Action<SocialResult, ISocialProfile>(OnFinished), Notification.NetworkId, Notification.PictureDimension);
			}

			/// <summary>
			/// Unlike completion, a cancel releases the queue without calling the notification's
			/// callback.
			/// </summary>
			public void OnCancel(SocialModule socialModule)
			{
				socialModule.FinishProgress(SocialResult.Cancel);
			}

			private void OnFinished(SocialResult result, ISocialProfile profile)
			{
				if (Notification.Callback != null) {
					Notification.Callback(result, profile);
				}
				module.FinishProgress(result);
			}

			/// <summary>
			/// Whatever this returns, the module starts this job at once. When LoggedIn is true the
			/// module's own check passes. When it is false, the false result alone lets the job
			/// begin without a login.
			/// </summary>
			public bool ShouldProgressEnqueue(ISocialNetworkImplementor implementor)
			{
				return implementor.LoggedIn;
			}
		}
	}
}
