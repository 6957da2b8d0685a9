/*
 * Shows a one-button native alert and runs the callback once when it is clicked. Show subscribes
 * to the static alertButtonClickedEvent; the handler unsubscribes and then invokes the callback.
 * After Dispose clears the callback, a click does nothing and the handler stays subscribed.
 */
namespace Life.Unity.View
{
	using System;
	using UnityEngine;

	public sealed class UnityNativeDialogAlert : IDisposable
	{
		private readonly string title;

		private readonly string message;

		private readonly string button;

		private Action callback;

		public UnityNativeDialogAlert(string title, string message, string button, Action callback)
		{
			this.title = title;
			this.message = message;
			this.button = button;
			this.callback = callback;
		}

		public void Dispose()
		{
			this.callback = null;
		}

		public void Show()
		{
			#pragma warning disable
			Prime31.EtceteraAndroidManager.alertButtonClickedEvent += this.OnAlertButtonClicked;
			Prime31.EtceteraAndroid.showAlert(this.title, this.message, this.button);
			#pragma warning restore
		}

		private void OnAlertButtonClicked(string pressedButton)
		{
			if (null != this.callback) {
				Prime31.EtceteraAndroidManager.alertButtonClickedEvent -= this.OnAlertButtonClicked;
				this.callback();
			}
		}
	}
}
