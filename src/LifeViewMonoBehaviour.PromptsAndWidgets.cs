/*
 * Supplies the shared base classes for dialogue prompts and small widgets in the NGUI view. The
 * prompt bases follow one path: a caller binds an offer, an owner or a definition first, and then
 * Load builds one row per charge or reward by cloning the ItemPrefab or RewardItemPrefab template
 * into a grid. Each row is queued in PendingLoadContent, and Load then refreshes buttons and
 * content; Clear unbinds the data and clears those rows. The widget bases work on enable or per
 * frame. The label widget resolves an I18n tag against its own and the dialogue's placeholders and
 * rewrites custom bracket tags; the progress widget feeds that label, and the scroll optimizer
 * switches off cells outside a clipped panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Common.Collection;
using Common.Linq;
using DG.Tweening;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Utility;
using Life.Unity.View;
using Life.Model.Data;
using UnityEngine;

public partial class LifeViewMonoBehaviour
	{
    public abstract partial class DialoguePromptChargeDeficienciesBase : DialoguePromptBase, IUnityPromptChargeDeficienciesProcessor
    {
        /// <summary>
        /// Predicate that keeps only offer definitions whose Family is OfferShop.
        /// </summary>
        private static bool AmForShop(OfferDefinition f)
        {
            return f.Family == Family.OfferShop;
        }
    }
    
    /// <summary>
    /// Prompt for a citizen task offer that lists the task's purchase charges in one grid and its
    /// rewards in a second grid. Bind must run before Load, because Load reads offerItem both to
    /// build the rows and to fill the body placeholder.
    /// </summary>
    public abstract class DialoguePromptCitizenTaskBase : DialoguePromptBase, IUnityPromptOfferProcessor
    {
        #region Unity Inspector
        
        /// <summary>
        /// Container for the charge grid; BindingCharges builds charge rows only when this,
        /// ItemsGrid and ItemPrefab are all assigned.
        /// </summary>
        public UIRepositionGrid ChargeItemsRootGrid;
        /// <summary>
        /// Container for the reward grid. It is switched on only when at least one reward row gets
        /// built, so a task with no rewards shows no empty reward section.
        /// </summary>
        public UIRepositionGrid RewardItemsRootGrid;
        public UIRepositionGrid RewardItemsGrid;
        /// <summary>
        /// Template for reward rows. It is hidden and then cloned once per reward.
        /// </summary>
        public GameObject RewardItemPrefab;

        #endregion
        
        /// <summary>
        /// Offer set by Bind and reset to null by Clear; BindingCharges reads its invoices and its
        /// definition's rewards.
        /// </summary>
        protected OfferItem offerItem;

        protected RootItem offerOwner;

        #region Interface: IUnityPromptOfferProcessor

        /// <summary>
        /// Runs the base load first, then builds the rows, then sets the body text from a localized
        /// template filled with the offer definition's name, and only after that refreshes buttons
        /// and content, so the refresh sees the rows and the text.
        /// </summary>
        public override void Load(UnityViewProxy proxy)
        {
            base.Load(proxy);

            if (null != offerItem)
            {
                BindingCharges();
            }

            I18nPlaceholders.Set("PROMPT:UI_PROMPT_CITIZENTASK_BODY", string.Format(ViewProxy.I18n.GetValue("UI_PROMPT_CITIZENTASK_BODYTEMPLATE"), offerItem.Definition.Name).ToI18nPlaceholder());
            RefreshButtons();
            RefreshContent();
        }

        /// <summary>
        /// Only stores the offer and the optional owner; nothing is built until Load.
        /// </summary>
        public void Bind(OfferItem e, RootItem owner = null)
        {
            offerItem = e;
            offerOwner = owner;
        }

        #endregion Interface: IUnityPromptOfferProcessor

        #region Interface: ILifeController

        /// <summary>
        /// Clears the amount container of every charge row and reward row and destroys the reward
        /// rows; the charge rows stay in place until the next BindingCharges destroys them.
        /// </summary>
        public override void Clear()
        {
            offerItem = null;
            if (null != ItemsGrid)
            {
                for (int i = 0; i < ItemsGrid.transform.childCount; i++)
                {
                    DialoguePromptAmountContainerBase componentInternal = ItemsGrid.transform.GetChild(i).FindComponent<DialoguePromptAmountContainerBase>(true);
                    componentInternal.Clear();
                }
            }

            if (null != this.RewardItemsGrid)
            {
                for (int i = 0; i < RewardItemsGrid.transform.childCount; i++)
                {
                    DialoguePromptAmountContainerBase componentInternal = RewardItemsGrid.transform.GetChild(i).FindComponent<DialoguePromptAmountContainerBase>(true);
                    componentInternal.Clear();
                }
                // Destroyed only after each row's container has been cleared in the loop above.
                RewardItemsGrid.DestroyChildren();
            }
            base.Clear();
        }

        #endregion Interface: ILifeController
        
        /// <summary>
        /// Lays out the reward container, the reward grid and the charge grid, in that order, after
        /// the base step, and then refreshes the parent panels.
        /// </summary>
        protected override void C()
        {
            base.C();
            if (null != this.RewardItemsRootGrid)
            {
                this.RewardItemsRootGrid.Reposition();
            }

            if (null != this.RewardItemsGrid)
            {
                this.RewardItemsGrid.Reposition();
            }
            if (null != this.ItemsGrid)
            {
                this.ItemsGrid.Reposition();
            }
            RefreshParentPanels();
        }

        /// <summary>
        /// Rebuilds the charge and reward rows from offerItem. Each section runs only when its root
        /// grid, its grid and its prefab are all assigned, and each one empties its grid first, so
        /// calling this again does not stack rows.
        /// </summary>
        protected virtual void BindingCharges()
        {
            UIRepositionGrid chargeItemsRootGridComponent = this.ChargeItemsRootGrid;
            UIRepositionGrid chargeGridComponent = this.ItemsGrid;
            GameObject chargePrefabGameObject = this.ItemPrefab;
            if (null != chargeItemsRootGridComponent && null != chargeGridComponent && null != chargePrefabGameObject)
            {
                // The prefab sits in the scene as a template, so it is hidden before it gets
                // cloned.
                UnityUIHelper.HidePrefabs(new GameObject[]
                {
                    chargePrefabGameObject
                });
                chargeGridComponent.DestroyChildren();
                int chargeIndex = 0;
                // Only invoices marked IsPurchase get rows. With three invoices of which two are
                // purchases, the rows are named CHG1 and CHG2.
                using (IEnumerator<ChargeDefinition.ChargeInvoice> enumerator = this.offerItem.Invoices.Where((ChargeDefinition.ChargeInvoice f) => f.IsPurchase).GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        ChargeDefinition.ChargeInvoice c = enumerator.Current;
                        GameObject gameObject = UnityUIHelper.CreateChild(chargeGridComponent.gameObject, chargePrefabGameObject);
                        gameObject.name = string.Format("CHG{0}", ++chargeIndex);
                        gameObject.SetActive(true);
                        UnityUIHelper.MakePixelPerfect(gameObject.transform);
                        DialoguePromptAmountContainerBase componentInternal = UnityGameObjectHelper.FindComponent<DialoguePromptAmountContainerBase>(gameObject, true);
                        // Each row shows the invoice's total fee amount together with its fee
                        // definition, and it is queued in PendingLoadContent like every other row.
                        componentInternal.Bind(c.TotalFeeAmount, c.FeeDefinition);
                        this.PendingLoadContent.Add(componentInternal);
                    }
                }
                // Repositions the grid once after all rows exist instead of once per row.
                chargeGridComponent.Reposition();
            }


            UIRepositionGrid rewardItemsRootGridComponent = this.RewardItemsRootGrid;
            UIRepositionGrid rewardsGridComponent = this.RewardItemsGrid;
            GameObject rewardPrefabGameObject = this.RewardItemPrefab;
            if (null != rewardItemsRootGridComponent && null != rewardsGridComponent && null != rewardPrefabGameObject)
            {
                UnityUIHelper.HidePrefabs(new GameObject[]
                {
                    rewardPrefabGameObject
                });
                rewardsGridComponent.DestroyChildren();
                // Rewards without a GainDefinition are skipped, because each row needs a
                // GainDefinition to bind.
                using (IEnumerator<RewardDefinition> enumerator = offerItem.Definition.Rewards.A(this.ViewProxy.ModelProxy).Where((RewardDefinition f) => null != f.GainDefinition).GetEnumerator())
                {
                    bool rewardItemsRootGridVisible = false;
                    int rewardIndex = 0;
                    while (enumerator.MoveNext())
                    {
                        rewardItemsRootGridVisible = true;
                        RewardDefinition c = enumerator.Current;
                        GameObject gameObject = UnityUIHelper.CreateChild(rewardsGridComponent.gameObject, rewardPrefabGameObject);
                        // Reward rows reuse the "CHG" name prefix, numbered CHG1, CHG2 and so on.
                        gameObject.name = string.Format("CHG{0}", ++rewardIndex);
                        gameObject.SetActive(true);
                        UnityUIHelper.MakePixelPerfect(gameObject.transform);
                        DialoguePromptAmountContainerBase componentInternal = UnityGameObjectHelper.FindComponent<DialoguePromptAmountContainerBase>(gameObject, true);
                        componentInternal.Bind(c.Amount, c.GainDefinition);
                        this.PendingLoadContent.Add(componentInternal);
                    }
                    // Stays false when the filtered reward sequence is empty, which hides the
                    // whole reward section.
                    UnityUIHelper.SetActive(rewardItemsRootGridComponent.gameObject, rewardItemsRootGridVisible);
                }
            }
        }

    }
    
    /// <summary>
    /// Prompt built around a single root definition that A supplies. It sets the NAME placeholder
    /// and the definition's requirement placeholders.
    /// </summary>
    public abstract class DialoguePromptDefinitionBase : DialoguePromptBase, IUnityPromptDefinitionsProcessor
    {
        /// <summary>
        /// Set by A and cleared by Clear; when it is null, Load skips the placeholder binding but
        /// still refreshes.
        /// </summary>
        private RootDefinition definition;

        #region Interface: IUnityPromptOfferProcessor

        /// <summary>
        /// Fills the placeholders before RefreshButtons and RefreshContent so that both see them.
        /// </summary>
        public override void Load(UnityViewProxy proxy)
        {
            base.Load(proxy);

            BindingDefinition();
            RefreshButtons();
            RefreshContent();
        }

        #endregion Interface: IUnityPromptOfferProcessor

        #region Interface: ILifeController

        public override void Clear()
        {
            this.definition = null;
            base.Clear();
        }

        #endregion Interface: ILifeController

        #region Interface: IUnityPromptDefinitionsProcessor

        public void A(IEnumerable<RootDefinition> definitions)
        {
            // Single turns the sequence into the one definition this prompt shows.
            this.definition = definitions.Single();
        }

        #endregion Interface: IUnityPromptDefinitionsProcessor

        /// <summary>
        /// Adds a parent panel refresh after the base step.
        /// </summary>
        protected override void C()
        {
            base.C();
            RefreshParentPanels();
        }

        /// <summary>
        /// Does nothing while no definition is bound.
        /// </summary>
        private void BindingDefinition()
        {
            if (null != this.definition)
            {
                // The name placeholder holds the definition key, and the placeholders produced by
                // CreatePlaceholdersForRequirements(definition) are merged in afterwards.
                I18nPlaceholders.Set(ResourceField.NAME, definition.Key);
                I18nPlaceholders.CopyFromOther(new I18nPlaceholders[]
                {
                    CreatePlaceholdersForRequirements(definition)
                });
            }
        }

    }
    
    /// <summary>
    /// Purchase prompt for taking down a tile object. Before the charge rows are built, it exposes
    /// the object's maximum condition as the S_DEST_C2 placeholder.
    /// </summary>
    public abstract class DialoguePromptDestructingBase : DialoguePromptPurchaseBase
    {
        /// <summary>
        /// Holds the bound owner when it is a TileObjectItem, and null for any other owner.
        /// </summary>
        public TileObjectItem TileObjectOwner { get; private set; }

        protected override void BindingCharges()
        {
            // A failed "as" cast yields null, so the placeholder is skipped for owners that are
            // not tile objects.
            TileObjectOwner = base.offerOwner as TileObjectItem;
            if (null != this.TileObjectOwner)
            {
                // MaxCondition is cast to int, so any fractional part is cut off; for example 99.7
                // becomes 99.
                int maxCondition = (int) this.TileObjectOwner.Definition.MaxCondition;
                I18nPlaceholders.Set("S_DEST_C2", maxCondition);
            }
            base.BindingCharges();
        }
    }

    /// <summary>
    /// Prompt for buying an offer that shows one row for every invoice of the offer. Bind must come
    /// before Load.
    /// </summary>
    public abstract class DialoguePromptPurchaseBase : DialoguePromptBase, IUnityPromptOfferProcessor
    {
        /// <summary>
        /// Offer bound by Bind; Load builds rows only when it is non-null, and Clear sets it back
        /// to null.
        /// </summary>
        public OfferItem Offer { get; protected set; }

        /// <summary>
        /// Optional owner passed to Bind. Subclasses such as the destructing prompt read it while
        /// BindingCharges runs.
        /// </summary>
        protected RootItem offerOwner;

        #region Interface: IUnityPromptOfferProcessor

        /// <summary>
        /// Builds the charge rows before RefreshButtons and RefreshContent, so the refresh sees
        /// them.
        /// </summary>
        public override void Load(UnityViewProxy proxy)
        {
            base.Load(proxy);

            if (null != Offer)
            {
                BindingCharges();
            }

            RefreshButtons();
            RefreshContent();
        }

        public void Bind(OfferItem e, RootItem owner = null)
        {
            Offer = e;
            offerOwner = owner;
        }

        #endregion Interface: IUnityPromptOfferProcessor

        #region Interface: ILifeController

        /// <summary>
        /// Clears each row's amount container before it drops the offer; the row objects stay in
        /// the grid.
        /// </summary>
        public override void Clear()
        {
            if (null != ItemsGrid)
            {
                for (int i = 0; i < ItemsGrid.transform.childCount; i++)
                {
                    DialoguePromptAmountContainerBase componentInternal = ItemsGrid.transform.GetChild(i).FindComponent<DialoguePromptAmountContainerBase>(true);
                    componentInternal.Clear();
                }
            }

            Offer = null;
            base.Clear();
        }

        #endregion Interface: ILifeController

        #region Unity Lifecycle

        protected override void C()
        {
            base.C();
            RefreshParentPanels();
        }

        #endregion Unity Lifecycle

        /// <summary>
        /// Unlike the citizen task prompt, every invoice of the offer gets a row here, with no
        /// IsPurchase filter, and the rows are placed under ItemsGrid with no root grid check.
        /// </summary>
        protected virtual void BindingCharges()
        {
            UIRepositionGrid chargeGridComponent = this.ItemsGrid;
            GameObject chargePrefabGameObject = this.ItemPrefab;
            if (null != chargeGridComponent && null != chargePrefabGameObject)
            {
                UnityUIHelper.HidePrefabs(new GameObject[]
                {
                    chargePrefabGameObject
                });
                int chargeIndex = 0;
                foreach (ChargeDefinition.ChargeInvoice c in this.Offer.Invoices)
                {
                    GameObject gameObject = UnityUIHelper.CreateChild(chargeGridComponent.gameObject, chargePrefabGameObject);
                    gameObject.name = string.Format("CHG{0}", ++chargeIndex);
                    gameObject.SetActive(true);
                    UnityUIHelper.MakePixelPerfect(gameObject.transform);
                    DialoguePromptAmountContainerBase componentInternal = UnityGameObjectHelper.FindComponent<DialoguePromptAmountContainerBase>(gameObject, true);
                    componentInternal.Bind(c.TotalFeeAmount, c.FeeDefinition);
                    this.PendingLoadContent.Add(componentInternal);
                }
            }
        }
    }

    /// <summary>
    /// Prompt with no bound data and no buttons to refresh; Load only refreshes its content.
    /// </summary>
    public abstract class DialoguePromptSimpleBase : DialoguePromptBase
    {
        #region Interface: IUnityPromptOfferProcessor

        public override void Load(UnityViewProxy proxy)
        {
            base.Load(proxy);


            RefreshContent();
        }

        #endregion Interface: IUnityPromptOfferProcessor

        #region Unity Lifecycle

        /// <summary>
        /// Adds a parent panel refresh after the base step.
        /// </summary>
        protected override void C()
        {
            base.C();
            RefreshParentPanels();
        }

        #endregion Unity Lifecycle
    }
    
    /// <summary>
    /// Label widget that shows the player's progress toward one achievement quest. It fills CUR and
    /// MAX placeholders and a progress bar with the progress inside the requirement step currently
    /// in progress.
    /// </summary>
    public abstract class WidgetAchievementProgressBase : WidgetLabelBase
    {
        #region Unity Inspector

        public UIProgressBar ProgressBar;

        public UILabel TargetLabel;

        /// <summary>
        /// Asset name that IsMyAchievement compares against the quest definition's Asset, to find
        /// the quest this widget tracks.
        /// </summary>
        public string AchievementAssetName = string.Empty;

        #endregion Unity Inspector

        /// <summary>
        /// Size of the current step, after the rebase onto the previous completed step; it is the
        /// divisor for the progress bar.
        /// </summary>
        private long maxValue;

        private long currentValue;

        /// <summary>
        /// Cached once it is found; the lookup runs again on every refresh while no matching quest
        /// exists.
        /// </summary>
        private QuestItem achievementItem;

        protected override void Init()
        {
            // Hands the inspector label to the base before base.Init runs, so the base does not
            // search for a UILabel itself.
            targetLabel = TargetLabel;
            base.Init();
        }

        private void Update()
        {
            if (RefreshFlag)
            {
                RefreshWidget();
            }
        }
        
        protected override void HandlePropertyChanged(object sender, EventArgs e)
        {
            RefreshWidget();
            CheckAutoRefresh();
        }

        /// <summary>
        /// Walks the observed tasks in order to find the step in progress and the completed step
        /// just before it. The loop always breaks with progressingRequirement set: the last task
        /// goes to the else branch whether or not it is done. With tasks T1, T2 and T3, where T1
        /// and T2 are done, completedRequirement becomes T2 and progressingRequirement becomes T3.
        /// When T1 is not done, progressingRequirement is T1 and completedRequirement stays null.
        /// </summary>
        private void RefreshWidget()
        {
            ItemManager item = ViewProxy.ModelProxy;
            I18nManager i18n = ViewProxy.I18n;
            if (null == achievementItem)
            {
                achievementItem = ((IEnumerable<QuestItem>)item.J()).FirstOrDefault(new Func<QuestItem, bool>(IsMyAchievement));
            }
            if (null != achievementItem && 0 < achievementItem.Definition.QuestObserveTasks.Count)
            {
                ICollection<TaskDefinition> requirements = achievementItem.Definition.QuestObserveTasks;
                TaskDefinition progressingRequirement = null;
                TaskDefinition completedRequirement = null;
                int progressingRequirementCount = 0;

                foreach (TaskDefinition r in requirements)
                {
                    // The counter is incremented only for completed tasks, because && stops early,
                    // so it counts the completed tasks seen so far.
                    if (r.IsMissionStepCompleted(item, achievementItem.QuestTimeStart) && ++progressingRequirementCount != requirements.Count)
                    {
                        completedRequirement = r;
                    }
                    else
                    {
                        progressingRequirement = r;
                        break;
                    }
                }

                // Raw cumulative value of the step in progress, measured from the quest's start
                // time.
                long requirementValue = progressingRequirement.GrowingValue(item, achievementItem.QuestTimeStart);
                maxValue = progressingRequirement.MinimumAmount;
                currentValue = requirementValue;

                // Rebase onto the previous step so the bar measures only the current segment.
                // Example: previous MinimumAmount 100, current MinimumAmount 250, growing value 160 gives 60 of
                // 150.
                if (null != completedRequirement)
                {
                    maxValue -= completedRequirement.MinimumAmount;
                    currentValue -= completedRequirement.MinimumAmount;
                }
                RefreshWidget(i18n);
            }
        }

        /// <summary>
        /// Writes the computed values to the bar and to the placeholders, then lets the label base
        /// redraw the text.
        /// </summary>
        protected void RefreshWidget(I18nManager i18n)
        {
            if (null != ProgressBar)
            {
                // A zero-sized step would divide by zero, so the bar is shown empty instead.
                if (maxValue == 0)
                {
                    ProgressBar.value = 0f;
                }
                else
                {
                    ProgressBar.value = (float)currentValue / (float)maxValue;
                }
            }

            LocalI18nPlaceholders.Set("CUR", currentValue);
            LocalI18nPlaceholders.Set("MAX", maxValue);

           
            base.RefreshWidget();
        }

        /// <summary>
        /// Matches quests that are achievements and whose definition asset equals
        /// AchievementAssetName exactly.
        /// </summary>
        private bool IsMyAchievement(QuestItem q)
        {
            return q.Definition.Family == Family.QuestAchievement && q.Definition.Asset.Equals(AchievementAssetName);
        }
    }

    /// <summary>
    /// Switches off the direct children of Parent that lie outside the clipped area of the
    /// enclosing UIPanel, and switches them back on when they scroll into view. It tests only the
    /// horizontal axis and runs every LateUpdate.
    /// </summary>
    public abstract class WidgetClippedScrollViewOptimizerBase : MonoBehaviour
    {
        /// <summary>
        /// Root whose direct active children are the cells that get managed.
        /// </summary>
        public Transform Parent;
        
        /// <summary>
        /// Extra margin added on both sides of the visible area; only its x part is used in the
        /// checks.
        /// </summary>
        public Vector2 Tolerance;
        
        /// <summary>
        /// When true, each cell's extent comes from its widget bounds; when false, it is estimated
        /// from its position plus or minus CellWidth.
        /// </summary>
        public bool CalculateSize = true;
        
        public float CellWidth;
        
        public float CellHeight;
        
        private UIPanel panel;
        
        /// <summary>
        /// Cell list captured by SetActiveScrollViews. It stays null when there is no panel or the
        /// panel does not clip, and that turns the optimizer off.
        /// </summary>
        private List<UIDragScrollView> scrollViews;

        /// <summary>
        /// Lets the parent ask for a fresh capture after it has rebuilt its children.
        /// </summary>
        public void OnParentIndexingComplete()
        {
            SetActiveScrollViews();
        }
        
        private void OnEnable()
        {
            SetActiveScrollViews();
        }

        private void LateUpdate()
        {
            OptimizeScrollViews();
        }

        /// <summary>
        /// Visible range example: a clip center x of 0, a width z of 400 and Tolerance.x of 50 give
        /// visibleMinX -250 and visibleMaxX 250, so a cell stays active when any part of it
        /// overlaps that range.
        /// </summary>
        private void OptimizeScrollViews()
        {
            if (this.scrollViews == null)
            {
                return;
            }
            float visibleMinX = this.panel.finalClipRegion.x - this.panel.finalClipRegion.z * 0.5f - this.Tolerance.x;
            float visibleMaxX = this.panel.finalClipRegion.x + this.panel.finalClipRegion.z * 0.5f + this.Tolerance.x;
            // Panel world position divided by its lossy scale on each axis, so it can be compared
            // with cell positions scaled the same way in the else branch.
            Vector3 panelUnscaledPosition = new Vector3(this.panel.transform.position.x * (1f / this.panel.transform.lossyScale.x), this.panel.transform.position.y * (1f / this.panel.transform.lossyScale.y), this.panel.transform.position.z * (1f / this.panel.transform.lossyScale.z));
            foreach (UIDragScrollView entry in this.scrollViews)
            {
                if (this.CalculateSize)
                {
                    // Bounds are measured relative to the panel transform, the same space as the
                    // clip region.
                    Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(this.panel.transform, entry.transform, true);
                    float entryMinX = bounds.center.x - bounds.extents.x;
                    float entryMaxX = bounds.center.x + bounds.extents.x;
                    bool shouldBeActive = entryMaxX >= visibleMinX && entryMinX <= visibleMaxX;
                    // Sets active state only when it changes, and does so through SetActiveSilent.
                    if (entry.gameObject.activeSelf != shouldBeActive)
                    {
                        UnityUIHelper.SetActiveSilent(entry.gameObject, shouldBeActive);
                    }
                }
                else
                {
                    // The range spans a full CellWidth on each side of the cell's position, not
                    // half of it. With CellWidth 100 and a relative position of 300, the range is
                    // 200 to 400.
                    float cellMinX = entry.transform.position.x * (1f / entry.transform.lossyScale.x) - panelUnscaledPosition.x - this.CellWidth;
                    float cellMaxX = entry.transform.position.x * (1f / entry.transform.lossyScale.x) - panelUnscaledPosition.x + this.CellWidth;
                    bool cellShouldBeActive = cellMaxX >= visibleMinX && cellMinX <= visibleMaxX;
                    if (entry.gameObject.activeSelf != cellShouldBeActive)
                    {
                        UnityUIHelper.SetActiveSilent(entry.gameObject, cellShouldBeActive);
                    }
                }
            }
        }
        
        /// <summary>
        /// Captures the cells to manage. It clears the list first, so a missing or non-clipping
        /// panel leaves the optimizer off instead of keeping a stale list.
        /// </summary>
        private void SetActiveScrollViews()
        {
            this.scrollViews = null;
            this.panel = UnityComponentHelper.FindComponent<UIPanel>(this, true);
            if (null == this.panel || this.panel.clipping == UIDrawCall.Clipping.None)
            {
                return;
            }
            // Keeps only direct children of Parent that are active right now, so cells already
            // switched off when this runs are left out.
            this.scrollViews = (from b in this.Parent.FindComponentsRecursively<UIDragScrollView>(false)
                                where b.transform.parent == this.Parent && b.gameObject.activeSelf
                                select b).ToList<UIDragScrollView>();
        }
    }
    
    /// <summary>
    /// Widget that shows a definition's sprite, looked up in the atlas by a name built from Content
    /// and the definition's Asset. It also hands the definition to an optional event button and
    /// copies the sprite to an optional UIButton.
    /// </summary>
    public abstract class WidgetDefinitionSpriteBase : MonoBehaviour
    {
        protected static readonly string OpenTag = "[";

        protected static readonly string CloseTag = "]";

        protected static readonly string DefaultValue = string.Empty;
        
        protected UISprite sprite;
        
        protected ButtonCustomEventBase eventButton;
        
        protected UIButton button;

        /// <summary>
        /// Format for the atlas sprite name; by default the asset name is wrapped in OpenTag and
        /// CloseTag.
        /// </summary>
        public string Content = string.Concat(new string[]
        {
            WidgetDefinitionSpriteBase.OpenTag,
            "{0}",
            WidgetDefinitionSpriteBase.CloseTag
        });

        /// <summary>
        /// Must run before SetSpriteDefinition, which reads sprite without a null check;
        /// eventButton and button may stay null.
        /// </summary>
        protected void Init()
        {
            sprite = gameObject.FindComponent<UISprite>(true);
            eventButton = gameObject.FindComponent<ButtonCustomEventBase>(true);
            button = gameObject.FindComponent<UIButton>(true);
        }

        public void SetDefinition(RootDefinition definition) { SetSpriteDefinition(definition); }

        /// <summary>
        /// When the atlas has no sprite by the built name, the current spriteName is kept, and the
        /// button states below are still set from it.
        /// </summary>
        public void SetSpriteDefinition(RootDefinition definition)
        {
            var sprintName = string.Format(Content, definition.Asset);
            UISpriteData sprite = this.sprite.atlas.GetSprite(sprintName);
            if (null != sprite)
            {
                this.sprite.spriteName = sprite.name;
                this.sprite.MakePixelPerfect();
            }
            
            if (null != eventButton)
            {
                // Gives the button the definition itself, so its custom event gets the definition
                // as its parameter.
                eventButton.ObjectParameter = definition;
            }

            if (null != button)
            {
                // All four button states use the same sprite, so the icon looks the same however
                // the button is pressed or hovered.
                button.normalSprite = this.sprite.spriteName;
                button.pressedSprite = this.sprite.spriteName;
                button.hoverSprite = this.sprite.spriteName;
                button.disabledSprite = this.sprite.spriteName;
            }
        }
    }
    
    /// <summary>
    /// Places IconObject inside a new instance of ContainerPrefab under this object each time it is
    /// enabled, and throws away the previous container.
    /// </summary>
    public abstract class WidgetHighlightIconBase : MonoBehaviour
    {
        #region Unity Inspector
        
        public GameObject ContainerPrefab;

        public GameObject IconObject;

        #endregion
        
        private GameObject container;

        /// <summary>
        /// The icon is detached before the old container is destroyed, so it is not destroyed along
        /// with the container's children.
        /// </summary>
        private void OnEnable()
        {
            IconObject.transform.parent = null;
            
            if (null != container)
            {
                Destroy(container);
            }

            CreateSiblingMask();
        }

        /// <summary>
        /// Creates the container under this object, moves the icon into it at the local origin, and
        /// snaps the icon to pixel size.
        /// </summary>
        private void CreateSiblingMask()
        {
            container = NGUITools.AddChild(gameObject, ContainerPrefab);
            IconObject.transform.parent = container.transform;
            IconObject.transform.localPosition = Vector3.zero;
            container.transform.parent = transform;
            container.transform.localPosition = Vector3.zero;
            IconObject.transform.MakePixelPerfect();
        }
    }
    
    /// <summary>
    /// Label widget that resolves I18nTag to text, then rewrites non-breaking and color bracket
    /// tags and applies a letter case mode before writing the result to a UILabel. It redraws on
    /// enable, on property changes, and while RefreshFlag is set.
    /// </summary>
    public abstract class WidgetLabelBase : RefreshableBase
    {
        #region Unity Inspector

        /// <summary>
        /// How HandleLettercase changes the final text; None leaves it as it is.
        /// </summary>
        public enum LettercaseMode
        {
            None,
            Upper,
            Lower,
            UCFirst
        }
        public enum LabelTextType
        {
            Static,
            Default,
            Resource,
            Requirement
        }

        public LettercaseMode Lettercase;

        public LabelTextType Type;

        public string I18nTag = string.Empty;

        /// <summary>
        /// RGB for the first color tag; Init turns it into a hex color code and ignores any alpha
        /// value.
        /// </summary>
        public Color32 BCodeColorFirstRGB;

        public Color32 BCodeColorSecondRGB;

        public Color32 BCodeColorThirdRGB;

        /// <summary>
        /// Patterns that turn a tag name into an opening or closing tag; with the defaults, NBR
        /// becomes "[NBR]" and "[/NBR]".
        /// </summary>
        public string BCodeOpenFormat = "[{0}]";

        public string BCodeCloseFormat = "[/{0}]";

        public bool BCodeNonBreakingEnabled = true;

        public string BCodeNonBreakingTag = "NBR";

        public bool BCodeColorEnabled = true;

        public string BCodeColorFirstTag = "RR";

        public string BCodeColorSecondTag = "RG";

        public string BCodeColorThirdTag = "RB";

        /// <summary>
        /// Label to write to; subclasses may set it before Init, and otherwise Init searches this
        /// object for one.
        /// </summary>
        protected UILabel targetLabel;

        #endregion Unity Inspector

        /// <summary>
        /// Each entry is a pair of pairs, {{custom open tag, color code}, {custom close tag,
        /// "[-]"}}, which HandleBCodeColorTags uses for plain text replacement.
        /// </summary>
        private readonly EnhancedHashSet<string[][]> colorsTags = new EnhancedHashSet<string[][]>();

        /// <summary>
        /// The widget's own placeholders, filled by Bind, SetTextData and subclasses.
        /// </summary>
        protected readonly I18nPlaceholders LocalI18nPlaceholders = new I18nPlaceholders();

        /// <summary>
        /// Turns false when Init finds no label, and from then on it stops every refresh from
        /// reaching RefreshWidget or the label.
        /// </summary>
        private bool hasLabel = true;

        protected override void Init()
        {
            base.Init();
            if (null == targetLabel)
            {
                targetLabel = gameObject.FindComponent<UILabel>(true);
                if (null == targetLabel)
                {
                    this.hasLabel = false;
                }
            }
            if (this.BCodeColorEnabled)
            {
                // The first color with r=255, g=128 and b=0 gives "[FF8000FF]", an NGUI color code
                // with full alpha, and its close tag becomes "[-]", which ends an NGUI color.
                this.colorsTags.Add(new string[][]
                {
                    new string[]
                    {
                        string.Format(this.BCodeOpenFormat, this.BCodeColorFirstTag),
                        string.Format("[{0:X02}{1:X02}{2:X02}FF]", this.BCodeColorFirstRGB.r, this.BCodeColorFirstRGB.g, this.BCodeColorFirstRGB.b)
                    },
                    new string[]
                    {
                        string.Format(this.BCodeCloseFormat, this.BCodeColorFirstTag),
                        "[-]"
                    }
                });
                this.colorsTags.Add(new string[][]
                {
                    new string[]
                    {
                        string.Format(this.BCodeOpenFormat, this.BCodeColorSecondTag),
                        string.Format("[{0:X02}{1:X02}{2:X02}FF]", this.BCodeColorSecondRGB.r, this.BCodeColorSecondRGB.g, this.BCodeColorSecondRGB.b)
                    },
                    new string[]
                    {
                        string.Format(this.BCodeCloseFormat, this.BCodeColorSecondTag),
                        "[-]"
                    }
                });
                this.colorsTags.Add(new string[][]
                {
                    new string[]
                    {
                        string.Format(this.BCodeOpenFormat, this.BCodeColorThirdTag),
                        string.Format("[{0:X02}{1:X02}{2:X02}FF]", this.BCodeColorThirdRGB.r, this.BCodeColorThirdRGB.g, this.BCodeColorThirdRGB.b)
                    },
                    new string[]
                    {
                        string.Format(this.BCodeCloseFormat, this.BCodeColorThirdTag),
                        "[-]"
                    }
                });
            }
        }

        /// <summary>
        /// Redraws only while a label exists, a ViewProxy exists and RefreshFlag is set.
        /// </summary>
        private void Update()
        {
            if (hasLabel && null != ViewProxy && RefreshFlag)
            {
                RefreshWidget();
            }
        }

        private void OnEnable()
        {
            if (hasLabel && null != ViewProxy && null != ViewProxy.I18n)
            {
                RefreshWidget();
            }
        }

        #region Implementation RefreshableBase
        
        protected override void HandlePropertyChanged(object sender, EventArgs e)
        {
            RefreshWidget();
            CheckAutoRefresh();
        }

        #endregion Implementation RefreshableBase

        /// <summary>
        /// Only merges the placeholders; the text changes at the next refresh.
        /// </summary>
        public void SetLabel(I18nPlaceholders replacements) { Bind(replacements); }

        public void ResetLabel() { RefreshWidget(); }

        /// <summary>
        /// Sets a single placeholder and redraws right away, unlike Bind.
        /// </summary>
        public void SetTextData(string key, object value)
        {
            LocalI18nPlaceholders.Set(key, value);
            RefreshWidget();
        }

        public void Bind(I18nPlaceholders replacements)
        {
            LocalI18nPlaceholders.CopyFromOther(new I18nPlaceholders[]
            {
                replacements
            });
        }

        /// <summary>
        /// Returns without touching the label when no I18n manager is available yet.
        /// </summary>
        public void RefreshWidget()
        {
            if (ViewProxy.I18n == null)
            {
                return;
            }
            I18nManager i18n = ViewProxy.I18n;
            // The widget's own placeholders are listed ahead of the dialogue's.
            I18nPlaceholders r = new I18nPlaceholders(new I18nPlaceholders[]
            {
                LocalI18nPlaceholders,
                ContentLoader.Placeholders
            });
            string i18nStr = i18n.GetText(I18nTag, r);
            RefreshContentValue(i18nStr);
        }

        /// <summary>
        /// Applies the steps in a fixed order: non-breaking tags, then color tags, then letter
        /// case. Because case is applied last, Lower also lowercases the color codes inserted here.
        /// </summary>
        private void RefreshContentValue(string i18nStr)
        {
            if (hasLabel)
            {
                if (BCodeNonBreakingEnabled)
                {
                    i18nStr = HandleBCodeNonBreakingTags(i18nStr);
                }
                if (BCodeColorEnabled)
                {
                    i18nStr = HandleBCodeColorTags(i18nStr);
                }
                string previousText = targetLabel.text;
                targetLabel.text = HandleLettercase(i18nStr);

                // When the new text equals the old one, the change is announced through
                // NotifyStateChanged.
                if (string.Compare(previousText, targetLabel.text) == 0)
                {
                    targetLabel.gameObject.NotifyStateChanged();
                }
            }
        }

        private string HandleBCodeNonBreakingTags(string textValue)
        {
            string openTag = string.Format(BCodeOpenFormat, BCodeNonBreakingTag);
            if (0 > textValue.IndexOf(openTag))
            {
                return textValue;
            }
            StringBuilder stringBuilder = new StringBuilder();
            string closeTag = string.Format(BCodeCloseFormat, BCodeNonBreakingTag);
            // Splitting on the opening tag removes every opening tag; each piece after the first
            // starts right after one of them.
            string[] pieces = textValue.Split(new string[]
            {
                openTag
            }, StringSplitOptions.None);
            for (int i = 0; i < pieces.Length; i++)
            {
                string piece = pieces[i];
                char[] pieceChars = piece.ToCharArray();
                // Only the first closing tag in each piece is found and removed; any text after it
                // is copied as it is.
                int closeTagIndex = piece.IndexOf(closeTag);
                for (int j = 0; j < pieceChars.Length; j++)
                {
                    if (-1 < closeTagIndex)
                    {
                        if (j == closeTagIndex)
                        {
                            // Jumps to the tag's last character, so the loop's j++ lands just
                            // after the closing tag.
                            j += closeTag.Length - 1;
                        }
                        else if (j < closeTagIndex && pieceChars[j] == ' ')
                        {
                            stringBuilder.Append('\u00A0');
                        }
                        else
                        {
                            stringBuilder.Append(pieceChars[j]);
                        }
                    }
                    else
                    {
                        stringBuilder.Append(pieceChars[j]);
                    }
                }
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Replaces every occurrence of each custom open and close tag with its color code and
        /// "[-]", one color at a time.
        /// </summary>
        private string HandleBCodeColorTags(string textValue)
        {
            StringBuilder stringBuilder = new StringBuilder(textValue);
            foreach (string[][] tagSet in colorsTags)
            {
                stringBuilder.Replace(tagSet[0][0], tagSet[0][1]);
                stringBuilder.Replace(tagSet[1][0], tagSet[1][1]);
            }
            return stringBuilder.ToString();
        }

        /// <summary>
        /// Changes letter case according to Lettercase. Because this runs after the non-breaking
        /// step, words joined by U+00A0 are not treated as separate words by UCFirst.
        /// </summary>
        private string HandleLettercase(string textValue)
        {
            LettercaseMode lettercase = Lettercase;
            switch (lettercase)
            {
                // Uppercases only characters outside I18nPlaceholders.OpenTag and CloseTag pairs;
                // tagDepth counts nested open tags and never drops below zero.
                case LettercaseMode.Upper:
                    {
                        char[] upperChars = textValue.ToCharArray();
                        int tagDepth = 0;
                        for (int i = 0; i < upperChars.Length; i++)
                        {
                            char c = upperChars[i];
                            if (I18nPlaceholders.OpenTag == c)
                            {
                                tagDepth++;
                            }
                            else if (I18nPlaceholders.CloseTag == c)
                            {
                                if (0 < tagDepth)
                                {
                                    tagDepth--;
                                }
                            }
                            else if (tagDepth == 0)
                            {
                                upperChars[i] = char.ToUpper(c);
                            }
                        }
                        return new string(upperChars);
                    }

                case LettercaseMode.Lower:
                    return textValue.ToLower();

                // Capitalizes the first character and each lowercase letter that follows a plain
                // space, so "big house" becomes "Big House", while characters that are not
                // lowercase stay as they are.
                case LettercaseMode.UCFirst:
                    {
                        char[] titleChars = textValue.ToCharArray();
                        if (1 <= titleChars.Length && char.IsLower(titleChars[0]))
                        {
                            titleChars[0] = char.ToUpper(titleChars[0]);
                        }
                        for (int j = 1; j < titleChars.Length; j++)
                        {
                            if (titleChars[j - 1] == ' ' && char.IsLower(titleChars[j]))
                            {
                                titleChars[j] = char.ToUpper(titleChars[j]);
                            }
                        }
                        return new string(titleChars);
                    }
            }
            return textValue;
        }
    }
}
