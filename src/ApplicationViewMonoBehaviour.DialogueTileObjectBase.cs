/*
 * Builds the text and controls of a tile object dialogue. SetTileObjectItemModels takes the first
 * tile object and fills one placeholder set with its quantity, times and reward lists.
 * SetOfferItems and CreateOfferDefinitionsPlaceholders fill a second set from the boost offers and
 * bind each usable offer to a Boost button. Load merges the two sets, clears them, and passes the
 * tile object on to the other processor components of the same GameObject, queuing them for
 * loading. Boost charge amounts can be computed when rendered, which raises TriggerOfferUpdate
 * with the share left over from CalculateOfferShare.
 */
using System.Collections.Generic;
using Common.Linq;
using Common.Resource;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;
using Life.Unity.View;
using CastleLife.View;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
    public abstract class DialogueTileObjectBase : LifeViewMonoBehaviour.DialogueBase, IUnityTileObjectItemsProcessor, IUnityBoostOfferItemsProcessor
    {
        /// <summary>
        /// Raised through OnTriggerBoostUpdate with an offer and one minus CalculateOfferShare each
        /// time a deferred charge amount is evaluated.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public event System.Action<Life.Model.OfferItem, float> TriggerOfferUpdate;

        /// <summary>
        /// Placeholders from the tile object's definition and from the boost offers; Load merges
        /// the first into the second and then empties both.
        /// </summary>
        protected readonly I18nPlaceholders TileObjectI18nPlaceholders = new I18nPlaceholders();
        protected readonly I18nPlaceholders OfferDefinitionsI18nPlaceholders = new I18nPlaceholders();

        public Life.Model.TileObjectItem TileObjectItem { get; private set; }
        protected Life.Model.TileObjectItem GetTileObjectItem() { return TileObjectItem; }
        /// <summary>
        /// Set by SetOfferItems; CreateOfferDefinitionsPlaceholders reads it, so that setter has to
        /// run first.
        /// </summary>
        protected ICollection<OfferItem> boostOfferItems;
        /// <summary>
        /// Containers whose b() runs in the next C(), after which the list is emptied so each is
        /// handled once.
        /// </summary>
        protected readonly List<LifeViewMonoBehaviour.DialogueBase> UpdateContainers = new List<LifeViewMonoBehaviour.DialogueBase>();

        protected DialogueTileObjectBase()
        {
        }

        #region IUnityBoostOfferItemsProcessor implementation

        public void SetOfferItems(ICollection<OfferItem> offerItems)
        {
            boostOfferItems = offerItems;
        }

        #endregion

        #region LifeViewMonoBehaviour implementation

        public override void Load(UnityViewProxy viewProxy)
        {
            base.Load(viewProxy);

            // Tile placeholders are merged into the offer set before both are cleared, so the
            // merge uses values from the last SetTileObjectItemModels; after the clears both sets start empty for
            // this load.
            UpdateOfferDefinitionI18nPlaceholders();
            OfferDefinitionsI18nPlaceholders.Clear();
            TileObjectI18nPlaceholders.Clear();
            PendingLoadContent.Clear();

            // Every tile object processor on this GameObject, other than the dialogue itself,
            // receives the current item and is queued for loading.
            IUnityTileObjectItemsProcessor[] processors = GetComponents<IUnityTileObjectItemsProcessor>(true);

            foreach (var processor in processors)
            {
                // The dialogue finds itself among its processors and is skipped, so it does not
                // call its own SetTileObjectItemModels again.
                if ((processor as DialogueTileObjectBase) == this)
                {
                    continue;
                }

                processor.SetTileObjectItemModels(new[] { TileObjectItem });
                PendingLoadContent.Add(processor as LifeViewMonoBehaviour.DialogueBase);
            }
        }

        #endregion

        #region IUnityTileObjectItemsData implementation

        public virtual void SetTileObjectItemModels(IEnumerable<Life.Model.TileObjectItem> tileObjectItem)
        {
            // Only the first item is used; any further items are ignored.
            var item = tileObjectItem.First();
            TileObjectItem = item;
            TileObjectI18nPlaceholders.Set(I18nPlaceholderName.staff_quantity.ToString(), item.TileObjectDefinition.QuantityLimit);
            // With an empty prefix the keys come out as _quantity, _times, _harvest_time and so
            // on, next to the unprefixed staff_quantity.
            CreateTileObjectPlaceholders(item.TileObjectDefinition, string.Empty);
        }

        /// <summary>
        /// Does nothing at this level; subclasses can override it.
        /// </summary>
        public virtual void RefreshOffer(Life.Model.OfferItem offerItem, Life.Model.RootItem targetTileObjectItem, object value)
        {
        }

        #endregion

        #region Framework implementation

        protected void UpdateOfferDefinitionI18nPlaceholders()
        {
            I18nPlaceholders.Add(TileObjectI18nPlaceholders, OfferDefinitionsI18nPlaceholders);
        }

        #endregion

        /// <summary>
        /// Calculates the offer share.
        /// </summary>
        /// <returns>The offer share.</returns>
        protected virtual float CalculateOfferShare()
        {
            // The default share is 0, so progress bars show empty and deferred charge amounts pass
            // a share of 1 to TriggerOfferUpdate.
            return 0.0f;
        }

        /// <summary>
        /// Make all the heavy stuff, that visually equips the dialogue, here.
        /// </summary>
        protected override void C()
        {
            base.C();

            UpdateGraphics();

            foreach (var container in UpdateContainers) container.b();
            UpdateContainers.Clear();
        }

        protected void SetupProgressMeter()
        {
            // Every progress bar under the dialogue gets the same value, computed anew for each
            // bar.
            foreach (var progressBar in this.FindComponentsRecursively<UIProgressBar>(true)) progressBar.value = CalculateOfferShare();
        }

        protected void SetPlayAudioSource(bool play)
        {
            // Turns every sound widget under this dialogue on or off.
            foreach (var sound in this.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetSoundBase>(true)) sound.enabled = play;
        }

        protected void CreateOfferDefinitionsPlaceholders(bool filterAlreatyAvailable)
        {
            var buttons = UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(gameObject, true);
            // Boost buttons are used in the order they were found, one per usable offer.
            var buttonEnumerator = buttons.Where(o => o.OnClickEvent == ViewEventAction.Boost).GetEnumerator();
            var index = 0;

            foreach (var offerItem in boostOfferItems)
            {
                // Only offers in state OK or NoChargeBalance are shown; others take no button and
                // do not advance index.
                if (offerItem.State != OfferState.OK && offerItem.State != OfferState.NoChargeBalance)
                {
                    continue;
                }

                if (!buttonEnumerator.MoveNext())
                {
                    // Once buttons run out, the remaining offers are dropped. Example: offers OK,
                    // another state, OK with two Boost buttons fill booster 1 from the first offer
                    // and booster 2 from the third.
                    break;
                }

                Life.Model.OfferItem _offerItem = offerItem;

                OfferDefinition offerDefinition = _offerItem.OfferDefinition;
                var chargeInvoices = _offerItem.Invoices.ToList();

                // The button stores the offer it stands for.
                buttonEnumerator.Current.ObjectParameter = _offerItem;

                var boosterDefinition = (offerDefinition.B() as BoosterDefinition);

                // The booster's By factor becomes a truncated percentage: 0.125 gives 12.5, which
                // is stored as 12.
                OfferDefinitionsI18nPlaceholders.Set("x_booster_" + (index + 1) + "_percentage", (int)(boosterDefinition.By * 100.0f));

                // Charges are numbered from 1 within each booster, e.g.
                // x_booster_2_charge_1_amount.
                for (int i = 0; i < chargeInvoices.Count; i++)
                {
                    var iconString = UnityUIHelper.GetIconString(chargeInvoices[i].ChargeDefinition.IconName);

                    if (filterAlreatyAvailable)
                    {
                        // The amount is evaluated when the text is rendered; it first raises
                        // TriggerOfferUpdate with the remaining share, so the fee reflects the
                        // offer state at that moment. Nothing is raised if the event has no handler.
                        OfferDefinitionsI18nPlaceholders.Set("x_booster_" + (index + 1) + "_charge_" + (i + 1) + "_amount", new I18nPlaceholderObject(_offerItem, (target, args) =>
                        {
                            // The invoice index comes from args, not from the loop variable, so
                            // each placeholder keeps its own value of i.
                            var invoiceIndex = (int)args[0];
                            OnTriggerBoostUpdate(target as Life.Model.OfferItem, 1.0f - CalculateOfferShare());
                            // The invoice list is read again here, so the fee is the one current
                            // at render time, not the one at setup.
                            return _offerItem.Invoices.ToList()[invoiceIndex].TotalFeeAmount;
                        }, new object[] { i }));
                    }
                    else
                    {
                        // Otherwise the fee is fixed now, when the placeholders are built.
                        var charge = chargeInvoices[i].TotalFeeAmount;
                        OfferDefinitionsI18nPlaceholders.Set("x_booster_" + (index + 1) + "_charge_" + (i + 1) + "_amount", charge);
                    }
                    OfferDefinitionsI18nPlaceholders.Set("x_booster_" + (index + 1) + "_charge_" + (i + 1) + "_iconstring", iconString);
                }

                index++;
            }
        }

        protected void CreateTileObjectPlaceholders(TileObjectDefinition tileObjectDefinition, string placeholderName)
        {
            // Every key starts with placeholderName, so one set can hold several definitions under
            // different prefixes.
            TileObjectI18nPlaceholders.Set(placeholderName + "_quantity", tileObjectDefinition.QuantityLimit);
            TileObjectI18nPlaceholders.Set(placeholderName + "_times", tileObjectDefinition.Name.ToLocalizedCountString());
            // Durations appear twice: formatted by GetTimeString from the value cast to int, and
            // unformatted under the _ss keys.
            TileObjectI18nPlaceholders.Set(placeholderName + "_harvest_time", UnityUIHelper.GetTimeString((int)tileObjectDefinition.HarvestDuration));
            TileObjectI18nPlaceholders.Set(placeholderName + "_harvest_cooldown", UnityUIHelper.GetTimeString((int)tileObjectDefinition.CooldownDuration));
            TileObjectI18nPlaceholders.Set(placeholderName + "_harvest_time_ss", tileObjectDefinition.HarvestDuration);
            TileObjectI18nPlaceholders.Set(placeholderName + "_harvest_cooldown_ss", tileObjectDefinition.CooldownDuration);

            var rewards = new List<RewardDefinition>();

            var buildingDefinition = tileObjectDefinition as HarvestBuildingDefinition;

            // Harvest reward keys and gather times are set only for harvest buildings; for other
            // definitions they are left unset.
            if (null != buildingDefinition)
            {
                rewards = new List<RewardDefinition>(buildingDefinition.HarvestRewards.ToRewardDefinitions(ViewProxy.Definitions));

                for (int i = 1; i <= rewards.Count; i++)
                {
                    var reward = rewards[i - 1];

                    TileObjectI18nPlaceholders.Set(placeholderName + "_harvest_reward_" + i + "_amount", reward.Amount);
                    TileObjectI18nPlaceholders.Set(placeholderName + "_harvest_reward_" + i + "_times", reward.GainDefinition.Name.ToLocalizedCountString());
                    TileObjectI18nPlaceholders.Set(placeholderName + "_harvest_reward_" + i + "_iconstring", UnityUIHelper.GetIconString(reward.GainDefinition.IconName));
                }

                TileObjectI18nPlaceholders.Set(placeholderName + "_harvest_gather_time", UnityUIHelper.GetTimeString((int)buildingDefinition.GatherDuration));
                TileObjectI18nPlaceholders.Set(placeholderName + "_Harvest_gather_runout_time", UnityUIHelper.GetTimeString((int)buildingDefinition.RunoutDuration));
                TileObjectI18nPlaceholders.Set(placeholderName + "_harvest_gather_time_ss", buildingDefinition.GatherDuration);
                TileObjectI18nPlaceholders.Set(placeholderName + "_Harvest_gather_runout_time_ss", buildingDefinition.RunoutDuration);
            }

            // Purchase and place rewards share one numbering: two purchase rewards and one place
            // reward give indices 1 and 2, then 3.
            rewards = new List<RewardDefinition>(tileObjectDefinition.PurchaseRewards.ToRewardDefinitions(ViewProxy.Definitions));
            rewards.AddRange(tileObjectDefinition.PlaceRewards.ToRewardDefinitions(ViewProxy.Definitions));

            for (int i = 1; i <= rewards.Count; i++)
            {
                var reward = rewards[i - 1];

                TileObjectI18nPlaceholders.Set(placeholderName + "_purchase_resource_" + i + "_amount", reward.Amount);
                TileObjectI18nPlaceholders.Set(placeholderName + "_purchase_resource_" + i + "_iconstring", UnityUIHelper.GetIconString(reward.GainDefinition.IconName));
            }

            // Sell and remove rewards are numbered together in the same way, as are drop and
            // object rewards below.
            rewards = new List<RewardDefinition>(tileObjectDefinition.SellRewards.ToRewardDefinitions(ViewProxy.Definitions));
            rewards.AddRange(tileObjectDefinition.RemoveRewards.ToRewardDefinitions(ViewProxy.Definitions));

            for (int i = 1; i <= rewards.Count; i++)
            {
                var reward = rewards[i - 1];

                TileObjectI18nPlaceholders.Set(placeholderName + "_sell_remove_resource_" + i + "_amount", reward.Amount);
                TileObjectI18nPlaceholders.Set(placeholderName + "_sell_remove_resource_" + i + "_iconstring", UnityUIHelper.GetIconString(reward.GainDefinition.IconName));
            }

            rewards = new List<RewardDefinition>(tileObjectDefinition.DropRewards.ToRewardDefinitions(ViewProxy.Definitions));
            rewards.AddRange(tileObjectDefinition.ObjectRewards.ToRewardDefinitions(ViewProxy.Definitions));

            for (int i = 1; i <= rewards.Count; i++)
            {
                var reward = rewards[i - 1];

                TileObjectI18nPlaceholders.Set(placeholderName + "_end_of_life_" + i + "_amount", reward.Amount);
                TileObjectI18nPlaceholders.Set(placeholderName + "_end_of_life_" + i + "_iconstring", UnityUIHelper.GetIconString(reward.GainDefinition.IconName));
            }
        }

        /// <summary>
        /// Forwards the offer and share to the TriggerOfferUpdate handlers; called from the
        /// deferred charge amount.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        void OnTriggerBoostUpdate(Life.Model.OfferItem offerItem, float share)
        {
            if (null != TriggerOfferUpdate)
            {
                TriggerOfferUpdate(offerItem, share);
            }
        }
    }
}
