/*
 * Loads resources from local asset bundles through a loader whose jobs are queued on a worker
 * pool, and keeps a per-path reference count that decides when bundles are unloaded. Loads given a
 * callback complete through Unity3dAssetBundleFileLoaded, which counts one reference per returned
 * file and hands the typed results, keyed by the caller's path, to the callback. Loads without a
 * callback do no counting. UnReferenceResource lowers counts, and ClearRemovedResource then
 * unloads each bundle whose count has reached zero.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Common.Resource;
using Common.Worker;
using Life.Unity.Common.Resource;
using Life.Unity.Utility;
using UnityEngine;

namespace Life.Unity.Model
{
	public sealed class UnityResourceManager
	{
		private readonly UnityLocalAssetBundleLoader localAssetBundleLoader;

		private readonly IWorkerPool workerPool;

		/// <summary>
		/// Keyed by the hash of the caller's path. Slot 0 holds the hash of the bundle path passed
		/// to UnloadBundle, and slot 1 holds the reference count, set to null once the bundle has
		/// been unloaded.
		/// </summary>
		private readonly Dictionary<int, int?[]> referenceCounter = new Dictionary<int, int?[]>();

		public string AssetBundleSuffix { get; set; }

		public string AudioAssetBundleSuffix { get; set; }

		public UnityResourceManager(UnityLocalAssetBundleLoader localAssetBundleLoader, IWorkerPool workerPool)
		{
			this.workerPool = workerPool;
			this.localAssetBundleLoader = localAssetBundleLoader;
		}

		public IResourceLoaderJob Unity3dAssetBundleFileLoad<T>(string resourceFilePath, bool needsCache = true) where T : UnityEngine.Object
		{
			return Unity3dAssetBundleFileLoad<T>(new string[1]
			{
				resourceFilePath
			}, null, null, needsCache);
		}

		public IResourceLoaderJob Unity3dAssetBundleFileLoad<T>(string resourceFilePath, LoadCallback<T> callback, bool needsCache = true) where T : UnityEngine.Object
		{
			return Unity3dAssetBundleFileLoad<T>(new string[1]
			{
				resourceFilePath
			}, callback, null, needsCache);
		}

		public IResourceLoaderJob Unity3dAssetBundleFileLoad<T>(string resourceFilePath, LoadCallback<T> callback, object[] externalArgs, bool needsCache = true) where T : UnityEngine.Object
		{
			return Unity3dAssetBundleFileLoad(new string[1]
			{
				resourceFilePath
			}, callback, externalArgs, needsCache);
		}

		/// <summary>
		/// The suffix is chosen by T: AudioClip takes AudioAssetBundleSuffix; GameObject, Texture2D
		/// and Material take AssetBundleSuffix; any other type takes none. For example, "ui/icon"
		/// loaded as Texture2D with a suffix of ".bundle" is requested as "ui/icon.bundle".
		/// </summary>
		public IResourceLoaderJob Unity3dAssetBundleFileLoad<T>(string[] resourceFilePath, LoadCallback<T> callback, object[] externalArgs, bool needsCache = true) where T : UnityEngine.Object
		{
			string extForAssetBundleFile = string.Empty;
			if (typeof(T).Equals(typeof(AudioClip)))
			{
				extForAssetBundleFile = AudioAssetBundleSuffix;
			}
			else if (typeof(T).Equals(typeof(GameObject)) || typeof(T).Equals(typeof(Texture2D)) || typeof(T).Equals(typeof(Material)))
			{
				extForAssetBundleFile = AssetBundleSuffix;
			}
			Dictionary<string, string> originalPaths = new Dictionary<string, string>();
			foreach (string path in resourceFilePath)
			{
				string key = path + extForAssetBundleFile;
				// originalPaths maps each suffixed path back to the caller's path so results and
				// counters use the unsuffixed name; a duplicate path makes Add throw
				// ArgumentException.
				originalPaths.Add(key, path);
			}
			string[] bundlePaths = new string[originalPaths.Count];
			originalPaths.Keys.CopyTo(bundlePaths, 0);
			IResourceLoaderJob resourceLoaderJob;
			if (callback != null)
			{
				// Unity3dAssetBundleFileLoaded unpacks this array by index, so the order callback,
				// externalArgs, originalPaths, needsCache must be kept.
				resourceLoaderJob = localAssetBundleLoader.Load(bundlePaths, Unity3dAssetBundleFileLoaded<T>, new object[4]
				{
					callback,
					externalArgs,
					originalPaths,
					needsCache
				});
			}
			else
			{
				resourceLoaderJob = localAssetBundleLoader.Load(bundlePaths);
			}
			// The job is queued here and also returned, so callers can track it without enqueuing
			// it themselves.
			workerPool.Enqueue(resourceLoaderJob);
			return resourceLoaderJob;
		}

		public IResourceLoaderJob Unity3dAssetBundleFileLoadWithoutSuffix<T>(string resourceFilePath, LoadCallback<T> callback, bool needsCache = true) where T : UnityEngine.Object
		{
			return Unity3dAssetBundleFileLoadWithoutSuffix<T>(new string[1]
			{
				resourceFilePath
			}, callback, null, needsCache);
		}

		/// <summary>
		/// Paths are passed unchanged; the null in slot 2 makes the completion handler map each
		/// returned key to itself.
		/// </summary>
		public IResourceLoaderJob Unity3dAssetBundleFileLoadWithoutSuffix<T>(string[] resourceFilePath, LoadCallback<T> callback, object[] externalArgs, bool needsCache = true) where T : UnityEngine.Object
		{
			IResourceLoaderJob resourceLoaderJob;
			if (callback != null)
			{
				resourceLoaderJob = localAssetBundleLoader.Load(resourceFilePath, Unity3dAssetBundleFileLoaded<T>, new object[4]
				{
					callback,
					externalArgs,
					null,
					needsCache
				});
			}
			else
			{
				resourceLoaderJob = localAssetBundleLoader.Load(resourceFilePath);
			}
			workerPool.Enqueue(resourceLoaderJob);
			return resourceLoaderJob;
		}

		public void UnReferenceResource(string path)
		{
			UnReferenceResource(new string[1]
			{
				path
			});
		}

		/// <summary>
		/// Only positive counts are lowered, so counts never go below zero. Unknown paths and
		/// unloaded entries are ignored. The path must be the caller's path without a suffix,
		/// because that is what the counter key hashes.
		/// </summary>
		public void UnReferenceResource(IEnumerable<string> paths)
		{
			foreach (string path in paths)
			{
				int hashCode = path.GetHashCode();
				if (referenceCounter.ContainsKey(hashCode) && referenceCounter[hashCode][1].HasValue && referenceCounter[hashCode][1].Value > 0)
				{
					referenceCounter[hashCode][1]--;
				}
			}
		}

		/// <summary>
		/// Changing item.Value[1] inside the loop is allowed because it edits the array, not the
		/// dictionary. Entries stay after unloading; a later load of the same path restarts the
		/// count at 1.
		/// </summary>
		public void ClearRemovedResource()
		{
			foreach (KeyValuePair<int, int?[]> item in referenceCounter)
			{
				if (item.Value[1].HasValue && item.Value[1] == 0)
				{
					localAssetBundleLoader.UnloadBundle(item.Value[0].Value);
					item.Value[1] = null;
				}
			}
		}

		/// <summary>
		/// Each returned file adds one reference: a new entry starts at 1, an unloaded entry
		/// restarts at 1, and otherwise the count is incremented. Loading "a" twice and then
		/// calling UnReferenceResource("a") once leaves a count of 1, so ClearRemovedResource keeps
		/// that bundle.
		/// </summary>
		private void Unity3dAssetBundleFileLoaded<T>(Dictionary<string, object> files, object[] args) where T : UnityEngine.Object
		{
			LoadCallback<T> callback = (LoadCallback<T>)args[0];
			object[] externalArgs = args[1] as object[];
			Dictionary<string, string> originalPaths = args[2] as Dictionary<string, string>;
			bool needsCache = (bool)args[3];
			if (originalPaths == null)
			{
				originalPaths = new Dictionary<string, string>();
				foreach (string key in files.Keys)
				{
					originalPaths.Add(key, key);
				}
			}
			Dictionary<string, T> loadedResources = new Dictionary<string, T>();
			foreach (KeyValuePair<string, object> file in files)
			{
				string bundlePath = file.Key;
				// Throws KeyNotFoundException if the loader returns a key that was not requested.
				string originalPath = originalPaths[file.Key];
				int hashCode = originalPath.GetHashCode();
				T loaded;
				// For GameObject with needsCache, the callback gets an initialised scene instance
				// instead of the loaded asset itself.
				if (needsCache && typeof(GameObject).Equals(typeof(T)))
				{
					loaded = UnityEngine.Object.Instantiate((T)file.Value);
					UnityGameObjectHelper.Init(loaded as GameObject);
				}
				else
				{
					loaded = file.Value as T;
				}
				loadedResources.Add(originalPath, loaded);
				if (!referenceCounter.ContainsKey(hashCode))
				{
					referenceCounter.Add(hashCode, new Nullable<int>[2]
					{
						new Nullable<int>(bundlePath.GetHashCode()),
						new Nullable<int>(1)
					});
				}
				else if (referenceCounter[hashCode][1].HasValue)
				{
					referenceCounter[hashCode][1]++;
				}
				else
				{
					referenceCounter[hashCode][1] = 1;
				}
			}
			// The callback runs only after every counter has been updated.
			callback(loadedResources, externalArgs);
		}

		/// <summary>
		/// Throws ArgumentException for any type other than the five listed; calls to it compile
		/// away unless DEBUG is defined.
		/// </summary>
		[Conditional("DEBUG")]
		private void ValidateResourceType(Type resourceType)
		{
			bool isSupported = resourceType == typeof(Texture2D) || resourceType == typeof(TextAsset) || resourceType == typeof(GameObject) || resourceType == typeof(AudioClip) || resourceType == typeof(Material);
			if (!isSupported)
			{
				throw new ArgumentException(string.Format("カスタムリソースの扱い方が実装されていません。\n当メソッドを拡張するか、リソースと同じ方法で扱えるようにしてください。\n[指定された型] {0}", resourceType));
			}
		}
	}
}
