namespace CastleLife.View
{
	using Common.Mvc;
	using Life.Model;
	using Life.Unity.Common.Mvc;
	using Life.Unity.View;

	/// <summary>
	/// Shows the native review prompt once the player reached the experience limit.
	/// </summary>
	internal sealed class PromptReviewMediator : UnityMediator<PromptReviewMediator>
	{
		private readonly IUnityNativeDialogPromptReview prompt;
		private bool shown;
		private string titleTag;
		private string messageTag;
		private readonly long triggerLimitXp = 2500;

		/// <summary>
		/// Initializes a new instance of the <see cref="PromptReviewMediator"/> class.
		/// </summary>
		/// <param name="prompt">The native review prompt.</param>
		/// <param name="titleTag">The translation tag of the title.</param>
		/// <param name="messageTag">The translation tag of the message.</param>
		public PromptReviewMediator(IUnityNativeDialogPromptReview prompt, string titleTag, string messageTag)
		{
			this.prompt = prompt;
			this.titleTag = titleTag;
			this.messageTag = messageTag;
		}

		/// <summary>
		/// Called when the mediator is registered.
		/// </summary>
		public override void RegisterNotificationInterests()
		{
			this.GetView().RegisterMediator(this, new[] { CustomNotificationBase<UserUpdateItemValueNotification>.ID });
		}

		/// <summary>
		/// Called when the mediator handles a notification.
		/// </summary>
		/// <param name="notification">The notification received.</param>
		public override void HandleNotification(IViewNotification notification)
		{
			// Once shown, the prompt never appears again in this instance, even if unsubscribing
			// fails.
			if (this.shown)
			{
				return;
			}

			var userUpdatedItem = notification as UserUpdateItemValueNotification;
			if (userUpdatedItem != null && userUpdatedItem.AffectedItemTypes.Contains(typeof(ResourceItem)))
			{
				// Reads the amount of resource definition 14 from user data and compares it to the
				// XP limit; for example, 2499 does nothing and 2500 opens the prompt.
				var availableXp = this.Facade.D().C().GetItemAmount(14u);

				if (availableXp >= this.triggerLimitXp)
				{
					// The flag is set before the prompt is opened, so a reentrant update cannot
					// open it twice.
					this.shown = true;
					var i18n = this.Facade.d();
					this.prompt.Show(i18n.GetValue(this.titleTag), i18n.GetValue(this.messageTag));
					// Unsubscribing stops any further checks after the single display.
					this.GetView().RemoveNotification(CustomNotificationBase<UserUpdateItemValueNotification>.ID, this);
				}
			}
		}
	}
}
