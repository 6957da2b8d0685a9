/*
 * Satisfies IUnityNativeDialogPromptReview without doing anything: the constructor stores the app
 * id and the interval, and Show and Dispose have no effect.
 */
namespace Life.Unity.View
{
	using UnityEngine;

	public sealed class UnityNativeDialogPromptReviewApple : IUnityNativeDialogPromptReview
	{
		private readonly string iTunesAppId;
		private readonly int hoursBetweenPrompts;

		public UnityNativeDialogPromptReviewApple(string iTunesAppId, int hoursBetweenPrompts)
		{
			this.iTunesAppId = iTunesAppId;
			this.hoursBetweenPrompts = hoursBetweenPrompts;
		}

		public void Dispose()
		{}

		public void Show(string title, string message)
		{
		}

		private void HandleReview()
		{}
	}
}
