namespace CastleLife.View
{
	using Common.Mvc;
	using Life.Unity.Common.Mvc;
	using Life.Unity.View;

	/// <summary>
	/// Shows the native review prompt whenever it is requested.
	/// </summary>
	internal sealed class PromptReviewTriggerableMediator : UnityMediator<PromptReviewMediator>
	{
		private readonly IUnityNativeDialogPromptReview prompt;
		private string titleTag;
		private string messageTag;

		/// <summary>
		/// Initializes a new instance of the <see cref="PromptReviewTriggerableMediator"/> class.
		/// </summary>
		/// <param name="prompt">The native review prompt.</param>
		/// <param name="titleTag">The translation tag of the title.</param>
		/// <param name="messageTag">The translation tag of the message.</param>
		public PromptReviewTriggerableMediator(IUnityNativeDialogPromptReview prompt, string titleTag, string messageTag)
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
			// Subscribes only to the explicit show request; there is no XP or once-only condition.
			this.GetView().RegisterMediator(this, new[] { CustomNotificationBase<UnityShowReviewNotification>.ID });
		}

		/// <summary>
		/// Called when the mediator handles a notification.
		/// </summary>
		/// <param name="notification">The notification received.</param>
		public override void HandleNotification(IViewNotification notification)
		{
			// Every UnityShowReviewNotification opens the prompt again, each time with freshly
			// translated title and message.
			var i18n = this.Facade.d();
			this.prompt.Show(i18n.GetValue(this.titleTag), i18n.GetValue(this.messageTag));
		}
	}
}
