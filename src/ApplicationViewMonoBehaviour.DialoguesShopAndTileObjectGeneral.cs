/*
 * Builds the shop and tile object dialogue behaviours nested in ApplicationViewMonoBehaviour, plus
 * the filters and customizers that decide how each offer is tagged. A filter turns a sequence of
 * offer items into a dictionary from offer to tag using a state-to-tag table. Customizers then
 * overwrite values in that same dictionary in place, using definition ids, payment identifiers,
 * owned resources and buildings, or quest requirements. The general tile object dialogue binds
 * offers to apply buttons and forwards them to child containers, so its offers must be set before
 * its A override runs. The harvest building dialogues bind one harvest building definition to
 * three state objects and show one of them at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Life.Unity.View;
using Life.Unity.Model;
using Life.Unity.Utility;
using Life.Model;
using Common.Linq;
using Common.Utility;
using CastleLife.View;

public partial class ApplicationViewMonoBehaviour
{
    #region DialogueShopOverview

    /// <summary>
    /// Base class for constructing overview of the offerItems in the shop
    /// </summary>
    public abstract partial class DialogueShopOverviewBase : LifeViewMonoBehaviour.DialogueBase, IUnityShopOverviewProcessor
    {
        /// <summary>
        /// Name of the grid object that EvaluateBuildGridInCategory looks for; the match uses
        /// exact, case-sensitive string equality.
        /// </summary>
        private static readonly string objectNameCategoryGrid = za.bhw.xy();

        private static readonly string objectNameCategoryIcon = za.bhw.xZ();

        /// <summary>
        /// Predicate for picking the category grid out of a set of UIRepositionGrid components, by
        /// GameObject name only.
        /// </summary>
        private static bool EvaluateBuildGridInCategory(UIRepositionGrid reposGrid)
        {
            return reposGrid.name == DialogueShopOverviewBase.objectNameCategoryGrid;
        }

        /// <summary>
        /// Predicate for picking the category icon texture by exact GameObject name, in the same
        /// way as the grid predicate.
        /// </summary>
        private static bool EvaluateCategoryIcon(UITexture texture)
        {
            return texture.name == DialogueShopOverviewBase.objectNameCategoryIcon;
        }
    }

    #endregion

    #region DialogueShopOfferCustomizerBase

    /// <summary>
    /// Base class for behaviours to change proposals based on defferent conditions
    ///     These behaviours shall be inteded to be used in the hierarchy of the DialogueTileObject or DialogueTileObjectProposal
    /// </summary>
    public abstract class DialogueShopOfferCustomizerBase : MonoBehaviour
    {
        /// <summary>
        /// Implementations change the values of the passed dictionary in place. Keys are never
        /// added or removed, so several customizers can run one after another on the same
        /// dictionary.
        /// </summary>
        public abstract void Customize(Dictionary<OfferItem, string> tagByOfferItem, UnityViewProxy facade);
    }

    /// <summary>
    /// Customizer changing proposal as recommended based on an ids of the charge or state
    /// </summary>
    public abstract partial class DialogueShopOfferCustomizerOfferIdBase : DialogueShopOfferCustomizerBase
    {
        /// <summary>
        /// OfferStates and Tags are parallel arrays: OfferStates[i] is mapped to Tags[i].
        /// DefinitionIDs picks which offers this customizer touches at all.
        /// </summary>
        public OfferState[] OfferStates;
        public string[] Tags;
        public int[] DefinitionIDs;

        /// <summary>
        /// Built lazily on the first GetTagByOffer call and kept afterwards, so later changes to
        /// OfferStates or Tags have no effect.
        /// </summary>
        private Dictionary<OfferState, string> tagByOfferState;

        public override void Customize(Dictionary<OfferItem, string> tagByOfferItem, UnityViewProxy facade)
        {
            // The matching pairs are copied with ToArray first, because assigning into the
            // dictionary while it is being enumerated would throw InvalidOperationException.
            foreach (var kvp in tagByOfferItem.Where(ToCustomize).ToArray())
            {
                tagByOfferItem[kvp.Key] = GetTagByOffer(kvp.Key, kvp.Value);
            }
        }

        /// <summary>
        /// The id is cast to int before the lookup. For example, 5620 stays 5620, but a value above
        /// int.MaxValue would wrap to a negative number and fail to match.
        /// </summary>
        bool ToCustomize(KeyValuePair<OfferItem, string> pair)
        {
            // Only offers whose definition id is listed are retagged.
            return this.DefinitionIDs.Contains((int)pair.Key.e().X);
        }

        string GetTagByOffer(OfferItem offerItem, string tag)
        {
            if (null == this.tagByOfferState)
            {
                this.tagByOfferState = new Dictionary<OfferState, string>();
                // Only pairs up to the shorter array are mapped. With three states and two tags,
                // the third state gets no entry. A duplicate state makes Add throw
                // ArgumentException, and the cache stays non-null with the entries added so far.
                for (int i = 0; i < Mathf.Min(this.OfferStates.Length, this.Tags.Length); i++)
                {
                    this.tagByOfferState.Add(this.OfferStates[i], this.Tags[i]);
                }
            }

            // If the offer's state has no mapped tag, the incoming tag is returned unchanged
            // rather than cleared.
            if (this.tagByOfferState.ContainsKey(offerItem.B()))
            {
                return this.tagByOfferState[offerItem.B()];
            }
            else
            {
                return tag;
            }
        }
    }

    /// <summary>
    /// Customizer changing proposal as recommeded based on the used payment method
    /// </summary>
    public abstract class DialogueShopOfferCustomizerPaymentIdentifierBase : DialogueShopOfferCustomizerBase
    {
        /// <summary>
        /// Tag is written to every offer whose e().bC value appears in PaymentIdentifier; all other
        /// offers keep their tag.
        /// </summary>
        public string Tag;
        public string[] PaymentIdentifier;

        public override void Customize(Dictionary<OfferItem, string> tagByOfferItem, UnityViewProxy facade)
        {
            // The pairs are snapshotted before writing, for the same reason as in the definition
            // id customizer.
            foreach (var kvp in tagByOfferItem.Where(ToCustomizeTag).ToArray())
            {
                tagByOfferItem[kvp.Key] = this.Tag; 
            }
        }

        bool ToCustomizeTag(KeyValuePair<OfferItem, string> pair)
        {
            // Uses exact string matching. An empty PaymentIdentifier array selects no offers.
            return this.PaymentIdentifier.Contains(pair.Key.e().bC);
        }
    }

    /// <summary>
    /// Customizer changing proposal based on the building type of the building
    /// </summary>
    public abstract class DialogueShopOfferCustomizerTileObjectBase : DialogueShopOfferCustomizerBase
    {
        /// <summary>
        /// Tag that replaces the proposed tag for building offers that carry a market licence
        /// charge the player cannot yet meet.
        /// </summary>
        public string LockedTag;

        private const uint MerchantHouseDefinitionId = 5620;

        private const uint MarketLicenseDefinitionId = 5655;

        /// <summary>
        /// Visits every key. The key set is copied so each value can be replaced during the loop.
        /// </summary>
        public override void Customize(Dictionary<OfferItem, string> tagByOfferItem, UnityViewProxy facade)
        {
            foreach (var offerItem in tagByOfferItem.Keys.ToArray())
            {
                tagByOfferItem[offerItem] = this.CustomizeTag(offerItem, tagByOfferItem[offerItem], facade);
            }
        }

        /// <summary>
        /// Returns LockedTag only when every check passes. The definition must be a
        /// TileObjectDefinition, and a charge must have fee id MarketLicenseDefinitionId with a
        /// positive fee. The player's licence resource must be absent or zero, and no building or
        /// nested tile object may use MerchantHouseDefinitionId. Finally, that tile object's
        /// LocalizationTag must be non-empty. Any failing check keeps proposedTag.
        /// </summary>
        string CustomizeTag(OfferItem offerItem, string proposedTag, UnityViewProxy facade)
        {
            TileObjectDefinition tileObjectDefinition = offerItem.e().B() as TileObjectDefinition;
            if (null == tileObjectDefinition)
            {
                return proposedTag;
            }

            ICollection<ChargeDefinition> offerCharges = offerItem.e().d();
            // The fee is evaluated with arguments 1 and 1f. A licence charge whose fee comes out
            // as 0 there is ignored, as if the offer had no licence charge.
            ChargeDefinition offerMarketLicence = offerCharges.FirstOrDefault(item => item.FeeDefinition.X == DialogueShopOfferCustomizerTileObjectBase.MarketLicenseDefinitionId && 0L < item.CalculateFee(1, 1f));

            if (null != offerMarketLicence)
            {
                ResourceItem resource = facade.D().C().C(DialogueShopOfferCustomizerTileObjectBase.MarketLicenseDefinitionId);
                // A missing resource entry is treated the same as an amount of zero or less.
                if (null == resource || resource.Amount <= 0L)
                {
                    uint checkId = DialogueShopOfferCustomizerTileObjectBase.MerchantHouseDefinitionId;
                    // Both the building's own definition id and each tile object inside it are
                    // checked, so an owned merchant house counts either way.
                    bool any = facade.D().c().Any((buildingItem) => buildingItem.B().X == checkId || buildingItem.T().Any((tileObjectItem) => tileObjectItem.F().X == checkId));

                    if (!any)
                    {
                        var tileObject = facade.c().TileObjects.A(checkId);
                        // If the looked-up tile object's LocalizationTag is null or empty,
                        // proposedTag is kept even though the other conditions held.
                        bool completed = !string.IsNullOrEmpty(tileObject.LocalizationTag);
                        if (completed)
                        {
                            return this.LockedTag;
                        }
                    }
                }
            }

            return proposedTag;
        }
    }

    /// <summary>
    /// Customize previously done offer for VIP package
    /// </summary>
    public abstract class DialogueShopOfferCustomizerVipBase : DialogueShopOfferCustomizerBase
    {
        /// <summary>
        /// Tag given to offers picked by ToCustomize when the further check in CustomizeTag passes.
        /// </summary>
        public string NoRequiredNpcQuestTag;

        public override void Customize(Dictionary<OfferItem, string> tagByOfferItem, UnityViewProxy facade)
        {
            // Runs in two stages. ToCustomize first selects offers in state NoOfferedRequirements
            // that have a quest NPC requirement. CustomizeTag then decides the tag for each
            // selected offer.
            foreach (var kvp in tagByOfferItem.Where(ToCustomize).ToArray())
            {
                tagByOfferItem[kvp.Key] = this.CustomizeTag(kvp.Key, kvp.Value, facade);
            }
        }

        private string CustomizeTag(OfferItem offerItem, string proposedTag, UnityViewProxy facade)
        {
            // NoRequiredNpcQuestTag is used only when this call, given the facade data and the
            // RequirementProgression family, returns true. Otherwise the earlier tag stays.
            if (offerItem.e().B().A(facade.D(), new Family[] { Family.RequirementProgression }))
            {
                return this.NoRequiredNpcQuestTag;
            }
            else
            {
                return proposedTag;
            }
        }

        /// <summary>
        /// Walks from the offer to its requirement definitions, and from each requirement to its
        /// observed definitions, through the overloads below.
        /// </summary>
        private bool ContainsNpcQuestRequirement(OfferItem offerItem)
        {
            ICollection<RequirementDefinition> offerRequirementDefinitions = offerItem.e().B().RequirementsList;

            return offerRequirementDefinitions.Any(ContainsNpcQuestRequirement);
        }

        private bool ToCustomize(KeyValuePair<OfferItem, string> pair)
        {
            return pair.Key.B() == OfferState.NoOfferedRequirements && this.ContainsNpcQuestRequirement(pair.Key);        
        }

        /// <summary>
        /// True when any observed definition is of family QuestNpc. An empty ObserveDefinitions
        /// list gives false.
        /// </summary>
        private static bool ContainsNpcQuestRequirement(RequirementDefinition a)
        {
            return a.ObserveDefinitions.Any(ContainsNpcQuestRequirement);
        }

        private static bool ContainsNpcQuestRequirement(RootDefinition a)
        {
            return Family.QuestNpc == a.Family;
        }
    }

    #endregion

    #region DialogueFilterDefaultBase

    /// <summary>
    /// Used to filter offerItems based on defined categories
    /// </summary>
    public abstract class DialogueShopFilterDefaultBase : MonoBehaviour
    {
        /// <summary>
        /// OfferStates and Tags are parallel, as in the customizer. SupportedCategories holds
        /// category asset names accepted by IsSupported.
        /// </summary>
        public OfferState[] OfferStates;
        public string[] Tags;
        public string[] SupportedCategories;

        /// <summary>
        /// Stored by SetFacade for subclasses. The shown filtering itself does not depend on it.
        /// </summary>
        protected UnityViewProxy facade;

        protected Dictionary<OfferState, string> tagByOfferState;

        /// <summary>
        /// The default ignores itemManager and only does the state-to-tag filtering.
        /// </summary>
        public virtual Dictionary<OfferItem, string> Filter(IEnumerable<OfferItem> offerItems, ItemManager itemManager)
        {
            return Filter(offerItems);
        }

        /// <summary>
        /// Checks whether this category is supported to filtering
        /// </summary>
        public bool IsSupported(CategoryDefinition category)
        {
            // string.Compare returning 0 means culture-aware, case-sensitive equality with
            // category.Asset. An empty SupportedCategories array supports no category.
            return this.SupportedCategories.Any(o => 0 == string.Compare(o, category.Asset));
        }

        public void SetFacade(UnityViewProxy facade)
        {
            this.facade = facade;
        }

        #region Protected

        /// <summary>
        /// Both filters and tags: offers whose state has no entry in the table are left out of the
        /// result entirely. The same offer appearing twice in the input makes Add throw
        /// ArgumentException.
        /// </summary>
        protected Dictionary<OfferItem, string> Filter(IEnumerable<OfferItem> offerItems)
        {
            if (null == this.tagByOfferState)
            {
                this.tagByOfferState = new Dictionary<OfferState, string>();
                for (int i = 0; i < Mathf.Min(this.OfferStates.Length, this.Tags.Length); i++)
                {
                    this.tagByOfferState.Add(this.OfferStates[i], this.Tags[i]);
                }
            }

            Dictionary<OfferItem, string> result = new Dictionary<OfferItem, string>();
            foreach (var offerItem in offerItems)
            {
                if (this.tagByOfferState.ContainsKey(offerItem.B()))
                {
                    result.Add(offerItem, this.tagByOfferState[offerItem.B()]);
                }
            }
            return result;
        }
        #endregion
    }

    /// <summary>
    /// Drops some unmarked offers before the normal state-to-tag filtering runs. An offer is marked
    /// when its asset name contains a fixed substring.
    /// </summary>
    public abstract class DialogueShopFilterCertificateBase : DialogueShopFilterDefaultBase
    {
        public override Dictionary<OfferItem, string> Filter(IEnumerable<OfferItem> offerItems, ItemManager itemManager)
        {
            List<OfferItem> filteredItems = new List<OfferItem>();
            foreach (OfferItem offerItem in offerItems)
            {
                // The substring test ignores case, so upper and lower case spellings of the marker
                // both count.
                bool contains = offerItem.e().Asset.IndexOf(za.bhw.xX(), StringComparison.OrdinalIgnoreCase) > -1;
                if (!contains && offerItem.B() == OfferState.NoRequirements)
                {
                    // An unmarked offer in state NoRequirements is dropped when a marked offer
                    // with the same e().B() value is in state LimitExceeded. For example, with A
                    // unmarked in NoRequirements and A' marked in LimitExceeded, only A' goes on
                    // to the state filter. The search covers the whole input for each offer.
                    OfferItem sameExcludedOffer = offerItems.FirstOrDefault(otherOfferItem => otherOfferItem.e().B() == offerItem.e().B() && otherOfferItem.e().Asset.IndexOf(za.bhw.xX(), StringComparison.OrdinalIgnoreCase) > -1);
                    if (null != sameExcludedOffer && sameExcludedOffer.B() == OfferState.LimitExceeded)
                    {
                        continue;
                    }
                }

                filteredItems.Add(offerItem);
            }
            // Calls the base two-argument overload directly, which then applies the state-to-tag
            // table to the reduced list.
            return base.Filter(filteredItems, itemManager);
        }
    }
    #endregion

    #region DialogueTileObjectGeneralBase
    public abstract class DialogueTileObjectGeneralBase : DialogueTileObjectBase, IUnityGeneralOfferItemsProcessor, IUnityCustomOfferItemsProcessor
    {
        /// <summary>
        /// Each container gets the offers forwarded and is shown, or is hidden when there are no
        /// offers.
        /// </summary>
        public LifeViewMonoBehaviour.DialogueBase[] OfferItemsContainers;

        /// <summary>
        /// offerItems is read by A and b and must be set before them. invoiceOfferItems may be null
        /// and is passed on to custom processors unchanged.
        /// </summary>
        private IEnumerable<OfferItem> offerItems;
        private IEnumerable<OfferItem> invoiceOfferItems;

        /// <summary>
        /// Button events are bound from offerItems before the base preparation runs. That means
        /// offerItems must already have been set through SetGeneralOfferItemModels(...), because the null set in B() would
        /// fail here.
        /// </summary>
        public override void A(UnityViewProxy facade)
        {
            this.AddButtonEvents();

            base.A(facade);

            this.e();
            // Runs after the base preparation, and adds every container to PendingLoadContent.
            this.ProcessOffers();
            this.E();
        }

        public override void B()
        {
            // Child containers are torn down before the offers are cleared and the base teardown
            // runs.
            foreach (LifeViewMonoBehaviour.DialogueBase dialogue in this.OfferItemsContainers)
            {
                dialogue.B();
            }

            this.offerItems = null;

            base.B();
        }

        public void SetGeneralOfferItemModels(IEnumerable<OfferItem> offerItems)
        {
            this.offerItems = offerItems;
        }

        public void SetCustomOfferItemModels(IEnumerable<OfferItem> offerItems)
        {
            this.invoiceOfferItems = offerItems;
        }

        /// <summary>
        /// Refresh rebinds the apply buttons and bridge buttons, forwards the offers again, and
        /// then refreshes each child before the base refresh.
        /// </summary>
        public override void b()
        {
            this.AddButtonEvents();

            this.RefreshApplyButtonEvents();
            this.ProcessOffers();

            foreach (LifeViewMonoBehaviour.DialogueBase dialogue in this.OfferItemsContainers)
            {
                dialogue.b();
            }

            base.b();
        }

        #region Private

        /// <summary>
        /// Pairs OfferConstruct offers, in order, with Apply buttons in hierarchy order. Only
        /// offers in state OK or NoChargeBalance take a button and get placeholders. If there are
        /// more offers than buttons, the extra offers still get placeholders. If there are more
        /// buttons than offers, the extra buttons keep their old parameter.
        /// </summary>
        private void AddButtonEvents()
        {
            LifeViewMonoBehaviour.ButtonCustomEventBase[] applyOfferEvents = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(base.gameObject, true);

            IEnumerator<LifeViewMonoBehaviour.ButtonCustomEventBase> applyOfferEventsEnumerator = applyOfferEvents.Where((input) => input.OnClickEvent == ViewEventAction.Apply).GetEnumerator();
            int offerIndex = 0;
            foreach (OfferItem offerItem in this.offerItems.Where((item) => item.e().Family == Family.OfferConstruct))
            {
                // The index is increased before the state check, so skipped offers still use up a
                // number. With offers in states OK, LimitExceeded, OK, the names use 1 and 3, and
                // the third offer takes the second Apply button.
                string actionName = string.Concat(za.bhw.ZB(), ++offerIndex, za.bhw.cw());
                if (OfferState.OK != offerItem.B() && OfferState.NoChargeBalance != offerItem.B())
                {
                    continue;
                }
                if (applyOfferEventsEnumerator.MoveNext())
                {
                    applyOfferEventsEnumerator.Current.ObjectParameter = (offerItem);
                }
                // The cast gives null when the offer's definition is not a TileObjectDefinition.
                this.CreateTileObjectPlaceholders(offerItem.e().B() as TileObjectDefinition, actionName);    
            }
        }

        void RefreshApplyButtonEvents()
        {
            LifeViewMonoBehaviour.ButtonCustomEventOfferBridgeBase[] applyOfferEvents = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventOfferBridgeBase>(base.gameObject, true);

            foreach (LifeViewMonoBehaviour.ButtonCustomEventOfferBridgeBase offerButton in applyOfferEvents)
            {
                if (0 < offerButton.OfferFamiliesFilter.Length)
                {
                    // Each bridge button gets the first offer whose family is in its filter, or
                    // null if none matches. A button with an empty filter gets the first offer
                    // overall.
                    offerButton.GetCustomEvent().ObjectParameter = (this.offerItems.FirstOrDefault((item) => offerButton.OfferFamiliesFilter.Contains(item.e().Family)));
                }
                else
                {
                    offerButton.GetCustomEvent().ObjectParameter = (this.offerItems.FirstOrDefault());
                }
            }
        }

        private void ProcessOffers()
        {
            // Count() walks the whole sequence. When it is empty, every container is hidden but
            // still added to PendingLoadContent below.
            bool haveOffers = 0 < this.offerItems.Count();

            foreach (LifeViewMonoBehaviour.DialogueBase offerContainer in this.OfferItemsContainers)
            {
                if (haveOffers)
                {
                    // A container may implement both processor interfaces. Each one is looked up
                    // and fed on its own.
                    IUnityGeneralOfferItemsProcessor generalProcessor = offerContainer.GetComponent<IUnityGeneralOfferItemsProcessor>(true);
                    if (null != generalProcessor)
                    {
                        generalProcessor.SetGeneralOfferItemModels(this.offerItems);
                    }

                    IUnityCustomOfferItemsProcessor customProcessor = offerContainer.GetComponent<IUnityCustomOfferItemsProcessor>(true);
                    if (null != customProcessor)
                    {
                        customProcessor.SetCustomOfferItemModels(this.invoiceOfferItems);
                    }

                    offerContainer.gameObject.SetActive(true);
                }
                else
                {
                    offerContainer.gameObject.SetActive(false);
                }

                // Added whether the container is shown or hidden.
                this.PendingLoadContent.Add(offerContainer);
            }
        }
        #endregion
    }
    #endregion

    #region DialogueHarvestBuildingLevelTabContainerBase
    public abstract class DialogueHarvestBuildingLevelTabContainerBase : LifeViewMonoBehaviour.DialogueBase, IUnityHarvestBuildingDefinitionsProcessor
    {
        /// <summary>
        /// Only one of these three objects is active at a time; SetState chooses which.
        /// </summary>
        public GameObject LockedItem;
        public GameObject UnselectedItem;
        public GameObject SelectedItem;

        [Serializable]
        public enum State
        {
            LOCKED,
            UNSELECTED,
            SELECTED
        }

        private HarvestBuildingDefinition harvestBuildingDefinition;

        /// <summary>
        /// Cancelled and cleared in B when it is set.
        /// </summary>
        private Common.Resource.IResourceLoaderJob resourceLoadJob;

        /// <summary>
        /// On Dialogue is prepared by this.Application
        /// </summary>
        /// <param name="facade">UnityViewProxy instance with access to all data</param>
        public override void A(UnityViewProxy facade)
        {
            // PrepareGameObjects throws when no definition has been set, so
            // SetHarvestBuildingDefinitions must be called before this method and before b.
            this.PrepareGameObjects();
            base.A(facade);
            this.e();
            this.E();
        }

        /// <summary>
        /// Will be called when this.Application is killed
        /// </summary>
        public override void B()
        {
            if (null != this.resourceLoadJob)
            {
                this.resourceLoadJob.Cancel(true);
                this.resourceLoadJob = null;
            }

            this.harvestBuildingDefinition = null;

            base.B();
        }

        public override void b()
        {
            this.PrepareGameObjects();

            UnityUIHelper.RefreshParentPanels(this.LockedItem);
            UnityUIHelper.RefreshParentPanels(this.UnselectedItem);
            UnityUIHelper.RefreshParentPanels(this.SelectedItem);

            base.b();
        }

        public void SetHarvestBuildingDefinitions(IEnumerable<HarvestBuildingDefinition> harvestBuildingDefinitions)
        {
            // Keeps only the first definition and ignores the rest. First() throws
            // InvalidOperationException on an empty sequence.
            this.harvestBuildingDefinition = harvestBuildingDefinitions.First();
        }

        public void SetState(State state)
        {
            // The default case shares the LOCKED branch, so any State value outside the three
            // names shows the locked object.
            switch (state)
            {
                case State.LOCKED:
                default:
                {
                    this.LockedItem.SetActive(true);
                    this.UnselectedItem.SetActive(false);
                    this.SelectedItem.SetActive(false);
                    break;
                }
                case State.UNSELECTED:
                {
                    this.LockedItem.SetActive(false);
                    this.UnselectedItem.SetActive(true);
                    this.SelectedItem.SetActive(false);
                    break;
                }
                case State.SELECTED:
                {
                    this.LockedItem.SetActive(false);
                    this.UnselectedItem.SetActive(false);
                    this.SelectedItem.SetActive(true);
                    break;
                }
            }
        }

        protected override void C()
        {
            // Calls base F before base C.
            base.F();

            base.C();
        }

        #region Private

        private void PrepareGameObjects()
        {
            if (null == this.harvestBuildingDefinition)
            {
                // The exception message is the runtime type name followed by a fixed string.
                throw new NullReferenceException(this.GetType().Name + za.bhw.xz());
            }

            // The lambda writes the definition into ObjectParameter of every ButtonCustomEventBase
            // under the given object, so all three state objects report the same definition when
            // clicked.
            Action<GameObject> setBuildings = null;
            setBuildings = (prefab) =>
               {
                   foreach (var input in UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(prefab, true))
                   {
                       input.ObjectParameter = (this.harvestBuildingDefinition);
                   }
               };

            // Both placeholders, and the sprite below, come from the first entry of the
            // definition's B() sequence. An empty sequence makes First() throw.
            this.I18nPlaceholders.Set(za.bhw.fL(), this.harvestBuildingDefinition.BV);
            this.I18nPlaceholders.Set(za.bhw.Mn(), this.harvestBuildingDefinition.B().First().GainAmount);
            setBuildings(this.LockedItem);
            setBuildings(this.UnselectedItem);
            setBuildings(this.SelectedItem);

            // Every sprite widget under this dialogue is set to the same single asset.
            LifeViewMonoBehaviour.WidgetSpriteBase[] sprites = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetSpriteBase>(this.gameObject, true);
            foreach (LifeViewMonoBehaviour.WidgetSpriteBase sprite in sprites)
            {
                sprite.SetSprite(new string[] { this.harvestBuildingDefinition.B().First().GainDefinition.Asset });
            }

            this.ProcessOffers();
        }

        void ProcessOffers()
        {
        }
        #endregion
    }
    #endregion

    #region DialogueHarvestBuildingLevelsContainerBase
    public abstract partial class DialogueHarvestBuildingLevelsContainerBase : LifeViewMonoBehaviour.DialogueBase, IUnityTileObjectItemsProcessor, IUnitySelectedObjectsProcessor
    {
        public LifeViewMonoBehaviour.DialogueBase ItemPrefab;
        public UIRepositionGrid ItemsGrid;

        /// <summary>
        /// Maps each harvest building definition to its tab. It is emptied in B together with the
        /// grid children.
        /// </summary>
        private Dictionary<HarvestBuildingDefinition, DialogueHarvestBuildingLevelTabContainerBase> dialogueByHarvestBuildingDefinition = new Dictionary<HarvestBuildingDefinition, DialogueHarvestBuildingLevelTabContainerBase>();

        private IEnumerable<HarvestBuildingDefinition> harvestBuildingDefinitions;

        private HarvestBuildingItem harvestBuildingItem;
        private HarvestBuildingDefinition selectedharvestBuildingDefinition;    

        private Common.Resource.IResourceLoaderJob resourceLoadJob;

        /// <summary>
        /// Game objects and grids are set up before the base preparation, in the same pattern as
        /// the tab container.
        /// </summary>
        public override void A(UnityViewProxy facade)
        {
            this.PrepareGameObjects();

            this.RefreshGrids();

            base.A(facade);

            this.e();
            this.E();
        }

        public override void B()
        {
            if (null != this.resourceLoadJob)
            {
                this.resourceLoadJob.Cancel(true);
                this.resourceLoadJob = null;
            }

            if (null != this.dialogueByHarvestBuildingDefinition)
            {
                this.dialogueByHarvestBuildingDefinition.Clear();
            }
            // Each grid child is expected to hold a tab container. Its B runs before
            // DestroyChildren so the tab can cancel its load job and drop its definition.
            for (int i = 0; i < this.ItemsGrid.transform.childCount; i++)
            {
                UnityComponentHelper.FindComponent<DialogueHarvestBuildingLevelTabContainerBase>(this.ItemsGrid.transform.GetChild(i), true).B();
            }
            this.ItemsGrid.DestroyChildren();

            this.harvestBuildingDefinitions = null;
            this.harvestBuildingItem = null;
            this.selectedharvestBuildingDefinition = null;

            base.B();
        }

        public override void b()
        {
            this.RefreshGrids();

            // Only the panel of the first widget found under the grid is refreshed, and only if
            // the widget has a panel.
            UIWidget child = ItemsGrid.GetComponentInChildren<UIWidget>();
            if (null != child && null != child.panel)
            {
                child.panel.Refresh();
            }

            base.b();
        }

        public void SetTileObjectItemModels(IEnumerable<TileObjectItem> tileObjectItems)
        {
            // Keeps the first HarvestBuildingItem among the items, or null if there is none.
            this.harvestBuildingItem = tileObjectItems.FirstOrDefault(ObjectHelper.IsOf<HarvestBuildingItem>) as HarvestBuildingItem;
        }

        public void SetSelectedObjectModels(IEnumerable<object> objects)
        {
            // Keeps the first HarvestBuildingDefinition among the selected objects, or null if
            // there is none.
            this.selectedharvestBuildingDefinition = objects.FirstOrDefault(ObjectHelper.IsOf<HarvestBuildingDefinition>) as HarvestBuildingDefinition;
        }

        protected override void C()
        {
            // Follows the same F-then-C order as the tab container.
            base.F();

            base.C();
        }
    }
    #endregion
}
