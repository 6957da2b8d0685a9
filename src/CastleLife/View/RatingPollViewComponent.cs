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
			this.A(resourceName);
		}

		/// <summary>
		/// Get the user input response if any.
		/// </summary>
		/// <returns>user input text.</returns>
		public string ReviewText()
		{
			// Null from the dialogue, or no dialogue, becomes an empty string so callers can rely
			// on IsNullOrEmpty.
			if (dialogue != null && dialogue.ReviewInput() != null)
			{
				return dialogue.ReviewInput();
			}

			return string.Empty;
		}

		/// <summary>
		/// Gets the selection input value.
		/// </summary>
		/// <returns>The click response.</returns>
		public string Answer()
		{
			if (dialogue != null && dialogue.SelectionAnswer() != null)
			{
				return dialogue.SelectionAnswer();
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
		protected override void A()
		{
			this.b().B().A(this.Facade);
			this.b().C(true);
			this.b().B(true);

			// The dialogue is created hidden and then put on its closed page, so the poll starts
			// with no confirm page shown.
			this.dialogue = this.b().A<DialogueRatingPollBase>(false) as DialogueRatingPollBase;
			this.dialogue.ClosePage();
		}

		/// <summary>
		/// Resets the poll dialog.
		/// </summary>
		public void ResetVisualDimensions()
		{
			if (this.dialogue != null)
			{
				this.dialogue.ClosePage();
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
				this.dialogue.OpenConfirmPageType01();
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
				this.dialogue.OpenConfirmPageType02();
			}
		}
	}
}
