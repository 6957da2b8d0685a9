namespace CastleLife.View
{
	using Common.Mvc;
	using Life.Controller;
	using Life.Model;
	using Life.Model.Remote;
	using Life.Unity;
	using Life.Unity.Common.Mvc;
	using Life.Unity.Controller;
	using Life.Unity.Model;
	using Life.Unity.View;
	using System;
	using System.Text;
	using UnityEngine;

	/// <summary>
	/// A class representing RatingPollMediator mediate.
	/// </summary>
	public sealed class RatingPollMediator : UnityMediator<RatingPollMediator>
	{
		/// <summary>
		/// The Key.
		/// </summary>
		private const string Key = "poll_rating01";

		/// <summary>
		/// The KeyLastDisplayTime.
		/// </summary>
		private const string KeyLastDisplayTime = "poll_rating01_displayed";

		/// <summary>
		/// The Name.
		/// </summary>
		private const string Name = "PollRating01";

		/// <summary>
		/// The experience needed to trigger the poll.
		/// </summary>
		private readonly long triggerLimitXp = 2400;

		/// <summary>
		/// The interval between two displays of the poll.
		/// </summary>
		private readonly long displayTimeInterval;

		/// <summary>
		/// InstallerReferrer.
		/// </summary>
		private string referrer;

		/// <summary>
		/// ShownThisSession.
		/// </summary>
		private bool isShownThisSession = false;

		/// <summary>
		/// selectedOption.
		/// </summary>
		private int selectedOption = -1;

		/// <summary>
		/// showConfirmPrompt.
		/// </summary>
		private bool showConfirmPrompt = true;

		/// <summary>
		/// viewComponent.
		/// </summary>
		private RatingPollViewComponent viewComponent;

		/// <summary>
		/// Initializes a new instance of the RatingPollMediator class.
		/// </summary>
		/// <param name="hoursPerPoll">Hours Per Poll.</param>
		/// <param name="installerReferrer">Installer Referrer.</param>
		public RatingPollMediator(uint hoursPerPoll, string installerReferrer)
		{
			// Converts hours into ticks so the value can be added to the tick timestamps; for
			// example, 24 hours gives 864,000,000,000 ticks.
			this.displayTimeInterval = TimeSpan.FromHours(hoursPerPoll).Ticks;
			this.referrer = installerReferrer;
		}

		/// <summary>
		/// Method called when the mediator is registered.
		/// </summary>
		public override void RegisterNotificationInterests()
		{
			// This must run before the subscription so that a poll flagged in preferences already
			// blocks display in this session.
			this.CheckPollDisplayedThisSession();
			// Once the app is marked rated, the mediator never subscribes and the poll can never
			// open.
			if (!this.CheckRatedApp())
			{
				this.GetView().RegisterMediator(this, new[] { CustomNotificationBase<UserUpdateItemValueNotification>.ID });
			}
		}

		/// <summary>
		/// The mediator handle a notification
		/// </summary>
		/// <param name="notification">The notification received.</param>
		public override void HandleNotification(IViewNotification notification)
		{
			if (this.isShownThisSession)
			{
				return;
			}

			if (notification.GetID() == CustomNotificationBase<UserUpdateItemValueNotification>.ID)
			{
				var userUpdatedItem = notification as UserUpdateItemValueNotification;
				if (userUpdatedItem != null && userUpdatedItem.AffectedItemTypes.Contains(typeof(ResourceItem)))
				{
					var avaliableXp = this.Facade.D().C().GetItemAmount(14u);

					if (avaliableXp >= this.triggerLimitXp)
					{
						// Both subscriptions are removed as soon as the XP limit is reached, even
						// when the interval blocks display, so the poll is checked at most once
						// per registration.
						this.GetView().RemoveNotification(CustomNotificationBase<RemoteSessionRequestedNotification>.ID, this);
						this.GetView().RemoveNotification(CustomNotificationBase<UserUpdateItemValueNotification>.ID, this);

						if (this.CheckForDisplay())
						{
							this.isShownThisSession = true;
							// The time is stored before the dialog opens, which starts the
							// interval even if the player closes without answering.
							this.SetDisplayTime(this.Facade.D().a());
							this.OpenPollDialog();
						}
					}
				}
			}
		}

		/// <summary>
		/// Handle commands from the view component.
		/// </summary>
		/// <param name="sender">The sender class.</param>
		/// <param name="eventData">The event data class.</param>
		private void HandleActionBarEvent(object sender, ViewEventArguments eventData)
		{
			var eventAction = eventData.Action;
			switch (eventAction)
			{
				case ViewEventAction.None:
					if (eventData.Parameter == Lbl.UnityRatePoll_Present_Btn_Name_1)
					{
						// Option 0 and option 1 only open confirm pages; only option 2 ends the
						// poll straight away, sends the answer and opens the store.
						this.selectedOption = 0;
						this.viewComponent.ButtonStar01Selected();
					}
					else if (eventData.Parameter == Lbl.UnityRatePoll_Present_Btn_Name_2)
					{
						this.selectedOption = 1;
						this.viewComponent.ButtonStar05Selected();
					}
					else if (eventData.Parameter == Lbl.UnityRatePoll_Present_Btn_Name_3)
					{
						this.selectedOption = 2;
						this.DoNotRate();

						this.SendRatingPollAnswer(this.viewComponent.Answer());

						this.OpenMarketReviewPage();
						this.CloseView();
					}

					break;
				case ViewEventAction.Apply:
					// The first Apply with review text but no valid comment shows a confirm prompt
					// instead of sending the answer.
					if (this.CheckRatingSelection())
					{
						this.DoNotRate01();
					}
					else
					{
						this.DoNotRate();
						this.SendRatingPollAnswer(this.viewComponent.Answer());
						this.CloseView();
					}
					break;
				case ViewEventAction.Back: ///   BACK
					this.ClosePollDialog();
					break;
				case ViewEventAction.Close: ///   CLOSE
					this.CloseView();
					break;
			}
		}

		/// <summary>
		/// Called when the mediator is unregistered.
		/// </summary>
		public override void OnRemove()
		{
			this.CloseView();
		}

		/// <summary>
		/// Opens the market review page.
		/// </summary>
		private void OpenMarketReviewPage()
		{
			this.Facade.E().OpenMarket(this.referrer);
		}

		/// <summary>
		/// Sends the rating poll answer.
		/// </summary>
		private void SendRatingPollAnswer(string inputResponse)
		{
			StringBuilder message = new StringBuilder();
			// Text is sent only when a review was typed; otherwise the message is empty and only
			// the selection index is reported.
			if (!string.IsNullOrEmpty(this.viewComponent.ReviewText()))
			{
				message.Append(Lbl.UnityRatePollComment_Label).AppendLine(!string.IsNullOrEmpty(inputResponse) ? inputResponse : string.Empty).Append(this.viewComponent.ReviewText());
			}
			else
			{
				message.Append(string.Empty);
			}
			this.GetController().SendNotification(new RemoteEnqueueRequestNotification()
			{
				RequestData = new AnalyticsPollAnswerData()
				{
					Message = message.ToString(),
					PollName = Lbl.UnityRatePoll_Name,
					Selection = this.selectedOption
				}
			});
		}

		/// <summary>
		/// Opens the poll dialog.
		/// </summary>
		private void OpenPollDialog()
		{
			if (this.viewComponent == null)
			{
				this.viewComponent = new RatingPollViewComponent(this.Facade, Lbl.UnityRatePoll_Name);
				this.viewComponent.OnEvent += this.HandleActionBarEvent;
				// Reset sets selectedOption back to -1 and re-enables the confirm prompt for the
				// newly opened view.
				this.ClosePollDialog();
			}
		}

		/// <summary>
		/// Closes the dialogue.
		/// </summary>
		private void CloseView()
		{
			if (this.viewComponent != null)
			{
				this.viewComponent.OnEvent -= this.HandleActionBarEvent;
				this.viewComponent.Dispose();
				this.viewComponent = null;
			}
		}

		/// <summary>
		/// Marks the application as rated.
		/// </summary>
		private void DoNotRate()
		{
			/// Sets the rate status to disable any incoming further rater request
			this.Facade.SettingManager.Set(Setting.ApplicationRated, true);
		}

		/// <summary>
		/// Checks whether the application was already rated.
		/// </summary>
		private bool CheckRatedApp()
		{
			return (bool)this.Facade.SettingManager.Get(Setting.ApplicationRated);
		}

		/// <summary>
		/// Checks whether the poll can be displayed.
		/// </summary>
		private bool CheckForDisplay()
		{
			string lastCheckPollTime = PlayerPrefs.GetString(KeyLastDisplayTime, string.Empty);
			if (string.IsNullOrEmpty(lastCheckPollTime))
			{
				// New poll, display will be triggered by this entry level
				return true;
			}

			long originalTime = 0;
			// An unparsable stored time counts as no time and allows the poll.
			if (!long.TryParse(lastCheckPollTime, out originalTime))
			{
				return true;
			}

			return this.Facade.D().a() >= originalTime + this.displayTimeInterval;
		}

		/// <summary>
		/// Sets the display time.
		/// </summary>
		private void SetDisplayTime(long originalTime)
		{
			PlayerPrefs.SetString(KeyLastDisplayTime, originalTime.ToString());
		}

		/// <summary>
		/// Handle event for Confirm Prompt.
		/// </summary>
		/// <param name="sender">Sender class</param>
		/// <param name="eventData">Event data class</param>
		private void ButtonPromptEventHandler(object sender, ViewEventArguments eventData)
		{
			if (eventData.Action == ViewEventAction.Apply)
			{
				this.DoNotRate();
				SendRatingPollAnswer(string.Empty);
				this.CloseView();
			}
			else
			{
				// Declining the confirmation re-arms it, so the next Apply asks again.
				this.showConfirmPrompt = true;
			}
		}

		/// <summary>
		/// Resets the poll dialog.
		/// </summary>
		private void ClosePollDialog()
		{
			selectedOption = -1;
			this.showConfirmPrompt = true;
			// Called only after viewComponent exists; a null view would throw here.
			this.viewComponent.ResetVisualDimensions();
		}

		/// <summary>
		/// Check if the rating is acceptable.
		/// </summary>
		private bool CheckRatingSelection()
		{
			// The prompt is needed only once per attempt, only with review text, and only when the
			// answer lacks a comment part.
			return this.showConfirmPrompt && !string.IsNullOrEmpty(this.viewComponent.ReviewText()) && !IsCommentValid(this.viewComponent.Answer());
		}

		/// <summary>
		/// Check the review text is acceptable (comment and no rating).
		/// </summary>
		/// <param name="CheckInput">Player input response.</param>
		private bool IsCommentValid(string CheckInput)
		{
			if (string.IsNullOrEmpty(CheckInput))
			{
				return false;
			}

			try
			{
				// Splits on the first character of each label only; a valid comment needs exactly
				// one comment mark and a non-empty part after the last closing mark.
				string[] commentParts = CheckInput.Split(Lbl.UnityRatePollComment_Label[0]);
				if (commentParts.Length == 2)
				{
					string[] responsePart = commentParts[1].Split(Lbl.UnityRatePollMessage_Clsoing[0]);
					if (responsePart.Length >= 2)
					{
						return responsePart[responsePart.Length - 1].Length == 0 ? false : true;
					}

					return false;
				}
				else
				{
					return false;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// A method which checks weather an ingame poll has been previously displayed.
		/// </summary>
		private void CheckPollDisplayedThisSession()
		{
			if (PlayerPrefs.GetInt(Lbl.UnityRatePoll_Preference, 0) != 0)
			{
				this.isShownThisSession = true;
				string lastCheckPollTime = PlayerPrefs.GetString(KeyLastDisplayTime, string.Empty);
				if (string.IsNullOrEmpty(lastCheckPollTime))
				{
					// Backdates the stored time so the next display falls 28 days from now,
					// whatever the hour interval is: now plus 28 days minus the interval, plus the
					// interval.
					this.SetDisplayTime(this.Facade.D().a() + TimeSpan.FromDays(28).Ticks - displayTimeInterval);
				}
			}
		}

		/// <summary>
		/// Handle the dialogue
		/// </summary>
		private void DoNotRate01()
		{
			// This is cleared before the prompt opens, so a second Apply while the prompt is up
			// goes straight to sending.
			this.showConfirmPrompt = false;

			var placeholders = new I18nPlaceholders();
			placeholders.Set(Lbl.UnityPromptConfirm_Text, this.Facade.d().GetValue(Lbl.UnityPromptConfirm_Text_1));
			placeholders.Set(Lbl.UnityPromptConfirm_Title, this.Facade.d().GetValue(Lbl.UnityPromptConfirm_Title_1));
			placeholders.Set(Lbl.UnityPromptConfirm_Yes, this.Facade.d().GetValue(Lbl.UnityPromptConfirm_Yes_1));
			placeholders.Set(Lbl.UnityPromptConfirm_No, this.Facade.d().GetValue(Lbl.UnityPromptConfirm_No_1));

			GetView().NotifyObservers(new UnityOpenPromptNotification(
				new UnityPromptSimpleViewComponent(
				this,
				this.Facade,
				Lbl.UnityPromptConfirm_Name,
				string.Empty,
				placeholders, this.ButtonPromptEventHandler), this, null));
		}
	}
}
