using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Common.Linq;
using Common.Mvc;
using Life.Controller.Commands;
using Life.Model;

namespace Life.Controller.Module
{
	/// <summary>
	/// Queues social jobs and runs at most one at a time. Each job leaves the head of the queue
	/// only through FinishProgress, or when its network has no implementor.
	/// </summary>
	public sealed class SocialModule : IModule, IDisposable
	{
		internal SocialProxy Proxy { get; private set; }
        
		private readonly IMvcHandler mvc;

		private readonly UpdateHandler updateHandler;

		/// <summary>
		/// Guarded by locking on itself. The head of the list is the job that is running or about
		/// to run.
		/// </summary>
		private readonly LinkedList<ISocialJob> jobs = new LinkedList<ISocialJob>();

		/// <summary>
		/// True from the time the head job starts until FinishProgress. While it is true, Update
		/// starts nothing new.
		/// </summary>
		private volatile bool isRunningProgress;

		public SocialModule(IMvcHandler mvcHandler, UpdateHandler handler, SocialManager socialManager, IList<ISocialNetworkImplementor> networkImplementors)
		{
			mvc = mvcHandler;
			updateHandler = handler;
			// Update is driven by the handler, which can run on a worker thread. This is why the
			// queue is locked.
			handler.Register(new UpdateHandler.UpdateCallback(Update));
			Proxy = new SocialProxy(socialManager, networkImplementors);
			mvcHandler.ModelHandler.RegisterModelProxy(Proxy);
			mvcHandler.GetController().RegisterCommand(SocialPublishMessageNotification.ID, new SocialPublishCommand(this));
			mvcHandler.GetController().RegisterCommand(SocialRequestProfileSingleNotification.ID, new SocialRequestProfileCommand(this));
			mvcHandler.GetController().RegisterCommand(SocialLoginNotification.ID, new SocialLoginCommand(this));
			mvcHandler.GetController().RegisterCommand(SocialLogoutNotification.ID, new SocialLogoutCommand(this));
			mvcHandler.GetController().RegisterCommand(SocialOpenInviteDialogueNotification.ID, new SocialInviteCommand(this));
		}
        
		public void Dispose()
		{
			mvc.GetController().RemoveCommand(SocialPublishMessageNotification.ID, SocialRequestProfileSingleNotification.ID, SocialLoginNotification.ID, SocialLogoutNotification.ID);
			updateHandler.Unregister(new UpdateHandler.UpdateCallback(Update));
			mvc.ModelHandler.RemoveModelProxy<SocialProxy>();
		}

		internal void CreateJob(ISocialJob job)
		{
			lock (jobs) {
				jobs.AddLast(job);
			}
		}

		/// <summary>
		/// Removes the head job. A job must call this exactly once, because each call removes the
		/// first entry and RemoveFirst throws on an empty list.
		/// </summary>
		internal void FinishProgress(SocialResult result)
		{
			lock (jobs) {
				jobs.RemoveFirst();
				isRunningProgress = false;
			}
		}

		/// <summary>
		/// Each tick starts at most one job.
		/// </summary>
		private void Update(float deltaTime)
		{
			lock (jobs) {
				if (0 < jobs.Count && !isRunningProgress) {
					isRunningProgress = true;
					ISocialJob socialJob = jobs.First.Value;
					ISocialNetworkImplementor socialNetworkImplementor;
					try {
						socialNetworkImplementor = Proxy.A(socialJob.Network);
					} catch {
						// A job for a network without an implementor leaves the queue, so the
						// next job can run.
						jobs.RemoveFirst();
						isRunningProgress = false;
						throw;
					}
					// The job starts directly when the network is logged in or the job needs no
					// login; otherwise the module logs in first.
					if (socialNetworkImplementor.LoggedIn || !socialJob.ShouldProgressEnqueue(socialNetworkImplementor)) {
						try {
							socialJob.OnBegin(this, socialNetworkImplementor);
						} catch {
							isRunningProgress = false;
							throw;
						}
					} else {
						// When the login finishes, OnLoginFinished either cancels the head job or
						// frees the flag so the next tick starts the job.
						socialNetworkImplementor.Login(OnLoginFinished);
					}
				}
			}
		}

		internal void OnLoginFinished(SocialResult result, string token)
		{
			// A failed login cancels the head job, and OnCancel is expected to call
			// FinishProgress.
			if (result != SocialResult.Success) {
				lock (jobs) {
					jobs.First.Value.OnCancel(this);
				}
			} else {
				isRunningProgress = false;
			}
		}
	}
}
