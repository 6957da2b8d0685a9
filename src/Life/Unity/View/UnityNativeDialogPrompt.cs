/*
 * Shows a native text-input prompt and reports either the entered text or a cancellation through
 * one callback. Show subscribes to the static prompt events before opening the dialog. Whichever
 * of finish or cancel arrives first detaches both handlers, so later events are ignored.
 */
namespace Life.Unity.View
{
	using System;
	using UnityEngine;

	public sealed class UnityNativeDialogPrompt : IDisposable
	{
		private readonly string title;

		private readonly string message;

		private readonly string emptyFieldHint;

		private readonly string placeHolder;

		private readonly string buttonPositive;

		private readonly string buttonNegative;

		private readonly bool autoComplete;

		private readonly int maxLength;

		private Action<bool, string> callback;

		/// <summary>
		/// Uses a default maxLength of 256.
		/// </summary>
		public UnityNativeDialogPrompt(string title, string message, string emptyFieldHint, string placeHolder, string buttonPositive, string buttonNegative, bool autoComplete, Action<bool, string> callback)
			: this(256, title, message, emptyFieldHint, placeHolder, buttonPositive, buttonNegative, autoComplete, callback)
		{}

		public UnityNativeDialogPrompt(int maxLength, string title, string message, string emptyFieldHint, string placeHolder, string buttonPositive, string buttonNegative, bool autoComplete, Action<bool, string> callback)
		{
			// Zero or negative lengths are rejected with ArgumentException.
			if (0 >= maxLength) {
				throw new ArgumentException("Maximale Zeichenlänge muss größer als Null sein. Ansonsten sind keine Eingaben möglich.");
			}

			this.title = title;
			this.message = message;
			this.emptyFieldHint = emptyFieldHint;
			this.placeHolder = placeHolder;
			this.buttonPositive = buttonPositive;
			this.buttonNegative = buttonNegative;
			this.autoComplete = autoComplete;
			this.maxLength = maxLength;
			this.callback = callback;
		}

		public void Dispose()
		{
			this.callback = null;
		}

		public void Show()
		{
			// These are static events, so they stay attached until one of the handlers below
			// removes them.
			Prime31.EtceteraAndroidManager.promptFinishedWithTextEvent += this.OnPromptFinished;
			Prime31.EtceteraAndroidManager.promptCancelledEvent += this.OnPromptCancelled;
			Prime31.EtceteraAndroid.showAlertPrompt(this.title, this.message, this.emptyFieldHint, this.placeHolder,
												    this.buttonPositive, this.buttonNegative);
		}

		/// <summary>
		/// Reports success with the entered text. When Dispose has cleared the callback, the
		/// handlers stay attached.
		/// </summary>
		private void OnPromptFinished(string input)
		{
			if (null != callback) {
				Prime31.EtceteraAndroidManager.promptFinishedWithTextEvent -= this.OnPromptFinished;
				Prime31.EtceteraAndroidManager.promptCancelledEvent -= this.OnPromptCancelled;
				callback(true, input);
			}
		}

		/// <summary>
		/// Always detaches both handlers, then reports false with null text if a callback is still
		/// set.
		/// </summary>
		private void OnPromptCancelled()
		{
			Prime31.EtceteraAndroidManager.promptFinishedWithTextEvent -= this.OnPromptFinished;
			Prime31.EtceteraAndroidManager.promptCancelledEvent -= this.OnPromptCancelled;
			if (null != callback) {
				callback(false, null);
			}
		}
	}
}
