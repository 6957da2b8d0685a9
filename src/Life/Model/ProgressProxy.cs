/*
 * Holds a ProgressManager and reports load, save, restore, backup, status and cloud-connection
 * events to observers as notifications. Prompts work differently: they go straight to handlers
 * added with A(handler) and removed with a(handler), not through NotifyObservers.
 */
using System;
using Common.Mvc;

namespace Life.Model
{
	public sealed class ProgressProxy : CustomProxy<ProgressProxy>
	{
		private ProgressManager progressManager;
		/// <summary>
		/// A multicast delegate that stays null while no handler is attached.
		/// </summary>
		private Action<ProgressPrompt, Action<IBehaviourTreeEvent>, ProgressMeta, ProgressMeta> PromptExpected;

		public ProgressProxy(ProgressManager manager)
		{
			this.SetProgressManager(manager);
		}

		public void A(Action<ProgressPrompt, Action<IBehaviourTreeEvent>, ProgressMeta, ProgressMeta> handler)
		{
			this.PromptExpected += handler;
		}

		public void a(Action<ProgressPrompt, Action<IBehaviourTreeEvent>, ProgressMeta, ProgressMeta> handler)
		{
			this.PromptExpected -= handler;
		}

		public ProgressManager c()
		{
			return this.progressManager;
		}

		private void SetProgressManager(ProgressManager manager)
		{
			this.progressManager = manager;
		}

		public void D()
		{
			this.A().NotifyObservers(new ProgressLoadedNotification());
		}

		public void A(ProgressResult result, Exception lastError = null)
		{
			this.A().NotifyObservers(new ProgressSavedNotification
			{
				Result = result,
				LastError = lastError
			});
		}

		public void d()
		{
			this.A().NotifyObservers(new ProgressRestoredNotification());
		}

		public void A(ProgressStatus restoreStatus)
		{
			this.A().NotifyObservers(new ProgressRestoreStatusChangedNotification
			{
				RestoreStatus = restoreStatus
			});
		}

		public void E()
		{
			this.A().NotifyObservers(new ProgressBackupedNotification());
		}

		public void A(ProgressStatus saveStatus, ProgressSource source, ProgressMeta comparedMeta = null)
		{
			this.A().NotifyObservers(new ProgressSaveStatusChangedNotification
			{
				SaveStatus = saveStatus,
				Source = source,
				ComparedMeta = comparedMeta
			});
		}

		/// <summary>
		/// A null status is passed through unchanged, so the status can take three states.
		/// </summary>
		public void A(bool? status)
		{
			this.A().NotifyObservers(new ProgressCloudConnectStatusChangedNotification
			{
				Status = status
			});
		}

		public void A(ProgressPrompt prompt, Action<IBehaviourTreeEvent> callback, ProgressMeta localMeta = null, ProgressMeta remoteMeta = null)
		{
			// With no handler attached, the prompt is dropped and the callback never runs; with
			// several handlers, each runs in the order it was added.
			if (this.PromptExpected != null)
			{
				this.PromptExpected(prompt, callback, localMeta, remoteMeta);
			}
		}
	}
}
