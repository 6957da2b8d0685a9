/*
 * Builds several dialogue views for tile objects, each an abstract nested class of
 * ApplicationViewMonoBehaviour: idle crafting, pending construction, destruction or repair,
 * production and its monster variant, waiting for repair, and a trading post offer container.
 * Models arrive through the Set...Models processor methods, and most of these only store them. The
 * Load or b pass then binds them: offers are assigned to Apply buttons in order, i18n placeholder
 * values are written under keys built from priority and invoice numbers, and filtered lists go to
 * child containers, which are shown or hidden and added to UpdateContainers. Each tile object
 * dialogue supplies CalculateOfferShare, either as a fraction taken from the item at the model
 * timestamp or as a fixed value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;
using Life.Unity.View;
using Life.Model.Data;
using Common.Linq;
using Common.Utility;

public partial class ApplicationViewMonoBehaviour
{
    public abstract partial class DialogueTileObjectIdleCraftingBase : DialogueTileObjectBase, IUnityCustomOfferItemsProcessor, IUnityProduceOfferItemsProcessor, IUnityUpgradeOfferItemsProcessor, IUnitySelectedObjectsProcessor
    {
        #region DialogueBase methods
        /// <summary>
        /// Clears every child container, then drops the stored offer lists and the selected harvest
        /// definition before base.Clear runs, so a reused dialogue does not bind stale models on
        /// its next pass.
        /// </summary>
        public override void Clear()
        {
            foreach (var offerItemsContainer in ProduceOfferItemsContainers) offerItemsContainer.Clear();
            foreach (var offerItemsContainer in UpgradeOfferItemsContainers) offerItemsContainer.Clear();
            foreach (var levelsContainer in BuildingLevelsContainers) levelsContainer.Clear();

            upgradeOfferItems = null;
            produceOfferItems = null;
            customOfferItems = null;
            selectedHarvestBuildingDefinition = null;

            base.Clear();
        }
        #endregion

        #region IUnityUpgradeOfferItemsProcessor methods
        public void SetUpgradeOfferItemsModel(IEnumerable<OfferItem> offerItems)
        {
            // Stores the list reference as given. Nothing is bound until b runs, where upgrade
            // offers go to the Apply buttons and to the upgrade containers.
            this.upgradeOfferItems = offerItems;
        }
        #endregion

        #region IUnityProduceOfferItemsProcessor methods
        public void SetProduceOfferItemsModel(IEnumerable<OfferItem> offerItems)
        {
            // Read during b by InitializeHarvestableResourceButtons and
            // GetFilteredProductOfferItems.
            this.produceOfferItems = offerItems;
        }
        #endregion

        #region IUnityCustomOfferItemsProcessor methods
        public void SetCustomOfferItemModels(IEnumerable<OfferItem> offerItems)
        {
            // This list goes unchanged to the custom processor of every produce container and
            // every upgrade container in b.
            this.customOfferItems = offerItems;
        }
        #endregion

        #region IUnitySelectedObjectsProcessor methods
        public void SetSelectedObjectModels(IEnumerable<object> objects)
        {
            // Takes the first HarvestBuildingDefinition among the selected objects and ignores the
            // others. The whole list is still forwarded to the level containers below.
            this.selectedHarvestBuildingDefinition = objects.FirstOrDefault(o => o.IsOf<HarvestBuildingDefinition>()) as HarvestBuildingDefinition;

            // Show time placeholder
            TileObjectI18nPlaceholders.SetPlaceholderValue(CastleLife.View.TEXKEY.IDLECRAFTINGBUILDING_SELECTEDHARVESTBUILDING_INFO_TIME.ToString(), UnityUIHelper.GetTimeString((int)selectedHarvestBuildingDefinition.HarvestDuration));

            // Called with an empty prefix, whereas RefreshUpgradeOfferItems passes a priority
            // string for each offer.
            CreateTileObjectPlaceholders(selectedHarvestBuildingDefinition, string.Empty);

            // Each levels container needs an IUnitySelectedObjectsProcessor, because the result is
            // used without a null check. It receives the full selection, not only the harvest
            // definition.
            foreach (var buildingLevelsContainer in BuildingLevelsContainers) buildingLevelsContainer.GetInheritedComponent<IUnitySelectedObjectsProcessor>(false).SetSelectedObjectModels(objects);

            // It has to be last
            UpdatePlaceholders();
        }
        #endregion

        #region DialogueBase methods
        /// <summary>
        /// Order matters here. The produce pass puts a parameter on every Apply button, then the
        /// upgrade pass overwrites the first buttons with upgrade offers one by one. The
        /// containers' own b calls run only after both refresh passes have given them models, and
        /// base.b runs last.
        /// </summary>
        public override void b()
        {
            // Set the produce offer item in each apply button
            InitializeHarvestableResourceButtons();
            
            // Set the upgrade offer items to the apply buttons
            RefreshUpgradeOfferItems();

            // Set the product items to each UnityProduceOfferItemsProductContainer
            RefreshProduceOfferItems();

            // Set the upgrade items to each upgrade offer items container
            RefreshUpgradeOfferItemsContainers();

            // Update views
            foreach (var offerItemsContainer in ProduceOfferItemsContainers) offerItemsContainer.b();
            foreach (var offerItemsContainer in UpgradeOfferItemsContainers) offerItemsContainer.b();
            foreach (var levelsContainer in BuildingLevelsContainers) levelsContainer.b();

            base.b();
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Every Apply button found under this object gets the same produce offer: the one whose
        /// definition equals the first produce definition of the selected building. It gets null
        /// when the building has no such definitions or no offer item matches.
        /// </summary>
        private void InitializeHarvestableResourceButtons()
        {
            var buttonCustomEventBases = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(gameObject, true).Where(b => b.OnClickEvent == ViewEventAction.Apply);

            foreach (var buttonCustomEventBase in buttonCustomEventBases)
            {
                var offerDefinitions = GetProduceOfferDefinitions(selectedHarvestBuildingDefinition);

                buttonCustomEventBase.ObjectParameter = produceOfferItems.FirstOrDefault(item => item.OfferDefinition == offerDefinitions.FirstOrDefault());
            }

            CreateTileObjectPlaceholders(selectedHarvestBuildingDefinition, string.Empty);
        }

        /// <summary>
        /// Walks the upgrade offers and the Apply buttons in step. Offers not in OK or
        /// NoChargeBalance state are skipped. Once the buttons run out, later offers still get
        /// placeholders but no button.
        /// </summary>
        private void RefreshUpgradeOfferItems()
        {
            var buttonCustomEventBases = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(gameObject, true).Where(b => b.OnClickEvent == ViewEventAction.Apply);

            var buttonCustomEventBasesEnumerator = buttonCustomEventBases.GetEnumerator();

            var priority = 0;

            foreach (var offerItem in upgradeOfferItems)
            {
                // The counter advances before the state check, so skipped offers use up numbers.
                // With states OK, other, OK, the two kept offers are prefixed with 1 and 3.
                var priorityInfo = CastleLife.View.TEXKEY.PRIORITY_PREFIX.ToString() + (++priority) + CastleLife.View.TEXKEY.PRIORITY_SUFFIX.ToString();

                if (OfferState.OK != offerItem.State && OfferState.NoChargeBalance != offerItem.State) continue;

                if (buttonCustomEventBasesEnumerator.MoveNext())
                {
                    buttonCustomEventBasesEnumerator.Current.ObjectParameter = offerItem;
                }

                CreateTileObjectPlaceholders(offerItem.OfferDefinition.B() as TileObjectDefinition, priorityInfo);
            }
        }

        private void RefreshProduceOfferItems()
        {
            // Only produce offers whose definition belongs to the selected building reach the
            // containers. Count below enumerates the deferred query once just to decide
            // visibility.
            var filteredOfferItems = GetFilteredProductOfferItems(selectedHarvestBuildingDefinition);
            var isAnyOfferItem = 0 < filteredOfferItems.Count();

            // Show or hide the product containers depending on if we have available item
            foreach (var produceOfferItemsContainer in ProduceOfferItemsContainers)
            {
                // When there is at least one matching offer, each container receives the filtered
                // produce offers as general models and the whole custom list as custom models,
                // then is activated. Otherwise it is deactivated. Either way it is added to
                // UpdateContainers.
                if (isAnyOfferItem)
                {
                    // create the custom resource offers
                    IUnityGeneralOfferItemsProcessor generalOfferItemsProcessor = produceOfferItemsContainer.GetInheritedComponent<IUnityGeneralOfferItemsProcessor>(true);
                    if (null != generalOfferItemsProcessor)
                    {
                        generalOfferItemsProcessor.SetGeneralOfferItemModels(filteredOfferItems);
                    }

                    IUnityCustomOfferItemsProcessor customOfferItemsProcessor = produceOfferItemsContainer.GetInheritedComponent<IUnityCustomOfferItemsProcessor>(true);

                    if (null != customOfferItemsProcessor)
                    {
                        customOfferItemsProcessor.SetCustomOfferItemModels(this.customOfferItems);
                    }

                    produceOfferItemsContainer.gameObject.SetActive(true);
                }
                else
                {
                    produceOfferItemsContainer.gameObject.SetActive(false);
                }

                UpdateContainers.Add(produceOfferItemsContainer);
            }
        }

        /// <summary>
        /// Uses the same show-or-hide scheme as RefreshProduceOfferItems, but passes the full
        /// upgrade list, unfiltered, as the general models.
        /// </summary>
        private void RefreshUpgradeOfferItemsContainers()
        {
            var filteredOfferItems = this.upgradeOfferItems;
            var isAnyOfferItem = 0 < filteredOfferItems.Count();
            
            // Show or hide the upgrade containers depending on if we have available item
            foreach (var upgradeOfferItemsContainer in UpgradeOfferItemsContainers)
            {
                if (isAnyOfferItem)
                {
                    // create the custom resource offers
                    IUnityGeneralOfferItemsProcessor generalOfferItemsProcessor = upgradeOfferItemsContainer.GetInheritedComponent<IUnityGeneralOfferItemsProcessor>(true);
                    if (null != generalOfferItemsProcessor)
                    {
                        generalOfferItemsProcessor.SetGeneralOfferItemModels(filteredOfferItems);
                    }

                    IUnityCustomOfferItemsProcessor customOfferItemsProcessor = upgradeOfferItemsContainer.GetInheritedComponent<IUnityCustomOfferItemsProcessor>(true);

                    if (null != customOfferItemsProcessor)
                    {
                        customOfferItemsProcessor.SetCustomOfferItemModels(this.customOfferItems);
                    }

                    upgradeOfferItemsContainer.gameObject.SetActive(true);
                }
                else
                {
                    upgradeOfferItemsContainer.gameObject.SetActive(false);
                }

                UpdateContainers.Add(upgradeOfferItemsContainer);
            }
        }

        private void RefreshBuildingLevelsContainers()
        {
            foreach (var buildingLevelsContainer in BuildingLevelsContainers)
            {
                var tileObjectItemsProcessor = buildingLevelsContainer.GetComponent(typeof(CastleLife.View.IUnityTileObjectItemsProcessor)) as CastleLife.View.IUnityTileObjectItemsProcessor;
                if (null != tileObjectItemsProcessor) tileObjectItemsProcessor.SetTileObjectItemModels(new TileObjectItem[] { GetTileObjectItem() });

                UpdateContainers.Add(buildingLevelsContainer);
            }
        }

        private IEnumerable<OfferDefinition> GetProduceOfferDefinitions(HarvestBuildingDefinition definition)
        {
            // Returns the offer definitions of the produce family keyed by the given harvest
            // definition; when no key matches (a locked level), none.
            return (GetTileObjectItem() as HarvestBuildingItem).A(Family.OfferProduce).FirstOrDefault(i => i.Key.Definition == definition).Value ?? new List<OfferDefinition>();
        }

        private IEnumerable<OfferItem> GetFilteredProductOfferItems(HarvestBuildingDefinition definition)
        {
            // The definitions are looked up once here. The Where over produceOfferItems is
            // deferred and reruns its Contains test against that definition list each time it is
            // enumerated.
            var offerDefinitions = GetProduceOfferDefinitions(definition);
            return produceOfferItems.Where(i => offerDefinitions.Contains(i.OfferDefinition));
        }
        #endregion
    }

    /// <summary>
    /// Popup picks which item calls supply progress and end time. As a public field on a
    /// MonoBehaviour, it is serialized and can be set per dialogue in the Unity inspector.
    /// </summary>
    public abstract class DialogueTileObjectPendingBase : DialogueTileObjectBase
    {
        #region Enums
        [Serializable]
        public enum PopupType
        {
            Constructing,
            Destructing,
            Repairing
        }
        #endregion

        #region Serialized fields
        public PopupType Popup;
        #endregion

        #region Abstract DialogueBase
        /// <summary>
        /// Returns a fraction from the item at the model timestamp, using a, A or the harvest
        /// item's a depending on Popup. Any other Popup value falls through to 1.0.
        /// </summary>
        protected override float CalculateOfferShare()
        {
            switch (Popup) {
                case PopupType.Constructing:
                    return GetTileObjectItem().a(ViewProxy.ModelProxy.TimeStamp);
                case PopupType.Destructing:
                    return GetTileObjectItem().A(ViewProxy.ModelProxy.TimeStamp);
                case PopupType.Repairing:
                    return (GetTileObjectItem() as HarvestBuildingItem).a(ViewProxy.ModelProxy.TimeStamp);
            }

            return 1.0f;
        }
        #endregion

        #region Abstract DialogueBase
        protected DialogueTileObjectPendingBase()
        {
        }

        #region DialogueBase methods
        public override void Load(UnityViewProxy viewProxy)
        {
            // Audio is switched on here, before base.Load, whereas the production dialogue
            // switches it off.
            SetPlayAudioSource(true);
            base.Load(viewProxy);
            
            SetupProgressMeter();

            UpdateViewElements();
        }
        #endregion
        #endregion

        #region IUnityTileObjectItemsProcessor methods
        public override void SetTileObjectItemModels(IEnumerable<TileObjectItem> tileObjectItem)
        {
            base.SetTileObjectItemModels(tileObjectItem);
            
            // The remaining-time placeholder is derived from the first item through
            // TransformProperty, with GetRemainingSeconds doing the conversion.
            TileObjectI18nPlaceholders.SetPlaceholderValue(CastleLife.View.TEXKEY.TILEOBJECTITEM_PENDING_ACTION_REMAINING_TIME.ToString(), tileObjectItem.FirstOrDefault().TransformProperty(this.GetRemainingSeconds));
        } 
        #endregion

        #region Private methods
        private object GetRemainingSeconds(object o)
        {
            // The end time depends on Popup. An unmatched value leaves it at 0, which the clamp
            // below turns into 0 seconds.
            var endTime = 0L;
            switch (Popup)
            {
                case PopupType.Constructing:
                    endTime = (o as TileObjectItem).j();
                    break;
                case PopupType.Destructing:
                    endTime = (o as TileObjectItem).p();
                    break;
                case PopupType.Repairing:
                    endTime = (o as HarvestBuildingItem).G();
                    break;
            }
            // The difference is read as 100-nanosecond ticks and clamped at zero, so an end time
            // already passed shows 0. For example, 25,000,000 ticks is 2.5 s, and the cast gives
            // 2.
            var timeSpan = new TimeSpan(Math.Max(endTime - ViewProxy.ModelProxy.TimeStamp, 0));
            return (long)timeSpan.TotalSeconds;
        }
        #endregion
    }

    public abstract class DialogueTileObjectProductionBase : DialogueTileObjectBase, IUnityCustomOfferItemsProcessor, IUnityInvoiceOfferItemsProcessor
    {
        #region Local fields
        /// <summary>
        /// Filled by SetCustomOfferItemModels, not by an upgrade-specific setter. Read by
        /// SetupOfferItems and by the monster subclass's task cost containers.
        /// </summary>
        protected IEnumerable<OfferItem> upgradeOfferItems;
        /// <summary>
        /// Read by the monster subclass, which hands it to its task cost containers as their custom
        /// models.
        /// </summary>
        protected IEnumerable<OfferItem> invoiceOfferItems;
        #endregion

        #region Abstract DialogueBase
        protected DialogueTileObjectProductionBase()
        {
        }

        public override void Load(UnityViewProxy viewProxy)
        {
            // SetupOfferItems runs before base.Load, so button parameters and invoice placeholders
            // are already written when the base load starts.
            SetupOfferItems();
            SetPlayAudioSource(false);
            base.Load(viewProxy);
            
            SetupProgressMeter();

            UpdateViewElements();
        }
        #endregion

        #region IUnityCustomOfferItemsProcessor methods
        public void SetCustomOfferItemModels(IEnumerable<OfferItem> offerItems)
        {
            this.upgradeOfferItems = offerItems;
        }
        #endregion

        #region IUnityInvoiceOfferItemsProcessor methods
        public void SetInvoiceOfferItemModels(IEnumerable<OfferItem> offerItems)
        {
            this.invoiceOfferItems = offerItems;
        } 
        #endregion

        #region IUnityTileObjectItemsProcessor methods
        public override void SetTileObjectItemModels(IEnumerable<TileObjectItem> tileObjectItem)
        {
            base.SetTileObjectItemModels(tileObjectItem);

            UpdateTileObjectProperties(tileObjectItem.FirstOrDefault());
        }

        /// <summary>
        /// Pairs each OK or NoChargeBalance offer with the next Apply button and writes
        /// placeholders for its debit invoices. A null or empty list returns at once and leaves
        /// buttons and placeholders untouched.
        /// </summary>
        private void SetupOfferItems()
        {
            if (null == upgradeOfferItems
            || 0 == upgradeOfferItems.Count())
            {
                return;
            }

            var buttonCustomEventBases = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(this.gameObject, true).Where(b => b.OnClickEvent == ViewEventAction.Apply);
            var buttonCustomEventBasesEnumerator = buttonCustomEventBases.GetEnumerator();

            int priority = 0;

            foreach (var offerItem in upgradeOfferItems)
            {
                // Don't want to filter manually any state
                if (OfferState.OK != offerItem.State && OfferState.NoChargeBalance != offerItem.State)
                {
                    continue;
                }

                if (!buttonCustomEventBasesEnumerator.MoveNext())
                {
                    // Once the buttons are exhausted, the remaining offers are dropped entirely,
                    // placeholders included.
                    break;
                }

                // Only debit invoices count, so a non-debit invoice takes no index and writes no
                // placeholder.
                var invoices = offerItem.Invoices.Where(i => i.IsDebitEvent());

                // Unlike the idle crafting pass, priority advances only for offers that got a
                // button, so the kept offers are numbered 1, 2, 3 without gaps.
                string priorityInfo = CastleLife.View.TEXKEY.PRIORITY_PREFIX.ToString() + (++priority) + CastleLife.View.TEXKEY.PRIORITY_SUFFIX.ToString();

                buttonCustomEventBasesEnumerator.Current.ObjectParameter = offerItem;

                int invoiceCount = 0;
                foreach (var chargeInvoice in invoices)
                {
                    // Keys combine the offer's priority text with a 1-based invoice index. The
                    // second debit invoice of the first offer is keyed PRIORITY_PREFIX, 1,
                    // PRIORITY_SUFFIX, CHARGEINVOICE_PREFIX, 2, then the amount or icon suffix.
                    long totalFeeAmount = chargeInvoice.TotalFeeAmount;
                    string feeCurrencyIcon = UnityUIHelper.GetIconString(chargeInvoice.FeeDefinition.Icon);

                    // Overwrite placeholder values
                    OfferDefinitionsI18nPlaceholders.SetPlaceholderValue(priorityInfo + CastleLife.View.TEXKEY.CHARGEINVOICE_PREFIX + (1 + invoiceCount) + CastleLife.View.TEXKEY.CHARGEINVOICE_FEEAMOUNT_SUFFIX, totalFeeAmount);
                    OfferDefinitionsI18nPlaceholders.SetPlaceholderValue(priorityInfo + CastleLife.View.TEXKEY.CHARGEINVOICE_PREFIX + (1 + invoiceCount) + CastleLife.View.TEXKEY.CHARGEINVOICE_FEECURRENCYICON_SUFFIX, feeCurrencyIcon);

                    invoiceCount++;
                }

                CreateTileObjectPlaceholders(offerItem.OfferDefinition.B() as TileObjectDefinition, priorityInfo); 
            }
        }

        private void UpdateTileObjectProperties(TileObjectItem tileObjectItem)
        {
            // Only harvest buildings get time, percentage and reward placeholders. For other items
            // this method writes nothing.
            if (tileObjectItem is HarvestBuildingItem)
            {
                // Show time placeholder
                TileObjectI18nPlaceholders.SetPlaceholderValue(CastleLife.View.TEXKEY.IDLECRAFTINGBUILDING_SELECTEDHARVESTBUILDING_INFO_TIME.ToString(), tileObjectItem.TransformProperty(GetProductionTimeRemaining));

                // Show percentage placeholder
                TileObjectI18nPlaceholders.SetPlaceholderValue(CastleLife.View.TEXKEY.IDLECRAFTINGBUILDING_SELECTEDHARVESTBUILDING_INFO_HARVESTPERCENTAGE.ToString(), tileObjectItem.TransformProperty(GetHarvestResourcesPercentage));

                var harvestBuildingItem = tileObjectItem as HarvestBuildingItem;

                if (null != harvestBuildingItem)
                {
                    // Rewards come from the definition's HarvestRewards through A with the model
                    // proxy, copied to a list so they can be indexed.
                    var percentBasedRewards = new List<RewardDefinition>(harvestBuildingItem.Definition.HarvestRewards.A(ViewProxy.ModelProxy));

                    // The index starts at 1, so keys are 1-based. Two rewards write value,
                    // formatted value and icon keys for 1 and 2.
                    for (int i = 1; i <= percentBasedRewards.Count; i++)
                    {
                        RewardDefinition r = percentBasedRewards[i - 1];

                        // Overwrite placeholder values
                        TileObjectI18nPlaceholders.SetPlaceholderValue(CastleLife.View.TEXKEY.PERCENTBASEDREWARDDEFINITION_PREFIX + i + CastleLife.View.TEXKEY.PERCENTBASEDREWARDDEFINITION_VALUE_SUFFIX, r.GainAmount);
                        TileObjectI18nPlaceholders.SetPlaceholderValue(CastleLife.View.TEXKEY.PERCENTBASEDREWARDDEFINITION_PREFIX + i + CastleLife.View.TEXKEY.PERCENTBASEDREWARDDEFINITION_FORMATTEDVALUE_SUFFIX, ViewProxy.I18n.GetValue(r.GainDefinition.LocalizationTag, r.GainAmount));
                        TileObjectI18nPlaceholders.SetPlaceholderValue(CastleLife.View.TEXKEY.PERCENTBASEDREWARDDEFINITION_PREFIX + i + CastleLife.View.TEXKEY.PERCENTBASEDREWARDDEFINITION_ICON_SUFFIX, UnityUIHelper.GetIconString(r.GainDefinition.Icon));
                    }
                }
            }
        }

        private object GetProductionTimeRemaining(object o)
        {
            // Uses the same tick-based clamp as the pending dialogue's remaining time, but returns
            // int seconds instead of long.
            var timeSpan = new TimeSpan(Math.Max((o as HarvestBuildingItem).D() - ViewProxy.ModelProxy.TimeStamp, 0));
            
            return (int)timeSpan.TotalSeconds;
        }

        private object GetHarvestResourcesPercentage(object o)
        {
            // Rounds the share up to a whole percent: a share of 0.423 gives 42.3 and then 43. The
            // result is returned as a boxed double.
            return Math.Ceiling(100.0f * (o as HarvestBuildingItem).A(ViewProxy.ModelProxy.TimeStamp));
        }
        #endregion

        #region Protected methods
        /// <summary>
        /// Progress is the harvest item's A at the model timestamp. Any other item type reports 0,
        /// whereas the pending dialogue's unmatched case and the repair dialogue return 1.
        /// </summary>
        protected override float CalculateOfferShare()
        {
            if (GetTileObjectItem() is HarvestBuildingItem)
            {
                return (GetTileObjectItem() as HarvestBuildingItem).A(ViewProxy.ModelProxy.TimeStamp);
            }
            return 0.0f;
        }
        #endregion
    }

    public abstract class DialogueTileObjectProductionMonsterBase : DialogueTileObjectProductionBase
    {
        #region Serialized fields - View Layout
        /// <summary>
        /// Task cost containers. When there are offers, each one is shown with the stored custom
        /// offers as general models and the invoice offers as custom models; otherwise it is
        /// hidden.
        /// </summary>
        public LifeViewMonoBehaviour.DialogueBase[] UpgradeOfferItemsContainers;
        #endregion

        #region Abstract DialogueBase
        protected DialogueTileObjectProductionMonsterBase()
        {
        }

        #region DialogueBase methods
        public override void Load(UnityViewProxy viewProxy)
        {
            // base.Load already sets up the meter and view elements. They run again here, after
            // RefreshTaskCostContainer, so this second pass comes after the task cost containers
            // have been set and queued.
            base.Load(viewProxy);

            SetupProgressMeter();
            RefreshTaskCostContainer();

            UpdateViewElements();
        }

        public override void Clear()
        {
            // Clear whatever may be in our data containers
            foreach (var offerItemsContainer in UpgradeOfferItemsContainers) offerItemsContainer.Clear();
            
            base.Clear();
        }

        public override void b()
        {
            // All pending Task Costs should be updated in this container
            RefreshTaskCostContainer();

            // Update views
            foreach (var offerItemsContainer in UpgradeOfferItemsContainers) offerItemsContainer.b();

            base.b();
        }
        #endregion
        #endregion

        #region Private methods
        private void RefreshTaskCostContainer()
        {
            var filteredOfferItems = upgradeOfferItems;
            // Counts the upgrade offers; no call to SetCustomOfferItemModels yet (null) or an empty
            // list hides every container.
            var isAnyOfferItem = null != filteredOfferItems && 0 < filteredOfferItems.Count();

            // Show or hide the task cost container depending on if we have available item
            foreach (var upgradeOfferItemsContainer in UpgradeOfferItemsContainers)
            {
                if (isAnyOfferItem)
                {
                    // create the task cost
                    IUnityGeneralOfferItemsProcessor generalOfferItemsProcessor = upgradeOfferItemsContainer.GetInheritedComponent<IUnityGeneralOfferItemsProcessor>(true);
                    if (null != generalOfferItemsProcessor)
                    {
                        generalOfferItemsProcessor.SetGeneralOfferItemModels(filteredOfferItems);
                    }

                    // create the custom upgrade invoices
                    IUnityCustomOfferItemsProcessor customOfferItemsProcessor = upgradeOfferItemsContainer.GetInheritedComponent<IUnityCustomOfferItemsProcessor>(true);
                    if (null != customOfferItemsProcessor)
                    {
                        // Containers receive the invoice list as their custom models, not the
                        // upgrade list passed as general models above.
                        customOfferItemsProcessor.SetCustomOfferItemModels(this.invoiceOfferItems);
                    }

                    upgradeOfferItemsContainer.gameObject.SetActive(true);
                }
                else
                {
                    upgradeOfferItemsContainer.gameObject.SetActive(false);
                }

                UpdateContainers.Add(upgradeOfferItemsContainer);
            }
        }
        #endregion
    }

    /// <summary>
    /// Binds repair offers to Apply buttons before loading and always reports a full share.
    /// </summary>
    public abstract class DialogueTileObjectWaitForRepairBase : DialogueTileObjectBase, IUnityCustomOfferItemsProcessor
    {
        #region Local fields
        private IEnumerable<OfferItem> repairOfferItems;
        #endregion

        #region Abstract DialogueBase
        protected DialogueTileObjectWaitForRepairBase()
        {
        }

        #region DialogueBase methods
        public override void Load(UnityViewProxy viewProxy)
        {
            // Runs before base.Load, as in the production dialogue, so buttons and placeholders
            // are set before the base load.
            SetupOfferItems();
            base.Load(viewProxy);
           
            SetupProgressMeter();

            UpdateViewElements();
        }
        #endregion
        #endregion

        #region IUnityCustomOfferItemsProcessor methods
        public void SetCustomOfferItemModels(IEnumerable<OfferItem> offerItems)
        {
            this.repairOfferItems = offerItems;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Unlike the production pass, every offer is taken regardless of state, and every invoice,
        /// debit or not, gets placeholders. The loop stops when the Apply buttons run out.
        /// </summary>
        private void SetupOfferItems()
        {
            if (null == this.repairOfferItems
            || 0 == this.repairOfferItems.Count())
            {
                return;
            }

            var buttonCustomEventBases = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(this.gameObject, true).Where(b => b.OnClickEvent == ViewEventAction.Apply);
            var buttonCustomEventBasesEnumerator = buttonCustomEventBases.GetEnumerator();

            var priority = 0;
            foreach (var offerItem in this.repairOfferItems)
            {
                if (!buttonCustomEventBasesEnumerator.MoveNext())
                {
                    break;
                }

                var invoices = offerItem.Invoices;

                buttonCustomEventBasesEnumerator.Current.ObjectParameter = offerItem;

                int invoiceCount = 0;
                foreach (var chargeInvoice in invoices)
                {
                    // Keys put the 1-based offer number between CHARGEINVOICE_PREFIX and
                    // REPAIR_PRIORITY_INFIX, then the 1-based invoice number. The first invoice of
                    // the second offer uses 2 and 1 before the amount or icon suffix.
                    long totalFeeAmount = chargeInvoice.TotalFeeAmount;
                    string feeCurrencyIcon = UnityUIHelper.GetIconString(chargeInvoice.FeeDefinition.Icon);

                    // Overwrite placeholder values
                    TileObjectI18nPlaceholders.SetPlaceholderValue(CastleLife.View.TEXKEY.CHARGEINVOICE_PREFIX.ToString() + (1 + priority) + CastleLife.View.TEXKEY.REPAIR_PRIORITY_INFIX + (1 + invoiceCount) + CastleLife.View.TEXKEY.CHARGEINVOICE_FEEAMOUNT_SUFFIX, totalFeeAmount);
                    TileObjectI18nPlaceholders.SetPlaceholderValue(CastleLife.View.TEXKEY.CHARGEINVOICE_PREFIX.ToString() + (1 + priority) + CastleLife.View.TEXKEY.REPAIR_PRIORITY_INFIX + (1 + invoiceCount) + CastleLife.View.TEXKEY.CHARGEINVOICE_FEECURRENCYICON_SUFFIX, feeCurrencyIcon);

                    invoiceCount++;
                }	

                // Advanced only after an offer got a button, so the numbering has no gaps.
                priority++;
            }
        }
        #endregion

        #region DialogueBase Methods to Override
        protected override float CalculateOfferShare()
        {
            // Fixed at 1.0, whatever the item's state.
            return 1.0f;
        }
        #endregion
    }

    public abstract partial class DialogueContainerTradingPostOfferBase : LifeViewMonoBehaviour.DialogueBase
    {
        #region Serialized fields
        /// <summary>
        /// Template for reward rows. It is hidden on the first Load, and clones are created under
        /// its parent transform.
        /// </summary>
        public LifeViewMonoBehaviour.DialogueContainerRewardBase RewardItemPrefab;
        public LifeViewMonoBehaviour.DialogueChargeInvoiceContainerBase ChargeInvoiceContainer;
        #endregion

        #region Private fields
        /// <summary>
        /// Clones made by UpdateRewardItem. They are destroyed and the list is emptied at the start
        /// of each rebuild, so rows do not pile up across refreshes.
        /// </summary>
        private List<LifeViewMonoBehaviour.DialogueContainerRewardBase> rewardItemPrefabInstances = new List<LifeViewMonoBehaviour.DialogueContainerRewardBase>();

        private UnityEngine.Transform rewardItemPrefabParentTransform;

        /// <summary>
        /// Null until SetDemandOfferItemModels runs. While it is null, a reward rebuild stops right
        /// after removing the old rows.
        /// </summary>
        private DemandOfferItem demandOfferItem;
        #endregion

        protected DialogueContainerTradingPostOfferBase()
        {
        }

        #region DialogueBase methods
        public override void Load(UnityViewProxy viewProxy)
        {
            base.Load(viewProxy);

            // Eventually get parent transform (fix for instantiating twice reward item)
            if (null == rewardItemPrefabParentTransform)
            {
                // The null check makes the parent lookup and the prefab hiding happen on the first
                // Load only. Later loads reuse the cached parent.
                rewardItemPrefabParentTransform = RewardItemPrefab.transform.parent;
                UnityUIHelper.HidePrefabs(RewardItemPrefab.gameObject); // hide definitively the prefab
            }

            this.UpdateChargeInvoiceContainer();
            UpdateViewElements();
        }

       public override void Clear()
        {
            base.Clear();
        }

        public override void b()
        {
            this.RefreshContent();

            // Update TextLabel instance text
            foreach( var textLabel in this.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>( true ) )
            {
                textLabel.RefreshWidget();
            };

            base.b();
        }

        protected override void C()
        {
            // Like b, rebuilds rewards and invoices through RefreshContent before the base call.
            this.RefreshContent();
            this.UpdateChargeInvoiceContainer();

            base.C();
        }
        #endregion

        #region IUnityDemandOfferItemsProcessor methods
        internal void SetDemandOfferItemModels(DemandOfferItem demandOfferItem)
        {
            // Every button under this container, not only Apply ones, gets the scenario offer's
            // invoices as its parameter rather than the offer item itself. The item is kept for
            // RefreshContent, which builds the reward rows from it.
            foreach (var buttonCustomEventBase in this.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(true))
            {
                buttonCustomEventBase.ObjectParameter = demandOfferItem.ScenarioOffer.Invoices;
            }

            this.demandOfferItem = demandOfferItem;
        }
        #endregion

        #region Private methods
        private void RefreshContent()
        {
            this.UpdateRewardItem();
            this.UpdateChargeInvoiceContainer();
        }

        private void UpdateRewardItem()
        {
            // Rows cannot be built before Load has provided a view proxy, so until then the old
            // rows are left as they are.
            if (this.ViewProxy == null) return;

            //Make sure we have a clean state before adding offered item
            foreach (var rewardItemPrefabInstance in rewardItemPrefabInstances)
            {
                rewardItemPrefabInstance.Clear();

                // Unity destroys the object at the end of the frame, so the list is emptied right
                // after the loop to drop the references at once.
                GameObject.Destroy(rewardItemPrefabInstance.gameObject);
            }
            rewardItemPrefabInstances.Clear();

            //Do not instantiate anything if we have no valid detail model
            if (null == this.demandOfferItem)
            {
                return;
            }

            // Instantiate simple reward container
            if (null != this.demandOfferItem.ScenarioOffer.Definition.Spec)
            {
                // The Spec row is built only when Spec is set. It is named with an _Archetype
                // suffix and configured through SetRootDefinition, not SetRewardDefinition.
                var rewardItemPrefabInstance = rewardItemPrefabParentTransform.gameObject.CreateChild(RewardItemPrefab.gameObject, false).FindComponent<LifeViewMonoBehaviour.DialogueContainerRewardBase>(true);
                rewardItemPrefabInstance.name = "RewardItemPrefab_Archetype";
                rewardItemPrefabInstance.SetRootDefinition(this.demandOfferItem.ScenarioOffer.Definition.Spec, this.demandOfferItem.ScenarioOffer.Definition.bA);
                rewardItemPrefabInstances.Add(rewardItemPrefabInstance);
                rewardItemPrefabInstance.Load(this.ViewProxy);
                rewardItemPrefabInstance.gameObject.SetActive(true);
            }

            //Instantiate additional percent based reward containers
            var percentBasedRewards = new List<RewardDefinition>(this.demandOfferItem.ScenarioOffer.Definition.Rewards.A(this.ViewProxy.ModelProxy));

            foreach (var reward in percentBasedRewards)
            {
                var rewardItemPrefabInstance = rewardItemPrefabParentTransform.gameObject.CreateChild(RewardItemPrefab.gameObject, false).FindComponent<LifeViewMonoBehaviour.DialogueContainerRewardBase>(true);
                rewardItemPrefabInstance.name = string.Format("RewardItemPrefab_{0}", reward.Id);
                rewardItemPrefabInstance.SetRewardDefinition(reward, (int)this.demandOfferItem.ScenarioOffer.Count, this.demandOfferItem.ScenarioOffer.Share);
                rewardItemPrefabInstances.Add(rewardItemPrefabInstance);
                rewardItemPrefabInstance.Load(this.ViewProxy);
                rewardItemPrefabInstance.gameObject.SetActive(true);
            }
        }
        #endregion
    }
}
