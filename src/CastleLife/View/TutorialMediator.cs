/*
 * Runs the tutorial by mapping numeric quest keys to tutorial step objects and passing view
 * notifications on to them. OnRegister builds every step and wraps its enable and disable methods,
 * plus any optional handlers, in a TutorialObserver. Each observer is stored in configuration
 * under its key. OnRegister then swaps the behaviours of the tile objects looked up under 4121 and
 * 5185 for tutorial versions. HandleNotification routes by notification ID: a quest state change
 * enables the matching observer and makes it current when Running, or disables and drops it on
 * Yield or Completed. Task-finished notifications go to the matching observer by key, while
 * tile-state and custom events go only to the current observer. Custom events also set
 * MoveToolActive, which decides whether a placed item triggers one unit of the move-tool artifact
 * being sent through the controller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CastleLife.Model;
using CastleLife.View.Tutorial;
using Common.Mvc;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.View;
using Life.View;
using UnityEngine;

namespace CastleLife.View
{
	internal sealed class TutorialMediator : UnityMediator<TutorialMediator>
	{
		/// <summary>
		/// Bundle of optional callbacks for one configuration entry. Any field may be null, and
		/// every call site checks it before invoking. Because the fields are delegates, one
		/// observer can drive several steps at once, as the entry under 4059 does.
		/// </summary>
		private class TutorialObserver
		{
			internal Action Enable;

			internal Action Disable;

			/// <summary>
			/// Receives the TaskDefinition.X of each finished task whose parent quest key matches
			/// this observer's entry.
			/// </summary>
			internal Action<uint> TaskProgress;

			internal Action<PlayfieldTileObjectViewStateChangedNotification> TileObjectViewStateChanged;

			/// <summary>
			/// Called with the notification's Event, Parameter, ObjectParameters and Owner, in that
			/// order.
			/// </summary>
			internal Action<ViewEventAction, string, object[], object> HandleCustomEvent;
		}

		/// <summary>
		/// Used both as the key for the lookup in the placed-item check and as the DefinitionId of
		/// the PlayerBookNotification sent from that check.
		/// </summary>
		private const uint MoveToolArtifactDefinitionId = 9179u;
		/// <summary>
		/// Keyed by the value read through QuestItem.c().X. Entries are added in OnRegister and
		/// removed once their quest reaches Yield or Completed. After that, a later Running state
		/// for the same key finds no entry and enables nothing.
		/// </summary>
		private readonly Dictionary<uint,TutorialObserver> configuration = new Dictionary<uint, TutorialObserver>();
		/// <summary>
		/// The last observer whose key reached Running. Only this observer gets tile-state and
		/// custom events. A later Running entry replaces it without calling the earlier observer's
		/// Disable.
		/// </summary>
		private TutorialObserver currentObserver;
		internal InherenceDefinition InherenceShopDefinition { get; private set; }
		internal PlayfieldItem Playfield { get; set; }
		/// <summary>
		/// Changed only by custom events in HandleNotification. It stays at its last value until a
		/// matching event changes it again.
		/// </summary>
		internal bool MoveToolActive { get; private set; }
		public override void RegisterNotificationInterests()
		{
			// Each of these five IDs has its own branch in HandleNotification.
			base.GetView().RegisterMediator(this, CustomNotificationBase<QuestViewStateChangedNotification>.ID, CustomNotificationBase<QuestTaskFinishedNotification>.ID, CustomNotificationBase<PlayfieldTileObjectViewStateChangedNotification>.ID, CustomNotificationBase<PlayfieldTileObjectPlacedNotification>.ID, CustomNotificationBase<UnityDefaultCustomEventNotification>.ID);
		}
		public override void HandleNotification(IViewNotification notification)
		{
			// The branches compare GetID against each notification type's ID in turn, so at most
			// one branch runs per notification.
			if (CustomNotificationBase<UnityDefaultCustomEventNotification>.ID == notification.GetID())
			{
				UnityDefaultCustomEventNotification unityDefaultCustomEventNotification = (UnityDefaultCustomEventNotification)(notification as UnityDefaultCustomEventNotification);
				// A Parameter equal to za.bhw.ii() sets the flag and one equal to za.bhw.iJ()
				// clears it. Any other value leaves it unchanged. The flag is updated before the
				// event is forwarded, so the current observer already sees the new value.
				if (unityDefaultCustomEventNotification.Parameter == za.bhw.ii())
				{
					this.MoveToolActive = true;
				}
				else
				{
					if (unityDefaultCustomEventNotification.Parameter == za.bhw.iJ())
					{
						this.MoveToolActive = false;
					}
				}
				if (this.currentObserver != null && this.currentObserver.HandleCustomEvent != null)
				{
					this.currentObserver.HandleCustomEvent(unityDefaultCustomEventNotification.Event, unityDefaultCustomEventNotification.Parameter, unityDefaultCustomEventNotification.ObjectParameters, unityDefaultCustomEventNotification.Owner);
				}
			}
			else
			{
				if (CustomNotificationBase<QuestViewStateChangedNotification>.ID == notification.GetID())
				{
					QuestViewStateChangedNotification questViewStateChangedNotification = (QuestViewStateChangedNotification)(notification as QuestViewStateChangedNotification);
					// Keys without an entry skip this block, but the 6653 check below still runs
					// for them.
					if (this.configuration.ContainsKey(questViewStateChangedNotification.QuestItem.c().X))
					{
						// For example, when the quest keyed 4440 reaches Running, the taxes
						// observer becomes current and its Enable runs.
						if (questViewStateChangedNotification.QuestItem.State == QuestViewState.Running)
						{
							this.currentObserver = this.configuration[questViewStateChangedNotification.QuestItem.c().X];
							if (this.currentObserver.Enable != null)
							{
								this.currentObserver.Enable();
							}
						}
						else
						{
							// States other than Running, Yield and Completed leave the entry and
							// the current observer untouched.
							if (questViewStateChangedNotification.QuestItem.State == QuestViewState.Yield || questViewStateChangedNotification.QuestItem.State == QuestViewState.Completed)
							{
								if (this.configuration[questViewStateChangedNotification.QuestItem.c().X].Disable != null)
								{
									// Disable runs before Remove because the lookups on this and
									// the next lines need the entry to still be in the dictionary.
									this.configuration[questViewStateChangedNotification.QuestItem.c().X].Disable();
								}
								// The current observer is cleared only if it is the entry being
								// removed. A different running observer stays current.
								if (this.currentObserver == this.configuration[questViewStateChangedNotification.QuestItem.c().X])
								{
									this.currentObserver = null;
								}
								this.configuration.Remove(questViewStateChangedNotification.QuestItem.c().X);
							}
						}
					}
					// This check runs for every state change of the quest keyed 6653, after the
					// configuration handling above. On Completed, the highlight step's Disable
					// therefore runs before the marketplace behaviour is chosen again.
					if (questViewStateChangedNotification.QuestItem.c().X == 6653u)
					{
						this.UpdateMarketPlaceBehaviour(false);
					}
				}
				else
				{
					if (CustomNotificationBase<QuestTaskFinishedNotification>.ID == notification.GetID())
					{
						QuestTaskFinishedNotification questTaskFinishedNotification = (QuestTaskFinishedNotification)(notification as QuestTaskFinishedNotification);
						// Delivered by key rather than through currentObserver, so an observer
						// that is registered but not current still gets task progress.
						if (this.configuration.ContainsKey(questTaskFinishedNotification.ParentQuestItem.c().X) && this.configuration[questTaskFinishedNotification.ParentQuestItem.c().X].TaskProgress != null)
						{
							this.configuration[questTaskFinishedNotification.ParentQuestItem.c().X].TaskProgress(questTaskFinishedNotification.TaskDefinition.X);
						}
					}
					else
					{
						if (CustomNotificationBase<PlayfieldTileObjectViewStateChangedNotification>.ID == notification.GetID())
						{
							PlayfieldTileObjectViewStateChangedNotification playfieldTileObjectViewStateChangedNotification = (PlayfieldTileObjectViewStateChangedNotification)(notification as PlayfieldTileObjectViewStateChangedNotification);
							// Tile-state changes reach only the current observer. Steps that are
							// registered but not current never see them.
							if (this.currentObserver != null && this.currentObserver.TileObjectViewStateChanged != null)
							{
								this.currentObserver.TileObjectViewStateChanged(playfieldTileObjectViewStateChangedNotification);
							}
						}
						else
						{
							if (CustomNotificationBase<PlayfieldTileObjectPlacedNotification>.ID == notification.GetID())
							{
								PlayfieldTileObjectPlacedNotification playfieldTileObjectPlacedNotification = (PlayfieldTileObjectPlacedNotification)(notification as PlayfieldTileObjectPlacedNotification);
								// All four conditions must hold: PlayfieldItem is non-null, it
								// equals PreviousRepositoryItem, MoveToolActive is set, and the
								// lookup of MoveToolArtifactDefinitionId through D().j().C returns
								// null. If the lookup finds anything, nothing is sent.
								if (playfieldTileObjectPlacedNotification.PlayfieldItem != null && playfieldTileObjectPlacedNotification.PlayfieldItem.Equals(playfieldTileObjectPlacedNotification.PreviousRepositoryItem) && this.MoveToolActive && null == ((ViewProxy)base.Facade).D().j().C(MoveToolArtifactDefinitionId))
								{
									// Sends exactly one unit of that definition through the
									// controller rather than through the view.
									base.GetController().SendNotification(new PlayerBookNotification
									{
										DefinitionId = MoveToolArtifactDefinitionId,
										Amount = 1L
									});
								}
							}
						}
					}
				}
			}
		}
		public override void OnRegister()
		{
			// Picks the first inherence entry whose Family is InherenceShop.
			this.InherenceShopDefinition = Common.Linq.Enumerable.FirstOrDefault(((ViewProxy)base.Facade).D().Definitions.Inherences.Entries, _ => _.Family == Family.InherenceShop);
			// Playfield is filled before the steps are built, since each step receives this
			// mediator.
			this.Playfield = base.GetProxy<PlayfieldProxy>().c();
			// Every step is built with this mediator. Two separate TutorialStepUpgradeCastle
			// instances are made, one for the entry under 4452 and one for the entry under 4461.
			TutorialStepUpgradeCastle firstUpgradeCastleStep = new TutorialStepUpgradeCastle(this);
			TutorialStepQuestBook cabinStoryQuestBookStep = new TutorialStepQuestBook(this, new TutorialStepBase.TargetDefinitionId[]
			{
				TutorialStepBase.TargetDefinitionId.ACabinStory
			});
			TutorialStepBuyFromMarket buyCabinStep = new TutorialStepBuyFromMarket(this, TutorialStepBase.CategoryDefinitionId.Industrial, new TutorialStepBase.TargetDefinitionId[]
			{
				TutorialStepBase.TargetDefinitionId.Cabin
			});
			TutorialStepTaxes tutorialStepTaxes = new TutorialStepTaxes(this, TutorialStepBase.CategoryDefinitionId.Industrial, TutorialStepBase.TargetDefinitionId.Cabin);
			TutorialStepBuyFromMarket buyBakeryStep = new TutorialStepBuyFromMarket(this, TutorialStepBase.TargetDefinitionId.Bakery01, new TutorialStepBase.CategoryDefinitionId[]
			{
				TutorialStepBase.CategoryDefinitionId.Crafting
			});
			TutorialStepMoveTool tutorialStepMoveTool = new TutorialStepMoveTool(this);
			TutorialStepBuyFromMarket buyClayPitStep = new TutorialStepBuyFromMarket(this, TutorialStepBase.TargetDefinitionId.ClayPit, new TutorialStepBase.CategoryDefinitionId[]
			{
				TutorialStepBase.CategoryDefinitionId.ProductionMaterials,
				TutorialStepBase.CategoryDefinitionId.Production
			});
			TutorialStepBoostConstructing tutorialStepBoostConstructing = new TutorialStepBoostConstructing(this, TutorialStepBase.TargetDefinitionId.ClayPit);
			TutorialStepBoostProducing tutorialStepBoostProducing = new TutorialStepBoostProducing(this, TutorialStepBase.TargetDefinitionId.ClayPit);
			TutorialStepBuyFromMarket buyIndustrialStep = new TutorialStepBuyFromMarket(this, TutorialStepBase.CategoryDefinitionId.Industrial, new TutorialStepBase.TargetDefinitionId[]
			{
				TutorialStepBase.TargetDefinitionId.All
			});
			TutorialStepUpgradeCastle secondUpgradeCastleStep = new TutorialStepUpgradeCastle(this);
			TutorialStepBuyFromMarket buyFarmStep = new TutorialStepBuyFromMarket(this, TutorialStepBase.TargetDefinitionId.Farm, new TutorialStepBase.CategoryDefinitionId[]
			{
				TutorialStepBase.CategoryDefinitionId.ProductionProducts,
				TutorialStepBase.CategoryDefinitionId.Production
			});
			TutorialStepBuyFromMarket buyCisternStep = new TutorialStepBuyFromMarket(this, TutorialStepBase.TargetDefinitionId.Cistern, new TutorialStepBase.CategoryDefinitionId[]
			{
				TutorialStepBase.CategoryDefinitionId.ProductionProducts,
				TutorialStepBase.CategoryDefinitionId.Production
			});
			TutorialStepBakeBread tutorialStepBakeBread = new TutorialStepBakeBread(this, TutorialStepBase.TargetDefinitionId.Bakery01);
			TutorialStepHighlight tutorialStepHighlight = new TutorialStepHighlight(this, TutorialStepBase.TargetDefinitionId.OrkShop);
			TutorialStepHudButton tutorialStepHudButton = new TutorialStepHudButton(this, ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.NewsHudButton);
			TutorialStepUpgradeBuilding upgradeCabinStep = new TutorialStepUpgradeBuilding(this, TutorialStepBase.TargetDefinitionId.Cabin, TutorialStepBase.TargetDefinitionId.CabinLevel2, 1);
			TutorialStepUpgradeBuilding upgradeFarmStep = new TutorialStepUpgradeBuilding(this, TutorialStepBase.TargetDefinitionId.Farm, TutorialStepBase.TargetDefinitionId.FarmLevel2, 1);
			TutorialStepUpgradeBuilding upgradeCisternStep = new TutorialStepUpgradeBuilding(this, TutorialStepBase.TargetDefinitionId.Cistern, TutorialStepBase.TargetDefinitionId.CisternLevel2, 1);
			TutorialStepBuyFromMarket buyPathStep = new TutorialStepBuyFromMarket(this, TutorialStepBase.CategoryDefinitionId.Decoration, new TutorialStepBase.TargetDefinitionId[]
			{
				TutorialStepBase.TargetDefinitionId.Path
			});
			TutorialStepDestruct destructShroomStep = new TutorialStepDestruct(this, new TutorialStepBase.TargetDefinitionId[]
			{
				TutorialStepBase.TargetDefinitionId.Shroom01
			});
			TutorialStepQuestBook incomeStoryQuestBookStep = new TutorialStepQuestBook(this, new TutorialStepBase.TargetDefinitionId[]
			{
				TutorialStepBase.TargetDefinitionId.Income01Story
			});
			TutorialStepPlayfieldZone tutorialStepPlayfieldZone = new TutorialStepPlayfieldZone(this);
			TutorialStepRefreshBuilding refreshSwampCottageStep = new TutorialStepRefreshBuilding(this, TutorialStepBase.TargetDefinitionId.SwampCottage);
			TutorialStepRefreshBuilding refreshWizardTowerStep = new TutorialStepRefreshBuilding(this, TutorialStepBase.TargetDefinitionId.WizardTower);
			TutorialStepRefreshBuilding refreshGoblinSiteStep = new TutorialStepRefreshBuilding(this, TutorialStepBase.TargetDefinitionId.GoblinMainBuildingBuildingSite01);
			TutorialStepBuyFromMarket buyDecorationsStep = new TutorialStepBuyFromMarket(this, TutorialStepBase.CategoryDefinitionId.Decoration, new TutorialStepBase.TargetDefinitionId[]
			{
				TutorialStepBase.TargetDefinitionId.Hedge,
				TutorialStepBase.TargetDefinitionId.Fence,
				TutorialStepBase.TargetDefinitionId.KeepOffSign,
				TutorialStepBase.TargetDefinitionId.DragonSkeletonPremium,
				TutorialStepBase.TargetDefinitionId.Flowers01
			});
			TutorialStepDestruct destructTreasureBoxesStep = new TutorialStepDestruct(this, new TutorialStepBase.TargetDefinitionId[]
			{
				TutorialStepBase.TargetDefinitionId.BoxTrasure01,
				TutorialStepBase.TargetDefinitionId.BoxTrasure02,
				TutorialStepBase.TargetDefinitionId.BoxTrasure03,
				TutorialStepBase.TargetDefinitionId.BoxTrasure04,
				TutorialStepBase.TargetDefinitionId.BoxTrasure05,
				TutorialStepBase.TargetDefinitionId.BoxTrasure06,
				TutorialStepBase.TargetDefinitionId.BoxTrasure07,
				TutorialStepBase.TargetDefinitionId.BoxTrasure08,
				TutorialStepBase.TargetDefinitionId.BoxTrasure09,
				TutorialStepBase.TargetDefinitionId.BoxTrasure10,
				TutorialStepBase.TargetDefinitionId.BoxTrasure11
			});
			// Dictionary.Add throws on a duplicate key, and configuration is never cleared here.
			// OnRegister must therefore run only once per mediator instance, and each key below
			// must be distinct.
			this.configuration.Add(4452u, new TutorialObserver
			{
				Enable = new Action(firstUpgradeCastleStep.A),
				Disable = new Action(firstUpgradeCastleStep.a)
			});
			this.configuration.Add(7962u, new TutorialObserver
			{
				Enable = new Action(cabinStoryQuestBookStep.A),
				Disable = new Action(cabinStoryQuestBookStep.a)
			});
			this.configuration.Add(4434u, new TutorialObserver
			{
				Enable = new Action(buyCabinStep.A),
				Disable = new Action(buyCabinStep.a)
			});
			// The taxes entry is the only one that wires TaskProgress. The cast makes the
			// Action<uint> bind to the TutorialStepBase overload of A.
			this.configuration.Add(4440u, new TutorialObserver
			{
				Enable = new Action(tutorialStepTaxes.A),
				Disable = new Action(tutorialStepTaxes.a),
				TaskProgress = new Action<uint>(((TutorialStepBase)tutorialStepTaxes).A),
				TileObjectViewStateChanged = new Action<PlayfieldTileObjectViewStateChangedNotification>(tutorialStepTaxes.A)
			});
			this.configuration.Add(6659u, new TutorialObserver
			{
				Enable = new Action(buyBakeryStep.A),
				Disable = new Action(buyBakeryStep.a),
				TileObjectViewStateChanged = new Action<PlayfieldTileObjectViewStateChangedNotification>(buyBakeryStep.A)
			});
			// The only entry with HandleCustomEvent, so custom events reach a step only while the
			// quest keyed 9178 is current.
			this.configuration.Add(9178u, new TutorialObserver
			{
				Enable = new Action(tutorialStepMoveTool.A),
				Disable = new Action(tutorialStepMoveTool.a),
				HandleCustomEvent = new Action<ViewEventAction, string, object[], object>(tutorialStepMoveTool.A)
			});
			this.configuration.Add(4436u, new TutorialObserver
			{
				Enable = new Action(buyClayPitStep.A),
				Disable = new Action(buyClayPitStep.a)
			});
			this.configuration.Add(4447u, new TutorialObserver
			{
				Enable = new Action(tutorialStepBoostConstructing.A),
				Disable = new Action(tutorialStepBoostConstructing.a)
			});
			// This entry's tile-state handler is the step's
			// OnTileObjectViewStateChangeNotification rather than an A overload.
			this.configuration.Add(4445u, new TutorialObserver
			{
				Enable = new Action(tutorialStepBoostProducing.A),
				Disable = new Action(tutorialStepBoostProducing.a),
				TileObjectViewStateChanged = new Action<PlayfieldTileObjectViewStateChangedNotification>(tutorialStepBoostProducing.OnTileObjectViewStateChangeNotification)
			});
			this.configuration.Add(4443u, new TutorialObserver
			{
				Enable = new Action(buyIndustrialStep.A),
				Disable = new Action(buyIndustrialStep.a)
			});
			this.configuration.Add(4461u, new TutorialObserver
			{
				Enable = new Action(secondUpgradeCastleStep.A),
				Disable = new Action(secondUpgradeCastleStep.a)
			});
			this.configuration.Add(6651u, new TutorialObserver
			{
				Enable = new Action(buyFarmStep.A),
				Disable = new Action(buyFarmStep.a)
			});
			this.configuration.Add(6665u, new TutorialObserver
			{
				Enable = new Action(buyCisternStep.A),
				Disable = new Action(buyCisternStep.a)
			});
			this.configuration.Add(7816u, new TutorialObserver
			{
				Enable = new Action(tutorialStepBakeBread.A),
				Disable = new Action(tutorialStepBakeBread.a)
			});
			this.configuration.Add(6653u, new TutorialObserver
			{
				Enable = new Action(tutorialStepHighlight.A),
				Disable = new Action(tutorialStepHighlight.a)
			});
			this.configuration.Add(7957u, new TutorialObserver
			{
				Enable = new Action(tutorialStepHudButton.A),
				Disable = new Action(tutorialStepHudButton.a)
			});
			// One observer serves three upgrade steps. The += calls below append the farm and
			// cistern handlers, so Enable, Disable and tile-state callbacks run in the order
			// cabin, farm, cistern.
			TutorialMediator.TutorialObserver tutorialObserver = new TutorialMediator.TutorialObserver
			{
				Enable = new Action(upgradeCabinStep.A),
				Disable = new Action(upgradeCabinStep.a),
				TileObjectViewStateChanged = new Action<PlayfieldTileObjectViewStateChangedNotification>(upgradeCabinStep.A)
			};
			tutorialObserver.Enable += new Action(upgradeFarmStep.A);
			tutorialObserver.Disable += new Action(upgradeFarmStep.a);
			tutorialObserver.TileObjectViewStateChanged += new Action<PlayfieldTileObjectViewStateChangedNotification>(upgradeFarmStep.A);
			tutorialObserver.Enable += new Action(upgradeCisternStep.A);
			tutorialObserver.Disable += new Action(upgradeCisternStep.a);
			tutorialObserver.TileObjectViewStateChanged += new Action<PlayfieldTileObjectViewStateChangedNotification>(upgradeCisternStep.A);
			this.configuration.Add(4059u, tutorialObserver);
			this.configuration.Add(5193u, new TutorialObserver
			{
				Enable = new Action(buyPathStep.A),
				Disable = new Action(buyPathStep.a)
			});
			this.configuration.Add(5171u, new TutorialObserver
			{
				Enable = new Action(destructShroomStep.A),
				Disable = new Action(destructShroomStep.a),
				TileObjectViewStateChanged = new Action<PlayfieldTileObjectViewStateChangedNotification>(destructShroomStep.A)
			});
			this.configuration.Add(5205u, new TutorialObserver
			{
				Enable = new Action(incomeStoryQuestBookStep.A),
				Disable = new Action(incomeStoryQuestBookStep.a)
			});
			this.configuration.Add(5179u, new TutorialObserver
			{
				Enable = new Action(tutorialStepPlayfieldZone.A),
				Disable = new Action(tutorialStepPlayfieldZone.a)
			});
			this.configuration.Add(5181u, new TutorialObserver
			{
				Enable = new Action(buyDecorationsStep.A),
				Disable = new Action(buyDecorationsStep.a)
			});
			this.configuration.Add(5219u, new TutorialObserver
			{
				Enable = new Action(destructTreasureBoxesStep.A),
				Disable = new Action(destructTreasureBoxesStep.a),
				TileObjectViewStateChanged = new Action<PlayfieldTileObjectViewStateChangedNotification>(destructTreasureBoxesStep.A)
			});
			this.configuration.Add(5405u, new TutorialObserver
			{
				Enable = new Action(refreshSwampCottageStep.A),
				Disable = new Action(refreshSwampCottageStep.a)
			});
			this.configuration.Add(5404u, new TutorialObserver
			{
				Enable = new Action(refreshWizardTowerStep.A),
				Disable = new Action(refreshWizardTowerStep.a)
			});
			this.configuration.Add(5516u, new TutorialObserver
			{
				Enable = new Action(refreshGoblinSiteStep.A),
				Disable = new Action(refreshGoblinSiteStep.a)
			});
			// Runs only after configuration is complete. The marketplace is set up with
			// initializing true, so a quest 6653 whose QuestResult is already true keeps its
			// current behaviour.
			this.RegisterMainBuildingBehaviour();
			this.UpdateMarketPlaceBehaviour(true);
		}
		/// <summary>
		/// Registering on the view already ran OnRegister, which built the steps whose prompts the
		/// tutorial shows; nothing is left to set up for them here.
		/// </summary>
		internal void SetupTutorialPopup()
		{
		}
		private void RegisterMainBuildingBehaviour()
		{
			// If the lookup of 4121 through D().c().C returns null, no behaviour is swapped at
			// all.
			IdleBuildingItem idleBuildingItem = ((ViewProxy)base.Facade).D().c().C(4121u);
			if (null != idleBuildingItem)
			{
				// The unregister notification goes out before the register one, so the item's
				// existing behaviour is dropped before the tutorial composite is attached.
				base.GetView().NotifyObservers(new UnityTileObjectUnregisterBehaviourNotification
				{
					TileObjectItem = idleBuildingItem
				});
				// Mediator and ActorItem are set before Composite is read for the register
				// notification.
				TutorialMainBuildingComposite tutorialMainBuildingComposite = new TutorialMainBuildingComposite();
				tutorialMainBuildingComposite.Mediator = this;
				tutorialMainBuildingComposite.ActorItem = idleBuildingItem;
				base.GetView().NotifyObservers(new UnityTileObjectRegisterBehaviourNotification
				{
					TileObjectItem = idleBuildingItem,
					Composite = tutorialMainBuildingComposite.Composite
				});
			}
		}
		/// <summary>
		/// Chooses the marketplace behaviour from the state of quest 6653. If the quest is missing
		/// or QuestResult is false, the tutorial behaviour is installed. If QuestResult is true and this is not the
		/// first setup, the standard marketplace behaviour is restored. If QuestResult is true during
		/// initialization, nothing changes.
		/// </summary>
		private void UpdateMarketPlaceBehaviour(bool initializing)
		{
			// Reads the quest under 6653, the same key as the highlight entry in configuration,
			// and the building under 5185 that receives the behaviour.
			QuestItem questItem = ((ViewProxy)base.Facade).D().J().C(6653u);
			IdleBuildingItem idleBuildingItem = ((ViewProxy)base.Facade).D().c().C(5185u);
			if (null == questItem || true != questItem.QuestResult)
			{
				base.GetView().NotifyObservers(new UnityTileObjectUnregisterBehaviourNotification
				{
					TileObjectItem = idleBuildingItem
				});
				// Uses the same unregister-then-register sequence as
				// RegisterMainBuildingBehaviour, with the tutorial marketplace behaviour as the
				// replacement.
				TutorialMarketPlaceBehaviour tutorialMarketPlaceBehaviour = new TutorialMarketPlaceBehaviour();
				tutorialMarketPlaceBehaviour.Mediator = this;
				tutorialMarketPlaceBehaviour.ActorItem = idleBuildingItem;
				base.GetView().NotifyObservers(new UnityTileObjectRegisterBehaviourNotification
				{
					TileObjectItem = idleBuildingItem,
					Composite = tutorialMarketPlaceBehaviour.Composite
				});
				// Returning here keeps the standard marketplace branch below from also running.
				return;
			}
			// The questItem.QuestResult test is always true here, because the branch above returned
			// otherwise. What matters is the initializing flag.
			if (!initializing && true == questItem.QuestResult)
			{
				base.GetView().NotifyObservers(new UnityTileObjectUnregisterBehaviourNotification
				{
					TileObjectItem = idleBuildingItem
				});
				// The behaviour type is named with its full namespace, and its Mediator and
				// ActorItem are set exactly as in the tutorial branch.
				CastleLife.Model.Behaviour.UnityMarketPlaceBuildingBehaviour unityMarketPlaceBuildingBehaviour = new CastleLife.Model.Behaviour.UnityMarketPlaceBuildingBehaviour();
				unityMarketPlaceBuildingBehaviour.Mediator = this;
				unityMarketPlaceBuildingBehaviour.ActorItem = idleBuildingItem;
				base.GetView().NotifyObservers(new UnityTileObjectRegisterBehaviourNotification
				{
					TileObjectItem = idleBuildingItem,
					Composite = unityMarketPlaceBuildingBehaviour.Composite
				});
			}
		}
	}
}
