/*
 * Dialogue base classes for prompts, charge invoices, child-dialogue collections, rewards,
 * definition icons and generic offer lists follow one pattern: setters store models, and widgets
 * are updated from those models on load or on a later frame. The invoice container and the
 * offer-list container mark themselves dirty when a setter receives a different model object, then
 * rebuild in LateUpdate or in their C override. The invoice container fills i18n placeholders and
 * sprite widgets from the invoice, then shows one state object: OK for an underflow, EXCHANGE when
 * an offer matches the invoice, otherwise NO_EXCHANGE. The icon container picks a texture source
 * from its definition, and when a load starts it completes preload in OnLoadIcon, which each load
 * is given as its callback. The collection container maps child dialogues by id and forwards
 * Destroy and LateUpdate to them, and the Destroy methods cancel pending jobs and clear maps
 * before calling the base.
 */
using System;
using System.Collections.Generic;
using Common.Linq;
using Common.Resource;
using Common.Utility;
using Life.Model;
using static Life.Model.ChargeDefinition;
using Life.Model.Data;
using Life.Unity.Model;
using Life.Unity.Utility;
using Life.Unity.View;
using UnityEngine;
using Vector2 = UnityEngine.Vector2;
using Vector3 = UnityEngine.Vector3;
using Vector4 = UnityEngine.Vector4;

public partial class LifeViewMonoBehaviour
{
    public abstract partial class DialoguePromptBase : DialogueBase, IUnityPromptProcessor
    {
        /// <summary>
        /// Children are torn down before the base: every info icon container found under this
        /// GameObject is destroyed, then the grid's children if a grid is assigned.
        /// </summary>
        public override void Destroy()
        {
            foreach (var infoIconContainer in UnityGameObjectHelper.FindComponentsRecursively<DialogueInfoIconContainerBase>(gameObject, true))
            {
                infoIconContainer.Destroy();
            }
            if (null != ItemsGrid)
            {
                ItemsGrid.DestroyChildren();
            }
            base.Destroy();
        }

        public void A(string asset)
        {
            iconAsset = asset;
        }
    }

    /// <summary>
    /// Shows one charge invoice. Placeholders and sprites come from the invoice's stock type, and
    /// one per-state GameObject is activated depending on underflow and on whether an offer
    /// matches.
    /// </summary>
    public abstract class DialogueChargeInvoiceContainerBase : DialogueBase, IUnityChargeInvoiceProcessor, IUnityCustomOfferItemsProcessor
    {
        /// <summary>
        /// Parallel to InvoiceStateItems: MapStates pairs entry i of this array with entry i of
        /// that one, so both must be in the same order and the item array must be at least as long.
        /// </summary>
        public InvoiceState[] InvoiceStates;
        public GameObject[] InvoiceStateItems;

        ChargeInvoice chargeInvoice;
        IEnumerable<OfferItem> invoiceOfferItems;

        IResourceLoaderJob resourceLoadJob;

        /// <summary>
        /// Built by MapStates during Load and set to null by Destroy; the state lookups return no
        /// items while it is null.
        /// </summary>
        Dictionary<InvoiceState, GameObject> itemByInvoiceState;
        /// <summary>
        /// Set by either setter when a different object arrives and consumed in LateUpdate, so
        /// several setter calls in one frame cause only one refresh.
        /// </summary>
        bool isDirty;

        /// <summary>
        /// The map is built after base.Load and before the first OnRefreshUI, so that first pass
        /// can already toggle the state objects; with no invoice set yet, that pass returns at
        /// once.
        /// </summary>
        public override void Load(UnityViewProxy model)
        {
            base.Load(model);
            MapStates();
            OnRefreshUI();
            OnPreloadCompleted();
            LoadPendingContent();
        }

        /// <summary>
        /// The job is cancelled before the state map and the invoice are dropped; after this, both
        /// state lookups see a null map and return nothing.
        /// </summary>
        public override void Destroy()
        {
            if (null != resourceLoadJob)
            {
                resourceLoadJob.Cancel(true); resourceLoadJob = null;
            }
            if (null != itemByInvoiceState)
            {
                itemByInvoiceState.Clear(); itemByInvoiceState = null;
            }

            chargeInvoice = null;

            base.Destroy();
        }

        /// <summary>
        /// Labels are refreshed after OnRefreshUI so they read the placeholder values it has just
        /// set; the flag is cleared only after both steps.
        /// </summary>
        public override void LateUpdate()
        {
            if (isDirty)
            {
                OnRefreshUI();
                foreach (WidgetLabelBase label in
                    UnityComponentHelper.FindComponentsRecursively<WidgetLabelBase>(this, true))
                {
                    label.RefreshWidget();
                }
                isDirty = false;
            }

            base.LateUpdate();
        }

        /// <summary>
        /// Passing the object already held leaves isDirty unchanged; any other value, null
        /// included, marks the dialogue for a refresh in the next LateUpdate.
        /// </summary>
        public void SetChargeInvoice(ChargeInvoice chargeInvoice)
        {
            if (this.chargeInvoice != chargeInvoice)
            {
                isDirty = true;
            }

            this.chargeInvoice = chargeInvoice;
        }

        /// <summary>
        /// The sequence is compared by reference, so the same enumerable instance with changed
        /// content does not mark the dialogue dirty.
        /// </summary>
        public void SetCustomOfferItemModels(IEnumerable<OfferItem> invoiceOfferItems)
        {
            if (this.invoiceOfferItems != invoiceOfferItems)
            {
                isDirty = true;
            }

            this.invoiceOfferItems = invoiceOfferItems;
        }

        /// <summary>
        /// Refreshes from the current invoice before the base C runs.
        /// </summary>
        protected override void C()
        {
            OnRefreshUI();
            base.C();
        }

        /// <summary>
        /// Duplicate entries in InvoiceStates make Dictionary.Add throw, and an InvoiceStateItems
        /// array shorter than InvoiceStates throws IndexOutOfRangeException.
        /// </summary>
        void MapStates()
        {
            itemByInvoiceState = new Dictionary<InvoiceState, GameObject>(InvoiceStates.Length);
            for (int ii = 0; ii < InvoiceStates.Length; ii++)
            {
                itemByInvoiceState.Add(InvoiceStates[ii], InvoiceStateItems[ii]);
            }
        }

        /// <summary>
        /// Order: placeholders first, then the exchange offer's fee and button parameter, then
        /// sprites, then the state objects. When no offer matches, the buttons keep whatever offer
        /// they were given earlier.
        /// </summary>
        void OnRefreshUI()
        {
            if (null == chargeInvoice)
            {
                return;
            }

            // These values go to i18nPlaceholders, while exchangeFee below goes to
            // GetI18nPlaceholders(). The exchange fee is only set when a matching offer exists, so
            // with no offer it keeps whatever value it had before.
            i18nPlaceholders.SetValue(i18nPlaceholderKeys.iconAsset, chargeInvoice.StockTypeDefinition.IconName.ToI18nPlaceholder());
            i18nPlaceholders.SetValue(i18nPlaceholderKeys.totalStock, chargeInvoice.TotalStockAmount);
            i18nPlaceholders.SetValue(i18nPlaceholderKeys.totalFee, chargeInvoice.TotalFeeAmount);
            i18nPlaceholders.SetValue(i18nPlaceholderKeys.totalLabel, (chargeInvoice.StockTypeDefinition.IconName + i18nPlaceholderKeys.shapeLabel).ToI18nPlaceholder());

            OfferItem offerExchange = FindOfferItemForChargeInvoice(chargeInvoice, invoiceOfferItems);
            if (null != offerExchange)
            {
                // Single throws unless the matching offer carries exactly one invoice.
                GetI18nPlaceholders().SetValue(i18nPlaceholderKeys.exchangeFee, offerExchange.Invoices.Single().TotalFeeAmount);

                // Every custom-event button under this GameObject gets the matching offer as its
                // parameter.
                ButtonCustomEventBase[] buttonCustomComponents = UnityGameObjectHelper.FindComponentsRecursively<ButtonCustomEventBase>(gameObject, true);
                foreach (ButtonCustomEventBase button in buttonCustomComponents)
                {
                    button.ObjectParameter = offerExchange;
                }
            }

            // Every sprite widget shows the stock type's icon asset, and every definition sprite
            // gets the stock type definition itself.
            WidgetSpriteBase[] widgetSprites = UnityGameObjectHelper.FindComponentsRecursively<WidgetSpriteBase>(gameObject, true);
            foreach (WidgetSpriteBase widgetSprite in widgetSprites)
            {
                widgetSprite.SetSpriteAssets(new string[] { chargeInvoice.StockTypeDefinition.IconAsset });
            }
            WidgetDefinitionSpriteBase[] widgetDefinitionSprites = UnityGameObjectHelper.FindComponentsRecursively<WidgetDefinitionSpriteBase>(gameObject, true);
            foreach (WidgetDefinitionSpriteBase widgetDefinitionSprite in widgetDefinitionSprites)
            {
                widgetDefinitionSprite.SetSpriteDefinition(chargeInvoice.StockTypeDefinition);
            }

            AdjustInvoiceStates(chargeInvoice);
        }

        /// <summary>
        /// The chosen item is activated before the others are hidden; the two sets do not overlap
        /// because both come from the same three-way decision.
        /// </summary>
        void AdjustInvoiceStates(ChargeInvoice chargeInvoice)
        {
            foreach (GameObject item in GetActiveStateItems(chargeInvoice))
            {
                item.SetActive(true);
            }
            foreach (GameObject item in GetInactiveStateItems(chargeInvoice))
            {
                item.SetActive(false);
            }
        }

        /// <summary>
        /// Priority: underflow wins, then a matching offer, otherwise no exchange. For example, an
        /// invoice with Underflow false and one matching offer yields the EXCHANGE item. A chosen
        /// state whose key is missing from the map makes the indexer throw KeyNotFoundException.
        /// </summary>
        IEnumerable<GameObject> GetActiveStateItems(ChargeInvoice chargeInvoice)
        {
            if (null == itemByInvoiceState || 0 == itemByInvoiceState.Count)
            {
                return new GameObject[0];
            }

            if (chargeInvoice.Underflow)
            {
                return new GameObject[] { itemByInvoiceState[InvoiceState.OK] };
            }

            if (null != FindOfferItemForChargeInvoice(chargeInvoice, invoiceOfferItems))
            {
                return new GameObject[] { itemByInvoiceState[InvoiceState.EXCHANGE] };
            }

            return new GameObject[] { itemByInvoiceState[InvoiceState.NO_EXCHANGE] };
        }

        /// <summary>
        /// Returns every mapped item except the one GetActiveStateItems picks, as a lazy query that
        /// AdjustInvoiceStates enumerates at once. In the EXCHANGE example, the NO_EXCHANGE and OK
        /// items are hidden; an empty map yields an empty sequence.
        /// </summary>
        IEnumerable<GameObject> GetInactiveStateItems(ChargeInvoice chargeInvoice)
        {
            if (null == itemByInvoiceState)
            {
                return new GameObject[0];
            }

            if (chargeInvoice.Underflow)
            {
                return itemByInvoiceState.Where(kv => InvoiceState.OK != kv.Key).Select(kv => kv.Value);
            }

            if (null != FindOfferItemForChargeInvoice(chargeInvoice, invoiceOfferItems))
            {
                return itemByInvoiceState.Where(kv => InvoiceState.EXCHANGE != kv.Key).Select(kv => kv.Value);
            }

            return itemByInvoiceState.Where(kv => InvoiceState.NO_EXCHANGE != kv.Key).Select(kv => kv.Value);
        }

        /// <summary>
        /// Called up to three times per refresh, once by OnRefreshUI and once by each state lookup,
        /// and each call scans the whole sequence.
        /// </summary>
        OfferItem FindOfferItemForChargeInvoice(ChargeInvoice chargeInvoice, IEnumerable<OfferItem> offerItems)
        {
            // Returns the first offer whose root matches the invoice's stock type, whose effective
            // amount equals the invoice amount and whose state is not NoRequirements; null when
            // none match. The product is cast to int, so it is truncated toward zero: Quantity 3,
            // AmountFactor 1.5 and Amount 10 give 45, and 2.9 in total would match an invoice of
            // 2. An offerItems of null throws here, so SetCustomOfferItemModels must run before a
            // non-null invoice is refreshed.
            return (from offerItem in offerItems
                   where offerItem.OfferDefinition.RootDefinition == chargeInvoice.StockTypeDefinition
                       && (int)(offerItem.C() * offerItem.c() * (float)offerItem.OfferDefinition.bA)
                            == chargeInvoice.TotalFeeAmount
                   where OfferState.NoRequirements != offerItem.OfferState
                   select offerItem).FirstOrDefault();
        }

        /// <summary>
        /// NO_EXCHANGE is this enum's default value.
        /// </summary>
        public enum InvoiceState { NO_EXCHANGE = 0, EXCHANGE, OK }
    }

    /// <summary>
    /// Holds child dialogues addressed by string id and forwards Destroy and LateUpdate to every
    /// child.
    /// </summary>
    public abstract class DialogueCollectionContainerBase : DialogueBase
    {
        /// <summary>
        /// Parallel to Dialogues: Ids[i] names Dialogues[i].
        /// </summary>
        public string[] Ids;
        public DialogueBase[] Dialogues;

        Dictionary<string, DialogueBase> dialogueById = new Dictionary<string, DialogueBase>();

        /// <summary>
        /// The map is filled before base.Load runs, so lookups by id already work at that point.
        /// </summary>
        public override void Load(UnityViewProxy model)
        {
            MapDialogues();
            base.Load(model);
            OnPreloadCompleted();
            LoadPendingContent();
        }

        /// <summary>
        /// The map is cleared first, then each child is destroyed, then the base is destroyed.
        /// </summary>
        public override void Destroy()
        {
            dialogueById.Clear();

            foreach (DialogueBase dialogue in Dialogues)
            {
                dialogue.Destroy();
            }

            base.Destroy();
        }

        /// <summary>
        /// Each child updates before this container's own base LateUpdate runs.
        /// </summary>
        public override void LateUpdate()
        {
            foreach (DialogueBase dialogue in Dialogues)
            {
                dialogue.LateUpdate();
            }

            base.LateUpdate();
        }

        /// <summary>
        /// An unknown id throws KeyNotFoundException rather than returning null.
        /// </summary>
        public DialogueBase GetDialogue(string id)
        {
            return dialogueById[id];
        }

        /// <summary>
        /// Clearing first lets a second Load rebuild the map. Duplicate ids throw, and an Ids array
        /// shorter than Dialogues throws an index error.
        /// </summary>
        void MapDialogues()
        {
            dialogueById.Clear();
            for (int ii = 0; ii < Dialogues.Length; ii++)
            {
                dialogueById.Add(Ids[ii], Dialogues[ii]);
            }
        }
    }

    /// <summary>
    /// Fills the icon and amount placeholders and every sprite widget from a root definition, a
    /// reward definition or a reward value. Each setter does nothing on null, so earlier values
    /// stay.
    /// </summary>
    public abstract class DialogueContainerRewardBase : DialogueBase
    {
        public override void Load(UnityViewProxy model)
        {
            base.Load(model);
            OnPreloadCompleted();
            b();
        }

        /// <summary>
        /// The amount goes unchanged into the totalStock placeholder.
        /// </summary>
        public void SetRootDefinition(RootDefinition rootDefinition, uint amount)
        {
            if (null != rootDefinition)
            {
                GetI18nPlaceholders().SetValue(i18nPlaceholderKeys.iconAsset, rootDefinition.IconName.ToI18nPlaceholder());
                GetI18nPlaceholders().SetValue(i18nPlaceholderKeys.totalStock, amount);

                // Screen widgets.
                foreach (WidgetSpriteBase widgetSprite in UnityComponentHelper.FindComponentsRecursively<WidgetSpriteBase>(this, true))
                {
                    widgetSprite.SetSpriteAssets(new string[] { rootDefinition.IconAsset });
                }
                foreach (WidgetDefinitionSpriteBase widgetDefinitionSprite in UnityComponentHelper.FindComponentsRecursively<WidgetDefinitionSpriteBase>(this, true))
                {
                    widgetDefinitionSprite.SetSpriteDefinition(rootDefinition);
                }
            }
        }

        /// <summary>
        /// The amount is scaled before conversion: rewardAmount 10 with levelFactor 1.5 passes 15
        /// to GetGainAmount, whose result becomes totalStock. The icon and sprites come from the
        /// gain definition, not from the reward definition.
        /// </summary>
        public void SetRewardDefinition(RewardDefinition rewardDefinition, int rewardAmount, float levelFactor)
        {
            if (null != rewardDefinition)
            {
                GetI18nPlaceholders().SetValue(i18nPlaceholderKeys.iconAsset, rewardDefinition.GainDefinition.IconName.ToI18nPlaceholder());
                GetI18nPlaceholders().SetValue(i18nPlaceholderKeys.totalStock, rewardDefinition.GetGainAmount(rewardAmount * levelFactor));

                // Screen widgets.
                foreach (WidgetSpriteBase widgetSprite in UnityComponentHelper.FindComponentsRecursively<WidgetSpriteBase>(this, true))
                {
                    widgetSprite.SetSpriteAssets(new string[] { rewardDefinition.GainDefinition.IconAsset });
                }
                foreach (WidgetDefinitionSpriteBase widgetDefinitionSprite in UnityComponentHelper.FindComponentsRecursively<WidgetDefinitionSpriteBase>(this, true))
                {
                    widgetDefinitionSprite.SetSpriteDefinition(rewardDefinition.GainDefinition);
                }
            }
        }

        /// <summary>
        /// Uses the value's own definition and TotalAmount, with no scaling.
        /// </summary>
        public void SetRewardDefinition(RewardDefinition.RewardStruct reward)
        {
            if (reward != null)
            {
                GetI18nPlaceholders().SetValue(i18nPlaceholderKeys.iconAsset, reward.Definition.IconName.ToI18nPlaceholder());
                GetI18nPlaceholders().SetValue(i18nPlaceholderKeys.totalStock, reward.TotalAmount);

                // Screen widgets.
                foreach (WidgetSpriteBase widgetSprite in UnityComponentHelper.FindComponentsRecursively<WidgetSpriteBase>(this, true))
                {
                    widgetSprite.SetSpriteAssets(new string[] { reward.Definition.IconAsset });
                }
                foreach (WidgetDefinitionSpriteBase widgetDefinitionSprite in UnityComponentHelper.FindComponentsRecursively<WidgetDefinitionSpriteBase>(this, true))
                {
                    widgetDefinitionSprite.SetSpriteDefinition(reward.Definition);
                }
            }
        }
    }

    /// <summary>
    /// Shows one icon texture for a root definition, taken from an asset path, from a mockup
    /// pattern or from generated tile-object thumbnails.
    /// </summary>
    public abstract class DialogueDefinitionIconContainerBase : DialogueBase
    {
        RootDefinition rootDefinition;
        IResourceLoaderJob resourceLoadJob;

        /// <summary>
        /// Reads the texture component on this GameObject, so it returns whatever OnLoadIcon or
        /// SetIconTexture last assigned.
        /// </summary>
        public Texture Texture
        {
            get
            {
                return UnityComponentHelper.FindComponent<UIAdvancedTexture>(this, true).mainTexture;
            }
        }

        /// <summary>
        /// rootDefinition must be set through SetDefinition before this call whenever a texture
        /// component is present. The branch order matters: an offer whose icon is a path (contains
        /// '/') loads directly, tile-object offers use the tile mockup pattern or build a mockup,
        /// and other definitions use the generic mockup pattern. Localization and
        /// post-initialization are deferred to OnLoadIcon whenever a load starts.
        /// </summary>
        public override void Load(UnityViewProxy model)
        {
            base.Load(model);
            // This checks only this GameObject, as the texture lookups below do. A texture that
            // sits only on a child therefore takes this early path.
            if (null == GetComponent<UIAdvancedTexture>(true))
            {
                OnPreloadCompleted();
                C();
            }
            else
            {
                UnityComponentHelper.FindComponent<UIAdvancedTexture>(this, true).material = null;

                OfferDefinition offerDefinition = rootDefinition as OfferDefinition;
                if (null != offerDefinition && !string.IsNullOrEmpty(offerDefinition.IconAsset) && offerDefinition.IconAsset.Contains('/'))
                {
                    // The icon asset string is used as the asset path itself, with no pattern
                    // applied.
                    resourceLoadJob = ViewProxy.ResourceManager.Unity3dAssetBundleFileLoad<Texture2D>(new[] { rootDefinition.IconAsset }, OnLoadIcon, null);
                }
                else if (null != offerDefinition && null != offerDefinition.RootDefinition && offerDefinition.RootDefinition is TileObjectDefinition)
                {
                    // A tile-object offer with an icon uses the tile mockup pattern; without one,
                    // thumbnails are built from the offer's own tile-object definition.
                    if (!string.IsNullOrEmpty(rootDefinition.IconAsset))
                    {
                        resourceLoadJob = ViewProxy.ResourceManager.Unity3dAssetBundleFileLoad<Texture2D>(new[] { string.Format(assetPatterns.ICON_TILE_OBJECT_MOCKUP_RELATIVE, rootDefinition.IconAsset) }, OnLoadIcon, null);
                    }
                    else
                    {
                        // Thumbnail jobs are added to LoadJobs, so resourceLoadJob stays unset on
                        // this path.
                        LoadJobs.Add(UnityTileObjectRepresentationFactory.CreateThumbnails(new[] { offerDefinition.RootDefinition as TileObjectDefinition }, OnLoadIcon, null, ViewProxy.ResourceManager));
                    }
                }
                else if (typeof(TileObjectDefinition).IsInstanceOfType(rootDefinition))
                {
                    LoadJobs.Add(UnityTileObjectRepresentationFactory.CreateThumbnails(new[] { rootDefinition as TileObjectDefinition }, OnLoadIcon, null, ViewProxy.ResourceManager));
                }
                else if (!string.IsNullOrEmpty(rootDefinition.IconAsset))
                {
                    resourceLoadJob = ViewProxy.ResourceManager.Unity3dAssetBundleFileLoad<Texture2D>(new[] { string.Format(assetPatterns.ICON_MOCKUP_RELATIVE, rootDefinition.IconAsset) }, OnLoadIcon, null);
                }
                else
                {
                    // With no icon source, preload completes at once and the texture keeps no
                    // material and its previous content.
                    OnPreloadCompleted();
                    C();
                }
            }
        }

        /// <summary>
        /// Without a UIAdvancedTexture on this GameObject, as in Load, there is no texture to clear.
        /// </summary>
        public override void Destroy()
        {
            if (null != resourceLoadJob)
            {
                resourceLoadJob.Cancel(true); resourceLoadJob = null;
            }
            if (null != GetComponent<UIAdvancedTexture>(true))
            {
                UnityComponentHelper.FindComponent<UIAdvancedTexture>(this, true).material = null;
                UnityComponentHelper.FindComponent<UIAdvancedTexture>(this, true).mainTexture = null;
            }

            base.Destroy();
        }

        /// <summary>
        /// Only stores the definition; nothing is loaded until Load runs.
        /// </summary>
        public void SetDefinition(RootDefinition rootDefinition)
        {
            this.rootDefinition = rootDefinition;
        }

        public void A(RootDefinition rootDefinition) { SetDefinition(rootDefinition); }

        public RootDefinition c() { return rootDefinition; }

        /// <summary>
        /// Expects a texture component on this GameObject; the pixel-perfect pass runs after the
        /// texture is set.
        /// </summary>
        public void SetIconTexture(Texture texture)
        {
            UnityComponentHelper.FindComponent<UIAdvancedTexture>(this, true).mainTexture = texture;
            UnityUIHelper.MakePixelPerfect(transform);
        }

        /// <summary>
        /// The job reference is cleared first because the load has finished. An empty result leaves
        /// the texture as it was but still completes preload, and Single throws if more than one
        /// texture arrives.
        /// </summary>
        void OnLoadIcon(Dictionary<string, Texture2D> textures, object[] userData)
        {
            resourceLoadJob = null;
            Texture textureMockup;
            if (0 < textures.Count)
            {
                KeyValuePair<string, Texture2D> kv = textures.Single();
                textureMockup = kv.Value;
                SetIconTexture(textureMockup);
            }
            OnPreloadCompleted();
            C();
        }
    }

    public abstract partial class DialogueGenericOfferItemsContainerBase : DialogueBase, IUnityCustomOfferItemsProcessor, IUnityGeneralOfferItemsProcessor
    {
        public GameObject ItemPrefab;
        public UIRepositionGrid ItemsGrid;
        /// <summary>
        /// An empty filter keeps every offer; otherwise SetGeneralOfferItemModels keeps only offers
        /// whose family is listed here.
        /// </summary>
        public Life.Model.Family[] OfferFamiliesFilter;

        List<DialogueBase> dialogueInstances = new List<DialogueBase>();
        Dictionary<ChargeInvoice, DialogueBase> dialogueByChargeInvoice = new Dictionary<ChargeInvoice, DialogueBase>();

        IEnumerable<OfferItem> offerItems;
        IEnumerable<OfferItem> invoiceOfferItems;

        IResourceLoaderJob resourceLoadJob;

        bool isDirty;

        /// <summary>
        /// Pending model changes are applied through ApplyDialogueFlags before base.Load runs.
        /// </summary>
        public override void Load(UnityViewProxy model)
        {
            HideItemPrefab();
            ApplyDialogueFlags();

            base.Load(model);

            OnPreloadCompleted();
            LoadPendingContent();
        }

        /// <summary>
        /// After the job is cancelled and the models and maps are dropped, the grid's children are
        /// destroyed before the base.
        /// </summary>
        public override void Destroy()
        {
            if (null != resourceLoadJob)
            {
                resourceLoadJob.Cancel(true); resourceLoadJob = null;
            }
            offerItems = null;
            invoiceOfferItems = null;

            dialogueByChargeInvoice.Clear();
            dialogueInstances.Clear();

            ItemsGrid.DestroyChildren();

            base.Destroy();
        }

        /// <summary>
        /// Applies pending changes every frame, then refreshes the panel of the first active
        /// UIWidget found under the grid.
        /// </summary>
        public override void LateUpdate()
        {
            ApplyDialogueFlags();
            UIWidget firstWidget = ItemsGrid.GetComponentInChildren<UIWidget>();
            if (null != firstWidget && null != firstWidget.panel)
            {
                firstWidget.panel.Refresh();
            }

            base.LateUpdate();
        }

        /// <summary>
        /// Compared by reference, as in the invoice container; the same instance does not mark the
        /// dialogue dirty.
        /// </summary>
        public void SetCustomOfferItemModels(IEnumerable<OfferItem> invoiceOfferItems)
        {
            if (this.invoiceOfferItems != invoiceOfferItems)
            {
                isDirty = true;
            }
            this.invoiceOfferItems = invoiceOfferItems;
        }

        /// <summary>
        /// With filter {A} and offers of families A, B, A, the stored value is a lazy Where over
        /// the input that yields the two A offers on each enumeration; with no A offer it becomes
        /// null. The dirty check compares the input with the stored value, which under a non-empty
        /// filter is that wrapper or null, so any non-null input marks the dialogue dirty.
        /// </summary>
        public void SetGeneralOfferItemModels(IEnumerable<OfferItem> offerItems)
        {
            if (this.offerItems != offerItems)
            {
                isDirty = true;
            }
            if (0 < OfferFamiliesFilter.Length)
            {
                if (null != offerItems && offerItems.Any(offerItem => OfferFamiliesFilter.Contains(offerItem.OfferDefinition.Family)))
                {
                    this.offerItems = offerItems.Where(offerItem => OfferFamiliesFilter.Contains(offerItem.OfferDefinition.Family));
                }
                else
                {
                    this.offerItems = null;
                }
            }
            else
            {
                this.offerItems = offerItems;
            }
        }

        /// <summary>
        /// Rebuilds from the current models before the base C runs.
        /// </summary>
        protected override void C()
        {
            Refresh();
            base.C();
        }

        private void ApplyDialogueFlags()
        {
            // Instances are rebuilt only when the offer models changed since the last pass.
            if (isDirty) Refresh();
        }
    }
}
