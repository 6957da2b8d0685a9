/*
 * A opens the native email composer on Android and returns true; on any other platform it does
 * nothing and returns false.
 */
namespace Life.Unity.View
{
	using System;
	using UnityEngine;

	public sealed class UnityNativeMailComposer : IDisposable
	{
		public UnityNativeMailComposer()
		{}

		public void Dispose()
		{}

		public bool A(string address, string subject, string text, bool attachCatLog)
		{
			if (UnityEngine.Application.platform == RuntimePlatform.Android) {
				#pragma warning disable
				Prime31.EtceteraAndroid.showEmailComposer(address, subject, text, attachCatLog);
				#pragma warning restore
				return true;
			}
			return false;
		}
	}
}
