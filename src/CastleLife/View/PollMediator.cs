/*
 * Shows a feedback poll dialog once the player's amount of item 14 reaches a threshold, and sends
 * the answer as an analytics request. The mediator listens for item-value changes only while a
 * flag persisted in PlayerPrefs is unset. When a resource change pushes the amount to 1025 or
 * more, it sets the flag, opens the dialog and drops its notification interest. The dialog's
 * Continue action reopens the view. Apply enqueues the answer from the shared PollData and then
 * disposes the view.
 */
using System;

using UnityEngine;

using Common.Mvc;
using Common.Utility;

using Life.Unity.Common;
using Life.Unity.Common.Mvc; 
using Life.Unity.View;
using Life.Unity.Model;
using Life.Model;
using Life.Model.Remote;
using Life.Model.Data;

using Life.Controller;

namespace CastleLife.View
{
	
	public sealed class PollMediator : UnityMediator<PollMediator>
	{
		
		/// <summary>
		/// PlayerPrefs key for the queued flag; because it is persisted, a poll that was shown once
		/// is not offered again in later sessions.
		/// </summary>
		private const string Key	= "poll_feedback01";
		private const string Name	= "PollFeedback01";
		
		private PollViewComponent viewComponent;
		private PollData pollData;
		/// <summary>
		/// Inclusive threshold: an amount of 1024 does nothing, while 1025 triggers the poll.
		/// </summary>
		private readonly long triggerLimitXp = 1025;
		
		public PollMediator ()
		{ 
		}
		
		public override void RegisterNotificationInterests ()
		{
			// If the flag is already stored, the mediator never subscribes, so HandleNotification
			// is never reached after a restart.
			if (!PollQueued) {
				this.GetView().RegisterMediator(this, new[] { UserUpdateItemValueNotification.ID }); 
			} 
		}
		
		public override void HandleNotification (IViewNotification forThe)
		{
			if (!PollQueued) {
				var changedItems = forThe as UserUpdateItemValueNotification;
				// Only updates that touch ResourceItem values cause the amount to be read; other
				// item changes are ignored.
				if (null != changedItems && changedItems.AffectedItemTypes.Contains(typeof(ResourceItem)))
				{
					long xp	= this.Facade.D().C().GetItemAmount( 14u); 
					if(xp >= triggerLimitXp)
					{
						// The flag is stored before the dialog is answered, so closing the game
						// with the dialog still open also counts as having shown the poll.
						PollQueued = true;
						Prepare();
						
						// Unsubscribes so that later resource changes stop re-reading the amount.
						this.GetView().RemoveNotification(
							UserUpdateItemValueNotification.ID,
							
							this
						); 
					}
					
				}
			}
		}
		
		
		private void OnCloseView (object sender, ViewEventArguments args)
		{
			switch (args.Action) {
				case ViewEventAction.Continue: {
					viewComponent.OpenView();
					break;
				}
				// The request is sent before DisposeView, because disposing the view component
				// also disposes the PollData it was given.
				case ViewEventAction.Apply: {
					SendRequest();
					DisposeView();
					break;
				}
			}
		}
		
		
		public override void Dispose ()
		{
			DisposeView();
		}
		
		
		private void SendRequest()
		{
			this.GetController().SendNotification(
				new RemoteEnqueueRequestNotification { RequestData = new AnalyticsPollAnswerData 
					{   Message = this.pollData.Message, 
						PollName = this.pollData.PollName, 
						Selection = this.pollData.Selection
					}
				}
			); 
		}
		
		
		private void Prepare()
		{
			if (viewComponent == null)
			{
				// The same PollData instance is kept here and handed to the view, so SendRequest
				// reads whatever was written into it through the dialog.
				pollData = new PollData(Name);
				viewComponent = new PollViewComponent(this.Facade, pollData, "Prefabs/UIElements/UI elements/Popups/PollDialog");
				viewComponent.OnEvent += OnCloseView;
				viewComponent.OpenView();
			}
		}
		
		
		private void DisposeView()
		{
			if(viewComponent != null)
			{
				viewComponent.OnEvent -= OnCloseView;
				viewComponent.Dispose();
				viewComponent = null;
			}
		}
		
		
		private bool PollQueued
		{
			get
			{
				return 0 != PlayerPrefs.GetInt(Key, 0);
			}
			set
			{
				PlayerPrefs.SetInt(Key,value?1:0);
			}
		}
	}
}
