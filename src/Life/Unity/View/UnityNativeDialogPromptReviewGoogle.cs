/*
 * Asks for a store review through EtceteraAndroid.askForReview, passing the hours between prompts
 * set at construction. Show attaches a remind-me-later handler that detaches itself when fired.
 * Dispose also detaches it and ignores a NullReferenceException from the static event.
 */
namespace Life.Unity.View
{
	using System;
	using global::Common.Maintain;
	using global::Common.Serialization;
	using UnityEngine;

	public sealed class UnityNativeDialogPromptReviewGoogle : IUnityNativeDialogPromptReview
	{
		private readonly int hoursBetweenPrompts;

		public UnityNativeDialogPromptReviewGoogle(int hoursBetweenPrompts)
		{
			this.hoursBetweenPrompts = hoursBetweenPrompts;
		}

		public void Dispose()
		{
			try {
				Prime31.EtceteraAndroidManager.askForReviewRemindMeLaterEvent -= this.OnRemindMeLater;
			} catch (NullReferenceException nullReferenceException) {}
		}

		public void Show(string title, string message)
		{
			#pragma warning disable
			Prime31.EtceteraAndroidManager.askForReviewRemindMeLaterEvent += this.OnRemindMeLater;
			// The title and message come from the caller; the interval is the one fixed in the
			// constructor.
			Prime31.EtceteraAndroid.askForReview(0, 0, this.hoursBetweenPrompts, title, message, false);
			#pragma warning restore
		}

		private void OnRemindMeLater()
		{
			Prime31.EtceteraAndroidManager.askForReviewRemindMeLaterEvent -= this.OnRemindMeLater;
		}
	}
}
