/*
 * Builds the core managers at startup from text assets under the Resources folder: an MVC handler
 * with a fatal-log appender, a definition manager filled from JSON assets, an i18n manager fed
 * with binary assets, and a transaction manager keyed by numeric asset names. Each factory is
 * independent and returns a new instance; none caches its result.
 */
using System;
using System.Collections.Generic;
using Common.I18n;
using Common.Maintain.Logger;
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Life.Unity.Common.Maintain;
using Life.Unity.Common.Mvc;
using UnityEngine;
using Common.Exceptions;
using Common.Linq;
namespace Life.Unity.Application
{
	public static class UnityBootstrap
	{
		public static MvcHandler CreateMvcHandler(UpdateHandler updater)
		{
			UnityView view = new UnityView(updater);
			MvcHandler handler = new MvcHandler(null, view, null);
			List<IAppender> listener = new List<IAppender>();
			// The appender takes the handler, so registration has to follow the handler's
			// creation.
			listener.Add(new UnityFatalAppender(handler));
			Log.RegisterAppenders(listener.ToArray());
			return handler;
		}
		public static DefinitionManager CreateDefinitionManager(uint bootSeed)
		{
			string path = "Config/JSON";
			UnityEngine.Object[] resources = UnityEngine.Resources.LoadAll(path, typeof(TextAsset));
			// Only this loader fails on an empty folder; the i18n and transaction loaders accept
			// zero assets.
			if (resources.Length == 0)
			{
				throw new NotFoundException(string.Format("No configuration files found in {0}!", path));
			}
			DefinitionManager result = new DefinitionManager(bootSeed);
			Dictionary<string, string> files = new Dictionary<string, string>();
			foreach (TextAsset asset in resources)
			{
				// Dictionary.Add throws ArgumentException if two assets under the path share a
				// name, for example the same file name in two subfolders.
				files.Add(asset.name, asset.text);
			}
			JsonMapper.A(result, files);
			return result;
		}
		public static I18nManager CreateI18nManager()
		{
			string path = "Config/I18N";
			UnityEngine.Object[] resources = UnityEngine.Resources.LoadAll(path, typeof(TextAsset));
			I18nBinaryLoader i18nBinaryLoader = new I18nBinaryLoader();
			foreach (TextAsset asset in resources)
			{
				i18nBinaryLoader.Add(asset.name, asset.bytes);
			}
			I18nManager manager = new I18nManager(new II18nResourceSetLoader[]
			{
				i18nBinaryLoader
			});
			return manager;
		}
		public static TransactionManager CreateTransactionManager()
		{
			Dictionary<long, string> files = new Dictionary<long, string>();
			UnityEngine.Object[] resources = UnityEngine.Resources.LoadAll("Config/Transaction", typeof(TextAsset));
            // Names must parse as long, or long.Parse throws FormatException; assets are added in
            // ascending numeric order, and names such as "01" and "1" collide on key 1, so Add
            // throws.
            foreach (TextAsset asset in resources.OfType<TextAsset>().OrderBy(UnityBootstrap.GetDefinitionName))
			{
				files.Add(long.Parse(asset.name), asset.text);
			}
			TransactionManager manager = new TransactionManager();
			manager.Set("Config/Transaction", files);
			return manager;
		}
        private static long GetDefinitionName(TextAsset value) {
            return long.Parse(value.name);
        }
	}

	public class NotFoundException : Exception
	{
		public NotFoundException(string message) : base(message) { }
	}
}
