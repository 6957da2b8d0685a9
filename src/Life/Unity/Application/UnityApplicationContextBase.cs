/*
 * Provides the platform-independent half of the application context. Subclasses supply the
 * persistent path, language and country, and this class caches and persists the values derived
 * from them. The persistent data path and the unique id are held in static fields and mirrored in
 * PlayerPrefs, so all instances share them and later launches reuse them.
 */
namespace Life.Unity.Application
{
	using System;
	using System.Globalization;
	using System.Runtime.InteropServices;
	using System.Text;
	using global::Common.Exceptions;
	using global::Common.Maintain;
	using global::Common.Serialization;
	using global::Common.Utility;
	using Life.Model;
	using UnityEngine;
	using json = global::Common.Serialization;
	using Logger = global::Common.Maintain.Logger;

	[System.Reflection.Obfuscation(Exclude = true)]
	internal abstract class UnityApplicationContextBase
	{
		private const string preferenceKeyUniqueId = "_applicationUniqueId";
		private const string preferenceKeyPersistentDataPathCache = "_applicationPersistentDataPath";

		private static readonly JsonHandler json = new JsonHandler();
		private static string uniqueId = null;
		private static string persistentDataPath = null;


		/// <summary>
		/// Persisted as JSON under "_applicationPersistentDataPath", with the short keys "s" for
		/// the source and "p" for the path.
		/// </summary>
		private sealed class PersistentDataPathCache
		{
			public enum Source
			{
				Unknown  = 0,
				Internal = 1,
				External = 2
			}

			[json.Property("s")]
			public int    PathSource;

			[json.Property("p")]
			public string PathString;
		}

		protected abstract string GetPersistentDataPath(bool @internal);

		protected abstract string GetLanguage();

		protected abstract string GetCountry();

		protected UnityApplicationContextBase()
		{
		}

		/// <summary>
		/// Lookup order is the static field, then the PlayerPrefs record, then a fresh query that
		/// tries external storage before internal. A stored path is queried again from its recorded
		/// source and replaced when the platform now reports a different non-empty path; Unknown
		/// counts as external there. InvalidConfigurationException is thrown only when nothing was
		/// stored and both sources give nothing. iOS skips the cache entirely.
		/// </summary>
		public string GetPersistentDataPath()
		{
			if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer) {
				return GetPersistentDataPath(false);
			}

			if (string.IsNullOrEmpty(persistentDataPath)) {
				PersistentDataPathCache cache;
				try {
					var cacheString = UnityEngine.PlayerPrefs.GetString("_applicationPersistentDataPath");
					cache = json.Deserialize<PersistentDataPathCache>(cacheString);
				} catch {
					cache = new PersistentDataPathCache();
				}

				if (false == string.IsNullOrEmpty(cache.PathString)) {
					try {
						var testPath = GetPersistentDataPath((int)PersistentDataPathCache.Source.Internal == cache.PathSource);
						if ((false == string.IsNullOrEmpty(testPath)) && (0 != string.Compare(testPath, cache.PathString))) {// stupid Android check
							cache.PathString = testPath; // the path needs to be updated
						}
					} catch {}
				} else {
					try {
						cache.PathString = GetPersistentDataPath(false);
						cache.PathSource = (int)PersistentDataPathCache.Source.External;

						if (string.IsNullOrEmpty(cache.PathString)) {
							cache.PathString = GetPersistentDataPath(true);
							cache.PathSource = (int)PersistentDataPathCache.Source.Internal;
						}
					} catch {}

					if (string.IsNullOrEmpty(cache.PathString)) {
						throw new InvalidConfigurationException("persistent data path");
					}
				}

				persistentDataPath = cache.PathString;

				// Saving is best effort; if it fails, the path still stays in the static field for
				// this process.
				try {
					string handle = json.Serialize(cache);
					UnityEngine.PlayerPrefs.SetString("_applicationPersistentDataPath", handle);
					UnityEngine.PlayerPrefs.Save();
				} catch {}
			}

			return persistentDataPath;
		}

		/// <summary>
		/// Example: "en" and "US" give "en_US"; an empty language or country returns defaultLocale.
		/// </summary>
		public string GetLocale(string defaultLocale)
		{
			var language = this.GetLanguage();
			var country = this.GetCountry();

			if (string.IsNullOrEmpty(language) || string.IsNullOrEmpty(country)) {
				return defaultLocale;
			} else if (language.Length > 3) {// weird Android fix
				return language;
			} else {
				return string.Format("{0}_{1}", language, country);
			}
		}

		/// <summary>
		/// Fixed fallback version; the name suffix depends on Rest.UseRelease.
		/// </summary>
		public virtual VersionInfo GetVersion()
		{
			return new VersionInfo {
				Code = 190,
				Hash = string.Empty,
				Name = "1.3.8-" + (Rest.UseRelease ? "release" : "debug")
			};
		}

		/// <summary>
		/// The first id stored in PlayerPrefs wins over later device ids. If any PlayerPrefs call
		/// throws, the device identifier is returned directly.
		/// </summary>
		public string GetUniqueId()
		{
			try {
				if (string.IsNullOrEmpty(uniqueId)) {
					uniqueId = UnityEngine.PlayerPrefs.GetString("_applicationUniqueId");
					if (string.IsNullOrEmpty(uniqueId)) {
						uniqueId = UnityEngine.SystemInfo.deviceUniqueIdentifier;
						UnityEngine.PlayerPrefs.SetString("_applicationUniqueId", uniqueId);
						UnityEngine.PlayerPrefs.Save();
					}
				}
				return uniqueId;
			} catch {}

			return (UnityEngine.SystemInfo.deviceUniqueIdentifier);
		}

		public virtual void DoNativeLog(string message, Logger.Level level, DateTime timeStamp)
		{
			// Prefixes the message with the timestamp as day.month.year and 24-hour time,
			// formatted with the invariant culture.
			string tMessage = string.Format(CultureInfo.InvariantCulture, "{0:dd.MM.yyyy HH:mm:ss} {1}", timeStamp, message);
			if (level >= Logger.Level.Error) {
				Debug.LogError(tMessage);
			} else if (level >= Logger.Level.Warn) {
				Debug.LogWarning(tMessage);
			} else {
				Debug.Log(tMessage);
			}
		}
	}
}
