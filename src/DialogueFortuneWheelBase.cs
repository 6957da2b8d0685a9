/*
 * Runs a fortune wheel dialogue that takes a FortuneWheelBridge from its setup data, listens to
 * the bridge's data, reward and animation events, and redraws the charge containers, the progress
 * bar, whether the drag item is enabled and a row of reward icons. Dropping the drag item on
 * dropTarget raises an Apply view event and plays a splash, and the bridge's TriggerAnimation then
 * starts the buy animation, whose observer callbacks set the local animationRunning flag.
 * bridge.AnimationRunning guards the reward cycle and is set by the drop sequence, so one sequence
 * shows icons at a time. Load subscribes and queues child dialogues, and MarkAsFullyLoaded then
 * sets allLoaded and draws the first view; nothing is drawn while bridge is null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CastleLife.View;
using Common.Linq;
using Life;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Model;
using Life.Unity.Utility;
using Life.View;
using static LifeViewMonoBehaviour;
using UnityEngine;

public class DialogueFortuneWheelBase : DialogueBase
{
    #region Variables

    /// <summary>
    /// Definition id looked up through the model proxy in UpdateProgressBar; the amount of that
    /// resource decides how many progress steps show as reached.
    /// </summary>
    private const uint MeterDefinitionId = 9584;

    /// <summary>
    /// Rewards with this definition id are skipped in OnRewardsGranted, so they neither refresh the
    /// view nor appear in the drop sequence.
    /// </summary>
    private const uint FortuneWheelCoinDefinitionId = 9583;
    

    /// <summary>
    /// Filled on first access of the GameObject property and reused afterwards.
    /// </summary>
    private GameObject localCachedGameObject;

    [SerializeField] 
    private DragDropItemWithEventBase dragItem;

    [SerializeField] 
    private GameObject dropTarget;

    [SerializeField] 
    private DialogueChargeInvoiceContainerBase currentCoinsChargeContainer;

	[SerializeField] 
    private DialogueChargeInvoiceContainerBase boostChargeContainer;

    [SerializeField]
    private DialogueChargeInvoiceContainerBase boostInactiveChargeContainer;

    [SerializeField] 
    private GameObject activeBoostButton;
    
    [SerializeField] 
    private GameObject resourceRewardPrefab;

    [SerializeField] 
    private Transform rewardParentTransform;

    [SerializeField] 
    private List<FortuneWheelProgressItemBase> progressItemList;

	[SerializeField] 
    private List<FortuneWheelResourceRewardBase> possibleRewardsList;

	[SerializeField] 
    private ParticleSystem rewardedParticle;

    [SerializeField] 
    private UnityAnimatorObserverBase buyAnimatorObserver;

    [SerializeField] 
    private ParticleSystem splashParticle;

    [SerializeField] 
    private GameObject hintParent;

    /// <summary>
    /// Set only in Setup, and only when the custom data carries a FortuneWheelBridge under the view
    /// proxy label; while it is null, UpdateFortuneWheelView does nothing.
    /// </summary>
    private FortuneWheelBridge bridge;

    /// <summary>
    /// True from MarkAsFullyLoaded until Clear; OnEnable redraws only when it is set, so an enable
    /// before loading completes does not read unprepared data.
    /// </summary>
    private bool allLoaded;

    /// <summary>
    /// Follows the buy animator: set by the observer's started callback and cleared by its ready
    /// callback, by OnEnable, OnDisable and bridge data updates. It is separate from
    /// bridge.AnimationRunning, which guards the coroutines.
    /// </summary>
    private bool animationRunning;

    #endregion
    
    #region Methods

    #region Property access

    internal GameObject GameObject
    {
        get
        {
            if (localCachedGameObject == null)
            {
                localCachedGameObject = gameObject;
            }

            return localCachedGameObject;
        }
    }

    #endregion

    #region Event handling

    /// <summary>
    /// Subscribes the drag release and animator observer handlers, then queues every DialogueBase
    /// found below this one into PendingLoadContent before loading them. Clear removes the same
    /// handlers, so every subscription added here needs its matching removal there.
    /// </summary>
    public override void Load(UnityViewProxy viewProxy)
    {
        base.Load(viewProxy);

        if (dragItem != null)
        {
            dragItem.RegisterReleasedEventHandler(OnAppleReleased);
        }

        if (buyAnimatorObserver != null)
        {
            buyAnimatorObserver.AddOnStartedListener(OnAnimationStarted);
            buyAnimatorObserver.AddOnCustomEventListener(OnAnimationTrigger);
            buyAnimatorObserver.AddOnReadyListener(OnAnimationEnded);
        }

        // Register all sub views.
        IEnumerable<DialogueBase> children = UnityComponentHelper.FindComponentsRecursively<DialogueBase>(this, true);

        // FindNotSelf keeps this dialogue out of its own pending content list.
        foreach (DialogueBase item in children.Where(FindNotSelf))
        {
            PendingLoadContent.Add(item);
        }

        LoadPendingContent();
    }

    /// <summary>
    /// Undoes the subscriptions made in Load and Setup and resets allLoaded before the base class
    /// clears.
    /// </summary>
    public override void Clear()
    {
        if (dragItem != null)
        {
            dragItem.UnregisterReleasedEventHandler(OnAppleReleased);
        }

        if (buyAnimatorObserver != null)
        {
            buyAnimatorObserver.RemoveOnStartedListener(OnAnimationStarted);
            buyAnimatorObserver.RemoveOnCustomEventListener(OnAnimationTrigger);
            buyAnimatorObserver.RemoveOnReadyListener(OnAnimationEnded);
        }

        if (bridge != null)
        {
            bridge.DataUpdated -= OnBridgeDataUpdated;
            bridge.RewardsGranted -= OnRewardsGranted;
            bridge.TriggerAnimation -= OnBridgeTriggerAnimation;
        }

        allLoaded = false;

        base.Clear();
    }

    protected override void MarkAsFullyLoaded()
    {
        // Initialize manager/bridge and fill model data.
        base.MarkAsFullyLoaded();

        // Register to data updates.
        base.OnPreloadCompleted();

        // Generate child data views.
        base.b();

        // Set "allLoaded" flag.
        allLoaded = true;

        // Update UI.
        UpdateFortuneWheelView(true);
    }

    /// <summary>
    /// Unity stops a component's coroutines when its object is disabled, so a flag set by an
    /// interrupted coroutine could stay set; clearing both flags here lets the next cycle start.
    /// </summary>
    protected override void OnEnable()
    {
        // Reset animation flag.
        OnAnimationEnded();

        if (bridge != null)
        {
            bridge.AnimationRunning = false;
        }

        // Only redraws once loading has completed; the redraw also starts a new reward cycle.
        if (allLoaded)
        {
            // Update UI.
            UpdateFortuneWheelView();
        }

        base.OnEnable();
    }

    /// <summary>
    /// Hides every reward icon; CycleFortuneWheelView plays the collect animation only on icons
    /// that are still active, so hidden ones are skipped after re-enabling.
    /// </summary>
    protected override void OnDisable()
    {
        for (int i = 0; i < possibleRewardsList.Count; i++)
        {
            possibleRewardsList[i].gameObject.SetActive(false);
        }

        // Reset animation flag.
        OnAnimationEnded();

        if (bridge != null)
        {
            bridge.AnimationRunning = false;
        }

        base.OnDisable();
    }

    /// <summary>
    /// Keeps the previous bridge when the data lacks the label or holds another type there. The
    /// three handlers added here are removed again in Clear.
    /// </summary>
    public override void Setup(ViewCustomDataSet dataSet)
    {
        if (dataSet.Contains(Constants.ViewCustomData.ViewProxyLabel) &&
            dataSet[Constants.ViewCustomData.ViewProxyLabel] is FortuneWheelBridge)
        {
            // Get bridge from custom data views of parent.
            bridge = dataSet[Constants.ViewCustomData.ViewProxyLabel] as FortuneWheelBridge;

            // Register to model updates.
            bridge.DataUpdated += OnBridgeDataUpdated;
            bridge.RewardsGranted += OnRewardsGranted;
            bridge.TriggerAnimation += OnBridgeTriggerAnimation;
        }
    }

    /// <summary>
    /// Clears the local animation flag and redraws without restarting the reward cycle.
    /// </summary>
    private void OnBridgeDataUpdated()
    {
        OnAnimationEnded();

        UpdateFortuneWheelView(false);
    }

    /// <summary>
    /// Skips everything when there is no bridge or the object is inactive in the hierarchy. Callers
    /// reacting to bridge events pass false, so only loading, enabling and meter rewards restart
    /// the cycle.
    /// </summary>
    private void UpdateFortuneWheelView(bool startCycleUpdate = true)
    {
        HideHint();

        if (bridge != null && GameObject.activeInHierarchy)
        {
            // Charge invoice button
            UpdateChargeInvoiceContainer(currentCoinsChargeContainer, bridge.CurrentCoinsOfferItem);

            // Boost charge invoice container
            UpdateChargeInvoiceContainer(boostChargeContainer, bridge.BoostOfferItem);

            // Inactive charge invoice container
            UpdateChargeInvoiceContainer(boostInactiveChargeContainer, bridge.BoostOfferItem);

            // Boost time span button
            ChargeDefinition.ChargeInvoice boostTimeSpan = bridge.CurrentCoinsOfferItem.Invoices.FirstOrDefault(e => e.HasPresentationData);

            // The boost button shows only when the current-coins offer's first invoice with
            // presentation data has a total stock of 0 and that offer is a valid purchase for the
            // model proxy.
            activeBoostButton.SetActive(boostTimeSpan.TotalStockAmount == 0 &&
                                        bridge.CurrentCoinsOfferItem.IsValidPurchase(((ViewProxy)ViewProxy).ModelProxy));

            UpdateDragAbility();
            
            // Progress bar
            UpdateProgressBar(bridge.BoostOfferItem.Definition);

            if (startCycleUpdate)
            {
                // The coroutine returns at once if bridge.AnimationRunning is already set.
                StartCoroutine(CycleFortuneWheelView(bridge.CurrentDemandItem));
            }
        }
    }

    /// <summary>
    /// Hands the container the offer's first invoice with presentation data and the offer itself as
    /// its only custom offer model.
    /// </summary>
    private void UpdateChargeInvoiceContainer(DialogueChargeInvoiceContainerBase chargeContainer, OfferItem offerItem)
    {
        chargeContainer.SetChargeInvoice(offerItem.Invoices.FirstOrDefault(e => e.HasPresentationData));
        chargeContainer.SetCustomOfferItemModels(new[] { offerItem });
        chargeContainer.b();
    }

    // Sets one reward in the progress bar to active or non active
    private void UpdateProgressBar(OfferDefinition selectedOfferDefinition)
    {
        RewardDefinition oldReward = null;
        RewardDefinition currentReward = null;

        // The progress count stays 0 when the resource at MeterDefinitionId is not found.
        ResourceItem progressIndicator = ((ViewProxy)ViewProxy).ModelProxy.C().C(MeterDefinitionId);
        long currentProgress = 0;

        if (progressIndicator != null)
        {
            currentProgress = progressIndicator.Amount;
        }

        // Steps are 1-based: item i-1 shows label i and is marked reached when i <=
        // currentProgress. A reward is passed only when it differs from the previous step's, so
        // with reward A for steps 1–3 and B for 4–5, only items 0 and 3 get a reward. A null
        // reward at step 1 equals the initial null and is not passed.
        for (int i = 1; i <= progressItemList.Count; i++)
        {
            currentReward = GetReward(i, selectedOfferDefinition);

            if (oldReward == currentReward)
            {
	            progressItemList[i-1].SetProgressItem(i <= currentProgress, Convert.ToString(i));
            }
            else
            {
	            progressItemList[i-1].SetProgressItem(i <= currentProgress, Convert.ToString(i), currentReward);
                oldReward = currentReward;
            }
        }
    }

    /// <summary>
    /// Returns the first reward, in declaration order, with any requirement whose range holds the
    /// progression; a MinimumAmount of -1 drops the upper bound. For progression 5, a requirement
    /// of 3 to 4 fails, while one with MinimumAmount -1 matches. Returns null when nothing matches.
    /// </summary>
    private RewardDefinition GetReward(long progression, OfferDefinition offerDefinition)
    {
        foreach (RewardDefinition reward in offerDefinition.Rewards)
        {
            foreach (RequirementDefinition requirement in reward.Requirements)
            {
                if (progression >= requirement.MinimumAmount &&
                    (progression <= requirement.MaximumAmount || requirement.MinimumAmount == -1))
                {
                    return reward;
                }
            }
        }

        return null;
    }

    private IEnumerator CycleFortuneWheelView(DemandItem demandItem)
    {
        if (bridge.AnimationRunning == false)
        {
            // The lock is taken before the first yield, so a second call in the same frame returns
            // without doing anything.
            bridge.AnimationRunning = true;

            yield return new WaitForSeconds(0.2f);

            bool activeAnyCoin = false;
            int index = 0;

            // Hide past rewards
            for (; index < possibleRewardsList.Count; index++)
            {
                if (possibleRewardsList[index].gameObject.activeSelf)
                {
	                activeAnyCoin = true;
	                possibleRewardsList[index].Animator.Play(Constants.AnimatorState.FortuneWheelCollectRewards);

	                yield return new WaitForSeconds(0.1f);
                }
            }

            if (activeAnyCoin)
            {
	            yield return new WaitForSeconds(0.5f);
            }

            // Fill display elements depending on the selected item.
            List<RewardItem> rewardItems = ((ViewProxy)ViewProxy).ModelProxy.d()
                .Where(reward => reward.RewardSourceItemId == ((EntityItemBase)demandItem).Id)
                .ToList();

            // With no matching rewards the lock is released and the routine ends, leaving the
            // icons in their collected state.
            if (rewardItems == null || rewardItems.Count == 0)
            {
	            bridge.AnimationRunning = false;

	            yield break;
            }

            // Moves the first reward to the middle slot: with 5 items, 4 remain after removal, and
            // (4 + 1) * 0.5 = 2.5 truncates to 2, the centre of five. With 1 item it goes back to
            // index 0.
            RewardItem currentRewardItem = rewardItems[0];
            rewardItems.RemoveAt(0);
            rewardItems.Insert((int) ((rewardItems.Count + 1) * 0.5f), currentRewardItem);

            // Fills only as many icons as both lists allow; icons beyond the reward count are left
            // as they were.
            for (index = 0; index < rewardItems.Count && index < possibleRewardsList.Count; index++)
            {
                possibleRewardsList[index].SetValues(string.Empty, rewardItems[index].Definition.GainDefinition.BigIconKey);
                possibleRewardsList[index].gameObject.SetActive(true);

                // Switching the icon on, off and on again over two frames restarts its animator
                // before the show animation plays, just as ReStartShowHintCoroutine does for the
                // hint.
                yield return new WaitForEndOfFrame();

                possibleRewardsList[index].gameObject.SetActive(false);

                yield return new WaitForEndOfFrame();

                possibleRewardsList[index].gameObject.SetActive(true);
                possibleRewardsList[index].Animator.Play(Constants.AnimatorState.FortuneWheelShowRewards);

                yield return new WaitForSeconds(0.1f);
            }

            // The lock is released before the hint check; the hint appears while the current-coins
            // invoice still has stock.
            bridge.AnimationRunning = false;

            // Boost time span button
            ChargeDefinition.ChargeInvoice boostTimeSpan = bridge.CurrentCoinsOfferItem.Invoices.FirstOrDefault(e => e.HasPresentationData);
            if (boostTimeSpan.TotalStockAmount > 0)
            {
                ShowHint();
            }
        }
    }

    /// <summary>
    /// A drop counts only on dropTarget while no guarded animation runs: it raises Apply, plays the
    /// splash, re-checks drag ability and snaps the item back at once. Any other release tweens the
    /// item back over 0.2 s.
    /// </summary>
    private void OnAppleReleased(DragDropItemWithEventBase item, GameObject dropTargetObject)
    {
        if (dropTargetObject == dropTarget && !bridge.AnimationRunning)
        {
            HideHint();

            TriggerEvent(new ViewEventArguments(ViewEventAction.Apply));

            OnAnimationTrigger();

            UpdateDragAbility();

            dragItem.PlayMoveAnimation(false);
        }
        else
        {
            dragItem.PlayMoveAnimation(true, 0.2f);
        }
    }

    /// <summary>
    /// The item is draggable only while the current-coins offer is in the OK state, and is disabled
    /// when there is no bridge; nothing changes without a drag item.
    /// </summary>
    private void UpdateDragAbility()
    {
        if (bridge != null && dragItem != null)
        {
            dragItem.enabled = bridge.CurrentCoinsOfferItem.State == OfferState.OK;
        }
        else if (bridge == null && dragItem != null)
        {
            dragItem.enabled = false;
        }
    }

    /// <summary>
    /// Plays the splash directly; used on a valid drop and by the animator event overload below.
    /// </summary>
    private void OnAnimationTrigger()
    {
        if (splashParticle != null)
        {
            splashParticle.Play();
        }
    }

    /// <summary>
    /// Receives the buy animator's custom events; only the splash event name plays the splash.
    /// </summary>
    private void OnAnimationTrigger(string animationName)
    {
        if (animationName.Equals(Constants.Animations.SplashAnimation))
        {
            OnAnimationTrigger();
        }
    }

    private void OnRewardsGranted(IList<RewardDefinition.RewardStruct> rewards)
    {
        List<RewardDefinition.RewardStruct> dropReward = new List<RewardDefinition.RewardStruct>();

        // The lock taken by the buy trigger is released here, so the cycles and drops started
        // below can take it again.
        if (bridge != null)
        {
            bridge.AnimationRunning = false;
        }

        // Coin rewards are ignored, each resource meter reward asks for a redraw with a new cycle
        // (the lock lets only the first cycle run), and all other rewards are collected for the
        // drop sequence.
        for (int i = 0; i < rewards.Count; i++)
        {
            if (rewards[i].Definition.DefinitionId == FortuneWheelCoinDefinitionId)
            {
                continue;
            }

            if (rewards[i].Definition.Family == Family.ResourceMeters)
            {
                UpdateFortuneWheelView(true);
            }
            else
            {
                dropReward.Add(rewards[i]);
            }
        }

        UpdateFortuneWheelView(false);

        // StartCoroutine needs an active object, so drops are skipped while the dialogue is
        // hidden.
        if (dropReward.Count > 0 && GameObject.activeInHierarchy)
        {
            StartCoroutine(ShowRewardParticles(dropReward));
        }
    }

    private IEnumerator ShowRewardParticles(IList<RewardDefinition.RewardStruct> rewards)
    {
        // Takes the lock without checking it, so a cycle started afterwards waits until this
        // sequence finishes.
        bridge.AnimationRunning = true;

        yield return new WaitForEndOfFrame();

        // Waits frame by frame until the buy animation has reported its end and the splash
        // particles have stopped.
        while (animationRunning || (splashParticle != null && splashParticle.isPlaying))
        {
            yield return new WaitForEndOfFrame();
        }

        // Hide past rewards
        for (int index = 0; index < possibleRewardsList.Count; index++)
        {
            if (possibleRewardsList[index].gameObject.activeSelf)
            {
                possibleRewardsList[index].Animator.Play(Constants.AnimatorState.FortuneWheelCollectRewards);

                yield return new WaitForSeconds(0.1f);
            }
        }

        yield return new WaitForSeconds(0.5f);

        if (rewardedParticle != null)
        {
            rewardedParticle.Play();
            yield return new WaitForSeconds(rewardedParticle.duration);
        }

        // Spreads animator layer weights evenly from 0 to 1: with 3 rewards the step is 0.5,
        // giving 0, 0.5 and 1. A single reward gets weight 0.
        float fractionToBeAdded = rewards.Count() > 1 ? 1f / (rewards.Count() - 1) : 1f;
        float fractionAdded = 0f;

        for (int index = 0; index < rewards.Count; index++)
        {
            // Each reward gets a new prefab instance parented under rewardParentTransform and
            // placed at its local origin.
            FortuneWheelResourceRewardBase resourceRewardBase = UnityUIHelper
                .CreateChild(rewardParentTransform.gameObject, resourceRewardPrefab, false)
                .GetComponent<FortuneWheelResourceRewardBase>();

            resourceRewardBase.Transform.localPosition = Vector3.zero;
            resourceRewardBase.gameObject.SetActive(true);
            resourceRewardBase.SetValues(Constants.Global.PlusPrefix + rewards[index].TotalAmount,
                rewards[index].Definition.BigIconKey);

            resourceRewardBase.Animator.SetLayerWeight(1, fractionAdded);

            fractionAdded += fractionToBeAdded;
        }

        yield return new WaitForSeconds(1.5f);

        // After the drops, the icons still active play their show animation again, 0.1 s apart.
        for (int index = 0; index < possibleRewardsList.Count; index++)
        {
            if (possibleRewardsList[index].gameObject.activeSelf)
            {
                possibleRewardsList[index].Animator.Play(Constants.AnimatorState.FortuneWheelShowRewards);

                yield return new WaitForSeconds(0.1f);
            }
        }

        // Releases the lock and shows the hint while the current-coins invoice still has stock.
        bridge.AnimationRunning = false;
        ChargeDefinition.ChargeInvoice boostTimeSpan = bridge.CurrentCoinsOfferItem.Invoices.FirstOrDefault(e => e.HasPresentationData);

        if (boostTimeSpan.TotalStockAmount > 0)
        {
            ShowHint();
        }
    }

    /// <summary>
    /// Checks the local animator flag, not the bridge lock, then takes the lock and fires the buy
    /// trigger; OnRewardsGranted releases the lock later.
    /// </summary>
    private void OnBridgeTriggerAnimation()
    {
        if (!animationRunning)
        {
            bridge.AnimationRunning = true;

            buyAnimatorObserver.animator.SetTrigger(Constants.Animations.BuyAnimationTrigger);
        }
    }

    private void OnAnimationStarted()
    {
        animationRunning = true;
    }

    private void OnAnimationEnded()
    {
        animationRunning = false;
    }

    private void HideHint()
    {
        if (hintParent != null)
        {
            hintParent.SetActive(false);
        }
    }

    private void ShowHint()
    {
        if (hintParent != null)
        {
            StartCoroutine(ReStartShowHintCoroutine());
        }
    }

    /// <summary>
    /// Switching the hint on, off and on again across end-of-frame waits makes its animator start
    /// over.
    /// </summary>
    private IEnumerator ReStartShowHintCoroutine()
    {
        hintParent.SetActive(true);

        yield return new WaitForEndOfFrame();

        // Helps "reset" the animator of the parent.
        hintParent.SetActive(false);

        yield return new WaitForEndOfFrame();

        hintParent.SetActive(true);
    }

    #endregion Event handling

    #region Utility

    private bool FindNotSelf(DialogueBase dialog)
    {
        return dialog != this;
    }

    #endregion

    #endregion
}
