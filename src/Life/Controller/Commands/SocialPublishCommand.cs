/*
 * Queues a publish job for a SocialPublishMessageNotification. When started, the job publishes the
 * notification's entity through the network's implementor. On completion or cancel it calls the
 * notification's callback, releases the queue and hands the result and Parent to the module's
 * Proxy. Because ShouldProgressEnqueue returns true, the module logs in first when the network is
 * not logged in.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Common.Mvc;
using Life.Controller.Module;
using Life.Model;

namespace Life.Controller.Commands
{
	internal sealed class SocialPublishCommand : SimpleCommand
	{
		private readonly SocialModule module;

		public SocialPublishCommand(SocialModule module)
		{
			this.module = module;
		}

		public override void Execute(IControllerNotification notification)
		{
			try {
				// Any other notification ID is ignored without error.
				if (notification.GetID() != SocialPublishMessageNotification.ID) {
					return;
				}
				SocialPublishMessageNotification publishNotification = notification as SocialPublishMessageNotification;
                
				module.CreateJob(new PublishJob {
					Network = publishNotification.Network,
					Notification = publishNotification
				});
			} catch (Exception ex) {
                throw new SocialModuleException("SocialPublishCommand: " + ex.Message, ex);
			}
		}

        internal class PublishJob : ISocialJob
		{
			public SocialPublishMessageNotification Notification;
            
			private SocialModule module;

			public PublishJob()
			{
			}

			public string Network { get; set; }

			public void OnBegin(SocialModule socialModule, ISocialNetworkImplementor implementor)
			{
				module = socialModule;
				implementor.Publish(new Action<SocialResult>(OnFinished), Notification.PublishEntity);
			}

			public void OnCancel(SocialModule socialModule)
			{
				// The module is set here too, because SocialModule calls OnCancel after a failed
				// login without OnBegin having run.
				module = socialModule;
				OnFinished(SocialResult.Cancel);
			}

			private void OnFinished(SocialResult result)
			{
				if (Notification.Callback != null) {
					Notification.Callback(result);
				}
				module.FinishProgress(result);
				module.Proxy.A(result, Notification.Parent);
			}

			public bool ShouldProgressEnqueue(ISocialNetworkImplementor implementor)
			{
				return true;
			}
		}
	}
}
