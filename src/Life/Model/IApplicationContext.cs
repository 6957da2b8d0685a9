/*
 * Abstracts the platform services the game needs: operating system, persistent data path, package
 * name and label, locale, version, advertiser and unique ids, native logging, and opening the
 * market with a referrer.
 */
using System;
namespace Life.Model
{
	using Common.Maintain;
	using Logger = global::Common.Maintain.Logger;
	using System.Reflection;

	[Obfuscation (Exclude = true)]
	public interface IApplicationContext
	{
		OperatingSystemDerivat OperatingSystem { get; }

		String GetPersistentDataPath ();

		String GetPackageName ();

		String GetApplicationLabel ();

		String GetLocale (String defaultLocale);

		VersionInfo GetVersion ();

		String GetAdvertiserId ();

		String GetUniqueId ();

		void DoNativeLog (String message, Logger.Level level, DateTime timeStamp);

		void OpenMarket (String referrer);
	}
}
