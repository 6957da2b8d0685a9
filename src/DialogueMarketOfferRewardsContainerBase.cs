/*
 * Builds the rewards grid for one market offer. It shows one entry per distinct offered root
 * definition with its total amount, then one entry per reward root definition with the summed
 * reward amount. Entries are pooled in two lists and reused by position on each rebuild. Surplus
 * pooled entries are deactivated instead of destroyed, and new ones are created from OfferedPrefab
 * or RewardPrefab under RewardsGrid. SetOffer only flags the view dirty, and DialogueDirty, called
 * from b and C, does the rebuild and sets the time, fee and name placeholders. Clear destroys all
 * pooled entries.
 */
using Common.Linq;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;
using System;
using System.Collections.Generic;
using UnityEngine;

public partial class ApplicationViewMonoBehaviour
{
    public abstract class DialogueMarketOfferRewardsContainerBase : LifeViewMonoBehaviour.DialogueBase
    {
        /// <summary>
        /// Parent of every spawned entry; Reposition is called on it after each rebuild.
        /// </summary>
        public UIRepositionGrid RewardsGrid;
        public GameObject OfferedPrefab;
        public GameObject RewardPrefab;
        private ViewMarketPlaceOfferHolder marketOffer;
        /// <summary>
        /// Pools are indexed by position, and entry i is reused for the i-th group on the next
        /// rebuild.
        /// </summary>
        private List<GameObject> offeredDefinitionDialogueInstances = new List<GameObject>();
        private List<GameObject> rewardDefinitionDialogueInstances = new List<GameObject>();
        /// <summary>
        /// Rebuilt from scratch on each pass, mapping each shown root definition to its entry.
        /// </summary>
        private Dictionary<RootDefinition, GameObject> dialogueByOfferedDefinition = new Dictionary<RootDefinition, GameObject>();
        private Dictionary<RootDefinition, GameObject> dialogueByRewardDefinition = new Dictionary<RootDefinition, GameObject>();
        /// <summary>
        /// Starts true so the first DialogueDirty call always builds the grid.
        /// </summary>
        private bool isDirty = true;

        public override void Load(UnityViewProxy proxy)
        {
            // PrepareDialogue runs before base.Load, so the templates are passed to HidePrefabs
            // before any entry is built from them.
            this.PrepareDialogue();
            base.Load(proxy);
            this.OnPreloadCompleted();
            // The redraw through b follows base.Load, so ViewProxy is set when DialogueDirty reads
            // the model timestamp.
            this.b();
        }

        /// <summary>
        /// Pooled entries are destroyed rather than hidden, and the pools and maps are emptied, so
        /// the next rebuild creates every entry again.
        /// </summary>
        public override void Clear()
        {
            this.marketOffer = null;
            foreach (GameObject offeredDefinitionDialogueInstance in this.offeredDefinitionDialogueInstances)
            {
                UnityEngine.Object.Destroy(offeredDefinitionDialogueInstance);
            }
            foreach (GameObject rewardDefinitionDialogueInstance in this.rewardDefinitionDialogueInstances)
            {
                UnityEngine.Object.Destroy(rewardDefinitionDialogueInstance);
            }
            this.offeredDefinitionDialogueInstances.Clear();
            this.rewardDefinitionDialogueInstances.Clear();
            this.dialogueByOfferedDefinition.Clear();
            this.dialogueByRewardDefinition.Clear();
            base.Clear();
        }

        public override void b()
        {
            this.DialogueDirty();
            foreach (LifeViewMonoBehaviour.WidgetLabelBase widget in
            UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(
                this,
                true))
            {
                // Labels are reset after the rebuild so they show the placeholders just set.
                widget.ResetLabel();
            }
            base.b();
        }

        protected override void C()
        {
            this.DialogueDirty();
            this.OnPreloadCompleted();
            base.C();
        }

        internal void SetOffer(ViewMarketPlaceOfferHolder offer)
        {
            // Only a change of offer reference marks the view dirty here. An offer reporting
            // IsDirty is still caught by the check in DialogueDirty.
            if (this.marketOffer != offer)
            {
                this.isDirty = true;
            }
            this.marketOffer = offer;
        }


        private void DialogueDirty()
        {
            // A null offer always rebuilds, so the grid is emptied when the offer is removed.
            if (!this.isDirty && this.marketOffer != null && !this.marketOffer.IsDirty)
            {
                return;
            }
            foreach (LifeViewMonoBehaviour.ButtonCustomEventBase current in
            UnityComponentHelper.FindComponentsRecursively<LifeViewMonoBehaviour.ButtonCustomEventBase>(
                this,
                true))
            {
                // Buttons carry the current offer, which may be null.
                current.ObjectParameter = this.marketOffer;
            }
            this.ProcessDefinitions();
            if (this.marketOffer != null)
            {
                this.I18nPlaceholders.Set(
                    za.bhw.To(),
                    I18nPlaceholderExtensions.ToPlaceholderValue(this.marketOffer, new Func<object, object>(this.GetSecondsUntilFinish)));
                this.I18nPlaceholders.Set(
                    za.bhw.xr(),
                    Enumerable.First(this.marketOffer.GetChargeDefinition().Invoices).TotalFeeAmount);
                this.I18nPlaceholders.Set(
                    za.bhw.gF(),
                    I18nPlaceholderExtensions.ToPlaceholderValue(this.marketOffer.LocalizationTag, null));
            }
            // Cleared only after the rebuild and placeholders have finished.
            this.isDirty = false;
        }

        private void ProcessDefinitions()
        {
            // The maps are cleared because Add below throws on a duplicate key. GroupBy and the
            // accumulation dictionary give unique keys within one pass.
            this.dialogueByOfferedDefinition.Clear();
            this.dialogueByRewardDefinition.Clear();
            // index counts the entries used so far and ends as the first pooled entry to hide.
            int index = 0;
            if (this.marketOffer != null && this.marketOffer.OfferItems != null && 0 < Enumerable.Count(this.marketOffer.OfferItems))
            {
                // Null offer items are dropped, then the rest are grouped by the root definition
                // of their definition, so two items with the same root show as one entry.
                IEnumerable<IGrouping<RootDefinition, OfferItem>> enumerable = Enumerable.GroupBy<OfferItem, RootDefinition>(Enumerable.Where<OfferItem>(this.marketOffer.OfferItems, (OfferItem x) => null != x), (OfferItem x) => x.Definition.RootDefinition);
                foreach (IGrouping<RootDefinition, OfferItem> group in enumerable)
                {
                    // Fills one entry: it sums E() over the group's items into the amount
                    // placeholder, sets sprite names from the root's LocalizationTag and passes
                    // the root to definition sprites. The delegate captures this iteration's group
                    // and is invoked at once.
                    Action<GameObject> highIntensityAction = delegate(GameObject dialogueInstance)
                    {
                        uint amount = 0u;
                        foreach (OfferItem offerItem in group)
                        {
                            amount += offerItem.E();
                        }
                        Life.Model.I18nPlaceholders _localPlaceholders;
                        _localPlaceholders = new Life.Model.I18nPlaceholders(new Life.Model.I18nPlaceholders[0]);
                        _localPlaceholders.Add(za.bhw.Mn(), amount);
                        Life.Model.I18nPlaceholders placeholders = _localPlaceholders;
                        foreach (LifeViewMonoBehaviour.WidgetLabelBase label in UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(dialogueInstance, true))
                        {
                            label.SetLabel(placeholders);
                        }
                        foreach (LifeViewMonoBehaviour.WidgetSpriteBase sprite in UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetSpriteBase>(dialogueInstance, true))
                        {
                            sprite.SetSprite(new string[]
                            {
                                group.Key.LocalizationTag
                            });
                        }
                        foreach (LifeViewMonoBehaviour.WidgetDefinitionSpriteBase definitionSprite in UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetDefinitionSpriteBase>(dialogueInstance, true))
                        {
                            definitionSprite.SetDefinition(group.Key);
                        }
                    };

                    GameObject offeredInstance = null;
                    // Reuse path: a pooled entry exists at this position, so it is refilled and
                    // its labels reset without loading it again.
                    if (index < this.offeredDefinitionDialogueInstances.Count)
                    {
                        offeredInstance = this.offeredDefinitionDialogueInstances[index];
                        index++;
                        highIntensityAction(offeredInstance);
                        foreach (LifeViewMonoBehaviour.WidgetLabelBase current in UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(offeredInstance, true))
                        {
                            current.ResetLabel();
                        }
                    }
                    else
                    {
                        // New path: the entry is spawned under RewardsGrid, named with its
                        // position and filled. Each dialogue inside is then loaded, or queued for
                        // later if no view proxy is set yet.
                        offeredInstance = UnityUIHelper.CreateChild(this.RewardsGrid.gameObject, this.OfferedPrefab, false);
                        offeredInstance.name = string.Format(za.bhw.gH(), index++);
                        highIntensityAction(offeredInstance);
                        foreach (LifeViewMonoBehaviour.DialogueBase dialogue in UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueBase>(offeredInstance, true))
                        {
                            if (base.GetViewProxy() == null)
                            {
                                base.GetDialoguesToInitialize().Add(dialogue);
                            }
                            else
                            {
                                dialogue.Load(base.ViewProxy);
                            }
                        }
                        this.offeredDefinitionDialogueInstances.Add(offeredInstance);
                    }
                    // A reused entry may have been hidden by an earlier pass, so each used entry
                    // is activated again.
                    offeredInstance.gameObject.SetActive(true);
                    this.dialogueByOfferedDefinition.Add(group.Key, offeredInstance);
                }
            }
            // Example: with 5 pooled entries and 3 groups, index ends at 3, so entries 3 and 4 are
            // hidden and kept for later.
            for (int i = index; i < this.offeredDefinitionDialogueInstances.Count; i++)
            {
                this.offeredDefinitionDialogueInstances[i].gameObject.SetActive(false);
            }
            // The reward section restarts index at zero for its own pool.
            index = 0;
            if (this.marketOffer != null && this.marketOffer.OfferItems != null && 0 < Enumerable.Count(this.marketOffer.OfferItems))
            {
                // Rewards from all offer items are summed per reward root definition, so the same
                // reward from several items becomes one entry.
                Dictionary<RootDefinition, long> accumulatedRewards = new Dictionary<RootDefinition, long>();
                foreach (OfferItem offerItem in Enumerable.Where(this.marketOffer.OfferItems, (OfferItem x) => null != x))
                {
                    foreach (RewardDefinition rewardDefinition in offerItem.Definition.Rewards.GetRewardInBuiltType(base.ViewProxy.ModelProxy))
                    {
                        if (!accumulatedRewards.ContainsKey(rewardDefinition.RewardRootDefinition))
                        {
                            accumulatedRewards.Add(rewardDefinition.RewardRootDefinition, 0L);
                        }
                        // Each item passes Quantity times Bundles: quantity 3 in 2 bundles passes
                        // 6 to GetFeeRandomAmount, and the result is added to that reward's
                        // running total.
                        accumulatedRewards[rewardDefinition.RewardRootDefinition] = accumulatedRewards[rewardDefinition.RewardRootDefinition] + rewardDefinition.GetFeeRandomAmount(offerItem.Quantity * offerItem.Bundles);
                    }
                }
                foreach (KeyValuePair<RootDefinition, long> reward in accumulatedRewards)
                {
                    // Fills the entry as in the offered section, but the amount is the accumulated
                    // long total and the key is the reward root definition.
                    Action<GameObject> highIntensityAction = delegate(GameObject dialogueInstance)
                    {
                        Life.Model.I18nPlaceholders _localPlaceholders;
                        _localPlaceholders = new Life.Model.I18nPlaceholders(new Life.Model.I18nPlaceholders[0]);
                        _localPlaceholders.Add(za.bhw.Mn(), reward.Value);
                        Life.Model.I18nPlaceholders placeholders = _localPlaceholders;
                        foreach (LifeViewMonoBehaviour.WidgetLabelBase label in UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(dialogueInstance, true))
                        {
                            label.SetLabel(placeholders);
                        }
                        foreach (LifeViewMonoBehaviour.WidgetSpriteBase sprite in UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetSpriteBase>(dialogueInstance, true))
                        {
                            sprite.SetSprite(new string[]
                            {
                                reward.Key.LocalizationTag
                            });
                        }
                        foreach (LifeViewMonoBehaviour.WidgetDefinitionSpriteBase definitionSprite in UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetDefinitionSpriteBase>(dialogueInstance, true))
                        {
                            definitionSprite.SetDefinition(reward.Key);
                        }
                    };

                    GameObject rewardInstance = null;
                    // The reuse and create paths mirror the offered section, drawing from the
                    // reward pool and RewardPrefab.
                    if (index < this.rewardDefinitionDialogueInstances.Count)
                    {
                        rewardInstance = this.rewardDefinitionDialogueInstances[index];
                        index++;
                        highIntensityAction(rewardInstance);
                        foreach (LifeViewMonoBehaviour.WidgetLabelBase label in UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.WidgetLabelBase>(rewardInstance, true))
                        {
                            label.ResetLabel();
                        }
                    }
                    else
                    {
                        rewardInstance = UnityUIHelper.CreateChild(this.RewardsGrid.gameObject, this.RewardPrefab, false);
                        rewardInstance.name = string.Format(za.bhw.gH(), index++);
                        highIntensityAction(rewardInstance);
                        foreach (LifeViewMonoBehaviour.DialogueBase dialogue in UnityGameObjectHelper.FindComponentsRecursively<LifeViewMonoBehaviour.DialogueBase>(rewardInstance, true))
                        {
                            if (base.GetViewProxy() == null)
                            {
                                base.GetDialoguesToInitialize().Add(dialogue);
                            }
                            else
                            {
                                dialogue.Load(base.ViewProxy);
                            }
                        }
                        this.rewardDefinitionDialogueInstances.Add(rewardInstance);
                    }
                    rewardInstance.gameObject.SetActive(true);
                    this.dialogueByRewardDefinition.Add(reward.Key, rewardInstance);
                }
            }
            // Surplus reward entries are hidden the same way; with no offer both loops hide every
            // pooled entry.
            for (int j = index; j < this.rewardDefinitionDialogueInstances.Count; j++)
            {
                this.rewardDefinitionDialogueInstances[j].gameObject.SetActive(false);
            }
            // Layout runs once, after both sections have been activated or hidden.
            this.RewardsGrid.Reposition();
        }

        private void PrepareDialogue()
        {
            // Each template is optional, and a null one is skipped.
            if (null != this.OfferedPrefab)
            {
                UnityUIHelper.HidePrefabs(
                    new GameObject[]
                    {
                        this.OfferedPrefab
                    });
            }
            if (null != this.RewardPrefab)
            {
                UnityUIHelper.HidePrefabs(
                    new GameObject[]
                    {
                        this.RewardPrefab
                    });
            }
        }

        private object GetSecondsUntilFinish(object offer)
        {
            // The difference is taken as ticks, 10,000,000 per second, and truncated to whole
            // seconds.
            TimeSpan timeSpan = new TimeSpan((offer as ViewMarketPlaceOfferHolder).DestructTimeFinish - base.ViewProxy.ModelProxy.TimeStamp);
            return (int)timeSpan.TotalSeconds;
        }

    }
}
