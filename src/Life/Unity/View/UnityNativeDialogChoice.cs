/*
 * Shows a native dialog with up to three labelled buttons through NativeUtilsAndroid and reports
 * which one was pressed. Show subscribes to the static NativeUtilsAndroidManager events only when
 * a callback exists, then opens the dialog. The first click or cancel unsubscribes both handlers.
 * Because the events are static, every open dialog receives every click.
 */
namespace Life.Unity.View
{
	using System;
	using UnityEngine;

	public sealed class UnityNativeDialogChoice : IDisposable
	{
		public enum Button
		{
			Positive = 0,
			Negative = 1,
			Neutral  = 2
		}

		private readonly string title;

		private readonly string message;

		private readonly bool cancelable;

		private readonly string buttonPositive;

		private readonly string buttonNegative;

		private readonly string buttonNeutral;

		private Action<Button> callback;

		/// <summary>
		/// Buttons that are not given are passed on as empty strings.
		/// </summary>
		public UnityNativeDialogChoice(string title, string message, bool cancelable, string buttonPositive, Action<Button> callback)
			: this(title, message, cancelable, buttonPositive, string.Empty, string.Empty, callback)
		{}

		public UnityNativeDialogChoice(string title, string message, bool cancelable, string buttonPositive, string buttonNegative, Action<Button> callback)
			: this(title, message, cancelable, buttonPositive, buttonNegative, string.Empty, callback)
		{}

		public UnityNativeDialogChoice(string title, string message, bool cancelable, string buttonPositive, string buttonNegative, string buttonNeutral, Action<Button> callback)
		{
			this.title = title;
			this.message = message;
			this.cancelable = cancelable;
			this.buttonPositive = buttonPositive;
			this.buttonNegative = buttonNegative;
			this.buttonNeutral = buttonNeutral;
			this.callback = callback;
		}

		public void Dispose()
		{
			this.callback = null;
		}

		public void Show()
		{
			if (null != this.callback) {
				NativeUtilsAndroidManager.promptButtonClickedEvent += this.OnButtonClicked;
				NativeUtilsAndroidManager.promptCancelledEvent += this.OnCancelled;
			}
			NativeUtilsAndroid.A(this.title, this.message, this.cancelable,
								 this.buttonPositive, this.buttonNegative, this.buttonNeutral);
		}

		public void A() { this.Show(); }

		/// <summary>
		/// The pressed label is matched against the stored labels, positive first, so identical
		/// labels resolve to Positive. Any label matching neither becomes Neutral. Example: with
		/// the labels "OK" and "Cancel", a click on "Later" gives Neutral.
		/// </summary>
		private void OnButtonClicked(string promptButton)
		{
			if (null != this.callback) {
				NativeUtilsAndroidManager.promptButtonClickedEvent -= this.OnButtonClicked;
				NativeUtilsAndroidManager.promptCancelledEvent -= this.OnCancelled;

				if (string.Equals(promptButton, this.buttonPositive)) {
					callback(Button.Positive);
				} else if (string.Equals(promptButton, this.buttonNegative)) {
					callback(Button.Negative);
				} else {
					callback(Button.Neutral);
				}
			}
		}

		/// <summary>
		/// A cancel only detaches the handlers; the callback is never invoked for it.
		/// </summary>
		private void OnCancelled()
		{
			// Late Handler
			NativeUtilsAndroidManager.promptButtonClickedEvent -= this.OnButtonClicked;
			NativeUtilsAndroidManager.promptCancelledEvent -= this.OnCancelled;
		}
	}
}
