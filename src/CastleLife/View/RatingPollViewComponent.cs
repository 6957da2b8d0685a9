namespace CastleLife.View
{
	using Life.Unity.Model;
	using Life.Unity.View;
	using static ApplicationViewMonoBehaviour;
	using UnityEngine;

	/// <summary>
	/// View component of the rating poll dialog.
	/// </summary>
	public sealed class RatingPollViewComponent : UnityUIViewComponentBase
	{
		/// <summary>
		/// The poll dialogue view component type.
		/// </summary>
		private DialogueRatingPollBase dialogue;

		/// <summary>
		/// Initializes a new instance of the <see cref="RatingPollViewComponent" /> class.
		/// </summary>
		/// <param name="proxy">Unity View Proxy.</param>
		/// <param name="resourceName">View resource name.</param>
		public RatingPollViewComponent(UnityViewProxy proxy, string resourceName) : base(proxy)
		{
			this.LoadAsset(resourceName);
		}

		/// <summary>
		/// Get the user input response if any.
		/// </summary>
		/// <returns>user input text.</returns>
		public string ReviewText()
		{
			// Null from the dialogue, or no dialogue, becomes an empty string so callers can rely
			// on IsNullOrEmpty.
			if (dialogue != null && dialogue.Feedback != null)
			{
				return dialogue.Feedback;
			}

			return string.Empty;
		}

		/// <summary>
		/// Gets the selection input value.
		/// </summary>
		/// <returns>The click response.</returns>
		public string Answer()
		{
			if (dialogue != null && dialogue.EMailAddress != null)
			{
				return dialogue.EMailAddress;
			}

			return string.Empty;
		}

		/// <summary>
		/// Call for disposing all resources.
		/// </summary>
		public override void Dispose()
		{
			this.dialogue = null;
			base.Dispose();
		}

		/// <summary>
		/// Opens the view.
		/// </summary>
		protected override void OnLoadComplete()
		{
			this.DisplayElement.Content.Load(this.Facade);
			this.DisplayElement.SelectCompatibleManager(true);
			this.DisplayElement.SetActiveInSelf(true);

			// The dialogue is created hidden and then put on its closed page, so the poll starts
			// with no confirm page shown.
			this.dialogue = this.DisplayElement.GetComponentInWindowGameObject<DialogueRatingPollBase>(false) as DialogueRatingPollBase;
			this.dialogue.ShowWindowPoll();
		}

		/// <summary>
		/// Resets the poll dialog.
		/// </summary>
		public void ResetVisualDimensions()
		{
			if (this.dialogue != null)
			{
				this.dialogue.ShowWindowPoll();
			}
		}

		/// <summary>
		/// Button star1 selected.
		/// </summary>
		public void ButtonStar01Selected()
		{
			// Open Confirm page.
			if (this.dialogue != null)
			{
				this.dialogue.ShowWindowFeedbackNegative();
			}
		}

		/// <summary>
		/// Button star5 selected.
		/// </summary>
		public void ButtonStar05Selected()
		{
			// Open Confirm page.
			if (this.dialogue != null)
			{
				this.dialogue.ShowWindowFeedbackNeutral();
			}
		}
	}
}
