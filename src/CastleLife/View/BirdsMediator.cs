/*
 * Places bird sprites for bird widgets on the playfield and manages the spots they sit on.
 * Representation handlers, registered in OnRegister, scan each tile object's direct children for
 * bird spot transforms. Spots on tile objects that cannot own birds go into a shared pool, and
 * also into a priority list once the view has started. Each bird widget gets an asset bundle load
 * whose callback links its sprite to a Bridge carrying three spot callbacks. These hand out
 * priority spots first, otherwise a random pooled spot, and record the taken spot per widget until
 * it is recycled; stock and focus notifications keep birds and bridges in step with the playfield.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.Utility;
using static ApplicationViewMonoBehaviour;
using Life.Unity.View;
using Common.Linq;

namespace CastleLife.View
{
    public sealed partial class BirdsMediator : UnityMediator<BirdsMediator>
    {
        private readonly IUnityScene scene;
        private readonly Dictionary<WidgetItem, Common.Resource.IResourceLoaderJob> loadJobs = new Dictionary<WidgetItem, Common.Resource.IResourceLoaderJob>();
        private readonly List<RootDefinition> tileObjectsThatCanOwnBirds = new List<RootDefinition>();
        private readonly Dictionary<TileObjectItem, List<Transform>> birdSpotsByTileObject = new Dictionary<TileObjectItem, List<Transform>>();
        private readonly Dictionary<WidgetItem, SpriteBirdBehaviourBase.Bridge> bridgeByWidget = new Dictionary<WidgetItem, SpriteBirdBehaviourBase.Bridge>();
        private readonly Dictionary<WidgetItem, SpriteBirdBehaviourBase> spriteByWidget = new Dictionary<WidgetItem, SpriteBirdBehaviourBase>();
        private readonly List<Transform> priorityList = new List<Transform>();
        private readonly List<Transform> availableSpots = new List<Transform>();
        private readonly Dictionary<WidgetItem, Transform> unavailableSpots = new Dictionary<WidgetItem, Transform>();
        private readonly Dictionary<WidgetItem, Transform> parentSpotByWidget = new Dictionary<WidgetItem, Transform>();
        private readonly Type managerEntryType;
        private readonly System.Random random = new System.Random();
        /// <summary>
        /// Set by the ViewStarted notification; decides whether newly found spots also become
        /// priority spots.
        /// </summary>
        private bool viewStarted;
        private IList<TileObjectItem> focusList;

        public BirdsMediator(IUnityScene scene)
        {
            this.scene = scene;
            managerEntryType = typeof(WidgetItem);
        }

        public override void RegisterNotificationInterests()
        {
            this.GetView().RegisterMediator(this, UserUpdateManagerEntryNotification.ID,
                PlayfieldFocusListChangedNotification.ID,
                ViewStartedNotification.ID);
        }

        public override void HandleNotification(Common.Mvc.IViewNotification note)
        {
            if (UserUpdateManagerEntryNotification.ID == note.GetID())
            {
                var cast = note as UserUpdateManagerEntryNotification;
                if (cast.AffectedItemTypes.Contains(managerEntryType))
                {
                    this.GetNewBirds();
                }
            }
            else if (note.GetID() == PlayfieldFocusListChangedNotification.ID)
            {
                // Each focused tile object whose spots are known is pushed, with its spot list, to
                // every bridge.
                focusList = this.GetProxy<PlayfieldProxy>().D<TileObjectItem>();

                foreach (var tof in focusList.Where(ContainsBirdSpots))
                {
                    foreach (var bridge in bridgeByWidget.Values)
                    {
                        bridge.UpdateParentSpot(tof, birdSpotsByTileObject[tof]);
                    }
                }
            }
            else if (note.GetID() == ViewStartedNotification.ID)
            {
                viewStarted = true;
                this.AddMissingBirds();
            }
        }

        public override void OnRegister()
        {
            // Both steps run at registration; the cache must be filled before
            // OnTileObjectDisplayObjectCreated classifies spots by it.
            this.AddAllBirds();
            CacheTileObjectsThatCanOwnBirds();
        }

        public override void OnRemove()
        {
        }

        private void GetNewBirds()
        {
            // Tracked birds are those still loading plus those already shown; loadJobs drops an
            // item once its sprite is in spriteByWidget.
            var allBirds = loadJobs.Keys.ToList();
            allBirds.AddRange(spriteByWidget.Keys);
            // Despite its name, newItems holds tracked birds no longer on the playfield; these are
            // removed before stock widgets not yet tracked are added.
            var newItems = allBirds.Where(wi => !this.GetProxy<PlayfieldProxy>().Playfield.Contains(wi)).ToList();

            foreach (WidgetItem bird in newItems)
            {
                this.RemoveBird(bird);
            }

            foreach (WidgetItem item in this.GetProxy<PlayfieldProxy>().Playfield.EnumerateStock().OfType<WidgetItem>().Where(wi => !allBirds.Contains(wi)))
            {
                this.AddBird(item);
            }
        }

        private void AddMissingBirds()
        {
            var widgets = this.GetProxy<PlayfieldProxy>().Playfield.EnumerateStock().OfType<WidgetItem>();
            // Only bird-family widgets are loaded here; AddBird throws if a load for the same item
            // is already pending, because loadJobs.Add rejects duplicate keys.
            foreach (WidgetItem widget in widgets.Where(wi => BirdFilter(wi)))
            {
                this.AddBird(widget);
            }
        }

        private void AddAllBirds()
        {
            this.Facade.RepresentationManager.AddRepresentationAddHandler(OnDisplayObjectCreated);
            this.Facade.RepresentationManager.AddRepresentationRemoveHandler(OnTileObjectDisplayObjectDestroyed);
        }

        private void CacheTileObjectsThatCanOwnBirds()
        {
            // For each bird definition, every shop offer that offers it contributes the
            // TileObjectDefinition entries of offer.c(), each added once; spots on these
            // definitions never enter the shared pool.
            foreach (var definition in this.Facade.Definitions.Roots.GetByFamily(Family.WidgetBird))
            {
                foreach (OfferDefinition offer in this.Facade.Definitions.Offers.GetByFamily(Family.OfferShop).Where(o => o.Offered == definition))
                {
                    foreach (RootDefinition tileObject in offer.c().Where(d => d is TileObjectDefinition))
                    {
                        if (!tileObjectsThatCanOwnBirds.Contains(tileObject))
                        {
                            tileObjectsThatCanOwnBirds.Add(tileObject);
                        }
                    }
                }
            }
        }

        private void OnBirdAssetLoaded(Dictionary<string, GameObject> assetsByName, object[] userData)
        {
            // userData is the array passed in AddBird, so its first element is the widget this
            // load belongs to.
            var item = userData[0] as WidgetItem;

            // Only the first loaded asset is used; every IDisplayObject under it, inactive ones
            // included, gets the scene and is linked to the widget.
            var entry = assetsByName.First(kv => true);
            foreach (IDisplayObject component in entry.Value.GetComponentsInChildren(typeof(IDisplayObject), true))
            {
                component.SetScene(scene);

                var birdBehaviour = UnityComponentHelper.FindComponent<SpriteBirdBehaviourBase>(component.Transform, true);
                spriteByWidget.Add(item, birdBehaviour);
                this.LinkItemToBirdBehaviour(item);
            }

            // Dropping the job marks the bird as loaded; from here on it is tracked through
            // spriteByWidget.
            loadJobs.Remove(item);
        }

        private void LinkItemToBirdBehaviour(WidgetItem item)
        {
            // WidgetOwnerItemId is matched against tile object IDs to find the owner building; only
            // buildings whose spots are already known can match.
            var tileObjectItem = birdSpotsByTileObject.Keys.FirstOrDefault(tof => tof.Id == item.WidgetOwnerItemId);
            // With owner spots [S1, S2] where S1 is already another bird's home spot, this widget
            // gets S2; with no free spot or no known owner, it has no home spot.
            Transform initialSpot;
            // if bird owner tof exists
            if (null != tileObjectItem)
            {
                // get the widget spot
                initialSpot = birdSpotsByTileObject[tileObjectItem].FirstOrDefault(bs => !parentSpotByWidget.Values.Contains(bs));
                if (null != initialSpot)
                {
                    //try to ensure he stays come back to the owner
                    parentSpotByWidget.Add(item, initialSpot);
                }
            }

            // The bridge carries this mediator's spot callbacks, so the sprite asks here for spots
            // instead of reading the lists itself.
            var bridge = new SpriteBirdBehaviourBase.Bridge(item);
            bridge.SetFuncGetParentSpotOutOfEdit(FuncGetParentSpotOutOfEdit);

            bridge.SetFuncTakeSpotInEdit(FuncTakeSpotInEdit);

            bridge.SetFuncResetSpotInEdit(FuncResetSpotInEdit);
            bridgeByWidget.Add(item, bridge);

            spriteByWidget[item].LinkLogic(bridgeByWidget[item]);
        }

        private void AddBird(WidgetItem item)
        {
            // The item is passed as user data so OnBirdAssetLoaded knows which widget the asset
            // belongs to.
            var job = this.Facade.ResourceManager.Unity3dAssetBundleFileLoad<GameObject>(new string[] { Constants.BirdsAddress + item.Definition.Asset },
                OnBirdAssetLoaded,
                new object[] { item },
                true);

            loadJobs.Add(item, job);
        }

        private void RemoveBird(WidgetItem item)
        {
            // Each structure is cleaned only if it holds the item, so removal works for birds
            // still loading as well as for birds already shown.
            if (bridgeByWidget.ContainsKey(item))
            {
                var bridge = bridgeByWidget[item];
                bridge.RemoveFuncGetParentSpotOutOfEdit(FuncGetParentSpotOutOfEdit);

                bridge.RemoveFuncTakeSpotInEdit(FuncTakeSpotInEdit);

                bridge.RemoveFuncResetSpotInEdit(FuncResetSpotInEdit);

                bridgeByWidget.Remove(item);
            }

            if (spriteByWidget.ContainsKey(item))
            {
                UnityEngine.Object.Destroy(spriteByWidget[item].gameObject);
                spriteByWidget.Remove(item);
            }

            if (loadJobs.ContainsKey(item))
            {
                loadJobs[item].Cancel(true);
                loadJobs.Remove(item);
            }

            if (unavailableSpots.ContainsKey(item))
            {
                var oldSpot = unavailableSpots[item];

                // RecycleSpot moves the held spot back into the pool unless it is some bird's home
                // spot.
                RecycleSpot(oldSpot);
            }

            if (parentSpotByWidget.ContainsKey(item))
            {
                parentSpotByWidget.Remove(item);
            }

            if (bridgeByWidget.ContainsKey(item))
            {
                bridgeByWidget.Remove(item);
            }
        }

        private void OnTileObjectDisplayObjectCreated(TileObjectItem tof, IDisplayObject displayObject)
        {
            if (null == tof)
            {
                return;
            }

            // Old spots are cleared first so a recreated representation does not duplicate
            // entries; birdSpotsByTileObject.Add would throw on an existing key.
            this.ClearBirdSpots(tof);
            if (!this.GetProxy<PlayfieldProxy>().Playfield.Contains(tof))
            {
                return;
            }

            if (displayObject.Transform.childCount == 0)
            {
                return;
            }

            // Only direct children are scanned; 5 children with 2 names carrying the prefix give a
            // list of 2 with capacity 5.
            List<Transform> birdSpots = null;
            // find bird spots
            for (int i = 0; i < displayObject.Transform.childCount; i++)
            {
                var child = displayObject.Transform.GetChild(i);
                if (child.name.StartsWith(Constants.BirdSpotNamePrefix))
                {
                    if (null == birdSpots)
                    {
                        birdSpots = new List<Transform>(displayObject.Transform.childCount);
                    }

                    birdSpots.Add(child);
                }
            }

            if (null != birdSpots)
            {
                // Spots on buildings that can own birds stay out of the pool and the priority
                // list; birds reach them only as home spots.
                birdSpotsByTileObject.Add(tof, birdSpots);

                // if current tile cannot own birds
                if (!tileObjectsThatCanOwnBirds.Contains(tof.Definition))
                {
                    // widget spot
                    availableSpots.AddRange(birdSpots);
                    // Before view start, spots only join the pool; after it, they also become
                    // priority spots and every bridge is told.
                    if (viewStarted)
                    {
                        priorityList.AddRange(birdSpots);
                        foreach (var bridge in bridgeByWidget.Values)
                        {
                            bridge.UpdatePrioritySpot();
                        }
                    }

                    foreach (var bridge in bridgeByWidget.Values)
                    {
                        bridge.UpdateBirdSpots();
                    }
                }
            }
        }

        private void ClearBirdSpots(TileObjectItem tof)
        {
            if (null != tof && birdSpotsByTileObject.ContainsKey(tof))
            {
                // The list is copied because the entry is removed below, while the spots are still
                // passed to the bridges afterwards.
                var spots = birdSpotsByTileObject[tof].ToList();
                foreach (var entry in spots)
                {
                    if (availableSpots.Contains(entry))
                    {
                        availableSpots.Remove(entry);
                    }

                    if (unavailableSpots.ContainsValue(entry))
                    {
                        // Freeing a locked spot removes its widget's entry, so that widget no
                        // longer holds a spot.
                        unavailableSpots.Remove(unavailableSpots.First(kv => kv.Value == entry).Key);
                    }

                    if (priorityList.Contains(entry))
                    {
                        priorityList.Remove(entry);
                    }
                }

                birdSpotsByTileObject.Remove(tof);
                foreach (var bridge in bridgeByWidget.Values)
                {
                    // Bridges receive the removed spots so birds sitting on them can react.
                    bridge.UpdateParentSpot(tof, spots);
                }
            }
        }

        private void OnDisplayObjectCreated(RootItem item, IDisplayObject displayObject)
        {
            OnTileObjectDisplayObjectCreated(item as TileObjectItem, displayObject);
        }

        private void OnTileObjectDisplayObjectDestroyed(RootItem item)
        {
            var tof = item as TileObjectItem;
            // Items that are not tile objects, or that had no spots, need no cleanup.
            if (null != tof && birdSpotsByTileObject.ContainsKey(tof))
            {
                this.ClearBirdSpots(tof);
            }
        }

        private void RecycleSpot(Transform spot)
        {
            if (null != spot)
            {
                // Home spots never go back into the pool.
                if (parentSpotByWidget.ContainsValue(spot))
                {
                    return;
                }

                // The pool check keeps a spot from being added twice.
                if (unavailableSpots.ContainsValue(spot) && !availableSpots.Contains(spot))
                {
                    var item = unavailableSpots.FirstOrDefault(kv => kv.Value == spot).Key;
                    availableSpots.Add(spot);
                    unavailableSpots.Remove(item);
                }
            }
        }

        private void LockSpot(Transform spot, WidgetItem item)
        {
            if (null != spot)
            {
                // Home spots are neither taken from the pool nor recorded as locked.
                if (parentSpotByWidget.ContainsValue(spot))
                {
                    return;
                }
                availableSpots.Remove(spot);
                unavailableSpots.Add(item, spot);
            }
        }

        private Transform FuncGetParentSpotOutOfEdit(WidgetItem item, Transform oldSpot)
        {
            // oldSpot is not consulted; the result is the widget's home spot or null.
            if (parentSpotByWidget.ContainsKey(item))
            {
                return parentSpotByWidget[item];
            }

            return null;
        }

        private Transform FuncTakeSpotInEdit(WidgetItem item, Transform oldSpot)
        {
            // The old spot is freed first so it can be chosen again; if this widget held it, its
            // unavailableSpots entry is released for the new lock.
            RecycleSpot(oldSpot);

            // Priority spots are served first, in insertion order.
            if (0 < priorityList.Count)
            {
                var newSpot = priorityList.First();
                priorityList.Remove(newSpot);
                LockSpot(newSpot, item);
                return newSpot;
            }
            else
            {
                // Candidates are the pool plus the widget's own home spot.
                var acceptableSpots = availableSpots.ToList();
                if (parentSpotByWidget.ContainsKey(item))
                {
                    acceptableSpots.Add(parentSpotByWidget[item]);
                }

                if (0 < acceptableSpots.Count)
                {
                    Transform newSpot = null;
                    // Sorting on random keys shuffles the candidates; a spot other than the old
                    // one is preferred, so candidates {A, B} with old spot A give B, and A is
                    // taken only when it is the sole candidate.
                    acceptableSpots = acceptableSpots.OrderBy(s => random.Next()).ToList();
                    if (null != oldSpot)
                    {
                        // we only try to find another spot
                        newSpot = acceptableSpots.FirstOrDefault(s => s != oldSpot);
                    }

                    if (null == newSpot)
                    {
                        newSpot = acceptableSpots.First();
                    }

                    LockSpot(newSpot, item);
                    return newSpot;
                }
            }

            // Null when there are neither priority spots nor candidates.
            return null;
        }

        private Transform FuncResetSpotInEdit(WidgetItem item, Transform oldSpot)
        {
            // Only a priority spot moves the bird; otherwise null is returned and the old spot
            // stays locked.
            if (0 < priorityList.Count)
            {
                var newSpot = priorityList.First();
                priorityList.Remove(newSpot);
                RecycleSpot(oldSpot);
                LockSpot(newSpot, item);
                return newSpot;
            }

            return null;
        }

        private bool ContainsBirdSpots(TileObjectItem key)
        {
            // Filter that keeps focused tile objects whose spots are known.
            return birdSpotsByTileObject.ContainsKey(key);
        }

        private static bool BirdFilter(WidgetItem item)
        {
            return item.Definition.Family == Family.WidgetBird;
        }
    }
}
