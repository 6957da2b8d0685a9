/*
 * Binds the UI sprites and labels under given root objects to shared atlas and font instances
 * loaded from asset bundles, one job at a time. Load queues a job and starts a chain of steps when
 * the queue was empty. HandleJob loads atlases and OnAtlassesLoaded wires sprites to them.
 * HandleFontInstances and OnFontsLoaded load fonts and wire labels to them.
 * HandleMissingAtlasInstances and OnMissingAtlassesLoaded load font atlases that are still absent,
 * and HandleUILoadComplete finishes the job and starts the next queued one. Loaded atlases and
 * fonts are cached by path and parented under one shared container object, so later jobs reuse
 * them.
 */
using System;
using System.Collections.Generic;
using Common;
using Common.Linq;
using Common.Resource;
using Life.Unity.Common.Resource;
using Life.Unity.Utility;
using UnityEngine;

namespace Life.Unity.Model
{
    public sealed class UnityUIBuilder
    {
        public delegate void UILoadCallback(GameObject o, params object[] args);

        public delegate void UIResourcesLoadCallback(GameObject[] o, params object[] args);

        /// <summary>
        /// Font atlas names are cut at the first occurrence of this character to get the bundle
        /// name; for example, "Shop@A" becomes "Shop".
        /// </summary>
        private readonly char qualitySuffixStart = '@';
        /// <summary>
        /// The font and atlas caches are keyed by the full path (AssetNamePath plus name) and live
        /// as long as the builder; this class adds entries but never removes them.
        /// </summary>
        private readonly Dictionary<string, UIFont> uiFontInstances = new Dictionary<string, UIFont>();
        private readonly Dictionary<string, UIAtlas> uiAtlasInstances = new Dictionary<string, UIAtlas>();
        private readonly Dictionary<string, UIFont> uiDynamicFontInstances = new Dictionary<string, UIFont>();
        /// <summary>
        /// Queue of pending jobs. The head is the job being processed, and each job stays in the
        /// list until HandleUILoadComplete removes it.
        /// </summary>
        private readonly List<LoadJob> loadJobs = new List<LoadJob>();
        private readonly UnityResourceManager resourceManager;
        /// <summary>
        /// Static, so it is created once when the class is first used; every loaded atlas and font
        /// object is reparented under it.
        /// </summary>
        private static readonly GameObject containerGameObject = new GameObject("UIInstances");
        /// <summary>
        /// Prefix added to every atlas and font name; the result is both the bundle path passed to
        /// the resource manager and the cache key.
        /// </summary>
        public readonly string AssetNamePath = "Prefabs/UI/Atlases/";
        private static UnityUIBuilder staticBuilder;

        private UnityUIBuilder(UnityResourceManager resourceManager)
        {
            this.resourceManager = resourceManager;
        }

        /// <summary>
        /// Wraps the single root in an array, so the callback receives a one-element array.
        /// </summary>
        public LoadJob Load(GameObject gameObject, UIResourcesLoadCallback callback, object[] args = null)
        {
            return Load(new [] { gameObject }, callback, args);
        }

        /// <summary>
        /// Jobs run strictly one after another: this method starts only a job that finds the queue
        /// empty, and later jobs wait for HandleUILoadComplete. When every needed atlas and font is
        /// already cached, each step calls the next directly, so the callback then runs before this
        /// method returns.
        /// </summary>
        public LoadJob Load(GameObject[] gameObject, UIResourcesLoadCallback callback, object[] args = null)
        {
            LoadJob job = new LoadJob(gameObject, callback, args);
            loadJobs.Add(job);
            if (loadJobs.Count == 1)
            {
                HandleJob(job);
            }

            return job;
        }

        /// <summary>
        /// Returns one shared builder; once it exists, the resourceManager passed on later calls is
        /// ignored.
        /// </summary>
        public static UnityUIBuilder Create(UnityResourceManager resourceManager)
        {
            if (staticBuilder == null)
            {
                staticBuilder = new UnityUIBuilder(resourceManager);
            }

            return staticBuilder;
        }

        private void HandleJob(LoadJob job)
        {
            // Atlas names come from each sprite's UISpriteDescription and from the
            // UIFontDescription of each bitmap-font label's font. Each group gives one entry per
            // distinct name; for example, sprite atlas "Shop" becomes "Prefabs/UI/Atlases/Shop".
            // Only uncached names are requested. If none are missing, the next step is called with
            // an empty result so the chain continues the same way.
            string[] atlasNames = 
                job.UISprites
                .GroupBy(sprite => sprite.FindComponent<UISpriteDescription>(true).AtlasName)
                .Select(grouping => grouping.Key)
                .Concat(job.UILabels
                    .Where(label => null != label.bitmapFont)
                    .GroupBy(label => label.bitmapFont.FindComponent<UIFontDescription>(true).AtlasName)
                    .Select(grouping => grouping.Key)).ToArray();
            for (int i = atlasNames.Length - 1; i >= 0; i--)
            {
                atlasNames[i] = AssetNamePath + atlasNames[i];
            }

            IEnumerable<string> newAtlases = atlasNames.Where(name => !uiAtlasInstances.ContainsKey(name));
            if (newAtlases.Any())
            {
                resourceManager.Unity3dAssetBundleFileLoad<GameObject>(newAtlases.ToArray(), OnAtlassesLoaded, new object[] { job }, true);
            }
            else
            {
                OnAtlassesLoaded(new Dictionary<string, GameObject>(), new object[] { job });
            }
        }

        private void OnAtlassesLoaded(Dictionary<string, GameObject> resources, object[] args)
        {
            LoadJob job = args[0] as LoadJob;

            // Each new atlas is moved under the shared container and cached under the path key it
            // was requested with.
            foreach (KeyValuePair<string, GameObject> resource in resources)
            {
                resource.Value.transform.parent = containerGameObject.transform;
                uiAtlasInstances.Add(resource.Key, resource.Value.FindComponent<UIAtlas>(true));
            }

            // Every sprite in the job must carry a UISpriteDescription. Its atlas is in the cache
            // by now, because it was either cached before or just loaded. The description
            // component is destroyed once applied.
            foreach (UISprite uiSprite in job.UISprites)
            {
                UISpriteDescription description = uiSprite.FindComponent<UISpriteDescription>(true);
                uiSprite.atlas = uiAtlasInstances[AssetNamePath + description.AtlasName];
                uiSprite.spriteName = description.SpriteName;
                UnityEngine.Object.Destroy(description);
            }

            // Fonts come after atlases because non-dynamic fonts look up their atlas in the cache
            // filled above.
            HandleFontInstances(job);
        }

        private void HandleFontInstances(LoadJob job)
        {
            // Font bundle names come from each label's current bitmap font name, with one entry
            // per distinct name, and get the same path prefix.
            string[] uiFontAtlasNames =
                job.UILabels
                    .Where(label => null != label.bitmapFont)
                    .GroupBy(label => label.bitmapFont.name)
                    .Select(grouping => grouping.Key).ToArray();
            for (int i = uiFontAtlasNames.Length - 1; i >= 0; i--)
            {
                uiFontAtlasNames[i] = AssetNamePath + uiFontAtlasNames[i];
            }

            IEnumerable<string> newFonts = uiFontAtlasNames.Where(name => !uiFontInstances.ContainsKey(name));
            if (0 < newFonts.Count())
            {
                resourceManager.Unity3dAssetBundleFileLoad<GameObject>(newFonts.ToArray(), OnFontsLoaded, new object[] { job }, true);
            }
            else
            {
                OnFontsLoaded(new Dictionary<string, GameObject>(), new object[] { job });
            }
        }

        private void OnFontsLoaded(Dictionary<string, GameObject> resources, object[] args)
        {
            LoadJob job = args[0] as LoadJob;

            foreach (KeyValuePair<string, GameObject> resource in resources)
            {
                UIFont uiFont = resource.Value.FindComponent<UIFont>(true);

                resource.Value.transform.parent = containerGameObject.transform;

                uiFontInstances.Add(resource.Key, uiFont);

                // Non-dynamic fonts take their atlas and sprite name from their UIFontDescription;
                // HandleJob requested that atlas, so this lookup relies on it being cached.
                if (!uiFont.isDynamic)
                {
                    UIFontDescription uiFontDescription = uiFont.FindComponent<UIFontDescription>(true);

                    uiFont.atlas = uiAtlasInstances[AssetNamePath + uiFontDescription.AtlasName];
                    uiFont.spriteName = uiFontDescription.SpriteName;
                }
            }

            // Each label is pointed at the cached font instance, so labels with the same font name
            // share one UIFont.
            foreach (UILabel uiLabel in job.UILabels.Where(label => null != label.bitmapFont))
            {
                uiLabel.bitmapFont = uiFontInstances[AssetNamePath + uiLabel.bitmapFont.name];
            }

            HandleMissingAtlasInstances(job);
        }

        private void HandleMissingAtlasInstances(LoadJob job)
        {
            List<string> atlasNames = new List<string>();

            // Scans every cached non-dynamic font, not only this job's fonts. It strips the suffix
            // from each font's atlas name to find the bundle that atlas comes from.
            IEnumerable<string> fontAtlasNames = uiFontInstances
                .Where(pair => !pair.Value.isDynamic)
                .GroupBy(pair => pair.Value.atlas.name)
                .Select(grouping => grouping.Key.Substring(0, grouping.Key.IndexOf(qualitySuffixStart)));

            foreach (string atlasName in fontAtlasNames)
            {
                if (!uiAtlasInstances.ContainsKey(AssetNamePath + atlasName))
                {
                    atlasNames.Add(AssetNamePath + atlasName);
                }
            }

            IEnumerable<string> missingAtlasNames = atlasNames.Where(name => !uiAtlasInstances.ContainsKey(name));
            if (0 < missingAtlasNames.Count())
            {
                resourceManager.Unity3dAssetBundleFileLoad<GameObject>(missingAtlasNames.ToArray(), OnMissingAtlassesLoaded, new object[] { job }, true);
            }
            else
            {
                OnMissingAtlassesLoaded(new Dictionary<string, GameObject>(), new object[] { job });
            }
        }

        private void OnMissingAtlassesLoaded(Dictionary<string, GameObject> resources, object[] args)
        {
            LoadJob job = args[0] as LoadJob;

            foreach (KeyValuePair<string, GameObject> resource in resources)
            {
                resource.Value.transform.parent = containerGameObject.transform;

                // An atlas that is already cached is left as it is; only a newly added atlas
                // triggers the relinking below.
                if (!uiAtlasInstances.ContainsKey(resource.Key))
                {
                    uiAtlasInstances.Add(resource.Key, resource.Value.FindComponent<UIAtlas>(true));

                    // This loop skips dynamic fonts, like the collection step above, since they
                    // have no atlas name to strip.
                    foreach (KeyValuePair<string, UIFont> pair in uiFontInstances.Where(pair => !pair.Value.isDynamic))
                    {
                        // Relinks every non-dynamic font to the cached atlas named by its current
                        // atlas name up to the suffix; for example, "Shop@A" maps to the
                        // "Prefabs/UI/Atlases/Shop" entry.
                        pair.Value.atlas = uiAtlasInstances[AssetNamePath + pair.Value.atlas.name.Substring(
                            0, pair.Value.atlas.name.IndexOf(qualitySuffixStart))];
                    }
                }
            }

            HandleUILoadComplete(job);
        }

        private void HandleUILoadComplete(LoadJob job)
        {
            // Runs only after all earlier steps, so every sprite and label already has its final
            // atlas or font when each root gets UnityUIHelper.MakePixelPerfect.
            foreach (GameObject gameObject in job.GameObject)
            {
                UnityUIHelper.MakePixelPerfect(gameObject.transform);
            }

            // The callback runs while this job is still queued. A Load made from inside the
            // callback therefore waits, and the check below starts it once this job is removed.
            job.LoadComplete();
            loadJobs.Remove(job);
            if (0 < loadJobs.Count)
            {
                HandleJob(loadJobs[0]);
            }
        }

        /// <summary>
        /// Per-request state: the roots, the callback with its arguments, and every UISprite and
        /// UILabel found recursively under the roots.
        /// </summary>
        public class LoadJob : IViewLoadJob
        {
            public GameObject[] GameObject { get; private set; }
            private UIResourcesLoadCallback _callback;
            private object[] CallbackArgs { get; set; }
            public IEnumerable<UISprite> UISprites { get; private set; }
            public IEnumerable<UILabel> UILabels { get; private set; }
            public bool IsLoading { get; private set; }
            public bool IsDone { get; private set; }
            public bool IsCancelled { get; private set; }

            public LoadJob(GameObject[] gameObject, UIResourcesLoadCallback callback, object[] args)
            {
                GameObject = gameObject;
                _callback = callback;
                CallbackArgs = args;
                // A single root keeps the found sequences as they are; with several roots, the
                // results are merged into lists.
                if (gameObject.Length == 1)
                {
                    UISprites = GameObject[0].FindComponentsRecursively<UISprite>(true);
                    UILabels = GameObject[0].FindComponentsRecursively<UILabel>(true);
                }
                else
                {
                    List<UISprite> sprites = new List<UISprite>();
                    List<UILabel> labels = new List<UILabel>();
                    foreach (GameObject o in gameObject)
                    {
                        sprites.AddRange(o.FindComponentsRecursively<UISprite>(true));
                        labels.AddRange(o.FindComponentsRecursively<UILabel>(true));
                    }
                    UISprites = sprites;
                    UILabels = labels;
                }

                IsLoading = true;
                IsDone = false;
            }

            /// <summary>
            /// Clears IsLoading but leaves IsDone false; only Cancel sets IsDone.
            /// </summary>
            public void LoadComplete()
            {
                IsLoading = false;
                if (_callback != null)
                {
                    _callback(GameObject, CallbackArgs);
                }
            }

            public void Cancel()
            {
                IsLoading = false;
                IsDone = true;
                IsCancelled = true;
            }
        }
    }
}
