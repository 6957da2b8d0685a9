/*
 * Gives an application context that queries nothing. It always reports Android, uses Unity's
 * persistentDataPath for both sources, and returns constant names and ids. Because language and
 * country are empty, GetLocale always returns its default, and OpenMarket only logs.
 */
namespace Life.Unity.Application
{
	using System;
	using System.Reflection;
	using Life.Model;
	using UnityEngine;

	[Obfuscation(Exclude = true)]
	internal class UnityDefaultContext : UnityApplicationContextBase, IApplicationContext
	{
		public UnityDefaultContext()
		{
		}

		public OperatingSystemDerivat OperatingSystem {
			get { return (OperatingSystemDerivat.Android); }
		}

		protected override string GetPersistentDataPath(bool @internal)
		{
			#pragma warning disable
			return UnityEngine.Application.persistentDataPath;
			#pragma warning restore
		}

		public string GetPackageName()
		{
			return string.Empty;
		}

		public string GetApplicationLabel()
		{
			return "Life Is Feudal";
		}

		protected override string GetLanguage()
		{
			return string.Empty;
		}

		protected override string GetCountry()
		{
			return string.Empty;
		}

		public string GetAdvertiserId()
		{
			return UnityEngine.SystemInfo.deviceUniqueIdentifier;
		}

		public void OpenMarket(string referrer)
		{
			global::Log.Info("UnityDefaultContext_Stub OpenMarket Called from !!!", referrer);
		}
	}
}
