/*
 * Trading-post dialogue that draws a demand and its offers from a bridge object received through
 * Setup. Load caches the parents of the template prefabs, hides the templates and registers view
 * callbacks on the containers; Setup subscribes six bridge events and Clear removes them.
 * UpdateDemandItem redraws from the bridge's demand: offer slots by state, a countdown label, the
 * dialogue animator, public and hidden rewards, and a cleared selection. Bridge events lead back
 * into that redraw, into offer selection or into reward effects, which are tracked until their
 * timer ends or the dialogue is enabled again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DG.Tweening;
using UnityEngine;

using Life.Model;
using Life.Model.Data;
using Life.Unity.Model;
using Life.Unity.Utility;
using static LifeViewMonoBehaviour;

public partial class ApplicationViewMonoBehaviour {
	public abstract partial class DialogueTradingPostBase : DialogueBase {
		/// <summary>
		/// A fixed pool of offer slots, filled in offer order; offers beyond its length are not
		/// shown.
		/// </summary>
		public DialogueOfferItemContainerBase[] OfferItemContainers;
		public DialogueContainerTradingPostOfferBase SelectedOfferItemContainer;
		public DialogueOfferItemContainerBase CancelOfferItemContainer;
		public DialogueOfferItemContainerBase BoostOfferItemContainer;

		public GameObject OfferRewardEffectPrefab;
		public GameObject RewardUnhiddedEffectPrefab;
		public SpriteTradingPostUnhideEffectBase RewardUnhideEffect;
		public DialogueContainerRewardBase PublicRewardPrefab;
		public DialogueContainerRewardBase[] HiddenRewardContainers;
		public WidgetLabelBase TextDataItemDescription;

		public AnimationClip AnimationOfferItemStartNotPurchaseable;
		public AnimationClip AnimationOfferItemStartOk;
		public AnimationClip AnimationOfferItemStartPurchased;
		public AnimationClip AnimationOfferItemSelect;
		public AnimationClip AnimationOfferItemExecuted;

		/// <summary>
		/// This field and the next are read from the effect prefab on the first Load only.
		/// </summary>
		Transform unhiddenRewardEffectParent;
		Vector3 unhiddenRewardEffectLocalPosition;
		Transform publicRewardsParentTransform;
		/// <summary>
		/// HandleItemOfferItemsUpdated rebuilds this map. The selection, execution and
		/// reward-effect code index it directly, so their offer must be one of the mapped ones or
		/// the lookup throws KeyNotFoundException.
		/// </summary>
		readonly Dictionary<DemandOfferItem, DialogueOfferItemContainerBase> offerContainerByItem = new Dictionary<DemandOfferItem, DialogueOfferItemContainerBase>();
		/// <summary>
		/// Copies of PublicRewardPrefab, destroyed and recreated on every HandleItemRewards.
		/// </summary>
		readonly List<LifeViewMonoBehaviour.DialogueContainerRewardBase> publicRewardsInstances = new List<DialogueContainerRewardBase>();
		Transform offerRewardEffectParentTransform;

		CastleLife.View.TradingPostBridge bridge;
		/// <summary>
		/// Set at the end of Load; until then C() skips RefreshButtons.
		/// </summary>
		bool hasViewCallback;

		/// <summary>
		/// Reward effects still waiting for timed destruction. OnEndReached removes finished ones,
		/// and OnEnable destroys the rest.
		/// </summary>
		readonly List<ConditionTimedDestructionBase> timedDestructors = new List<ConditionTimedDestructionBase>();

		protected DialogueTradingPostBase() {
		}

		protected void Init() {
		}

		public override void Load(UnityViewProxy viewProxy) {
			base.Load(viewProxy);

			// The null checks keep the first captured parents and position, so later Loads do not
			// read them from the prefabs again.
			if( null == unhiddenRewardEffectParent ) {
				unhiddenRewardEffectParent = RewardUnhiddedEffectPrefab.transform.parent;
				unhiddenRewardEffectLocalPosition = RewardUnhiddedEffectPrefab.transform.localPosition;
			}

			if( null == publicRewardsParentTransform ) {
				publicRewardsParentTransform = PublicRewardPrefab.transform.parent;
			}

			if( null == offerRewardEffectParentTransform ) {
				offerRewardEffectParentTransform = OfferRewardEffectPrefab.transform.parent;
			}

			// The templates stay hidden; visible copies are made with CreateChild and activated
			// one by one.
			RewardUnhideEffect.gameObject.SetActive(false);
			UnityUIHelper.HidePrefabs( this.OfferRewardEffectPrefab.gameObject );
			UnityUIHelper.HidePrefabs( this.RewardUnhiddedEffectPrefab.gameObject );
			UnityUIHelper.HidePrefabs( this.PublicRewardPrefab.gameObject );

			foreach( var container in OfferItemContainers ) {
				container.AddViewCallbacks( viewProxy );
			}

			// The selected, cancel and boost containers are outside OfferItemContainers, so each
			// needs its own registration.
			SelectedOfferItemContainer.AddViewCallbacks( viewProxy );
			CancelOfferItemContainer.AddViewCallbacks( viewProxy );
			BoostOfferItemContainer.AddViewCallbacks( viewProxy );

			SetHasViewCallback();
		}

		public override void b() {
			// Only labels for which RefreshableIsResponsibleForThis holds are refreshed, and this
			// happens before the base runs.
			foreach( var label in UnityComponentHelper.FindComponentsRecursively<WidgetLabelBase>( this, true ).Where(f => RefreshableIsResponsibleForThis(f))) {
				label.RefreshWidget();
			}

			base.b();
		}

		public override void Clear() {
			// Removes the same six handlers that Setup added. The bridge reference stays, so
			// OnEnable and C() still redraw from it.
			if( null != bridge ) {
				bridge.OnViewStateChangedEvent -= HandleItemStateShowRewards;
				bridge.OnPublicRewardsChangedEvent -= HandleItemStateWaiting;
				bridge.OnHiddenRewardsChangedEvent -= HandleItemStateAccelerate;
				bridge.OnOfferExecutedEvent -= HandleItemRewardsGainedEvent;
				bridge.OnResetEvent -= HandleItemBoostNowAmountStateChanged;
				bridge.OnSelectedOfferChangedEvent -= HandleItemsStateChanged;
			}
			base.Clear();
		}

		protected override void C() {
			base.C();
			// The order matters: the running reveal stops, buttons refresh once the dialogue is
			// loaded, and then the demand is redrawn, which shows the reveal again for a complete
			// demand.
			ReApplyState();
			ConditionalListenToViewCallbacks();

			if( null != this.bridge ) {
				UpdateDemandItem( bridge.Demand );
			}
		}

		protected override void OnEnable() {
			if( null != bridge ) {
				UpdateDemandItem( bridge.Demand );
			}

			// Effects left from earlier rewards are destroyed outright and the list is emptied
			// before the base OnEnable runs.
			foreach( var timedDestructor in timedDestructors ) {
				UnityEngine.Object.Destroy( timedDestructor.gameObject );
			}
			timedDestructors.Clear();

			base.OnEnable();
		}

		public override void Setup(ViewCustomDataSet customData) {
			// The bridge listeners are added each time this data arrives and removed in Clear, so
			// repeated data without a Clear between adds repeated listeners.
			if( customData.Contains( za.bhw.Hp() ) ) {
				// The entry is read with as, so a value of another type leaves bridge null and the
				// subscriptions below throw.
				bridge = customData[ za.bhw.Hp() ] as CastleLife.View.TradingPostBridge;
				bridge.OnViewStateChangedEvent += HandleItemStateShowRewards;
				bridge.OnPublicRewardsChangedEvent += HandleItemStateWaiting;
				bridge.OnHiddenRewardsChangedEvent += HandleItemStateAccelerate;
				bridge.OnOfferExecutedEvent += HandleItemRewardsGainedEvent;
				bridge.OnResetEvent += HandleItemBoostNowAmountStateChanged;
				bridge.OnSelectedOfferChangedEvent += HandleItemsStateChanged;
				this.b();
			}
		}

		void UpdateDemandItem( DemandItem item ) {
			// The first placeholder gets the value looked up by the LocalizationTag of the
			// RootDefinition fetched with 100u. The second takes MinimumAmount from the first
			// requirement that observes a definition whose X is 100; if FirstOrDefault finds none,
			// that access throws.
			this.i18nPlaceholders.Set( za.bhw.Hm(), ( (ViewProxy)DialogueParent ).d().GetValue( ( (RootDefinition)( (ViewProxy)DialogueParent ).c().Resources.A( 100u ) ).LocalizationTag ) );
			this.i18nPlaceholders.Set( za.bhw.HN(), ( item.Definition.RequirementsList.FirstOrDefault( f => f.ObserveDefinitions.Any( g => ((Life.Model.Data.EntityDefinitionBase)g).X == 100u ) ).MinimumAmount));
			// Hidden first, so that only the Complete branch below shows the reveal effect again.
			this.RewardUnhideEffect.gameObject.SetActive(false);
			switch( item.State ) {
			// Waiting hides every offer slot and counts down to DemandTimeStart. Running and
			// Complete fill the slots and count down to DemandTimeFinish.
			case DemandViewState.Waiting:
				SetItemStateWaiting();
				// Seconds come from a tick difference clamped at zero. A start 25,000,000 ticks
				// after Manager.a() gives 2 (2.5 truncated); a start already passed gives 0.
				this.TextDataItemDescription.SetTextData( za.bhw.To(), I18nPlaceholderExtensions.A( this, ( o => Math.Max( 0L, ( long )TimeSpan.FromTicks( item.DemandTimeStart - ( (Life.Model.Data.EntityItemBase)item ).Manager.a() ).TotalSeconds ) ) ) );
				break;
			case DemandViewState.Running:
				this.HandleItemOfferItemsUpdated( item );
				SetItemStateStartedOrDone();
				this.TextDataItemDescription.SetTextData( za.bhw.To(), I18nPlaceholderExtensions.A( this, ( o => Math.Max( 0L, ( long )TimeSpan.FromTicks( item.DemandTimeFinish - ( (Life.Model.Data.EntityItemBase)item ).Manager.a() ).TotalSeconds ) ) ) );
				break;
			case DemandViewState.Complete:
				this.HandleItemOfferItemsUpdated( item );
				SetItemStateStartedOrDone();
				this.TextDataItemDescription.SetTextData( za.bhw.To(), I18nPlaceholderExtensions.A( this, ( o => Math.Max( 0L, ( long )TimeSpan.FromTicks( item.DemandTimeFinish - ( (Life.Model.Data.EntityItemBase)item ).Manager.a() ).TotalSeconds ) ) ) );
				// Complete also shows the first hidden reward, through ShowImmediate, where
				// HandleItemStateChosen uses Play.
				this.RewardUnhideEffect.gameObject.SetActive(true);
				this.RewardUnhideEffect.ShowImmediate( Common.Linq.Enumerable.First( bridge.HiddenRewards ) );
				break;
			}

			// The cancel and boost slots are updated in every state, from BestOffer and
			// ChosenOffer.
			this.CancelOfferItemContainer.UpdateDemandItem( bridge.BestOffer, null );
			this.BoostOfferItemContainer.UpdateDemandItem( bridge.ChosenOffer, null );

			var animator = GetComponent<Animator>();
			animator.SetInteger( za.bhw.Ya(), (int)item.State );
			// Executed is nullable and only offers with the value true are counted, so null counts
			// as not executed.
			animator.SetInteger( za.bhw.YB(), bridge.Demand.Offers.Where(f => f.Executed == true).Count() );
			animator.Play( za.bhw.Yb() );

			HandleItemRewards( bridge );
			HandleUnhideableRewards( bridge );
			// Every redraw clears the selection, which hides the selected-offer panel.
			HandleDemandOfferSelection( null );
		}

		void HandleDemandOfferSelection( DemandOfferItem item ) {
			if( null != item ) {
				SelectedOfferItemContainer.SetDemandOfferItemModels( item );
				// The panel is shown only when the state value is at most 7 and Executed equals
				// false. With Executed null the comparison is false, so the panel stays hidden.
				SelectedOfferItemContainer.gameObject.SetActive( ( (int)item.ScenarioOffer.State ) <= 7 && false == item.Executed );
				SelectedOfferItemContainer.GetComponent<Animator>().SetInteger( za.bhw.YC(), (int)item.ScenarioOffer.State );
				SelectedOfferItemContainer.GetComponent<Animator>().Play( za.bhw.Yc() );

				var offerContainer = offerContainerByItem[ item ];
				var animationStack = offerContainer.GetComponent<AnimatorTaskQueueBase>();
				// Clearing first leaves the queue holding only the task added below.
				animationStack.ClearAllAnimationQueueTasks();
				animationStack.SetAnimatorIntParameter( za.bhw.YC(), (int)item.ScenarioOffer.State );
				animationStack.SetAnimatorBoolParameter( za.bhw.YD(), item.Executed.GetValueOrDefault() );
				animationStack.QueueAnimationTask( za.bhw.Yc() );
			} else {
				SelectedOfferItemContainer.gameObject.SetActive( false );
			}

			RefreshUI();
		}

		void HandleItemRewards( CastleLife.View.TradingPostBridge bridge ) {
			// Clear runs before Destroy on each old instance, and the list is emptied before new
			// instances are made.
			foreach( var instance in publicRewardsInstances ) {
				instance.Clear();
				GameObject.Destroy( instance.gameObject );
			}
			publicRewardsInstances.Clear();
			foreach( var reward in bridge.PublicRewards ) {
				var gameObjectInstance = UnityUIHelper.CreateChild( publicRewardsParentTransform.gameObject, PublicRewardPrefab.gameObject, false ).FindComponent<DialogueContainerRewardBase>( true );
				gameObjectInstance.SetRewardDefinition( reward );
				publicRewardsInstances.Add( gameObjectInstance );
				// Without a dialogue parent the instance is queued in PendingLoadContent; it is
				// activated either way.
				if( null != DialogueParent ) {
					gameObjectInstance.Load( DialogueParent );
				} else {
					PendingLoadContent.Add( gameObjectInstance );
				}
				gameObjectInstance.gameObject.SetActive(true);
			}
		}

		void HandleUnhideableRewards( CastleLife.View.TradingPostBridge bridge ) {
			foreach( var container in this.HiddenRewardContainers ) {
				// Every hidden-reward container gets the same first hidden reward.
				container.SetRewardDefinition( Common.Linq.Enumerable.First( bridge.HiddenRewards ) );
				if( null != DialogueParent ) {
					container.Load( DialogueParent );
				} else {
					PendingLoadContent.Add( container );
				}
			}
		}

		/// <summary>
		/// Redraws from the item, then also plays the reveal when the demand is Complete.
		/// </summary>
		void HandleItemStateShowRewards( DemandItem item, DemandViewState state ) {
			UpdateDemandItem( item );
			if( item.State == DemandViewState.Complete ) {
				HandleItemStateChosen();
			}
		}

		void HandleItemStateWaiting( DemandItem item ) {
		}

		void HandleItemStateAccelerate( DemandItem item ) {
		}

		public void HandleItemRewardsGainedEvent( DemandOfferItem item, IEnumerable<CastleLife.View.TradingPostBridge.Reward> rewards ) {
			HandleDemandOfferSelection( item );
			// Uses the same parameter setup as the selection, but queues a different animation
			// task.
			var animationStack = offerContainerByItem[ item ].GetComponent<AnimatorTaskQueueBase>();
			animationStack.ClearAllAnimationQueueTasks();
			animationStack.SetAnimatorIntParameter( za.bhw.YC(), (int)item.ScenarioOffer.State );
			animationStack.SetAnimatorBoolParameter( za.bhw.YD(), item.Executed.GetValueOrDefault() );
			animationStack.QueueAnimationTask( za.bhw.JQ() );

			// The executed count is set again so the dialogue animator includes the offer just
			// executed.
			GetComponent<Animator>().SetInteger( za.bhw.YB(), bridge.Demand.Offers.Where(f => f.Executed == true).Count() );
			GetComponent<Animator>().Play( za.bhw.Yb() );

			ShowRewardEffect( item, rewards );
		}

		public void HandleItemBoostNowAmountStateChanged() {
			UpdateDemandItem( bridge.Demand );
		}

		public void HandleItemsStateChanged( DemandOfferItem item ) {
			// A null item hides the selected-offer panel.
			if( null != item ) {
				HandleDemandOfferSelection( item );
			} else {
				HandleDemandOfferSelection( null );
			}
		}

		void HandleItemOfferItemsUpdated( DemandItem item ) {
			// The map is rebuilt in offer order. With 5 offers and 3 slots, offers one to three go
			// to slots 0 to 2 and the last two are ignored. A repeated offer makes Add throw
			// ArgumentException.
			offerContainerByItem.Clear();

			int index = 0;
			foreach( var offerItem in item.Offers ) {
				if( index >= this.OfferItemContainers.Length ) {
					break;
				}
				var container = this.OfferItemContainers[ index ];
				container.UpdateDemandItem( offerItem.ScenarioOffer, null );
				offerContainerByItem.Add( offerItem, container );

				var animationStack = container.GetComponent<AnimatorTaskQueueBase>();
				animationStack.ClearAllAnimationQueueTasks();
				animationStack.SetAnimatorIntParameter( za.bhw.YC(), (int)offerItem.ScenarioOffer.State );
				animationStack.SetAnimatorBoolParameter( za.bhw.YD(), offerItem.Executed.GetValueOrDefault() );
				animationStack.QueueAnimationTask( za.bhw.Yb() );

				++index;
			}
		}

		void SetItemStateStartedOrDone() {
			foreach( var container in offerContainerByItem.Values ) {
				container.gameObject.SetActive( true );
			}

			// Slots with no offer mapped are hidden, so slots left over from a longer earlier
			// offer list disappear.
			foreach( var container in OfferItemContainers.Where(f => false == offerContainerByItem.ContainsValue(f)) ) {
				container.gameObject.SetActive( false );
			}
		}

		void SetItemStateWaiting() {
			foreach( var container in OfferItemContainers ) {
				container.gameObject.SetActive( false );
			}
		}

		void ShowRewardEffect( DemandOfferItem offerItem, IEnumerable<CastleLife.View.TradingPostBridge.Reward> rewards ) {
			// Spreads layer-1 weights evenly from 0 to 1: three rewards give 0, 0.5 and 1. A
			// single reward gets 0, since its step of 1 is never applied.
			var step = 1 < rewards.Count() ? 1.0f / ( rewards.Count() - 1 ) : 1.0f;
			var animatorNextDelay = 0f;
			var itemContainer = offerContainerByItem[ offerItem ];
			foreach( var reward in rewards ) {
				var newRewardEffect = UnityUIHelper.CreateChild( offerRewardEffectParentTransform.gameObject, OfferRewardEffectPrefab, false );
				// Each effect starts at the world position of the executed offer's slot.
				newRewardEffect.transform.position = itemContainer.transform.position;

				var conditionTimedDestruction = newRewardEffect.FindComponent<ConditionTimedDestructionBase>( true );
				this.timedDestructors.Add( conditionTimedDestruction );
				newRewardEffect.FindComponentRecursively<UILabel>( true ).text = za.bhw.ACW() + reward.GainedAmount;
				newRewardEffect.FindComponentRecursively<WidgetSpriteBase>( true ).SetSprite( new[] { reward.GainedDefinition.Asset } );
				newRewardEffect.SetActive( true );

				newRewardEffect.FindComponent<Animator>( true ).SetLayerWeight( 1, animatorNextDelay );
				animatorNextDelay += step;

				// Ten above the parent panel's depth, so the effect draws over the slots.
				newRewardEffect.FindComponent<UIPanel>( true ).depth = newRewardEffect.transform.parent.FindComponent<UIPanel>( true ).depth + 10;
				// When the timer ends, OnEndReached removes the effect from timedDestructors.
				conditionTimedDestruction.StartTimer( true, OnEndReached );
			}
		}

		void HandleItemStateChosen() {
			this.RewardUnhideEffect.gameObject.SetActive(true);
			this.RewardUnhideEffect.Play( Common.Linq.Enumerable.First( bridge.HiddenRewards ) );
		}

		void SetHasViewCallback() {
			hasViewCallback = true;
		}

		/// <summary>
		/// Once the containers are loaded, buttons added since are routed to this dialogue.
		/// </summary>
		void ConditionalListenToViewCallbacks() {
			if( hasViewCallback ) {
				RefreshButtons();
			}
		}

		void ReApplyState() {
			// A running reveal stops; the state is applied again from the demand item.
			RewardUnhideEffect.Stop();
		}

		void RefreshUI() {
			foreach( var label in UnityComponentHelper.FindComponentsRecursively<WidgetLabelBase>( this, true ).Where(f => RefreshableIsResponsibleForThis(f))) {
				label.RefreshWidget();
			}
			RefreshParentPanels();
		}

		bool RefreshableIsResponsibleForThis( WidgetLabelBase f ) {
			// A reference comparison after as, so a label belonging to another dialogue, or to a
			// non-trading-post one, yields false.
			return f.a() as DialogueTradingPostBase == this;
		}

		void OnEndReached( ConditionTimedDestructionBase component ) {
			if( timedDestructors.Contains( component ) ) {
				timedDestructors.Remove( component );
			}
		}
	}
}
