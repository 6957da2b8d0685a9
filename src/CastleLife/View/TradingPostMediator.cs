/*
 * Controls the trading-post ambassador figure in the scene and the offer prompt that opens when it
 * is tapped. Initialize starts an asset load, and the load callback places the figure and picks up
 * its animation behaviour. A tap on the figure creates a UI component bound to a
 * TradingPostBridge, which PrepareSubscriptions builds from the first demand item it receives.
 * Notifications about demand state, executed offers, rewards, expiry and cancellation update the
 * bridge, switch the figure's animations, and add to a per-offer reward tally that is handed to
 * the bridge when the mediator is removed.
 */
#region

using System;
using System.Collections.Generic;
using Common.Linq;
using Common.Math;
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Collision;
using Life.Unity.Common.Mvc;
using Life.Unity.Constants;
using Life.Unity.Controller;
using Life.Unity.Model;
using Life.Unity.Utility;
using Life.Unity.View;
using UnityEngine;

#endregion

namespace CastleLife.View
{
    public sealed class TradingPostMediator : UnityMediator<TradingPostMediator>
    {
        /// <summary>
        /// Handed to the ambassador display object once the asset has loaded.
        /// </summary>
        private readonly IUnityScene scene;
        /// <summary>
        /// Null until OnAmbassadorLoadComplete runs. Every method that uses it or the behaviour
        /// below checks for null first.
        /// </summary>
        private IDisplayObject ambassadorDisplayObject;
        private ApplicationViewMonoBehaviour.SpriteTradingPostBehaviourBase ambassadorBehaviour;
        /// <summary>
        /// Running total of rewards per demand offer for the mediator's lifetime, holding one
        /// Reward entry per gained definition. FillReward adds to it, and OnRemove passes each list
        /// to the bridge and then clears it.
        /// </summary>
        private readonly Dictionary<DemandOfferItem, List<TradingPostBridge.Reward>> rewardsByDemandOffer =
            new Dictionary<DemandOfferItem, List<TradingPostBridge.Reward>>();
        /// <summary>
        /// Created once, on the first tap on the ambassador. After that it is only shown or hidden,
        /// never rebuilt.
        /// </summary>
        private UnityUISimpleViewComponent viewComponent;
        /// <summary>
        /// Built once by PrepareSubscriptions and never replaced. Later calls keep the first demand
        /// item even if they are given a different one.
        /// </summary>
        private TradingPostBridge bridge;
        /// <summary>
        /// Set by ViewStartedNotification. Before that, demand state changes still update the
        /// bridge but do not start any animation.
        /// </summary>
        private bool viewStarted;
        /// <summary>
        /// True once StartAmbassadorBehaviour has seen a demand state other than Undefined. From
        /// then on, state changes only trigger StartPartial.
        /// </summary>
        private bool griffinStarted;
        private readonly string ambassadorAsset = NativeConstants.P31.NETWORK_ASSET_FILE_AMBASSADOR;
        private readonly string ambassadorRunningTransformName = NativeConstants.P31.GAMEOBJECT_NAME_AMBASSADOR_RUNNING;
        /// <summary>
        /// Rewards whose definition id is in this list are split out. PrepareRewards leaves them
        /// out of the public rewards, and PrepareSpent collects only them as hidden rewards.
        /// </summary>
        private readonly List<UInt32> hiddenRewardDefinitionIds = new List<uint>
        {
            9433,
            9434,
            9435,
        };
        /// <summary>
        /// Position given to the ambassador display object when it loads.
        /// </summary>
        private Vector3F ambassadorPosition = new Vector3F(5f, 0f, 5f);

        public TradingPostMediator(IUnityScene g, UnityInputHandler h)
        {
            scene = g;
            // The tap handler is registered at construction, before the ambassador object exists.
            // Taps before loading completes reach OnUpdate with no display object and are passed over.
            h.AddOnUpdateCallback(OnUpdate);
        }

        /// <summary>
        /// Only these IDs reach HandleNotification. Every ID it tests is in this list.
        /// </summary>
        public override void RegisterNotificationInterests()
        {
            GetView().RegisterMediator(this,
                ViewStartedNotification.ID,
                OfferExecutedNotification.ID,
                DemandViewStateChangedNotification.ID,
                DemandExecutedIncreasedNotification.ID,
                DemandCanceledNotification.ID,
                DemandExpiredNotification.ID,
                UserRewardedNotification.ID,
                UnityTileObjectEditEnableNotification.ID);
        }

        /// <summary>
        /// Tests the notification ID one branch at a time, and each branch returns after handling
        /// its own case.
        /// </summary>
        public override void HandleNotification(IViewNotification notification)
        {
            if (OfferExecutedNotification.ID == notification.GetID())
            {
                // If the prompt view has never been created by a tap, offer executions are not
                // tallied.
                if (null != bridge && (null != viewComponent))
                {
                    var castedNotification = notification as OfferExecutedNotification;
                    // Maps the executed scenario offer back to its demand offer. If the offer is
                    // not part of this demand, nothing is tallied, but the open offers are still
                    // refreshed.
                    var demandOfferItem = GetDemandOfferItem(castedNotification.OfferItem);
                    if (null != demandOfferItem)
                    {
                        FillReward(
                            demandOfferItem,
                            castedNotification.BookedItem.Definition,
                            castedNotification.OfferItem.C());
                    }

                    UpdateDemandOfferItems();
                }

                return;
            }

            if (UserRewardedNotification.ID == notification.GetID())
            {
                if (null != bridge && (null != viewComponent))
                {
                    var castedNotification = notification as UserRewardedNotification;
                    // Matches the demand offer by equality with the notification's parent item.
                    var demandOfferItem =
                        bridge.GetDemandItem().Offers.FirstOrDefault(
                            i => i == castedNotification.ParentItem);
                    if (null != demandOfferItem)
                    {
                        // Each rewarded entry is merged into the same tally. For example, two
                        // entries for one definition worth 10 and 5 add up to 15 under that offer.
                        foreach (var reward in castedNotification.Rewarded)
                        {
                            FillReward(demandOfferItem, reward.Definition, reward.TotalAmount);
                        }
                    }
                }

                return;
            }

            if (DemandViewStateChangedNotification.ID == notification.GetID())
            {
                var castedNotification = notification as DemandViewStateChangedNotification;

                // PrepareSubscriptions must run first, because PrepareRewards, PrepareSpent and
                // RaiseOnViewStateChangedEvent all read the bridge it creates.
                PrepareSubscriptions(castedNotification.DemandItem);
                PrepareRewards(bridge);
                PrepareSpent(bridge);
                UpdateAmbassadorDisplayObject(castedNotification.DemandItem);
                bridge.RaiseOnViewStateChangedEvent(castedNotification.PreviousViewState);
                // Example after the view has started. A first change to Undefined waves and leaves
                // griffinStarted false. A change from Undefined to Running then shows the laborer
                // and sets griffinStarted. A later change to Running from any defined state plays
                // StartPartial instead.
                if (viewStarted)
                {
                    if (griffinStarted)
                    {
                        if ((DemandViewState.Running == castedNotification.DemandItem.RunningStatus) &&
                            (DemandViewState.Undefined != castedNotification.PreviousViewState))
                        {
                            StartPartial();
                        }
                    }
                    else
                    {
                        StartAmbassadorBehaviour(castedNotification.DemandItem);
                    }
                }

                return;
            }

            if (DemandExecutedIncreasedNotification.ID == notification.GetID())
            {
                // A raised execution count switches the figure to its labor animation and closes
                // the prompt.
                ShowLaborer();
                HidePromptView();
                return;
            }

            if (DemandExpiredNotification.ID == notification.GetID())
            {
                // Expiry and cancellation are handled the same way: the figure goes silent and the
                // prompt closes.
                StopAmbassadorBehaviour();
                HidePromptView();
                return;
            }

            if (DemandCanceledNotification.ID == notification.GetID())
            {
                StopAmbassadorBehaviour();
                HidePromptView();
                return;
            }

            if (UnityTileObjectEditEnableNotification.ID == notification.GetID())
            {
                // Entering tile edit mode closes the prompt so it does not stay over the editor.
                HidePromptView();
                return;
            }

            if (ViewStartedNotification.ID == notification.GetID())
            {
                viewStarted = true;
                // Picks the first model item whose family is not DemandCustom. That item seeds the
                // bridge and the figure's starting pose.
                var item = ((ViewProxy)this.Facade).ModelProxy.m().FirstOrDefault(i => Family.DemandCustom != i.Definition.Family);
                PrepareSubscriptions(item);
                UpdateAmbassadorDisplayObject(item);
                StartAmbassadorBehaviour(item);
            }
        }

        public override void Initialize()
        {
            // Starts the asynchronous ambassador load. The figure exists only after
            // OnAmbassadorLoadComplete has run.
            DisposeAmbassador();
            base.Initialize();
        }

        public override void OnRemove()
        {
            // Hands each demand offer's accumulated rewards to the bridge before the tally is
            // cleared.
            foreach (var item in rewardsByDemandOffer)
            {
                bridge.SetOfferExecuted(item.Key, item.Value);
            }

            CleanReward();
            base.OnRemove();
        }

        /// <summary>
        /// Returns early if the component already exists or there is no item. The bridge is passed
        /// to the view as its custom data object.
        /// </summary>
        private void ShowViewComponent(DemandItem item)
        {
            if (viewComponent != null)
            {
                return;
            }
            if (null == item)
            {
                return;
            }

            PrepareSubscriptions(item);
            viewComponent = new UnityUISimpleViewComponent(
                this.Facade,
                NativeConstants.P31.GAMEOBJECT_NAME_VIEW_TRADING_POST,
                new UnityUISimpleViewComponent.Settings { Callback = OnUIHandler });
            viewComponent.SetCustomData(new ViewCustomDataSet
            {
                {NativeConstants.Global.VIEW_CUSTOM_DATA_OBJECT, bridge},
            });
            viewComponent.InitializeResources();
        }

        private void HidePromptView()
        {
            if (null != viewComponent)
            {
                viewComponent.SetActive(false);
            }
        }

        private void ShowPromptView()
        {
            if (null != viewComponent)
            {
                viewComponent.SetActive(true);
            }
        }

        /// <summary>
        /// Sends a refresh with the current count and share for each offer not yet executed, then
        /// resets the bridge. It runs on each tap and after each tallied offer execution.
        /// </summary>
        private void UpdateDemandOfferItems()
        {
            var offerItems = bridge.GetDemandItem().Offers;
            foreach (var item in offerItems.Where(i => false == i.Executed))
            {
                this.GetController().SendNotification(new OfferUpdateSingleNotification
                {
                    OfferItem = item.ScenarioOffer,
                    Count = item.Count,
                    Share = item.Share,
                });
            }

            bridge.Reset();
        }

        private void OnUIHandler(object sender, ViewEventArguments e)
        {
            // Close and Back only hide the component, so the next tap can show it again.
            if ((ViewEventAction.Close == e.Action) || ((ViewEventAction.Back == e.Action)))
            {
                HidePromptView();
                return;
            }

            switch (e.Parameter)
            {
                case NativeConstants.P31.SPRITETRADINGPOST_VIEW_SELECT:
                {
                    // Translates the UI's OfferItem into this demand's offer. The result is null
                    // when the offer is not part of the demand.
                    var demandOfferItem = GetDemandOfferItem(e.ObjectParameter as OfferItem);
                    bridge.SetSelected(demandOfferItem);
                    break;
                }
                case NativeConstants.P31.SPRITETRADINGPOST_VIEW_HELP:
                {
                    // Help fires an ExecuteEvent for the chosen demand offer on the demand item's
                    // behaviour tree.
                    this.GetController().SendNotification(new BehaviourFireEventRegisteredNotification
                    {
                        BehaviourActor = bridge.GetDemandItem(),
                        BehaviourTreeEvent = new ExecuteEvent
                        {
                            Item = GetDemandOfferItem(e.ObjectParameter as OfferItem),
                        },
                    });
                    break;
                }
                case NativeConstants.P31.SPRITETRADINGPOST_VIEW_ACCEPT:
                {
                    // Accept fires an ApplyEvent on the demand item's behaviour tree.
                    this.GetController().SendNotification(new BehaviourFireEventRegisteredNotification
                    {
                        BehaviourActor = bridge.GetDemandItem(),
                        BehaviourTreeEvent = new ApplyEvent(),
                    });
                    break;
                }
                case NativeConstants.P31.SPRITETRADINGPOST_VIEW_CANCEL:
                {
                    // Cancel and boost both go through CanExecuteOffer, which executes the offer's
                    // charge. If that does not succeed, a deficiency prompt opens instead.
                    var castedEvent = e.ObjectParameter as OfferItem;
                    TryCancelOffer(bridge.GetDemandItem(), castedEvent);
                    break;
                }
                case NativeConstants.P31.SPRITETRADINGPOST_VIEW_BOOST:
                {
                    var castedEvent = e.ObjectParameter as OfferItem;
                    TryBoostOffer(bridge.GetDemandItem(), castedEvent);
                    break;
                }
                case NativeConstants.P31.SPRITETRADINGPOST_VIEW_PROMPT_HOLD:
                {
                    // Opens a currency info prompt for the definition the player is holding on.
                    GetView().NotifyObservers(new UnityOpenPromptNotification(
                        new UnityPromptCurrencyInfoViewComponent(this, this.Facade, this.GetController(),
                            NativeConstants.Global.PROMPT_OPEN_HANDLER_CURRENCY_INFO, string.Empty,
                            e.ObjectParameter as RootDefinition),
                        this, null));
                    break;
                }
            }
        }

        private void PrepareRewards(TradingPostBridge t)
        {
            // Selects items whose reward source is this demand, leaves out the hidden ids, and
            // looks up each item's root definition.
            var definitionItems = t.GetDemandItem().ItemManager.d().Where(i => i.RewardSourceItemId == t.GetDemandItem().Id)
                .Where(i => !hiddenRewardDefinitionIds.Contains(i.GainUpfrontDefinitionId));
            var rewardStructs = new List<RewardDefinition.RewardStruct>();
            // Any exception, such as a failed Roots lookup, is logged and ends the loop. Structs
            // added before the failure are still passed to the bridge.
            try
            {
                foreach (var rewardItem in definitionItems)
                {
                    rewardStructs.Add(new RewardDefinition.RewardStruct
                    {
                        Definition = t.GetDemandItem().ItemManager.Definitions.Roots[rewardItem.GainUpfrontDefinitionId],
                        TotalAmount = rewardItem.GainedAmount,
                    });
                }
            }
            catch (Exception e)
            {
                Log.Error(NativeConstants.Global.CHECK_EXCEPTION_SAFEGUARD, e);
            }

            t.SetPublicRewards(rewardStructs);
        }

        private void PrepareSpent(TradingPostBridge t)
        {
            // Mirrors PrepareRewards, keeping only the hidden ids.
            var definitionItems = t.GetDemandItem().ItemManager.d().Where(i => i.RewardSourceItemId == t.GetDemandItem().Id)
                .Where(i => hiddenRewardDefinitionIds.Contains(i.GainUpfrontDefinitionId));
            var rewardStructs = new List<RewardDefinition.RewardStruct>();
            try
            {
                foreach (var rewardItem in definitionItems)
                {
                    rewardStructs.Add(new RewardDefinition.RewardStruct
                    {
                        Definition = t.GetDemandItem().ItemManager.Definitions.Roots[rewardItem.GainUpfrontDefinitionId],
                        TotalAmount = rewardItem.GainedAmount,
                    });
                }
            }
            catch (Exception e)
            {
                Log.Error(NativeConstants.Global.CHECK_EXCEPTION_SAFEGUARD, e);
            }

            t.SetHiddenRewards(rewardStructs);
        }

        /// <summary>
        /// Runs only while the bridge is null. It looks for the destruct offer and the
        /// boost-construct offer whose c() contains the demand's definition, and asks the
        /// controller to create an offer item for each.
        /// </summary>
        private void PrepareSubscriptions(DemandItem item)
        {
            if (bridge == null)
            {
                OfferItem cancelOfferItem = null;
                // The bridge gets these locals as they stand once the SendNotification calls
                // return. An offer item is present only if its callback has already run by then.
                var offer = item.ItemManager.Definitions.Offers.GetByFamily(Family.OfferDestruct)
                    .Where(i => i.c().Contains(item.Definition)).FirstOrDefault();
                if (null != offer)
                {
                    this.GetController().SendNotification(new OfferCreateSingleNotification
                    {
                        Definition = offer,
                        Callback = i => cancelOfferItem = i,
                    });
                }

                OfferItem boostOfferItem = null;
                var boostOffer = item.ItemManager.Definitions.Offers.GetByFamily(Family.OfferBoostConstruct)
                    .Where(i => i.c().Contains(item.Definition)).FirstOrDefault();
                if (null != boostOffer)
                {
                    // Unlike the cancel offer, the boost offer item is created with the demand
                    // item as its owner.
                    this.GetController().SendNotification(new OfferCreateSingleNotification
                    {
                        Definition = boostOffer,
                        Owner = item,
                        Callback = i => boostOfferItem = i,
                    });
                }

                bridge = new TradingPostBridge(item, cancelOfferItem, boostOfferItem);
            }
        }

        private void FillReward(DemandOfferItem key, RootDefinition gainedDefinition, Int64 gainedAmount)
        {
            // Creates the list for the key, then one entry per definition starting at 0, then adds
            // the amount. For example, calls adding 3 and then 4 for the same definition leave 7.
            if (!rewardsByDemandOffer.ContainsKey(key))
            {
                rewardsByDemandOffer.Add(key, new List<TradingPostBridge.Reward>());
            }

            if (!rewardsByDemandOffer[key].Any(i => i.GainedDefinition == gainedDefinition))
            {
                rewardsByDemandOffer[key].Add(new TradingPostBridge.Reward { GainedDefinition = gainedDefinition, GainedAmount = 0});
            }

            rewardsByDemandOffer[key].First(i => i.GainedDefinition == gainedDefinition).GainedAmount += gainedAmount;
        }

        private void CleanReward()
        {
            rewardsByDemandOffer.Clear();
        }

        private void TryCancelOffer(DemandItem item, OfferItem offerItem)
        {
            // CancelEvent is fired only after CanExecuteOffer has reported success.
            if (CanExecuteOffer(offerItem))
            {
                this.GetController().SendNotification(new BehaviourFireEventRegisteredNotification
                {
                    BehaviourActor = item,
                    BehaviourTreeEvent = new CancelEvent(),
                });
            }
            else
            {
                PromptChargeDeficiencies(offerItem);
            }
        }

        private void TryBoostOffer(DemandItem item, OfferItem offerItem)
        {
            if (CanExecuteOffer(offerItem))
            {
                // The boost factor is the By value of the offer definition's B() cast to
                // BoosterDefinition.
                this.GetController().SendNotification(new BehaviourFireEventRegisteredNotification
                {
                    BehaviourActor = item,
                    BehaviourTreeEvent = new BoostEvent
                    {
                        BoostFactor = (offerItem.Definition.B() as BoosterDefinition).By,
                    },
                });
            }
            else
            {
                PromptChargeDeficiencies(offerItem);
            }
        }

        private void UpdateAmbassadorDisplayObject(DemandItem item)
        {
            // Uses the first descendant transform whose name matches the running ambassador, and
            // shows it or hides it.
            if (ambassadorDisplayObject != null)
            {
                var gameObject = ambassadorDisplayObject.Transform.gameObject.FindComponentsRecursively<Transform>(true)
                    .First(IsRunningAmbassador).gameObject;
                if (null != item)
                {
                    // The comparison uses enum order, so Running and every state declared after it
                    // show the running figure. A null item hides it.
                    gameObject.SetActive(DemandViewState.Running <= item.RunningStatus);
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }

        private void StartAmbassadorBehaviour(DemandItem item)
        {
            // Does nothing until the asset has loaded. Running and Complete show the laborer,
            // while any other state or a null item waves.
            if (null == ambassadorBehaviour)
            {
                return;
            }
            if (null != item)
            {
                // Only updated when an item is given. The null call made at load time leaves the
                // flag as it was.
                griffinStarted = DemandViewState.Undefined != item.RunningStatus;
                switch (item.RunningStatus)
                {
                    case DemandViewState.Running:
                    case DemandViewState.Complete:
                        ambassadorBehaviour.ShowLaborer();
                        break;
                    default:
                    {
                        ambassadorBehaviour.Wave();
                        break;
                    }
                }
            }
            else
            {
                ambassadorBehaviour.Wave();
            }
        }

        private void StopAmbassadorBehaviour()
        {
            // Does nothing until the asset has loaded.
            if (null != ambassadorBehaviour)
            {
                ambassadorBehaviour.Silent();
            }
        }

        private void ShowLaborer()
        {
            // Does nothing until the asset has loaded.
            if (null != ambassadorBehaviour)
            {
                ambassadorBehaviour.ShowLabor();
            }
        }

        private void StartPartial()
        {
            // Does nothing until the asset has loaded.
            if (null != ambassadorBehaviour)
            {
                ambassadorBehaviour.StartPartial();
            }
        }

        private DemandOfferItem GetDemandOfferItem(OfferItem offerItem)
        {
            // Returns null before the bridge exists, and also when no demand offer wraps the given
            // scenario offer.
            if (null == bridge)
            {
                return default(DemandOfferItem);
            }

            return bridge.GetDemandItem().Offers.FirstOrDefault(i => i.ScenarioOffer == offerItem);
        }

        /// <summary>
        /// Works out its result by running the offer. It first refreshes the offer's state and, if
        /// the state is OK, executes it. The first argument of the execute callback becomes the
        /// result.
        /// </summary>
        private bool CanExecuteOffer(OfferItem offerItem)
        {
            var result = false;
            this.GetController().SendNotification(new OfferUpdateSingleNotification
            {
                OfferItem = offerItem,
                Callback = i =>
                {
                    if (OfferState.OK == i.State)
                    {
                        this.GetController().SendNotification(new OfferExecuteNotification
                        {
                            OfferItem = i,
                            Owner = bridge.GetDemandItem(),
                            Callback = (j, k) => { result = j; },
                        });
                    }
                },
            });
            // The result stays false if the state was not OK, or if neither callback ran before
            // SendNotification returned.
            return result;
        }

        private void PromptChargeDeficiencies(OfferItem offerItem)
        {
            // Opens the prompt listing the charges the player cannot pay, with the offer item also
            // passed as the prompt's argument.
            GetView().NotifyObservers(new UnityOpenPromptNotification(
                new UnityPromptChargeDeficienciesViewComponent(
                    this,
                    this.Facade,
                    NativeConstants.Global.PROMPT_CHARGE_DEFICIENCIES_VIEW_TITLE_MESSAGE,
                    NativeConstants.Global.PROMPT_CHARGE_DEFICIENCIES_VIEW_MESSAGE,
                    offerItem,
                    null),
                this, new object[] { offerItem }));
        }

        private void OnAmbassadorLoadComplete(Dictionary<string, GameObject> data, object[] aoKeys)
        {
            // Takes the first loaded GameObject, then positions it and adds it to the scene before
            // finding its behaviour component.
            ambassadorDisplayObject = data.First().Value.GetComponent(typeof(IDisplayObject)) as IDisplayObject;
            ambassadorDisplayObject.SetPosition(ambassadorPosition);
            ambassadorDisplayObject.SetScene(scene);
            ambassadorBehaviour = data.First().Value
                .FindComponent<ApplicationViewMonoBehaviour.SpriteTradingPostBehaviourBase>(true);

            // No demand item is known at this point, so the running figure is hidden and the
            // ambassador waves.
            UpdateAmbassadorDisplayObject(null);
            StartAmbassadorBehaviour(null);
        }

        private void DisposeAmbassador()
        {
            // The same callback receives the loaded objects, keyed by name.
            this.Facade.ResourceManager.Unity3dAssetBundleFileLoad<GameObject>(ambassadorAsset, OnAmbassadorLoadComplete, true);
        }

        /// <summary>
        /// Runs every update through the input handler. It acts only on world clicks, casting a ray
        /// from the click position against the camera's culling mask.
        /// </summary>
        private void OnUpdate(UnityInputHandler inputHandler, Single timeBetweenFixedUpdate)
        {
            if (inputHandler.ClickTarget != UnityInputHandler.EventTarget.World)
            {
                return;
            }

            var ray = this.Facade.GetCamera().ScreenPointToRay(inputHandler.ClickPosition);
            UnityRaycastHit hitInfo;
            if (!UnityCollision.Raycast(
                ray,
                out hitInfo,
                this.Facade.GetCamera().CullingMask))
            {
                return;
            }

            // A hit on the ambassador creates the view once, shows it, and refreshes the open
            // offers.
            if (null != ambassadorDisplayObject && ambassadorDisplayObject.Transform == hitInfo.Transform)
            {
                ShowViewComponent(bridge.GetDemandItem());
                ShowPromptView();
                UpdateDemandOfferItems();
            }
        }

        private bool IsRunningAmbassador(Transform t)
        {
            // The transform's name must match exactly, using ordinal, case-sensitive comparison.
            return t.name.Equals(ambassadorRunningTransformName);
        }
    }
}
