/*
 * Places visual effect objects on game items or at world positions, loading each asset's prefab
 * once and pooling its instances. Every public add method builds a LoadArgs and passes it to
 * AddJob, which may wait for the item's display object. LoadEffectPrefab then either instantiates
 * at once from the cache or queues the request under its asset until AssetCallback fills the cache
 * and drains the queue. Permanent effects are tracked per item and replaced by id, and a newer
 * request or a removal invalidates older pending requests so that late loads are dropped. One-shot
 * effects go back to the pool when their timed destruction component fires, and removed effects go
 * back through CacheObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Math;
using Common.Resource;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;
using UnityEngine;
using Common.Mvc;
using Common.Utility;

namespace Life.Unity.View {

	public sealed class IngameEffectsViewComponent {
		
		/// <summary>
		/// One effect request. IsValid is cleared when a newer request for the same item and id, or
		/// a removal, supersedes it, and both instantiate methods then return without creating
		/// anything.
		/// </summary>
		class LoadArgs {
			public bool IsOneShot;
            public RootItem ParentItem;
			public string Id;
            public ViewCustomDataSet Data;
			public Vector3F Offset;
			public Vector3F Alignment;
            /// <summary>
            /// Set only on the request that started the asset load; requests queued behind it keep
            /// null.
            /// </summary>
            public IResourceLoaderJob LoadJob;
            public bool IsValid;
			
			public void Invalidate() {
				IsValid = false;
			}
			
			/// <summary>
			/// Two requests share a recipient when they have the same parent item (compared with
			/// ==) and the same id.
			/// </summary>
			public bool IsSameRecipient(LoadArgs other) {
				return IsSameRecipient(other.ParentItem, other.Id);
			}
			
			public bool IsSameRecipient(RootItem item, string id) {
				return ParentItem == item && Id == id;
			}
		}
        
		/// <summary>
		/// A live effect instance with the parent it follows and the point on that parent it is
		/// anchored to.
		/// </summary>
		class Effect {
			Vector3F offset;
			
			public Effect(IDisplayObject effect, RootItem parentItem, IDisplayObject parentDisplayObject, string id,
				Vector3F offset, Vector3F alignment, bool cachable) : this(effect, cachable) {
				this.Parent = parentItem;
				this.Id = id;
				this.offset = offset;
				// Alignment Y and Z are mapped from -1..1 to 0..1, and X is kept as given. For
				// example, CenteredTopFront (0,1,-1) becomes (0,1,0): the top of the parent, at
				// its minimum Z.
				Dimensions = new Vector3F(alignment.X, (alignment.Y * 0.5f) + 0.5f, (alignment.Z * 0.5f) + 0.5f);
				// Offset and Dimensions must be assigned before these two calls, because
				// OffsetedPosition reads both.
				SetParentDisplayObject(parentDisplayObject);
                DisplayObject.Set(OffsetedPosition);
            }
			
			/// <summary>
			/// The object is placed directly at the given world position. It has no parent and a
			/// zero offset, so nothing here moves it again.
			/// </summary>
			public Effect(IDisplayObject effect, Vector3F position, bool cachable) : this(effect, cachable) {
				Parent = null;
				DisplayObject.Set(position);
			}
			
			Effect(IDisplayObject effect, bool cachable) {
				DisplayObject = effect;
				Cachable = cachable;
			}
			
			public IDisplayObject DisplayObject { get; private set; }
			
			public RootItem Parent { get; private set; }
			
			public IDisplayObject ParentDisplayObject { get; private set; }
			
			public string Id { get; private set; }
			
			public Vector3F OffsetedPosition {
				get { return GetPosition() + offset; }
			}
			
			public Vector3F Dimensions { get; private set; }
			
			public bool Cachable { get; private set; }
			
			/// <summary>
			/// Only detaches the transform handler; callers return the GameObject to the pool
			/// themselves.
			/// </summary>
			public void Destroy() {
				if (Cachable && ParentDisplayObject != null) {
					ParentDisplayObject.OnTransformDirty -= OnParentDisplayObjectTransformDirty;
				}
			}
			
			/// <summary>
			/// The old parent's handler is removed before the new one is added, so at most one
			/// subscription exists. Only cachable (permanent) effects follow later parent moves;
			/// one-shot effects keep their starting position.
			/// </summary>
			public void SetParentDisplayObject(IDisplayObject parentDisplayObject) {
				if (Cachable && ParentDisplayObject != null) {
					ParentDisplayObject.OnTransformDirty -= OnParentDisplayObjectTransformDirty;
				}
				ParentDisplayObject = parentDisplayObject;
				if (Cachable && ParentDisplayObject != null) {
					ParentDisplayObject.OnTransformDirty += OnParentDisplayObjectTransformDirty;
				}
			}
			
			void OnParentDisplayObjectTransformDirty(IDisplayObject displayObject) {
			    DisplayObject.Set(OffsetedPosition);
			}
			
			/// <summary>
			/// With no parent display object, a TileObjectItem parent yields its tile X and Z with
			/// Height as Y, and any other case yields the origin.
			/// </summary>
			Vector3F GetPosition() {
				if (ParentDisplayObject == null) {
					if (ObjectHelper.IsOf<TileObjectItem>(Parent)) {
						TileObjectItem tileObjectItem = Parent as TileObjectItem;
						Vector3F tileObjectItemPosition = new Vector3F((float)tileObjectItem.PositionTileX, 0.0f, (float)tileObjectItem.PositionTileZ);
						tileObjectItemPosition.Y += (float)tileObjectItem.Height;
						return tileObjectItemPosition;
					}
				}
				else {
					// Position plus Dimensions scaled per axis by the parent's size. For example,
					// position (5,0,5), size (2,4,6) and Dimensions (0,1,0) give (5,4,5), and
					// OffsetedPosition then adds the offset.
					Vector3F pos = ParentDisplayObject.Position;
					pos += new Vector3F(Dimensions.X * ParentDisplayObject.GetDimensions().X,
						Dimensions.Y * ParentDisplayObject.GetDimensions().Y, Dimensions.Z * ParentDisplayObject.GetDimensions().Z);
					return pos;
				}
				return Vector3F.Zero;
			}
		}

        private readonly UnityViewProxy facade;
        private readonly IUnityScene scene;
        /// <summary>
        /// Every live effect, both permanent and one-shot.
        /// </summary>
        private readonly List<Effect> effects = new List<Effect>();
        /// <summary>
        /// Permanent effects only, grouped by their item; at most one per id, because
        /// SetupEffectIcon replaces duplicates.
        /// </summary>
        private readonly Dictionary<RootItem, List<Effect>> rootItemEffects = new Dictionary<RootItem, List<Effect>>();

        /// <summary>
        /// Initial capacity of each per-item list in loadArguments.
        /// </summary>
        private readonly int loadArgumentsListStartSize = 5;

        /// <summary>
        /// Permanent requests per item that have not yet been instantiated, used to supersede or
        /// cancel them.
        /// </summary>
        private readonly Dictionary<RootItem, List<LoadArgs>> loadArguments
            = new Dictionary<RootItem, List<LoadArgs>>();

        /// <summary>
        /// Requests waiting for an asset whose load has started; the key's presence means a load is
        /// already in flight.
        /// </summary>
        private readonly Dictionary<string, List<LoadArgs>> pendingLoadJobs = new Dictionary<string, List<LoadArgs>>();
        /// <summary>
        /// Pooled instances per asset. The first entry is the loaded object, and the list is never
        /// emptied.
        /// </summary>
        private readonly Dictionary<string, List<GameObject>> cache = new Dictionary<string, List<GameObject>>();

        /// <summary>
        /// Maps each handed-out icon to its asset key so that CacheObject returns it to the right
        /// pool.
        /// </summary>
        private readonly Dictionary<IIngameIcon, string> activeObjects = new Dictionary<IIngameIcon, string>();

        public IngameEffectsViewComponent(UnityViewProxy c, IUnityScene d) {
            facade = c;
            scene = d;
        }

        public void AddEffectToItem(RootItem parent, string asset, string id, Vector3F offset,
            Vector3F alignment) {
            // Permanent effect with no custom data.
            AddEffectToItem(parent, asset, id, offset, alignment, null, string.Empty);
        }

        public void AddEffectToItem(RootItem parent, string asset, string id, Vector3F offset,
            Vector3F alignment, ViewCustomDataSet data, string keyAlias) {
            LoadArgs args = new LoadArgs {
                IsOneShot = false,
                ParentItem = parent,
                Id = id,
                Data = data,
                Offset = offset,
                Alignment = alignment,
                IsValid = true
            };
            AddJob(asset, args);
        }

        public void AddOneShotEffectToItem(RootItem parent, ViewCustomDataSet data, string asset, string id,
            Vector3F offset) {
            // One-shot effects default to sitting on top of the parent at its front.
            LoadArgs args = new LoadArgs {
                IsOneShot = true,
                ParentItem = parent,
                Id = id,
                Data = data,
                Offset = offset,
                Alignment = IngameIconAlignment.CenteredTopFront,
                IsValid = true
            };
            AddJob(asset, args);
        }

        public void AddOneShotEffectToItem(RootItem parent, ViewCustomDataSet data, string asset, string id,
            Vector3F offset, Vector3F alignment) {
            LoadArgs args = new LoadArgs {
                IsOneShot = true,
                ParentItem = parent,
                Id = id,
                Data = data,
                Offset = offset,
                Alignment = alignment,
                IsValid = true
            };
            AddJob(asset, args);
        }

        public void AddOneShotEffectToWorldPosition(Vector3F position, Vector3F alignment, string asset) {
            AddOneShotEffectToWorldPosition(position, alignment, asset, null, string.Empty);
        }

        public void AddOneShotEffectToWorldPosition(Vector3F position, Vector3F alignment, string asset,
            ViewCustomDataSet data, string keyAlias) {
            // The world position travels in Offset, and the null ParentItem routes the request to
            // InstantiateEffectForWorldLocation.
            LoadArgs args = new LoadArgs {
                IsOneShot = true,
                Data = data,
                IsValid = true,
                Offset = position,
                Alignment = alignment
            };
            AddJob(asset, args);
        }

        public void RemoveEffectFromItem(RootItem item, string id) {
            if (item != null) {
                if (rootItemEffects.ContainsKey(item)) {
                    // Only the first effect with this id is removed.
                    Effect e = rootItemEffects[item].FirstOrDefault(f => f.Id == id);
                    if (e != null) {
                        // The sprite is reset before the object goes back to the pool, so a reused
                        // instance starts fresh.
                        ISpriteBehaviour sprite = e.DisplayObject.GameObject.GetComponent(typeof(ISpriteBehaviour)) as
                            ISpriteBehaviour;
                        if (sprite != null) {
                            sprite.Reset();
                        }
                        effects.Remove(e);
                        rootItemEffects[item].Remove(e);
                        e.Destroy();
                        CacheObject(e.DisplayObject.GameObject);
                    }
                }
                // Also cancels a request for this id that is still loading, so a load that
                // finishes later does not bring the effect back.
                LoadArgs args = GetPendingJobArgs(item, id);
                if (args != null) {
                    args.Invalidate();
                    // GetPendingJobArgs returns non-null only when the item has an entry, so this
                    // indexer lookup does not fail.
                    loadArguments[item].Remove(args);
                }
            }
        }

        public void RemoveAllEffectsFromItem(RootItem item) {
            if (item != null) {
                if (rootItemEffects.ContainsKey(item)) {
                    // Iterates backwards because each pass removes the current element from this
                    // same list.
                    for (int i = rootItemEffects[item].Count - 1; i >= 0; i--) {
                        Effect e = rootItemEffects[item][i];
                        ISpriteBehaviour sprite =
                            e.DisplayObject.GameObject.GetComponent(typeof(ISpriteBehaviour)) as ISpriteBehaviour;
                        if (sprite != null) {
                            sprite.Reset();
                        }
                        effects.Remove(e);
                        rootItemEffects[item].Remove(e);
                        e.Destroy();
                        CacheObject(e.DisplayObject.GameObject);
                    }
                    rootItemEffects.Remove(item);
                }
                if (loadArguments.ContainsKey(item)) {
                    foreach (LoadArgs a in loadArguments[item]) {
                        a.Invalidate();
                    }
                    // The list is emptied but its key is kept.
                    loadArguments[item].Clear();
                }
            }
        }

        /// <summary>
        /// Called when an item gets a display object. All effects with this parent, one-shot ones
        /// included, are re-anchored and moved at once, since one-shot effects do not track later
        /// moves.
        /// </summary>
        public void AddDisplayObjectForItem(RootItem item, IDisplayObject displayObject) {
            foreach (Effect e in effects.Where(i => i.Parent == item)) {
                e.SetParentDisplayObject(displayObject);
                e.DisplayObject.Set(e.OffsetedPosition);
            }
        }

        void AddJob(string asset, LoadArgs args) {
            // Only permanent requests supersede earlier ones, so several one-shot effects with the
            // same id may coexist.
            if (!args.IsOneShot) SortOutPendingJobs(args);

            if (args.ParentItem == null) {
                LoadEffectPrefab(asset, args);
            }
            else {
                // Waits for the item's scene object to load, except for archived items, which are
                // handled without a display object.
                if (!facade.RepresentationManager.HasDisplayObject(args.ParentItem) && !args.ParentItem.b()) {
                    // The request is deferred until the representation manager reports that the
                    // item's display object was added, and loading starts only then.
                    Action<RootItem, IDisplayObject> callback =
                        (i, d) => { LoadEffectPrefab(asset, args); };
                    facade.RepresentationManager.AddCallbackToRepresentationAdd(args.ParentItem, callback);
                }
                else {
                    LoadEffectPrefab(asset, args);
                }
            }
        }

        void LoadEffectPrefab(string asset, LoadArgs args) {
            // A cache entry exists once any load of this asset has finished, so instantiation
            // happens synchronously here.
            if (AssetAlreadyLoaded(asset)) {
                if (args.ParentItem != null) {
                    InstantiateEffectForItem(asset, args);
                }
                else {
                    InstantiateEffectForWorldLocation(asset, args);
                }
            }
            else {
                // Only the first request for an asset starts a load; later ones queue behind it
                // until AssetCallback drains the list.
                if (!pendingLoadJobs.ContainsKey(asset)) {
                    pendingLoadJobs.Add(asset, new List<LoadArgs>());
                    pendingLoadJobs[asset].Add(args);
                    args.LoadJob = facade.ResourceManager.Unity3dAssetBundleFileLoad<GameObject>(
                        new[] {asset}, AssetCallback, new object[] {args}, true);
                }
                else {
                    pendingLoadJobs[asset].Add(args);
                }
            }
        }

        void AssetCallback(Dictionary<string, GameObject> response, object[] args) {
            foreach (KeyValuePair<string, GameObject> entry in response) {
                GameObject gameObject = entry.Value;
                // The loaded object stays inactive in the cache; SetupEffectIcon activates each
                // instance as it is handed out.
                gameObject.SetActive(false);
                UnityUIBuilder.Create(facade.ResourceManager).Load(gameObject, (resources, loadingArgs) => {
                    // Caching comes first, so any request made during the drain finds the asset
                    // loaded and skips the pending list.
                    AddIconToCache(entry.Key, gameObject);
                    // The queue is copied and its key removed before instantiating, so the loop
                    // runs over a fixed set of requests.
                    List<LoadArgs> jobs = pendingLoadJobs[entry.Key].ToList();
                    pendingLoadJobs.Remove(entry.Key);
                    foreach (LoadArgs arg in jobs) {
                        if (arg.ParentItem != null) {
                            InstantiateEffectForItem(entry.Key, arg);
                        }
                        else {
                            InstantiateEffectForWorldLocation(entry.Key, arg);
                        }
                    }
                }, null);
            }
        }

        void InstantiateEffectForItem(string assetId, LoadArgs args) {
            if (!args.IsValid) {
                return;
            }
            // The request stops counting as pending from here on. That way the
            // RemoveEffectFromItem call in SetupEffectIcon cannot find and invalidate this
            // request.
            if (loadArguments.ContainsKey(args.ParentItem) && loadArguments[args.ParentItem].Contains(args)) {
                loadArguments[args.ParentItem].Remove(args);
            }
            // A permanent effect on an archived item that has not been loaded is not created. Only
            // one-shot effects are allowed without a loaded scene object.
            if (facade.RepresentationManager.HasDisplayObject(args.ParentItem) ||
                (args.ParentItem.b() && args.IsOneShot)) {
                GameObject gameObject = InstantiateIconFromPool(assetId);

                IDisplayObject pItem;
                // When b() is true the effect has no display object to follow, and GetPosition
                // falls back to the item's tile position.
                if (!args.ParentItem.b()) {
                    pItem = facade.RepresentationManager.GetDisplayObject(args.ParentItem);
                }
                else {
                    pItem = null;
                }
                // The last argument makes permanent effects cachable, so that they track the
                // parent's transform.
                Effect e = new Effect(
                    gameObject.GetComponent(typeof(IDisplayObject)) as IDisplayObject,
                    args.ParentItem,
                    pItem,
                    args.Id,
                    args.Offset,
                    args.Alignment,
                    !args.IsOneShot);
                SetupEffectIcon(e, args, gameObject);
            }
        }

        void InstantiateEffectForWorldLocation(string assetId, LoadArgs args) {
            if (!args.IsValid) {
                return;
            }
            GameObject gameObject = InstantiateIconFromPool(assetId);
            Effect e = new Effect(
                gameObject.GetComponent(typeof(IDisplayObject)) as IDisplayObject,
                args.Offset,
                !args.IsOneShot);
            SetupEffectIcon(e, args, gameObject);
        }

        /// <summary>
        /// Activates the instance, feeds it custom data, registers it, and arranges how a one-shot
        /// effect is released.
        /// </summary>
        void SetupEffectIcon(Effect icon, LoadArgs args, GameObject gameObject) {
            gameObject.SetActive(true);

            IUnityCustomDataProcessor customDataProcessor =
                gameObject.GetComponent(typeof(IUnityCustomDataProcessor)) as IUnityCustomDataProcessor;
            if (customDataProcessor != null) {
                // The view proxy is added to the request's data set before that set is handed to
                // the object's processor.
                args.Data.Add(DefBase.SimulationContextIdentifier, facade);
                customDataProcessor.A(args.Data);
            }
            if (!args.IsOneShot) {
                // An existing permanent effect with the same id on this item is removed and pooled
                // before the new one is added.
                if (rootItemEffects.ContainsKey(args.ParentItem)) {
                    RemoveEffectFromItem(args.ParentItem, args.Id);
                }
                else {
                    rootItemEffects.Add(args.ParentItem, new List<Effect>());
                }
                rootItemEffects[args.ParentItem].Add(icon);
            }

            effects.Add(icon);

            icon.DisplayObject.SetScene(scene);

            // For one-shot effects, the release is driven by the first
            // ConditionTimedDestructionBase found in the object's hierarchy. When its timer ends,
            // the effect is dropped from the list, detached, and pooled.
            if (args.IsOneShot) {
                LifeViewMonoBehaviour.ConditionTimedDestructionBase c =
                    UnityGameObjectHelper.FindComponentRecursively<LifeViewMonoBehaviour.ConditionTimedDestructionBase>(
                        gameObject, true);
                if (c != null) {
                    c.StartTimer(false, r => {
                        effects.Remove(icon);
                        icon.Destroy();
                        CacheObject(gameObject);
                    });
                }
            }
	  
	        // Every UIPanel inside the instance is refreshed after activation and data setup.
	        foreach (UIPanel panel in UnityGameObjectHelper.FindComponentsRecursively<UIPanel>(gameObject, true)) {
	            panel.Refresh();
	        }
        }

        internal void UpdateEffectIcons(float deltaTime) {}

        /// <summary>
        /// Invalidates and removes every pending request for the same item and id, then records the
        /// new one, so the latest permanent request wins. Requests without an item are not tracked.
        /// </summary>
        void SortOutPendingJobs(LoadArgs newArguments) {
            if (newArguments.ParentItem != null) {
                if (!loadArguments.ContainsKey(newArguments.ParentItem)) {
                    loadArguments.Add(newArguments.ParentItem, new List<LoadArgs>(loadArgumentsListStartSize));
                }
                List<LoadArgs> arguments = loadArguments[newArguments.ParentItem];
                // Backward loop so RemoveAt does not shift the elements not yet checked.
                for (int i = arguments.Count - 1; i >= 0; i--) {
                    LoadArgs args = arguments[i];
                    if (newArguments.IsSameRecipient(args)) {
                        args.Invalidate();
                        arguments.RemoveAt(i);
                    }
                }
                loadArguments[newArguments.ParentItem].Add(newArguments);
            }
        }

        /// <summary>
        /// Returns the first pending request matching the item and id, or null.
        /// </summary>
        LoadArgs GetPendingJobArgs(RootItem item, string id) {
            if (loadArguments.ContainsKey(item)) {
                foreach (LoadArgs a in loadArguments[item]) {
                    if (a.IsSameRecipient(item, id)) {
                        return a;
                    }
                }
            }
            return null;
        }

        void AddIconToCache(string asset, GameObject icon) {
            // Dictionary.Add throws on a repeated key. The pending-load guard allows only one load
            // per asset before its entry exists.
            cache.Add(asset, new List<GameObject> {icon});
        }

        GameObject InstantiateIconFromPool(string asset) {
            if (cache.ContainsKey(asset)) {
                GameObject gameObject = null;

                // With more than one entry the first is handed out and removed; with one entry it
                // is cloned instead, so the list never empties. The loaded entry is itself an
                // instance (the resource manager instantiates cached GameObjects).
                if (cache[asset].Count > 1) {
                    // Example: pool [A] is cloned to give A1, and returning A1 makes [A, A1]. The
                    // next request takes A and leaves [A1], and the one after that clones A1.
                    gameObject = cache[asset][0];
                    cache[asset].Remove(gameObject);
                }
                else {
                    gameObject = GameObject.Instantiate(cache[asset][0]) as GameObject;

                    UnityGameObjectHelper.Init(gameObject);
                }

                IIngameIcon ingameIcon = gameObject.GetComponent(typeof(IIngameIcon)) as IIngameIcon;
                if (ingameIcon != null) {
                    // Only instances with an IIngameIcon are tracked, and only those can come back
                    // to the pool.
                    activeObjects.Add(ingameIcon, asset);
                }

                return gameObject;
            }
            return null;
        }

        /// <summary>
        /// Tracked icons are reset, deactivated, and appended to their asset's pool. Any other
        /// object is destroyed.
        /// </summary>
        void CacheObject(GameObject icon) {
            IIngameIcon ingameIcon = icon.GetComponent(typeof(IIngameIcon)) as IIngameIcon;
      
            if (ingameIcon != null) {
                ingameIcon.Reset();
                icon.SetActive(false);
                string asset = activeObjects[ingameIcon];
                activeObjects.Remove(ingameIcon);
                cache[asset].Add(icon);
            }
            else {
                GameObject.Destroy(icon);
            }
        }

        bool AssetAlreadyLoaded(string asset) {
            return cache.ContainsKey(asset);
        }
    }

/// <summary>
/// Carries the parameters of a one-shot effect at a world position.
/// </summary>
public sealed class UnityIngameIconOneShotNotification : CustomViewNotification<UnityIngameIconOneShotNotification> {

	public const string ConfigurationAssetName = "{0}";
	public Vector3F Position;
	public ViewCustomDataSet Data;
	public string Asset;
	[Obsolete("Use CustomData object", false)]
	public string Content;
	/// <summary>
	/// Defaults to top-front alignment, matching AddOneShotEffectToItem.
	/// </summary>
	public Vector3F Alignment = IngameIconAlignment.CenteredTopFront;
}


/// <summary>
/// Carries the parameters of a one-shot effect on an item: asset, id, offset, and alignment.
/// </summary>
public sealed class IngameEffectOneShotItemNotification : CustomViewNotification<IngameEffectOneShotItemNotification> {

    public RootItem ParentItem;
    public ViewCustomDataSet Data;
    public string Asset;
    public string Id;
    public Vector3F Offset;
    public Vector3F Alignment = IngameIconAlignment.CenteredTopFront;
}

public sealed class UnityIngameIconOneShotItemNotification : CustomViewNotification<UnityIngameIconOneShotItemNotification> {

    public RootItem Item;
	public ViewCustomDataSet Data;
	public string Asset;
	public string IconId;
	public Vector3F Offset;
	public Vector3F Alignment = IngameIconAlignment.CenteredTopFront;
}

/// <summary>
/// Carries the parameters for setting a permanent effect on an item, keyed by IconId.
/// </summary>
public sealed class UnityIngameIconSetNotification : CustomViewNotification<UnityIngameIconSetNotification> {
    
	public RootItem Item;
	public ViewCustomDataSet Data;
	public string Asset;
	public string IconId;
	public Vector3F Offset;
	public Vector3F Alignment = IngameIconAlignment.CenteredTopFront;
}

/// <summary>
/// Identifies one effect to remove by item and IconId.
/// </summary>
public sealed class UnityIngameIconRemoveNotification : CustomViewNotification<UnityIngameIconRemoveNotification> {
    
	public RootItem Item;
    public string IconId;
}

public sealed class UnityIngameIconRemoveAllFromItemNotification : CustomViewNotification<UnityIngameIconRemoveAllFromItemNotification> {
    
	public RootItem Item;
}


/// <summary>
/// Immutable record pairing an effect's display object with its item and icon id.
/// </summary>
public sealed class UnityIngameIconSelectedNotification : CustomViewNotification<UnityIngameIconSelectedNotification> {
	public IDisplayObject Effect { get; private set; }

	public RootItem Item { get; private set; }

	public string IconId { get; private set; }
    
	public UnityIngameIconSelectedNotification(IDisplayObject effect, RootItem item, string iconId) {
		Effect = effect;
		Item = item;
		IconId = iconId;
	}
}

/// <summary>
/// Anchor presets with each axis in -1..1. Effect maps Y and Z to 0..1 of the parent's size and
/// uses X unchanged. For example, CenteredTop (0,1,0) with parent size (2,4,6) anchors the effect
/// at (0,4,3) from the parent's position.
/// </summary>
public static class IngameIconAlignment {
	
	public static Vector3F Centered = new Vector3F(0.0f, 0.0f, 0.0f);
	public static Vector3F CenteredTop = new Vector3F(0.0f, 1.0f, 0.0f);
	public static Vector3F CenteredTopFront = new Vector3F(0.0f, 1.0f, -1.0f);
	public static Vector3F CenteredTopBack = new Vector3F(0.0f, 1.0f, 1.0f);
	public static Vector3F CenteredBottom = new Vector3F(0.0f, -1.0f, 0.0f);
	public static Vector3F CenteredBottomFront = new Vector3F(0.0f, -1.0f, -1.0f);
	public static Vector3F CenteredBottomBack = new Vector3F(0.0f, -1.0f, 1.0f);
}
}
