/*
 * Holds several dialogue views for a shop and its social features. A static pool inside the shop
 * category dialogue stores a template per key, hands out instances and takes them back for reuse.
 * The offer dialogue builds one charge entry per visible invoice of its bound offer and queues
 * icon containers for loading. The friends list creates one row per unique friend, and each row
 * shows loading text until a profile request answers with name, key, picture and level. Each view
 * removes what it created in Clear, and a cleared social row ignores later calls and callbacks.
 */
using System.Collections.Generic;
using Common.Linq;
using Life.Model;
using Life.Model.Remote;
using Life.Unity.Utility;
using Life.Unity.View;
using CastleLife.View;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
    public abstract partial class DialogueShopCategoryBase : LifeViewMonoBehaviour.DialogueBase, IUnityShopOfferCategoriesProcessor, IUnityShopPaymentProductsProcessor
    {
        /// <summary>
        /// Grid item base class.
        /// </summary>
        protected partial class GridItem
        {
            /// <summary>
            /// Binds a view object and the tag that Equals later compares against.
            /// </summary>
            public void Init(GameObject uiObject, string tag)
            {
                View = uiObject;
                Tag = tag;
            }

            /// <summary>
            /// Uses string.Compare, which is case-sensitive and culture-aware; a null Tag matches
            /// only a null argument, because Compare treats two nulls as equal and puts null before
            /// every string.
            /// </summary>
            public bool Equals(string o)
            {
                return 0 == string.Compare(Tag, o);
            }
        }
        /// <summary>
        /// Pool object.
        /// </summary>
        protected static class Pool
        {
            /// <summary>
            /// Store prefab in pool.
            /// </summary>
            public static void Store(GameObject prefab, string key)
            {
                // A key is stored once; a second Store with the same key keeps the first template
                // and creates no new list.
                if (prefabs.ContainsKey(key))
                {
                    return;
                }

                prefabs.Add(key, prefab);
                pooledObject.Add(key, new List<GameObject>());
            }

            /// <summary>
            /// Destroy the instance.
            /// </summary>
            public static void Destroy(GameObject clone)
            {
                // Untracked clones are destroyed as well; the check only keeps the active-object
                // map in step.
                if (activeObjects.ContainsKey(clone))
                {
                    activeObjects.Remove(clone);
                }

                Object.Destroy(clone);
            }

            /// <summary>
            /// Set the clone inactive.
            /// </summary>
            public static void Dispose(GameObject clone)
            {
                // Only clones handed out by Restore go back into their key's list for reuse;
                // anything else is destroyed.
                if (activeObjects.ContainsKey(clone))
                {
                    var key = activeObjects[clone];
                    activeObjects.Remove(clone);
                    pooledObject[key].Add(clone);
                }
                else
                {
                    Object.Destroy(clone);
                }
            }

            /// <summary>
            /// Retrieve prefab instance. If there is no instance, create one.
            /// </summary>
            public static GameObject Restore(string key)
            {
                GameObject clone = null;

                // An unknown key returns null without instantiating anything, so Store must run
                // first for each key.
                if (pooledObject.ContainsKey(key))
                {
                    if (0 < pooledObject[key].Count)
                    {
                        // Reuse takes the clone at index 0, the earliest returned; only when the
                        // list is empty is a new copy made from the stored template.
                        clone = pooledObject[key][0];
                        pooledObject[key].Remove(clone);
                    }
                    else
                    {
                        clone = Object.Instantiate(prefabs[key]);
                    }

                    UnityGameObjectHelper.Init(clone);

                    // Registering the clone lets Dispose find its key again later.
                    activeObjects.Add(clone, key);
                }

                return clone;
            }

            /// <summary>
            /// Static, so templates and pooled clones are shared by every dialogue instance and
            /// outlive any one of them; prefabs maps key to template, pooledObject maps key to idle
            /// clones, and activeObjects maps each handed-out clone back to its key.
            /// </summary>
            static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
            static Dictionary<string, List<GameObject>> pooledObject = new Dictionary<string, List<GameObject>>();
            static Dictionary<GameObject, string> activeObjects = new Dictionary<GameObject, string>();
        }
    }

    /// <summary>
    /// Displays one offer: a grid with an entry per visible charge invoice, plus every icon
    /// container under the dialogue set to the offer's definition.
    /// </summary>
    public abstract class DialogueShopOfferBase : LifeViewMonoBehaviour.DialogueBase, IUnityPromptOfferProcessor
    {
        public UIRepositionGrid ChargeGrid;
        /// <summary>
        /// Resource jobs that Clear cancels, passing true, and then forgets.
        /// </summary>
        protected readonly List<Common.Resource.IResourceLoaderJob> ResourceLoadJobs = new List<Common.Resource.IResourceLoaderJob>();

        /// <summary>
        /// Offer returns the same value as OfferItem; Bind and Display only store the offer, and
        /// Load builds the content from it.
        /// </summary>
        public Life.Model.OfferItem OfferItem { get; private set; }
        public Life.Model.OfferItem Offer { get { return OfferItem; } }

        public void Bind(Life.Model.OfferItem offer, Life.Model.RootItem item = null)
        {
            OfferItem = offer;
        }

        /// <summary>
        /// Charge entries made by CreateChargeGridContent, kept so Clear can clear and destroy
        /// exactly those.
        /// </summary>
        private readonly List<GameObject> loadedGameObjects = new List<GameObject>();

        protected DialogueShopOfferBase()
        {
        }

        public override void Load(Life.Unity.Model.UnityViewProxy viewProxy)
        {
            base.Load(viewProxy);

            // Without an offer, Load builds nothing, so Bind or Display has to be called before
            // Load.
            if (null != OfferItem)
            {
                CreateChargeGridContent();
                Init();
            }
        }

        public override void Clear()
        {
            foreach (var job in ResourceLoadJobs)
            {
                job.Cancel(true);
            }

            ResourceLoadJobs.Clear();

            foreach (var job in LoadJobs)
            {
                job.Cancel();
            }

            LoadJobs.Clear();

            foreach (var loadedGameObject in loadedGameObjects)
            {
                // Each entry's charge container is cleared before its GameObject is destroyed.
                UnityGameObjectHelper.FindComponent<DialogueShopChargeContainerBase>(loadedGameObject, true).Clear();
                Object.Destroy(loadedGameObject);
            }

            foreach (var component in UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(gameObject, true))
            {
                component.Clear();
            }

            loadedGameObjects.Clear();

            base.Clear();
        }

        public void Display(Life.Model.OfferItem offerItem, Life.Model.RootItem targetRootItem = null)
        {
            OfferItem = offerItem;
        }

        private void CreateChargeGridContent()
        {
            // The grid's first UIPrefab template is the source for every entry; it is hidden so
            // only the copies show.
            GameObject prefab = UnityComponentHelper.FindComponent<UIPrefab>(ChargeGrid, true).Prefabs[0];
            UnityUIHelper.HidePrefabs(prefab);

            // Only invoices whose IsVisible returns true get an entry: three invoices with one
            // hidden give two entries.
            var chargeInvoices = OfferItem.Invoices.Where(o => o.IsVisible());

            foreach (var chargeInvoice in chargeInvoices)
            {
                GameObject child = UnityUIHelper.CreateChild(ChargeGrid.gameObject, prefab, false);
                var chargeContainer = UnityGameObjectHelper.FindComponent<DialogueShopChargeContainerBase>(child.gameObject, true);
                chargeContainer.ShowIcon(chargeInvoice);
                // Queued in PendingLoadContent together with the icon containers added by Init.
                PendingLoadContent.Add(chargeContainer);
                loadedGameObjects.Add(child);
                child.SetActive(true);
            }

            // Reposition runs once, after all entries exist, so the grid lays them out together.
            ChargeGrid.Reposition();
        }

        private void Init()
        {
            // Every icon container found under this dialogue gets the offer's definition and is
            // queued for loading.
            foreach (var component in UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueDefinitionIconContainerBase>(gameObject, true))
            {
                component.SetDefinition(OfferItem.OfferDefinition);
                PendingLoadContent.Add(component);
            }
        }
    }

    public abstract class DialogueFriendsListBase : LifeViewMonoBehaviour.DialogueBase
    {
        public GameObject LoadingIndicator;
        public GameObject PrefabFriend;
        /// <summary>
        /// Maps each shown friend to its row; Friends exposes the keys, and Clean clears and
        /// destroys every row.
        /// </summary>
        private readonly Dictionary<FriendAsset, DialogueSocialUserBase> gridItemByRootDefinition = new Dictionary<FriendAsset, DialogueSocialUserBase>();
        public ICollection<FriendAsset> Friends { get { return gridItemByRootDefinition.Keys; } }

        private GameObject itemsParent;
        private UnityUIHelper.ResetScrollViewHelper resetScrollViewHelper;

        protected DialogueFriendsListBase()
        {
        }

        #region LifeViewMonoBehaviour implementation

        public override void Load(Life.Unity.Model.UnityViewProxy viewProxy)
        {
            base.Load(viewProxy);
            // The row parent and the scroll reset helper are looked up from the template on the
            // first Load only.
            if (null == itemsParent)
            {
                itemsParent = PrefabFriend.transform.parent.gameObject;
            }

            if (resetScrollViewHelper == null)
            {
                resetScrollViewHelper = new UnityUIHelper.ResetScrollViewHelper(NGUITools.FindInParents<UIScrollView>(PrefabFriend));
            }

            UnityUIHelper.HidePrefabs(PrefabFriend);
            UpdatePlaceholders();
        }

        public override void Clear()
        {
            Clean();
            base.Clear();
        }

        #endregion

        #region Framework implementation

        public void DisplayFriends(Life.Unity.Model.UnitySocialProfile userSocialProfile, IEnumerable<FriendAsset> friends, Common.Mvc.IController controller)
        {
            // Existing rows are removed first, so each call replaces the list rather than adding
            // to it.
            Clean();

            if (resetScrollViewHelper != null)
            {
                resetScrollViewHelper.Reset();
            }

            // Nothing to do if null is given...
            if (null == friends)
            {
                return;
            }

            // Network ids of rows already shown; an id is added only when a row was actually
            // built.
            HashSet<string> userIds = new HashSet<string>();

            // Friends are reduced to one per ClientId, and then again to one per NetworkId,
            // since the two ids can repeat independently.
            foreach (var entry in System.Linq.Enumerable.DistinctBy(friends, f => f.ClientId).ToArray())
            {
                // Ignore duplicates
                if (userIds.Contains(entry.NetworkId))
                {
                    // Example: friends (client 1, network x), (client 1, network y) and (client 2,
                    // network x) give one row; the second shares a client id and is dropped by
                    // DistinctBy, the third shares network x and is skipped here.
                    continue;
                }

                GameObject container = UnityUIHelper.CreateChild(itemsParent, PrefabFriend, false);

                // Each row is named from its client id, which the DistinctBy above keeps unique.
                container.name = string.Format("friendpanel.{0}", entry.ClientId);

                DialogueSocialUserBase gridItem = UnityGameObjectHelper.FindComponentRecursively<DialogueSocialUserBase>(container, true);
                if (null != gridItem)
                {
                    // The row gets the friend and controller before its Load, so its placeholders
                    // start as loading text.
                    gridItem.Display(entry, controller);
                    gridItem.Load(ViewProxy);
                    userIds.Add(entry.NetworkId);
                    gridItemByRootDefinition.Add(entry, gridItem);
                }
                else
                {
                    Object.Destroy(container);
                }

                container.SetActive(true);
            }
        }

        public void DisplayLoadingIndicator(bool visible)
        {
            LoadingIndicator.SetActive(visible);
        }

        protected override void C()
        {
            // Besides the base work, the list's placeholders and graphics are refreshed.
            base.C();

            UpdatePlaceholders();
            UpdateGraphics();
        }

#endregion

        #region Private

        private void Clean()
        {
            foreach (var gridItem in gridItemByRootDefinition)
            {
                gridItem.Value.Clear();
                Destroy(gridItem.Value.gameObject);
            }

            gridItemByRootDefinition.Clear();
        }

#endregion
    }

    public abstract class DialogueSocialUserBase : LifeViewMonoBehaviour.DialogueBase
    {
        public UITexture ProfileTexture;
        #region Private fields

        Common.Mvc.IController controller;

        FriendAsset user;
        /// <summary>
        /// Starts true and becomes false in Clear; from then on Display, the profile request and
        /// the profile callback are all skipped, so a reply that arrives after the row was cleared
        /// changes nothing.
        /// </summary>
        bool isValid = true;

        #endregion

        protected DialogueSocialUserBase()
        {
        }

        #region LifeViewMonoBehaviour implementation

        public override void Load(Life.Unity.Model.UnityViewProxy viewProxy)
        {
            base.Load(viewProxy);

            UpdatePlaceholders();
        }

        public override void Clear()
        {
            base.Clear();

            isValid = false;
        }
#endregion

#region Framework implementation

        public void Display(FriendAsset user, Common.Mvc.IController controller)
        {
            if (isValid)
            {
                this.controller = controller;
                this.user = user;

                // All three labels show the loading key until OnFriendProfile replaces them with
                // real values.
                I18nPlaceholders loadingPlaceholders = new I18nPlaceholders(3);

                loadingPlaceholders.Add(I18nPlaceholderName.profile_username.ToString(), I18nPlaceholderName.loading.ToString());
                loadingPlaceholders.Add(I18nPlaceholderName.@string.ToString(), I18nPlaceholderName.loading.ToString());
                loadingPlaceholders.Add(I18nPlaceholderName.level_number.ToString(), I18nPlaceholderName.loading.ToString());

                AddI18nPlaceholders(loadingPlaceholders);
            }
        }

        protected override void C()
        {
            base.C();

            UpdatePlaceholders();

            // Relies on Display having set user and controller before this runs.
            if (isValid)
            {
                foreach (var dialogueItemList in UnityComponentHelper.FindComponentsRecursively<UIScrollView>(this, true))
                {
                    dialogueItemList.ResetPosition();
                }

                // The picture is requested at the texture's current width and height, and the
                // reply is handled by OnFriendProfile.
                this.controller.SendNotification(new Life.Controller.SocialRequestProfileSingleNotification()
                {
                    Network = user.Network,
                    NetworkId = user.NetworkId,
                    PictureDimension = new Common.Math.Vector2I(ProfileTexture.width, ProfileTexture.height),
                    Callback = OnFriendProfile
                });
            }
        }

        #endregion

        #region Private

        void OnFriendProfile(Life.Model.SocialResult result, Life.Model.ISocialProfile profile)
        {
            if (isValid)
            {
                // If the icon is not a Texture2D, the cast yields null and the texture is cleared.
                ProfileTexture.mainTexture = profile.Icon as UnityEngine.Texture2D;

                I18nPlaceholders loadingPlaceholders = new I18nPlaceholders(3);

                loadingPlaceholders.Add(I18nPlaceholderName.profile_username.ToString(), profile.Name);
                loadingPlaceholders.Add(I18nPlaceholderName.@string.ToString(), profile.Key);
                // The level placeholder is filled from the friend's level, not from the profile.
                loadingPlaceholders.Add(I18nPlaceholderName.level_number.ToString(), user.Level.ToString());

                AddI18nPlaceholders(loadingPlaceholders);

                // Labels are refreshed so the new placeholder values appear at once.
                foreach (LifeViewMonoBehaviour.WidgetLabelBase widgetLabel in UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(this, true))
                {
                    widgetLabel.RefreshWidget();
                }

                UpdateGraphics();
            }
        }

        #endregion
    }
}
