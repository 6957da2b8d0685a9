/*
 * Creates, pools and removes in-game icons, either attached to a RootItem in the world or placed
 * as free UI icons, and reports clicks on them. Each public add call builds a LoadArgs request.
 * Persistent requests are registered per parent so a later removal can cancel them, and a request
 * whose parent has no display yet waits for the representation manager's callback. An asset is
 * loaded from an asset bundle once per cache entry, with requests that arrive meanwhile queued in
 * pendingLoadJobs; the built object then becomes a cache entry that is cloned or reused for each
 * icon. SetupIconObject activates the object, stores persistent icons per parent and schedules
 * timed teardown for one-shot icons, and RemoveFromCache returns objects to the pool.
 */
using System;
using System.Collections.Generic;
using Common.Math;
using Common.Resource;
using Common.Utility;
using Common.Linq;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Collision;
using Life.Unity.Controller;
using Life.Unity.Model;
using Life.Unity.Utility;
using Life.Unity.Common.Mvc;
using Life.Unity.View;
using UnityEngine;

namespace Life.Unity.View
{
    /// <summary>
    /// This class represents a component of the UnityIngameIconView.
    /// Its propose is to build and destroy ingame icons.
    /// </summary>
    public sealed class UnityIngameIconViewComponent
    {
        /// <summary>
        /// Occurs when an icon is tapped/clicked.
        /// </summary>
        public event EventHandler<IconSelectedEventArgs> OnIconSelected;
        /// <summary>
        /// Payload for OnIconSelected, filled in OnWindowElementInput from the matched icon.
        /// RootItemId holds the parent RootItem itself, and for UI icons both it and Id are null
        /// because the UI Icon constructor sets neither.
        /// </summary>
        public class IconSelectedEventArgs : EventArgs
        {
            public IconSelectedEventArgs(IDisplayObject parallaxObject, RootItem rootItemId, string id)
            {
                ParallaxObject = parallaxObject;
                RootItemId = rootItemId;
                Id = id;
            }
            public IDisplayObject ParallaxObject { get; private set; }
            public RootItem RootItemId { get; private set; }
            public string Id { get; private set; }
        }

        #region Internals
        /// <summary>
        /// A facade used by the UnityIconViewComponent to access other modules.
        /// </summary>
        readonly UnityViewProxy facade;
        /// <summary>
        /// The default scene.
        /// </summary>
        readonly IUnityScene defaultScene;
        /// <summary>
        /// The one-shot scene.
        /// </summary>
        readonly IUnityScene oneShotScene;
        /// <summary>
        /// Holds all window elements, which are listened to.
        /// </summary>
        UnityWindowElement[] windowElements;
        /// <summary>
        /// Holds references to all icons currently added.
        /// </summary>
        readonly List<Icon> icons = new List<Icon>();
        /// <summary>
        /// Holds icons mapped to their parent reference.
        /// </summary>
        readonly Dictionary<RootItem, List<Icon>> rootItemIcons = new Dictionary<RootItem, List<Icon>>();
        
        /// <summary>
        /// Holds arguments for loading icons mapped to their parent reference.
        /// </summary>
        readonly Dictionary<RootItem, List<LoadArgs>> loadArguments = new Dictionary<RootItem, List<LoadArgs>>();
        /// <summary>
        /// Initial capacity of each per-parent list created in AddLoadArgs; it only presizes the
        /// list and does not cap how many requests a parent can hold.
        /// </summary>
        readonly int loadArgumentsListStartSize = 5;
        /// <summary>
        /// Requests waiting for an asset that is still loading, keyed by asset name. The presence
        /// of a key means a load is already in flight, so LoadIcon queues further requests instead
        /// of starting a second bundle load, and OnIconsLoaded drains and removes the key.
        /// </summary>
        readonly Dictionary<string, List<LoadArgs>> pendingLoadJobs = new Dictionary<string, List<LoadArgs>>();

        /// <summary>
        /// Pool of icon objects per asset key. AddToCache seeds each list with the built asset
        /// object, GetIconObject either takes an entry out or clones one, and RemoveFromCache
        /// appends finished icons back so they can be reused.
        /// </summary>
        readonly Dictionary<string, List<GameObject>> cache = new Dictionary<string, List<GameObject>>();
        /// <summary>
        /// Maps each handed-out object's IIngameIcon component to the asset key it came from, so
        /// RemoveFromCache can return the object to the right pool list. Objects without that
        /// component are not tracked here and are destroyed on removal instead.
        /// </summary>
        readonly Dictionary<IIngameIcon, string> activeObjects = new Dictionary<IIngameIcon, string>();
        #endregion

        #region Constructor
        public UnityIngameIconViewComponent(IUnityModuleMediator mediator, IUnityScene scene, IUnityScene oneShotScene, UnityWindowElement[] windowElements)
        {
            facade = mediator.Facade;
            defaultScene = scene;
            this.oneShotScene = oneShotScene;
            this.windowElements = windowElements;

            // Every window element routes its input to OnWindowElementInput, which is how icon
            // taps are detected; the array must not be null.
            foreach (UnityWindowElement element in this.windowElements)
            {
                element.AddInputEventListener(OnWindowElementInput);
            }
        }
        #endregion

        #region Methods
        public void AddIcon(RootItem parent, string asset, string id, Vector3F offset, Vector3F alignment)
        {
            // Forwards with no custom data and empty label content.
            AddIcon(parent, asset, id, offset, alignment, null, string.Empty);
        }

        public void AddIcon(RootItem parent, string asset, string id, Vector3F offset, Vector3F alignment, ViewCustomDataSet data, string content)
        {
            // A persistent request: IsOneShot false means it is registered in loadArguments,
            // stored per parent once built, and follows the parent display's movement.
            LoadArgs loadArgs = new LoadArgs
            {
                IsOneShot = false,
                ParentItem = parent,
                Id = id,
                Data = data,
                Content = content,
                Offset = offset,
                Alignment = alignment,
                IsValid = true
            };

            AddIcon(asset, loadArgs);
        }

        public void AddOneShotIcon(RootItem parent, ViewCustomDataSet data, string asset, string id, Vector3F offset)
        {
            // One-shot variant with a fixed CenteredTopFront alignment; Content stays null, which
            // only matters for UI icons where it would be written into the label.
            LoadArgs loadArgs = new LoadArgs
            {
                IsOneShot = true,
                ParentItem = parent,
                Id = id,
                Data = data,
                Offset = offset,
                Alignment = IngameIconAlignment.CenteredTopFront,
                IsValid = true
            };

            AddIcon(asset, loadArgs);
        }

        public void AddOneShotIcon(RootItem parent, ViewCustomDataSet data, string asset, string id, Vector3F offset, Vector3F alignment)
        {
            LoadArgs loadArgs = new LoadArgs
            {
                IsOneShot = true,
                ParentItem = parent,
                Id = id,
                Data = data,
                Offset = offset,
                Alignment = alignment,
                IsValid = true
            };

            AddIcon(asset, loadArgs);
        }

        public void AddOneShotIcon(Vector3F offset, Vector3F alignment, string asset)
        {
            AddOneShotIcon(offset, alignment, asset, null, string.Empty);
        }

        public void AddOneShotIcon(Vector3F offset, Vector3F alignment, string asset, ViewCustomDataSet data, string content)
        {
            // No ParentItem is set, so the request takes the UI path: it loads at once and the
            // offset is used directly as the icon's parallax position.
            LoadArgs loadArgs = new LoadArgs
            {
                IsOneShot = true,
                Data = data,
                IsValid = true,
                Offset = offset,
                Alignment = alignment,
                Content = content
            };

            AddIcon(asset, loadArgs);
        }

        /// <summary>
        /// Removes an icon from an entity.
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="id">The id of the icon to remove.</param>
        public void RemoveIcon(RootItem parent, string id)
        {
            // A null parent is ignored, which also means UI icons, which have no parent, can never
            // be removed through this method.
            if (null != parent)
            {
                if (rootItemIcons.ContainsKey(parent))
                {
                    Icon icon = rootItemIcons[parent].FirstOrDefault((x) => { return x.IconId == id; });
                    if (icon != null)
                    {
                        // The sprite behaviour is told before the object is detached and pooled,
                        // while it is still active and parented.
                        var spriteBehavior = icon.Display.Object.GetComponent(typeof(ISpriteBehaviour)) as ISpriteBehaviour;
                        if (spriteBehavior != null)
                        {
                            spriteBehavior.OnRemoved();
                        }
                        icons.Remove(icon);
                        rootItemIcons[parent].Remove(icon);
                        icon.Detach();
                        // The object goes back into the pool (or is destroyed when it has no
                        // IIngameIcon), so the Icon wrapper must not be used after this.
                        RemoveFromCache(icon.Display.Object.gameObject);
                    }
                }

                // A still-pending request with this id is invalidated too, so a deferred or
                // in-flight load that completes later is skipped in LoadPositionalIcon instead of
                // re-creating the removed icon.
                LoadArgs loadArg = GetLoadArgs(parent, id);
                if (loadArg != null)
                {
                    loadArg.IsValid = false;
                    loadArguments[parent].Remove(loadArg);
                }
            }
        }

        /// <summary>
        /// Removes all icons from an entity.
        /// </summary>
        /// <param name="parent"></param>
        public void RemoveIcons(RootItem parent)
        {
            if (null != parent)
            {
                if (rootItemIcons.ContainsKey(parent))
                {
                    // Iterates backwards because each pass removes the current icon from the same
                    // list.
                    for (int i = rootItemIcons[parent].Count - 1; i >= 0; --i)
                    {
                        Icon icon = rootItemIcons[parent][i];
                        var spriteBehavior = icon.Display.Object.GetComponent(typeof(ISpriteBehaviour)) as ISpriteBehaviour;
                        if (spriteBehavior != null)
                        {
                            spriteBehavior.OnRemoved();
                        }
                        icons.Remove(icon);
                        rootItemIcons[parent].Remove(icon);
                        icon.Detach();
                        RemoveFromCache(icon.Display.Object.gameObject);
                    }

                    rootItemIcons.Remove(parent);
                }

                if (loadArguments.ContainsKey(parent))
                {
                    // Requests are flagged invalid before the list is cleared, because deferred
                    // representation callbacks and pending asset loads still hold references to
                    // them and would otherwise build the icons after removal.
                    foreach (LoadArgs load in loadArguments[parent])
                    {
                        load.IsValid = false;
                    }
                    loadArguments[parent].Clear();
                }
            }
        }

        /// <summary>
        /// Called when a parent gets a new display object: every icon of that parent, one-shot ones
        /// included, is rebound to it and immediately repositioned from the new display's position,
        /// scale and the icon's alignment.
        /// </summary>
        public void NotifyAttached(RootItem parent, IDisplayObject display)
        {
            foreach (Icon icon in icons.Where(i => i.ParentItem == parent))
            {
                icon.SetParent(display);
                icon.Display.ParallaxPosition = icon.Position;
            }
        }

        /// <summary>
        /// Adds an iconDummy to a WorldObject.
        /// </summary>
        /// <param name="asset"></param>
        /// <param name="loadArgs"></param>
        void AddIcon(string asset, LoadArgs loadArgs)
        {

            // Only persistent requests are tracked; one-shot requests cannot be cancelled by
            // RemoveIcon or RemoveIcons once submitted.
            if (!loadArgs.IsOneShot)
            {
                AddLoadArgs(loadArgs);
            }

            if(null == loadArgs.ParentItem)
            {
                LoadIcon(asset, loadArgs);
            }
            else if(!facade.RepresentationManager.HasDisplayObject(loadArgs.ParentItem) && !loadArgs.ParentItem.b())
            {
                Action<RootItem, IDisplayObject> action = (parent, display) => { LoadIcon(asset, loadArgs); };
                facade.RepresentationManager.AddCallbackToRepresentationAdd(loadArgs.ParentItem, action);
            }
            else
            {
                // This branch covers a parent that already has a display or for which b() is true;
                // LoadPositionalIcon decides whether an icon is actually created.
                LoadIcon(asset, loadArgs);
            }
        }

        void LoadIcon(string asset, LoadArgs loadArgs)
        {
            // A cached asset is built synchronously; otherwise the request is parked until
            // OnIconsLoaded runs.
            if (IsCached(asset))
            {
                if (null != loadArgs.ParentItem)
                {
                    LoadPositionalIcon(asset, loadArgs);
                }
                else
                {
                    LoadUIIcon(asset, loadArgs);
                }
            }
            else
            {
                if (!pendingLoadJobs.ContainsKey(asset))
                {
                    pendingLoadJobs.Add(asset, new List<LoadArgs>());
                    pendingLoadJobs[asset].Add(loadArgs);

                    // Only the first request for an asset starts the bundle load and records the
                    // job; its LoadArgs array is passed as callback data but OnIconsLoaded does
                    // not read it.
                    loadArgs.LoadJob = facade.ResourceManager.Unity3dAssetBundleFileLoad<GameObject>(new[] { asset }, OnIconsLoaded, new object[] { loadArgs }, true);
                }
                else
                {
                    pendingLoadJobs[asset].Add(loadArgs);
                }
            }
        }

        void OnIconsLoaded(Dictionary<string, GameObject> objs, object[] args)
        {
            foreach (KeyValuePair<string, GameObject> entry in objs)
            {
                GameObject obj = entry.Value;
                // The loaded object is deactivated because it becomes the cache entry that later
                // icons are cloned from or taken from, and should not appear in the scene itself.
                obj.SetActive(false);

                UnityUIBuilder.Create(facade.ResourceManager).Load(obj,
                                                                          (children, args2) =>
                                                                          {
                                                                              AddToCache(entry.Key, obj);
                                                                              // The queue is copied and its key removed before
                                                                              // processing, so any request made while these icons
                                                                              // are being set up sees the asset as cached and is
                                                                              // built directly instead of being queued on a list
                                                                              // that is no longer drained.
                                                                              List<LoadArgs> jobs = pendingLoadJobs[entry.Key].ToList();
                                                                              pendingLoadJobs.Remove(entry.Key);

                                                                              // Each waiting request is dispatched by whether it
                                                                              // has a parent, mirroring LoadIcon; invalid ones are
                                                                              // filtered out inside the two load methods.
                                                                              foreach (LoadArgs job in jobs)
                                                                              {
                                                                                  if (null != job.ParentItem)
                                                                                  {
                                                                                      LoadPositionalIcon(entry.Key, job);
                                                                                  }
                                                                                  else
                                                                                  {
                                                                                      LoadUIIcon(entry.Key, job);
                                                                                  }
                                                                              }
                                                                          },
                                                                          null);
            }
        }

        void LoadPositionalIcon(string asset, LoadArgs loadArgs)
        {
            // skip if invalid
            if (!loadArgs.IsValid)
            {
                return;
            }

            // The request is no longer pending once it reaches this point, so it is dropped from
            // the per-parent registry; RemoveIcon then finds the icon through rootItemIcons
            // instead.
            if (loadArguments.ContainsKey(loadArgs.ParentItem) && loadArguments[loadArgs.ParentItem].Contains(loadArgs))
            {
                loadArguments[loadArgs.ParentItem].Remove(loadArgs);
            }

            // only create the icon if the parent has a display, or for a one-shot icon while the parent is being deleted
            if (facade.RepresentationManager.HasDisplayObject(loadArgs.ParentItem) ||
                (loadArgs.ParentItem.b() && loadArgs.IsOneShot))
            {
                // GetIconObject returns null when the asset is not cached; callers reach this only
                // after IsCached is true or after AddToCache in OnIconsLoaded.
                GameObject gameObject = GetIconObject(asset);
                IDisplayObject displayObject;
                // When b() is true the icon gets no parent display, so Icon.Calculate falls back
                // to the tile position for TileObjectItem parents or the origin otherwise.
                if (!loadArgs.ParentItem.b())
                {
                    displayObject = facade.RepresentationManager.GetDisplayObject(loadArgs.ParentItem) as IDisplayObject;
                }
                else
                {
                    displayObject = null;
                }

                // The last argument makes persistent icons subscribe to the parent display's
                // PositionChanged; one-shot icons are positioned once and do not follow.
                Icon icon = new Icon(gameObject.GetComponent(typeof (IDisplayObject)) as IDisplayObject,
                                     loadArgs.ParentItem,
                                     displayObject,
                                     loadArgs.Id,
                                     loadArgs.Offset,
                                     loadArgs.Alignment,
                                     !loadArgs.IsOneShot);

                SetupIconObject(icon, loadArgs, gameObject);
            }
        }

        void LoadUIIcon(string asset, LoadArgs loadArgs)
        {
            // skip if invalid
            if (!loadArgs.IsValid)
            {
                return;
            }

            GameObject gameObject = GetIconObject(asset);

            // The first UILabel found in the object's hierarchy, inactive children included,
            // receives the request's Content; assets without a label simply skip this.
            UILabel label = UnityGameObjectHelper.FindComponentRecursively<UILabel>(gameObject, true);
            if (null != label)
            {
                label.text = loadArgs.Content;
            }

            // The request's offset is passed as the UI icon's fixed parallax position; UI icons
            // have no parent to follow.
            Icon icon = new Icon(gameObject.GetComponent(typeof(IDisplayObject)) as IDisplayObject, loadArgs.Offset, !loadArgs.IsOneShot);

            SetupIconObject(icon, loadArgs, gameObject);
        }

        void SetupIconObject(Icon icon, LoadArgs loadArgs, GameObject gameObject)
        {
            // Activation happens first so that the components queried and refreshed below work on
            // a live object.
            gameObject.SetActive(true);
            var spriteBehavior = gameObject.GetComponent(typeof (ISpriteBehaviour)) as ISpriteBehaviour;
            var customDataProcessor = gameObject.GetComponent(typeof(IUnityCustomDataProcessor)) as IUnityCustomDataProcessor;
            if (customDataProcessor != null)
            {
                // The module facade is added to the custom data under the mediator interface's
                // full type name before the processor receives the set.
                loadArgs.Data.Add(typeof(IUnityModuleMediator).FullName, facade);
                customDataProcessor.A(loadArgs.Data);
            }

            // Store the icon.
            if (!loadArgs.IsOneShot)
            {
                // For a parent that already has icons, RemoveIcon clears any existing icon with
                // the same id first, so one id maps to at most one stored icon per parent.
                if (rootItemIcons.ContainsKey(loadArgs.ParentItem))
                {
                    RemoveIcon(loadArgs.ParentItem, loadArgs.Id);
                }
                else
                {
                    rootItemIcons.Add(loadArgs.ParentItem, new List<Icon>());
                }

                rootItemIcons[loadArgs.ParentItem].Add(icon);
            }

            // Every icon, one-shot and UI ones included, goes into the flat list, which is what
            // click hit-testing and NotifyAttached search.
            icons.Add(icon);

            if (loadArgs.IsOneShot)
            {
                // One-shot icons live in the one-shot scene and are only torn down by their
                // timed-destruction component; without that component nothing here ever removes
                // them.
                icon.Display.CurrentScene = oneShotScene;
                var destruction = UnityGameObjectHelper.FindComponentRecursively<LifeViewMonoBehaviour.ConditionTimedDestructionBase>(gameObject, true);
                if (null != destruction)
                {
                    // When the timer fires the icon is removed from the flat list, detached and
                    // pooled; it never entered rootItemIcons, so no per-parent cleanup is needed.
                    destruction.StartTimer(false, (part) =>
                    {
                        if (spriteBehavior != null)
                            spriteBehavior.OnRemoved();
                        icons.Remove(icon);
                        icon.Detach();
                        RemoveFromCache(gameObject);
                    });
                }
            }
            else
            {
                icon.Display.CurrentScene = defaultScene;
            }

            // Every UIPanel in the hierarchy, inactive ones included, is refreshed after reuse or
            // cloning so the activated icon redraws.
            foreach (UIPanel panel in UnityGameObjectHelper.FindComponentsRecursively<UIPanel>(gameObject, true))
            {
                panel.Refresh();
            }
            if (spriteBehavior != null)
            {
                spriteBehavior.OnAdded();
            }
        }

        internal void Update(float frameTime)
        {
        }

        void OnWindowElementInput(object sender, UnityWindowElement.InputEventArgs e)
        {
            // Only clicks aimed at the world are tested; a ray is cast from the main camera
            // through the click point.
            if (e.Input.ClickTarget == UnityInputHandler.EventTarget.World)
            {
                UnityRaycastHit hit;
                bool isColliding = UnityCollision.Raycast(Camera.main.ScreenPointToRay(e.Input.ClickPosition), out hit);
                // A hit transform must have a parent to count as an icon hit.
                if (isColliding && null != hit.Transform.parent)
                {
                    var dispObject = hit.Transform.GetComponent(typeof(IDisplayObject));
                    // An icon matches if the hit transform carries its display component or is any
                    // transform in the icon object's hierarchy, inactive children included; the
                    // first matching icon in the flat list wins.
                    var hitIcon = icons.FirstOrDefault(i => i.Display == (dispObject as IDisplayObject) ||
                                                            i.Display.Object.gameObject.GetComponentsInChildren<Transform>(true).Any(t => t == hit.Transform));
                    // A miss returns here, before e.Finish(), so the input is only finished when
                    // an icon was actually hit.
                    if (hitIcon == null) return;
                    e.Finish();
                    var spriteBehavior = hitIcon.Display.Object.GetComponent(typeof (ISpriteBehaviour)) as ISpriteBehaviour;
                    if (spriteBehavior != null)
                    {
                        // The sprite behaviour receives the exact transform that was hit, which
                        // can be a child part of the icon.
                        spriteBehavior.OnSelected(hit.Transform);
                    }
                    if (null != OnIconSelected)
                    {
                        OnIconSelected(this, new IconSelectedEventArgs(hitIcon.Display, hitIcon.ParentItem, hitIcon.IconId));
                    }
                }
            }
        }

        /// <summary>
        /// Adds the specified load arguments and removes any existing with the same id.
        /// </summary>
        /// <param name="loadArgs"></param>
        void AddLoadArgs(LoadArgs loadArgs)
        {
            // Requests without a parent (UI icons) are never registered.
            if (null != loadArgs.ParentItem)
            {
                if (!loadArguments.ContainsKey(loadArgs.ParentItem))
                {
                    loadArguments.Add(loadArgs.ParentItem, new List<LoadArgs>(loadArgumentsListStartSize));
                }

                List<LoadArgs> arguments = loadArguments[loadArgs.ParentItem];
                // Walks backwards because matching entries are removed in place. A request with
                // the same parent and id is invalidated and dropped, so if the older one is still
                // waiting for its asset or its parent's display it is skipped later and only the
                // newest request builds an icon.
                for (int i = arguments.Count - 1; i >= 0; --i)
                {
                    var load = arguments[i];
                    if (loadArgs.HasEqualParentAndId(load))
                    {
                        load.IsValid = false;
                        arguments.RemoveAt(i);
                    }
                }

                loadArguments[loadArgs.ParentItem].Add(loadArgs);
            }
        }

        LoadArgs GetLoadArgs(RootItem parent, string id)
        {
            if(loadArguments.ContainsKey(parent))
            {
                foreach(LoadArgs args in loadArguments[parent])
                {
                    // Returns the first request matching parent and id; AddLoadArgs keeps at most
                    // one per pair, so there is no ambiguity.
                    if (args.HasParentAndId(parent, id))
                    {
                        return args;
                    }
                }
            }
            
            return null;
        }

        void AddToCache(string assetKey, GameObject instanceBase)
        {
            // Seeds the pool with the built asset object. Dictionary.Add throws if the key exists,
            // so each key is expected to be added once.
            cache.Add(assetKey, new List<GameObject>() { instanceBase });
        }

        GameObject GetIconObject(string assetKey)
        {
            if (cache.ContainsKey(assetKey))
            {
                GameObject iconInstance = null;
                // With more than one pooled entry the first one is taken out and reused; with
                // exactly one, that entry is cloned, so the list never shrinks below one and
                // always has something to clone from. Example: a fresh list of 1 yields a clone;
                // after one icon is returned the list holds 2 and the next request reuses entry 0.
                if (cache[assetKey].Count > 1)
                {
                    iconInstance = cache[assetKey][0];
                    cache[assetKey].Remove(iconInstance);
                }
                else
                {
                    iconInstance = UnityEngine.Object.Instantiate<GameObject>(cache[assetKey][0]);
                    iconInstance.Init();
                }
                var iconBehaviour = iconInstance.GetComponent(typeof(IIngameIcon)) as IIngameIcon;
                if (iconBehaviour != null)
                {
                    // Dictionary.Add throws if the same component is registered twice, so each
                    // handed-out object must go back through RemoveFromCache before it can be
                    // handed out again.
                    activeObjects.Add(iconBehaviour, assetKey);
                }

                return iconInstance;
            }

            // Null is returned for an uncached key; SetupIconObject would then fail on it.
            return null;
        }

        void RemoveFromCache(GameObject icon)
        {
            var iconBehaviour = icon.GetComponent(typeof (IIngameIcon)) as IIngameIcon;
            if (iconBehaviour != null)
            {
                // The component is reset and the object deactivated before it goes back into the
                // pool so the next GetIconObject call receives a clean instance.
                iconBehaviour.Reset();
                icon.SetActive(false);
                var assetKey = activeObjects[iconBehaviour];
                activeObjects.Remove(iconBehaviour);
                cache[assetKey].Add(icon);
            }
            else
            {
                // Objects without an IIngameIcon component cannot be mapped back to an asset key,
                // so they are destroyed rather than pooled.
                GameObject.Destroy(icon);
            }
        }

        /// <summary>
        /// Determines whether the specified key is contained in the cache.
        /// </summary>
        /// <param name="key">The key to check for.</param>
        /// <returns>True if the cache contains the specified key, false otherwise.</returns>
        bool IsCached(string key)
        {
            return cache.ContainsKey(key);
        }
        #endregion

        #region LoadArgs

        /// <summary>
        /// One add request. It is shared by reference between loadArguments, pendingLoadJobs and
        /// deferred callbacks, which is why clearing IsValid on one instance cancels it everywhere.
        /// </summary>
        class LoadArgs
        {
            public bool IsOneShot;
            public RootItem ParentItem;
            public string Id;
            public ViewCustomDataSet Data;
            public string Content;
            public Vector3F Offset;
            public Vector3F Alignment;
            public IResourceLoaderJob LoadJob;
            /// <summary>
            /// Set true on creation and cleared by removal or replacement; both load methods check
            /// it before building anything.
            /// </summary>
            public bool IsValid;

            public void Invalidate()
            {
                IsValid = false;
            }

            public bool HasEqualParentAndId(LoadArgs other)
            {
                return HasParentAndId(other.ParentItem, other.Id);
            }

            public bool HasParentAndId(RootItem parent, string id)
            {
                // Parent is compared with == and id by string value, so a null id matches only
                // another null id.
                return ParentItem == parent && Id == id;
            }
        }

        #endregion

        #region IconObjectDescription

        class Icon
        {
            /// <summary>
            /// Added on top of the computed anchor in Position, in world units and not scaled by
            /// the parent.
            /// </summary>
            Vector3F offset;

            /// <summary>
            /// Used to set the actual icon position based on the display object.
            /// </summary>
            [System.Diagnostics.CodeAnalysis.SuppressMessage("Common.Quality.Correctness", "UseAccessorOnInstances", Justification = "Calculating")]
            Vector3F Calculate()
            {
                // Parent is null when no display was supplied, for example for a one-shot icon
                // created while b() was true. A tile object is then placed at its tile X and Z
                // with Y equal to its height; anything else falls through to the origin.
                if (Parent == null)
                {
                    if (ObjectHelper.IsOf<TileObjectItem>(ParentItem))
                    {
                        // If TileObject has no displayObject create a position based on the ParcelTransferGround
                        var tileObject = ParentItem as TileObjectItem;
                        var tilePos = new Vector3F(tileObject.PositionTileX, 0.0f, tileObject.PositionTileZ);
                        tilePos.Y = tilePos.Y + tileObject.Height;
                        return tilePos;
                    }
                }
                else
                {
                    Vector3F parentPos = Parent.ParallaxPosition;
                    // Each stored alignment component is scaled by the parent's scale on that
                    // axis. Example: parent at (10, 0, 5) with scale (2, 4, 2) and stored
                    // alignment (0, 1, 0.5) gives (10, 4, 6), and Position then adds the offset.
                    parentPos = parentPos + new Vector3F(Alignment.X * Parent.Scale.X, Alignment.Y * Parent.Scale.Y, Alignment.Z * Parent.Scale.Z);
                    return parentPos;
                }

                return Vector3F.Zero;
            }
            public Icon(IDisplayObject display, RootItem parentItem, IDisplayObject parent, string id, Vector3F offset, Vector3F alignment, bool isLoadIcon)
                : this(display, isLoadIcon)
            {
                ParentItem = parentItem;
                IconId = id;
                this.offset = offset;
                // Y and Z are remapped from the range -1..1 to 0..1 while X is kept as given.
                // Example: an incoming (0.5, 1, -1) becomes (0.5, 1, 0), so Y = 1 puts the icon at
                // the full scaled height above the parent's position.
                Alignment = new Vector3F(alignment.X, (alignment.Y * 0.5f) + 0.5f, (alignment.Z * 0.5f) + 0.5f);
                // SetParent must come before the position assignment because Position reads Parent
                // through Calculate.
                SetParent(parent);
                Display.ParallaxPosition = Position;
            }
            public Icon(IDisplayObject display, Vector3F alignment, bool isLoadIcon)
                : this(display, isLoadIcon)
            {
                ParentItem = null;
                // A UI icon is placed once at the given vector and never recomputed, since it has
                // no parent to follow.
                Display.ParallaxPosition = alignment;
            }

            Icon(IDisplayObject display, bool isLoadIcon)
            {
                Display = display;
                IsLoadIcon = isLoadIcon;
            }

            public IDisplayObject Display { get; private set; }
            public RootItem ParentItem { get; private set; }
            public IDisplayObject Parent { get; private set; }
            public string IconId { get; private set; }
            public Vector3F Position
            {
                // Recomputed on every read from the parent's current position and scale, so it
                // always reflects where the parent is now.
                get { return Calculate() + offset; }
            }
            public Vector3F Alignment { get; private set; }
            public bool IsLoadIcon { get; private set; }

            /// <summary>
            /// Stops following the position of the parent display.
            /// </summary>
            public void Detach()
            {
                // Unsubscribes only when SetParent could have subscribed, which is for load icons
                // with a parent.
                if (IsLoadIcon && Parent != null)
                {
                    Parent.PositionChanged -= OnParentPositionChanged;
                }
            }

            /// <summary>
            /// Sets the parent display and follows its position.
            /// </summary>
            /// <param name="parent"></param>
            public void SetParent(IDisplayObject parent)
            {
                // The handler is moved from the old parent to the new one, so an icon never
                // follows two displays at once; passing null just stops following.
                if (IsLoadIcon && Parent != null)
                {
                    Parent.PositionChanged -= OnParentPositionChanged;
                }
                Parent = parent;
                if (IsLoadIcon && Parent != null)
                {
                    Parent.PositionChanged += OnParentPositionChanged;
                }
            }

            void OnParentPositionChanged(IDisplayObject parent)
            {
                // Keeps the icon's display at the recalculated anchor plus offset whenever the
                // parent moves.
                Display.ParallaxPosition = Position;
            }
        }

        #endregion
    }
}
