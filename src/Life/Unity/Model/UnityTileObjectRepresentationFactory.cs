/*
 * Builds Unity scene objects and thumbnail textures for tile objects through chained asset bundle
 * loads on a UnityResourceManager. Object creation runs Create, then LoadDisplayObjectData, then
 * HandleLoadDisplayAssets: it fetches and parses the JSON descriptions, then the chosen level's
 * prefab and sprite objects, and finally clones fresh instances and hands them to the caller's
 * callback. Thumbnails follow the same shape through LoadThumbnailData, HandleLoadThumbnails and
 * HandleLoadThumbnailAssets, carried by a cancellable job that the caller gets back. Each stage
 * skips its load and continues directly when everything it needs is already in the static caches,
 * which all calls share and nothing here clears. An optional asset mapping, set through
 * SetAssetMapping, renames asset ids before their paths are built.
 */
using Common.Linq;
using System;
using System.Collections.Generic;
using Common.Serialization;
using Life.Model;
using Life.Unity.Model.Graphic;
using Life.Unity.Common.Resource;
using UnityEngine;
using System.IO;
using Life.Unity.Utility;

namespace Life.Unity.Model
{
	public static class UnityTileObjectRepresentationFactory
	{
		/// <summary>
		/// The JSON reader shared by both description loads; it turns each description TextAsset
		/// into a TileObjectAsset.
		/// </summary>
		private static readonly JsonHandler json = new JsonHandler(null);

        /// <summary>
        /// The parent of every finished tile object instance; because it is static readonly, it is
        /// created in the scene when the class is first used.
        /// </summary>
        private static readonly GameObject containerGameObject = new GameObject("TileObjectContainer");
		
		/// <summary>
		/// Parsed descriptions by asset id; object creation keys them by the mapped id and
		/// thumbnails by the raw id, so a renamed asset is cached under each.
		/// </summary>
		private static Dictionary<string, TileObjectAsset> descriptionsCache = new Dictionary<string, TileObjectAsset>();
		
		/// <summary>
		/// Loaded templates: level prefabs sit under their full Gfx/TileObject path and sprite
		/// objects under their bare file name; HandleLoadDisplayAssets only clones these entries.
		/// </summary>
		private static Dictionary<string, GameObject> gameObjectsCache = new Dictionary<string, GameObject>();
		
		/// <summary>
		/// Thumbnail textures keyed by their Gfx/TileObject path plus file name.
		/// </summary>
		private static Dictionary<string, Texture2D> thumbnailsCache = new Dictionary<string, Texture2D>();
		
		/// <summary>
		/// The description bundle path is the asset id followed by the resource manager's
		/// AssetBundleSuffix, e.g. id "tree" with suffix "x" gives "Gfx/TileObject/tree.x".
		/// </summary>
		private static string descriptionPath = "Gfx/TileObject/{0}.{1}";
		
		/// <summary>
		/// Used for prefabs, sprites and thumbnails, formatted with a single asset or file name.
		/// </summary>
		private static string assetPath = "Gfx/TileObject/{0}";

        /// <summary>
        /// An inactive holder for cached prefab clones, created lazily on the first prefab load.
        /// </summary>
        private static GameObject gameObjectsCacheObject;
		
		/// <summary>
		/// Holds the state of one object-creation request and is passed as the first callback
		/// argument through each load stage; Items, Assets, Levels and Descriptions are parallel by
		/// index.
		/// </summary>
		private class LoadJob
		{
			public TileObjectItem[] Items;
			
			public string[] Assets;
			
			public ushort[] Levels;
			
			public TileObjectLevelAsset[] Descriptions;

			public LoadCallback<GameObject> Callback;

			/// <summary>
			/// These are handed back unchanged as the second argument of Callback.
			/// </summary>
			public object[] Arguments;

			public UnityResourceManager ResourceManager;
		}
		
		/// <summary>
		/// Holds the state of one thumbnail request; the caller keeps it as an IViewLoadJob to poll
		/// or cancel while loads run.
		/// </summary>
		private class ThumbnailLoadJob : IViewLoadJob
		{
			public TileObjectDefinition[] Definitions;
			
			public TileObjectLevelAsset[] Descriptions;
			
			public UnityResourceManager ResourceManager;
			
			/// <summary>
			/// Maps each thumbnail path to its texture; the keys are fixed before loading and the
			/// values are filled from thumbnailsCache.
			/// </summary>
			public Dictionary<string, Texture2D> Assets;
			
			private bool executing;			
			
			private bool canceled;			
			
			private LoadCallback<Texture2D> callback;
			
			private object[] callbackArguments;
			
			/// <summary>
			/// A job starts as executing and not canceled, because CreateThumbnails begins loading
			/// as soon as it builds the job.
			/// </summary>
			internal ThumbnailLoadJob(LoadCallback<Texture2D> callback, object[] callbackArguments)
			{
				this.callback = callback;
				this.callbackArguments = callbackArguments;
				this.executing = true;
				this.canceled = false;
			}
			
			public bool Executing
			{
				get
				{
					return this.executing;
				}
				
				private set
				{
					this.executing = value;
				}
			}
			
			/// <summary>
			/// This becomes true after completion or after Cancel.
			/// </summary>
			public bool IsDone
			{
				get { return !this.executing; }
			}

			public bool IsCancelled
			{
				get
				{
					return this.canceled;
				}
				
				private set
				{
					this.canceled = value;
				}
			}
			
			/// <summary>
			/// After Cancel nothing is reported, so a canceled job never calls back even when its
			/// loads finish.
			/// </summary>
			public void HandleComplete(Dictionary<string, Texture2D> assets)
			{
				if (!this.IsCancelled)
				{
					this.Executing = false;
					this.callback(assets, this.callbackArguments);
				}
			}
			
			/// <summary>
			/// Only marks the job; loads already requested still run and fill the shared caches,
			/// and HandleComplete then drops the result.
			/// </summary>
			public void Cancel()
			{
				this.Executing = false;
				this.IsCancelled = true;
			}
		}
		
		/// <summary>
		/// Creates the tile object display object from item.
		/// </summary>
		public static void Create(TileObjectItem[] items, LoadCallback<GameObject> callback, object[] callbackArguments, UnityResourceManager resourceManager)
        {
            // Collects each item's asset id and level in item order, so index i of both arrays
            // belongs to items[i].
            List<string> assets = new List<string>();
            List<ushort> levels = new List<ushort>();

            foreach (TileObjectItem item in items)
            {
                assets.Add(item.Definition.TileObjectAssetId);
                levels.Add(item.Definition.Level);
            }

            Create(items, assets.ToArray(), levels.ToArray(), callback, callbackArguments, resourceManager);
        }

        /// <summary>
        /// The assets array needs one entry per item, because later stages index Items, Assets and
        /// Levels together.
        /// </summary>
        public static void Create(TileObjectItem[] items, string[] assets, ushort[] levels, LoadCallback<GameObject> callback, object[] callbackArguments, UnityResourceManager resourceManager) 
		{
            int i;

            // Maps the ids in place, so the caller's array holds mapped ids after this call, and
            // all later cache keys and paths use them.
            for (i = 0; i < assets.Length; i++)
            {
                assets[i] = Map(assets[i]);
            }

            LoadJob loadJob = new LoadJob()
            {
                Items = items,
                Assets = assets,
                Levels = levels,
                Callback = callback,
                Arguments = callbackArguments,
                ResourceManager = resourceManager                
            };

            Create(loadJob);
		}
		
		/// <summary>
		/// Loads the description of the tile object.
		/// </summary>
		private static void Create(LoadJob loadJob)
		{
			// These two lists stay parallel: entry k of each names the same asset, and the load
			// callback relies on that.
			List<string> pendingAssets = new List<string>();
			List<string> pendingDescriptionPaths = new List<string>();
				
			for (int i = 0; i < loadJob.Assets.Length; i++)
			{
				// Duplicate assets in one job are requested once, since the resource manager takes each
				// path only once.
				if (false == descriptionsCache.ContainsKey(loadJob.Assets[i]) && 
				    false == pendingAssets.Contains(loadJob.Assets[i]))
				{
					pendingAssets.Add(loadJob.Assets[i]);
					pendingDescriptionPaths.Add(string.Format(descriptionPath, loadJob.Assets[i], 
                                                              loadJob.ResourceManager.AssetBundleSuffix));
				}
			}

            if (0 < pendingAssets.Count)
            {
                // Requests only uncached descriptions; the job and the requested names travel as
                // callback arguments because the lambda runs after the load completes.
                loadJob.ResourceManager.Unity3dAssetBundleFileLoad<TextAsset>(pendingDescriptionPaths.ToArray(), 
                                                          (assets, args) =>
                {
                    TileObjectAsset asset = null;

                    LoadJob handleLoadJob = args[0] as LoadJob;
                    string[] names = args[1] as string[];
                    handleLoadJob.Descriptions = new Life.Unity.Model.Graphic.TileObjectLevelAsset[handleLoadJob.Items.Length];

                    int j = 0;
                    // Pairs the j-th loaded text with the j-th requested name, which relies on the
                    // loader returning results in request order. The cache check skips names
                    // another job has already added, since Add would throw on a duplicate.
                    foreach (TextAsset representation in assets.Values)
                    {
                        if (false == descriptionsCache.ContainsKey(names[j]))
                        {
                            asset = json.Deserialize<TileObjectAsset>(representation.text, null);
                            descriptionsCache.Add(names[j], asset);
                        }
                        j++;
                    }

                    // Perform this job after resource has been downloaded!
                    LoadDisplayObjectData(handleLoadJob);
                }, new object[] { loadJob, pendingAssets.ToArray() }, true);
            }
			else
			{
				// When every description is cached, the chain continues synchronously, so the
				// caller's callback can run before Create returns.
				LoadDisplayObjectData(loadJob);
			}
		}
		
		private static void LoadDisplayObjectData(LoadJob loadJob)
		{
			// Descriptions is rebuilt here on both paths, with index i matching Items[i].
			loadJob.Descriptions = new TileObjectLevelAsset[loadJob.Items.Length];
			List<string> pendingAssets = new List<string>();
			
			for (int i = 0; i < loadJob.Assets.Length; i++)
			{
				TileObjectAsset asset = descriptionsCache[loadJob.Assets[i]];
				// Takes the first entry, in LevelAssets' order, whose key is at most the item's
				// level; with entries enumerated as 5, 3, 1, a level-4 item gets entry 3, so the
				// result depends on that order.
				KeyValuePair<int, TileObjectLevelAsset> level = asset.LevelAssets.First(l => loadJob.Levels[i] >= l.Key);
				loadJob.Descriptions[i] = level.Value;
				string assetPath = string.Format(UnityTileObjectRepresentationFactory.assetPath, level.Value.Asset);

				// Requests each prefab at most once per job and never one that is already cached.
				if (false == pendingAssets.Contains(assetPath) && 
				    false == gameObjectsCache.ContainsKey(assetPath))
				{
					pendingAssets.Add(assetPath);
				}

				foreach (TileObjectSprite sprite in level.Value.Sprites)
				{
					// A sprite path starting with ".\" is loaded from its relative path with those
					// two characters dropped; any other path is reduced to its file name under
					// Gfx/TileObject.
					if (sprite.SourcePath.StartsWith(@".\"))
					{
						string spriteAssetPath = sprite.SourcePath.Remove(0, 2);
						
						if (false == pendingAssets.Contains(spriteAssetPath) && 
						    false == gameObjectsCache.ContainsKey(spriteAssetPath))
						{
							pendingAssets.Add(spriteAssetPath);
						}
					}
					else
					{
						string spriteAssetPath = string.Format(UnityTileObjectRepresentationFactory.assetPath, 
                                         Path.GetFileName(sprite.SourcePath));
						
						if (false == pendingAssets.Contains(spriteAssetPath) && 
						    false == gameObjectsCache.ContainsKey(spriteAssetPath))
						{
							pendingAssets.Add(spriteAssetPath);
						}
					}
				}
			}
			
            if (0 < pendingAssets.Count)
            {
                loadJob.ResourceManager.Unity3dAssetBundleFileLoad<GameObject>(pendingAssets.ToArray(),
                                                          (assets, args) =>
                                                         {
                                                             LoadJob handleLoadJob = args[0] as LoadJob;

                                                             // Walks every item's description, not just the
                                                             // requested ones; the cache checks skip anything
                                                             // that earlier jobs or earlier items already stored.
                                                             for (int i = 0; i < handleLoadJob.Descriptions.Length; i++)
                                                             {
                                                                 TileObjectLevelAsset description = handleLoadJob.Descriptions[i];
                                                                 string assetPath = string.Format(UnityTileObjectRepresentationFactory.assetPath,
                                                                                                description.Asset);

                                                                 if (false == gameObjectsCache.ContainsKey(assetPath))
                                                                 {										
                                                                     // The holder is inactive and placed at y = 10000, so
                                                                     // cached clones stay hidden.
                                                                     if (null == gameObjectsCacheObject)
                                                                     {
                                                                         gameObjectsCacheObject = new GameObject("GameObjectCache");
                                                                         gameObjectsCacheObject.transform.position = Vector3.up * 10000;
                                                                         gameObjectsCacheObject.SetActive(false);
                                                                     }

                                                                     // The cache stores a clone of the prefab under the
                                                                     // holder, not the loaded asset itself.
                                                                     GameObject gameObject = GameObject.Instantiate(assets[assetPath]) as GameObject;
                                                                     (gameObject).Init();
                                                                     gameObject.transform.parent = gameObjectsCacheObject.transform;
                                                                     gameObjectsCache.Add(assetPath, gameObject);
                                                                 }

                                                                 foreach (TileObjectSprite sprite in description.Sprites)
                                                                 {
                                                                     string spriteName = Path.GetFileName(sprite.SourcePath);
                                                                     // Finds the loaded sprite by the first key that
                                                                     // contains its file name, which covers both path
                                                                     // forms built above.
                                                                     KeyValuePair<string, GameObject> pair = assets.First(a => a.Key.Contains(spriteName));

                                                                     GameObject gameObject = pair.Value;

                                                                     // Sprites are cached under the bare file name that
                                                                     // HandleLoadDisplayAssets looks up; the loaded
                                                                     // object itself is deactivated rather than cloned.
                                                                     if (false == gameObjectsCache.ContainsKey(spriteName))
                                                                     {
                                                                         gameObject.SetActive(false);
                                                                         gameObjectsCache.Add(spriteName, gameObject);
                                                                     }
                                                                 }
                                                             }

                                                             HandleLoadDisplayAssets(handleLoadJob);
                                                         }, new object[] { loadJob }, false);
            }
			else
			{
				HandleLoadDisplayAssets(loadJob);
			}
		}
		
		/// <summary>
		/// Clones one prefab per item from gameObjectsCache and layers that item's sprite clones
		/// under it; every prefab and sprite must already be cached, since the lookups use the
		/// indexer.
		/// </summary>
		private static void HandleLoadDisplayAssets(LoadJob loadJob)
		{
			Dictionary<string, GameObject> assets = new Dictionary<string, GameObject>();
			
			// Create object here.
			
			for (int i = 0; i < loadJob.Descriptions.Length; i++)
			{
				TileObjectLevelAsset description = loadJob.Descriptions[i];
				string assetPath = string.Format(UnityTileObjectRepresentationFactory.assetPath, description.Asset);
				// A further item with the same asset gets its instance under the path and its index.
				GameObject instance = GameObject.Instantiate(gameObjectsCache[assetPath]) as GameObject;
				instance.SetActive(true);
				// For example, two items at indexes 0 and 2 with prefab "Oak" get the keys
				// "Gfx/TileObject/Oak" and "Gfx/TileObject/Oak#2".
				assets.Add(assets.ContainsKey(assetPath) ? assetPath + "#" + i : assetPath, instance);
				LifeViewMonoBehaviour.TileObjectDisplayObjectBase graphic = instance.FindComponent<LifeViewMonoBehaviour.TileObjectDisplayObjectBase>(true);

				// The display component receives the item and its chosen level description.
				graphic.Item = loadJob.Items[i];
				graphic.GraphicLibrary = loadJob.Descriptions[i];
				
                // Sprite k of n, counting from 1, gets z = -k/(n+1), so three sprites sit at
                // -0.25, -0.5 and -0.75, all within (-1, 0) and each one further along negative z
                // than the one before.
                float index = 1;
                foreach (TileObjectSprite sprite in description.Sprites)
				{
                    string spriteName = Path.GetFileName(sprite.SourcePath);
					GameObject spriteInstance = GameObject.Instantiate(gameObjectsCache[spriteName]) as GameObject;
					// Activated explicitly because sprite templates are cached deactivated.
					spriteInstance.SetActive(true);
					spriteInstance.transform.parent = graphic.transform;

                    spriteInstance.transform.localPosition = new Vector3(sprite.GetPosition().X, sprite.GetPosition().Y, 
                                                                            ((0 - index) / (description.Sprites.Length + 1)));
                    index++;
				}
				
				instance.transform.parent = containerGameObject.transform;
			}
			
			// The callback gets instances keyed by asset path (a repeated asset by path and index), not
			// in item order.
			loadJob.Callback(assets, loadJob.Arguments);
		}
		
		/// <summary>
		/// Creates the thumbnail for the entity.
		/// </summary>
		public static IViewLoadJob CreateThumbnails(TileObjectDefinition[] items, LoadCallback<Texture2D> callback, object[] callbackArguments, UnityResourceManager resourceManager)
		{
			// The job is returned even when the thumbnails finish within this call, in which case
			// it is already done.
			ThumbnailLoadJob thumbnailLoadJob = new ThumbnailLoadJob(callback, callbackArguments);
			thumbnailLoadJob.Definitions = items;
			thumbnailLoadJob.ResourceManager = resourceManager;
			
			LoadThumbnailData(thumbnailLoadJob);
			
			return thumbnailLoadJob;
		}
		
		private static void LoadThumbnailData(ThumbnailLoadJob loadJob)
		{
			// Only definitions whose descriptions are not yet cached are fetched, one per asset id, since
			// the resource manager takes each path only once. The cache check uses the raw asset id,
			// while the path uses the mapped id.
			TileObjectDefinition[] descriptions = 
				loadJob.Definitions.Where(tileObjectDefinition => false == descriptionsCache.ContainsKey(tileObjectDefinition.TileObjectAssetId))
					.GroupBy(tileObjectDefinition => tileObjectDefinition.TileObjectAssetId).Select(group => group.First()).ToArray();
			
			List<string> pendingAssets = new List<string>();
			
			foreach (TileObjectDefinition tileObjectDefinition in descriptions)
			{
				// Null definitions and empty ids are left out of the request.
				if (null == tileObjectDefinition || string.IsNullOrEmpty(tileObjectDefinition.TileObjectAssetId))
				{
					continue;
				}
				
				pendingAssets.Add(string.Format(UnityTileObjectRepresentationFactory.descriptionPath, Map(tileObjectDefinition.TileObjectAssetId), 
                                                loadJob.ResourceManager.AssetBundleSuffix));
				
			}
			
			// The load is skipped only when every definition's description is already cached.
			if (0 < descriptions.Length)
			{
                loadJob.ResourceManager.Unity3dAssetBundleFileLoad<TextAsset>(pendingAssets.ToArray(),
                                                          (assets, args) =>
                                                          {
                                                              TileObjectAsset asset = null;

                                                              ThumbnailLoadJob handleLoadJob = args[0] as ThumbnailLoadJob;
                                                              TileObjectDefinition[] definitions = args[1] as TileObjectDefinition[];
                                                              handleLoadJob.Descriptions = new TileObjectLevelAsset[handleLoadJob.Definitions.Length];

                                                              int j = 0;
                                                              // j advances only on non-null results and pairs each
                                                              // one with definitions[j], so results are matched to
                                                              // the filtered definitions by order.
                                                              foreach (KeyValuePair<string, TextAsset> pair in assets)
                                                              {
                                                                  if (null == pair.Value)
                                                                  {
                                                                      continue;
                                                                  }

                                                                  // Cached under the raw asset id, which
                                                                  // HandleLoadThumbnails looks up.
                                                                  if (false == descriptionsCache.ContainsKey(definitions[j].TileObjectAssetId))
                                                                  {
                                                                      asset = json.Deserialize<TileObjectAsset>(pair.Value.text, null);
                                                                      descriptionsCache.Add(definitions[j].TileObjectAssetId, asset);
                                                                  }
                                                                  j++;
                                                              }

                                                              HandleLoadThumbnails(handleLoadJob);
                                                          }, new object[] { loadJob, descriptions }, true);
            }
			else
			{
				HandleLoadThumbnails(loadJob);
			}
		}
		
		/// <summary>
		/// Finds each definition's thumbnail path, requests only uncached textures, and records
		/// every path as a result key.
		/// </summary>
		private static void HandleLoadThumbnails(ThumbnailLoadJob loadJob)
		{
			loadJob.Assets = new Dictionary<string, Texture2D>(loadJob.Definitions.Length);
			List<string> pendingAssets = new List<string>(loadJob.Definitions.Length);
			
			foreach (TileObjectDefinition tileObjectDefinition in loadJob.Definitions)
			{
				TileObjectAsset asset = descriptionsCache[tileObjectDefinition.TileObjectAssetId];
				// Uses the same level choice as object creation: the first LevelAssets entry whose
				// key is at most the level.
				KeyValuePair<int, TileObjectLevelAsset> level = asset.LevelAssets.First(l => tileObjectDefinition.Level >= l.Key);
				// Keeps only the thumbnail's file name, e.g. "icons/oak.png" gives
				// "Gfx/TileObject/oak.png".
				string assetPath = string.Format(UnityTileObjectRepresentationFactory.assetPath, Path.GetFileName(level.Value.Thumbnail));
				
				if (false == thumbnailsCache.ContainsKey(assetPath) &&
				    false == pendingAssets.Contains(assetPath))
				{
					pendingAssets.Add(assetPath);
				}
				
				// Definitions that share a thumbnail share its entry; the null placeholder is filled
				// once the texture is cached.
				loadJob.Assets[assetPath] = null;
			}
			
			if (0 < pendingAssets.Count)
			{
                loadJob.ResourceManager.Unity3dAssetBundleFileLoad<Texture2D>(pendingAssets.ToArray(),
                                                          (assets, args) =>
                                                          {
                                                              ThumbnailLoadJob handleLoadJob = args[0] as ThumbnailLoadJob;

                                                              foreach (KeyValuePair<string, Texture2D> pair in assets)
                                                              {
                                                                  // An entry already present, for example from another
                                                                  // job, is kept, because Add would otherwise throw.
                                                                  if (false == thumbnailsCache.ContainsKey(pair.Key))
                                                                  {
                                                                      thumbnailsCache.Add(pair.Key, pair.Value);
                                                                  }
                                                              }

                                                              HandleLoadThumbnailAssets(handleLoadJob);
                                                          }, new object[] { loadJob }, true);
            }
			else
			{
				HandleLoadThumbnailAssets(loadJob);
			}
		}
		
		/// <summary>
		/// Fills every placeholder from the cache; the keys are copied to an array first, because
		/// assigning values while enumerating Keys would invalidate the enumerator.
		/// </summary>
		private static void HandleLoadThumbnailAssets(ThumbnailLoadJob loadJob)
		{
			foreach (string key in loadJob.Assets.Keys.ToArray())
			{
				loadJob.Assets[key] = thumbnailsCache[key];
			}
			
			loadJob.HandleComplete(loadJob.Assets);
		}
		
		/// <summary>
		/// Returns the mapped id when a mapping exists and contains the id, otherwise the id
		/// unchanged; with mapping {"a": "b"}, "a" becomes "b" and "c" stays "c".
		/// </summary>
		private static string Map(string asset)
		{
			if (null != mapping && mapping.ContainsKey(asset))
            {
				asset = mapping[asset];
            }
			
			return asset;
		}
		
		/// <summary>
		/// This stays null until SetAssetMapping is called, and Map treats null as no mapping.
		/// </summary>
		private static Dictionary<string, string> mapping;
		
		/// <summary>
		/// Stores the given dictionary itself and replaces any earlier mapping; later edits to it
		/// affect subsequent Map calls, and passing null turns mapping off.
		/// </summary>
		public static void SetAssetMapping(Dictionary<string, string> mapping)
		{
			UnityTileObjectRepresentationFactory.mapping = mapping;
		}
	}
}
