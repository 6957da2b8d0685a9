/*
 * Runs the fortune wheel that stands in the castle scene: it loads a normal and a zoomed wheel
 * model and watches world clicks for hits on the wheel. On a hit it lazily builds a
 * FortuneWheelBridge around the first DemandCustom demand and refreshes its coins and boost
 * offers. If the coins offer's requirements are met, it saves the camera, tweens to the wheel,
 * swaps to the zoomed model and opens the UI; otherwise it shows a missing-resource alert. UI
 * actions fire offers on the demand item. Each OfferExecutedNotification for one of the bridge's
 * offers grants a random reward, and the offers are rebuilt. Closing the UI tweens the camera
 * back.
 */
namespace CastleLife.View
{
	public sealed class FortuneWheelMediator : global::Life.Unity.Common.Mvc.UnityMediator<global::CastleLife.View.FortuneWheelMediator>
	{
		private string representationAssetName;
		private string representationZoomedAssetName;
		private string uiAssetName;
		/// <summary>
		/// Set when the plain asset finishes loading; the click handler compares raycast hits
		/// against its Transform.
		/// </summary>
		private global::CastleLife.View.TileObjectFortuneWheelBase representation;
		private global::Life.Unity.Model.IDisplayObject representationZoomed;
		private global::Life.Unity.Model.IUnityScene scene;
		private global::Life.Unity.View.UnityUISimpleViewComponent uiComponent;
		/// <summary>
		/// Saved only when the wheel opens, and used by Close, Back and Cancel in OnViewEvent to
		/// tween the camera back.
		/// </summary>
		private global::UnityEngine.Vector3 storedCameraPosition;
		private float storedCameraOrthographicsize;
		/// <summary>
		/// Built lazily by HasBridge and then kept; while no DemandCustom demand exists it stays
		/// null and every HasBridge call tries again.
		/// </summary>
		private global::CastleLife.View.FortuneWheelBridge bridge;
		private global::Life.Model.Family executeOfferFamily;
		private global::Life.Model.Family boostOfferFamily;
		public FortuneWheelMediator(string representationAssetName, string representationZoomedAssetName, string uiAssetName, global::Life.Unity.Model.IUnityScene scene, global::Life.Model.Family executeOfferFamily, global::Life.Model.Family boostOfferFamily, global::Life.Unity.Controller.UnityInputHandler inputHandler)
		{
			this.representationAssetName = representationAssetName;
			this.representationZoomedAssetName = representationZoomedAssetName;
			this.uiAssetName = uiAssetName;
			this.scene = scene;
			this.executeOfferFamily = executeOfferFamily;
			this.boostOfferFamily = boostOfferFamily;
			// Registered once at construction, so OnInputUpdate runs on every input update for the
			// life of the mediator.
			inputHandler.AddOnUpdateCallback(new global::Life.Unity.Controller.UnityInputHandler.UpdateCallback(this.OnInputUpdate));
			// One fixed world position shared by the plain and the zoomed model, so swapping them
			// does not move the wheel.
			this.representationPosition = new global::Common.Math.Vector3F(13.2f, 1.1f, 5f);
		}

		private global::Common.Math.Vector3F representationPosition;
		/// <summary>
		/// A single placeholder set reused by every ShowMissingResourceAlert call.
		/// </summary>
		private global::Life.Model.I18nPlaceholders i18nPlaceholders = new global::Life.Model.I18nPlaceholders();
		public override void RegisterNotificationInterests()
		{
			this.GetView().RegisterMediator(this, new string[]
			{
				global::Life.Model.UserRewardedNotification.ID,
				global::Life.Model.OfferExecutedNotification.ID,
				global::Life.Model.ViewStartedNotification.ID
			});
		}

		public override void HandleNotification(global::Common.Mvc.IViewNotification viewNotification)
		{
			if (viewNotification.GetID().Equals(global::Life.Model.UserRewardedNotification.ID))
			{
				global::Life.Model.UserRewardedNotification userRewardedNotification = viewNotification as global::Life.Model.UserRewardedNotification;
				// HasBridge may create the bridge at this point, so a reward can arrive before the
				// wheel was ever clicked.
				if (this.HasBridge())
				{
					this.bridge.A(userRewardedNotification.Rewarded);
				}
			}
			else
			{
				if (viewNotification.GetID().Equals(global::Life.Model.OfferExecutedNotification.ID))
				{
					global::Life.Model.OfferExecutedNotification offerExecutedNotification = viewNotification as global::Life.Model.OfferExecutedNotification;
					// Both offers must exist, because both are rebuilt below from their own
					// families.
					if (this.HasBridge() && this.bridge.CurrentCoinsOfferItem != null && this.bridge.BoostOfferItem != null)
					{
						// Only executions of the bridge's own offers grant a reward; any other
						// offer execution only refreshes the two offers.
						if (offerExecutedNotification.OfferItem == this.bridge.CurrentCoinsOfferItem || offerExecutedNotification.OfferItem == this.bridge.BoostOfferItem)
						{
							this.GrantRandomReward(this.bridge.CurrentDemandItem);
						}
						// Both offers are rebuilt for the current demand after every offer
						// execution, so their requirement state matches the changed resources.
						this.bridge.A(this.CreateOffer(this.bridge.CurrentCoinsOfferItem.e().Family, this.bridge.CurrentDemandItem, true), this.CreateOffer(this.bridge.BoostOfferItem.e().Family, this.bridge.CurrentDemandItem, true));
					}
					return;
				}
				if (viewNotification.GetID().Equals(global::Life.Model.ViewStartedNotification.ID))
				{
					global::System.Collections.Generic.List<global::UnityEngine.Vector2> hiddenCells = new global::System.Collections.Generic.List<global::UnityEngine.Vector2>();
					hiddenCells.Add(new global::UnityEngine.Vector2(19f, 1f));
					hiddenCells.Add(new global::UnityEngine.Vector2(16f, 2f));
					hiddenCells.Add(new global::UnityEngine.Vector2(17f, 4f));
					// Once the view has started, environment tiles at the three grid cells in
					// hiddenCells are hidden. The cells are compared as float Vector2 values built from
					// the tile's integer coordinates, so only an exact cell match counts.
					using (global::System.Collections.Generic.IEnumerator<global::Life.Model.IdleBuildingItem> enumerator = global::Common.Linq.Enumerable.Where(((global::Life.Model.ViewProxy)this.Facade).D().c(), new global::System.Func<global::Life.Model.IdleBuildingItem, bool>(global::CastleLife.View.FortuneWheelMediator.IsHiddenEnvironmentTile)).GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							global::Life.Model.IdleBuildingItem hiddenTile = enumerator.Current;
							// The tile's integer coordinates become a float Vector2, so only a
							// cell equal to one of the three entries matches, e.g. (19, 1).
							if (hiddenCells.Contains(new global::UnityEngine.Vector2((float)hiddenTile.h(), (float)hiddenTile.i())))
							{
								this.Facade.RepresentationManager.GetDisplayObject(hiddenTile).C().gameObject.SetActive(false);
							}
						}
					}
				}
			}
		}

		public override void OnRegister()
		{
			// Two separate loads, each with its own callback; only the plain model's callback
			// calls Loaded.
			this.Facade.ResourceManager.Unity3dAssetBundleFileLoad<global::UnityEngine.GameObject>(this.representationAssetName, new global::Life.Unity.Model.LoadCallback<global::UnityEngine.GameObject>(this.OnRepresentationLoaded), true);
			this.Facade.ResourceManager.Unity3dAssetBundleFileLoad<global::UnityEngine.GameObject>(this.representationZoomedAssetName, new global::Life.Unity.Model.LoadCallback<global::UnityEngine.GameObject>(this.OnRepresentationZoomedLoaded), true);
		}

		private void OnRepresentationLoaded(global::System.Collections.Generic.Dictionary<string, global::UnityEngine.GameObject> objectDictionary, object[] varArgs)
		{
			// Uses the first object in the loaded dictionary and its TileObjectFortuneWheelBase
			// component.
			this.representation = global::Common.Linq.Enumerable.First<global::System.Collections.Generic.KeyValuePair<string, global::UnityEngine.GameObject>>(objectDictionary).Value.GetComponent<global::CastleLife.View.TileObjectFortuneWheelBase>();
			this.representation.SetCoinAvaible(false);
			this.representation.SetPosition(this.representationPosition);
			this.representation.SetScene(this.scene);
			// The model gets the bridge only if one can be built at load time.
			if (this.HasBridge())
			{
				this.representation.Setup(this.bridge);
			}
			this.Loaded();
		}

		private void OnRepresentationZoomedLoaded(global::System.Collections.Generic.Dictionary<string, global::UnityEngine.GameObject> objectDictionary, object[] varArgs)
		{
			this.representationZoomed = global::Common.Linq.Enumerable.First<global::System.Collections.Generic.KeyValuePair<string, global::UnityEngine.GameObject>>(objectDictionary).Value.GetComponent<global::Life.Unity.Model.IDisplayObject>();
			this.representationZoomed.A(this.representationPosition);
			this.representationZoomed.SetScene(this.scene);
			// Hidden until MoveCamera opens the wheel.
			this.representationZoomed.C().gameObject.SetActive(false);
		}

		/// <summary>
		/// Returns true at once when a bridge is cached. Otherwise it calls CreateBridge and caches
		/// the result, which may be null, so a false result leads to another attempt on the next
		/// call.
		/// </summary>
		private bool HasBridge()
		{
			if (this.bridge != null)
			{
				return true;
			}
			this.bridge = this.CreateBridge();
			return !(this.bridge == null);
		}

		/// <summary>
		/// Takes the first demand item whose definition family is DemandCustom and returns null if
		/// there is none. Otherwise it wraps the demand in a new bridge and gives it a coins offer
		/// and a boost offer built from the configured families.
		/// </summary>
		private global::CastleLife.View.FortuneWheelBridge CreateBridge()
		{
			global::Life.Model.DemandItem demandItem = global::Common.Linq.Enumerable.FirstOrDefault(((global::Life.Model.ViewProxy)this.Facade).D().m(), new global::System.Func<global::Life.Model.DemandItem, bool>(global::CastleLife.View.FortuneWheelMediator.IsBridgeDemand));
			if (demandItem == null)
			{
				return null;
			}
			global::CastleLife.View.FortuneWheelBridge fortuneWheelBridge = new global::CastleLife.View.FortuneWheelBridge(demandItem);
			fortuneWheelBridge.A(this.CreateOffer(this.executeOfferFamily, demandItem, true), this.CreateOffer(this.boostOfferFamily, demandItem, true));
			return fortuneWheelBridge;
		}

		/// <summary>
		/// Takes the first offer definition whose family matches, whose c() list contains the
		/// demand item's definition, and whose A check passes, or skips that check when
		/// haveToFulFillRequirements is false. It then asks the controller to create the offer. The
		/// result is whatever the callback has stored by the time SendNotification returns, so the
		/// method returns null when no definition matches or the callback has not run yet.
		/// </summary>
		private global::Life.Model.OfferItem CreateOffer(global::Life.Model.Family family, global::Life.Model.DemandItem item, bool haveToFulFillRequirements = true)
		{
			global::Life.Model.OfferItem offer = null;
			global::Life.Model.OfferDefinition offerDefinition = global::Common.Linq.Enumerable.FirstOrDefault(((global::Life.Model.ViewProxy)this.Facade).D().Definitions.Offers.Entries, new global::System.Func<global::Life.Model.OfferDefinition, bool>(delegate(global::Life.Model.OfferDefinition d)
			{
				return d.Family == family && global::Common.Linq.Enumerable.Any(d.c(), new global::System.Func<global::Life.Model.RootDefinition, bool>((global::Life.Model.RootDefinition requirementItem) => requirementItem == item.Definition)) && (d.A(((global::Life.Model.ViewProxy)this.Facade).D(), new global::Life.Model.Family[0]) || !haveToFulFillRequirements);
			}));
			if (offerDefinition != null)
			{
				this.GetController().SendNotification(new global::Life.Controller.OfferCreateSingleNotification
				{
					Definition = offerDefinition,
					Owner = null,
					Callback = delegate(global::Life.Model.OfferItem i)
					{
						offer = i;
					}
				});
			}
			return offer;
		}

		private void OnInputUpdate(global::Life.Unity.Controller.UnityInputHandler inputHandler, float deltaTime)
		{
			// Only clicks on the world count; UI clicks are ignored.
			if (inputHandler.ClickTarget == global::Life.Unity.Controller.UnityInputHandler.EventTarget.World)
			{
				UnityEngine.Ray ray = this.Facade.GetCamera().ScreenPointToRay(inputHandler.ClickPosition);
				global::Life.Unity.Common.Collision.UnityRaycastHit unityRaycastHit;
				// The raycast uses the camera's culling mask, and only a hit on the plain wheel
				// model's Transform opens anything.
				if (global::Life.Unity.Common.Collision.UnityCollision.Raycast(ray, out unityRaycastHit, this.Facade.GetCamera().CullingMask) && unityRaycastHit.Transform == this.representation.Transform)
				{
					if (this.HasBridge())
					{
						// Offers are recreated on every click so the requirement check below sees
						// current resources.
						this.bridge.A(this.CreateOffer(this.executeOfferFamily, this.bridge.CurrentDemandItem, true), this.CreateOffer(this.boostOfferFamily, this.bridge.CurrentDemandItem, true));
						if (this.bridge.CurrentCoinsOfferItem != null && this.bridge.CurrentCoinsOfferItem.AreRequirementsMet(((global::Life.Model.ViewProxy)this.Facade).D()))
						{
							this.storedCameraPosition = this.Facade.GetCamera().GetViewTransform().GetPosition();
							this.storedCameraOrthographicsize = this.Facade.GetCamera().GetViewTransform().GetZoom();
							// The camera moves to the wheel's x and y but keeps its own z, and
							// zooms to 3.
							this.MoveCamera(new global::UnityEngine.Vector3(this.representation.Transform.position.x, this.representation.Transform.position.y, this.Facade.GetCamera().GetViewTransform().GetPosition().z), 3f, true);
							return;
						}
						if (this.bridge.CurrentCoinsOfferItem != null)
						{
							this.ShowMissingResourceAlert(this.bridge.CurrentCoinsOfferItem);
							return;
						}
					}
					// Reached when no bridge exists or the bridge has no coins offer. The alert
					// then uses an offer built with haveToFulFillRequirements false, so a
					// definition is found even when its requirements fail.
					global::Life.Model.DemandItem demandItem = global::Common.Linq.Enumerable.FirstOrDefault(((global::Life.Model.ViewProxy)this.Facade).D().m(), new global::System.Func<global::Life.Model.DemandItem, bool>(global::CastleLife.View.FortuneWheelMediator.IsFallbackDemand));
					if (demandItem != null)
					{
						this.ShowMissingResourceAlert(this.CreateOffer(this.executeOfferFamily, demandItem, false));
					}
				}
			}
		}

		/// <summary>
		/// When opening, it swaps the plain model for the zoomed one and sets the zoom at once.
		/// When closing, it hides the UI first. Position and zoom are then tweened over 0.5 s, and
		/// only the end of the position tween calls OnCameraMoved.
		/// </summary>
		private void MoveCamera(global::UnityEngine.Vector3 targetPostion, float orthographicsize, bool openView)
		{
			float tweenDuration = 0.5f;
			if (openView)
			{
				this.representation.Transform.gameObject.SetActive(false);
				this.representationZoomed.C().gameObject.SetActive(true);
				// The zoom is already at the target here, so when opening, the zoom tween that
				// follows runs from that value to itself.
				this.Facade.GetCamera().GetViewTransform().SetZoom(orthographicsize);
			}
			else
			{
				this.HideView();
			}
			global::DG.Tweening.TweenSettingsExtensions.OnComplete(global::DG.Tweening.DOTween.To(() => this.Facade.GetCamera().GetViewTransform().GetPosition(), delegate(global::UnityEngine.Vector3 x)
			{
				this.Facade.GetCamera().GetViewTransform().SetPosition(x);
			}, targetPostion, tweenDuration), delegate
			{
				this.OnCameraMoved(openView);
			});
			global::DG.Tweening.DOTween.To(() => this.Facade.GetCamera().GetViewTransform().GetZoom(), delegate(float x)
			{
				this.Facade.GetCamera().GetViewTransform().SetZoom(x);
			}, orthographicsize, tweenDuration);
		}

		/// <summary>
		/// After opening, it shows the UI. After closing, it restores the plain model, hides the
		/// zoomed one and resets the camera distance offset to the camera's MinZoom and MaxZoom.
		/// </summary>
		private void OnCameraMoved(bool productionContainerOpened)
		{
			if (productionContainerOpened)
			{
				this.ShowView();
				return;
			}
			this.representation.Transform.gameObject.SetActive(true);
			this.representationZoomed.C().gameObject.SetActive(false);
			this.Facade.GetCamera().SetCameraDistanceOffset(this.Facade.GetCamera().MinZoom, this.Facade.GetCamera().MaxZoom);
		}

		private void ShowMissingResourceAlert(global::Life.Model.OfferItem offer)
		{
			// Resource id 100 gives the localized name. RequiresPrimaryResource matches the same
			// id, so the amount shown below is the minimum of the requirement that observes that
			// resource.
			string resourceItem = ((global::Life.Model.RootDefinition)((global::Life.Model.ViewProxy)this.Facade).c().Resources.A(100u)).LocalizationTag;
			this.i18nPlaceholders.Set(global::za.bhw.Hm(), ((global::Life.Model.ViewProxy)this.Facade).d().GetValue(resourceItem));
			this.i18nPlaceholders.Set(global::za.bhw.HN(), global::Common.Linq.Enumerable.FirstOrDefault(offer.e().RequirementsList, new global::System.Func<global::Life.Model.RequirementDefinition, bool>(global::CastleLife.View.FortuneWheelMediator.RequiresPrimaryResource)).MinimumAmount);
			this.GetView().NotifyObservers(new global::Life.Unity.View.UnityOpenPromptNotification(new global::Life.Unity.View.UnityPromptGenericAlertViewComponent(this, this.Facade, global::za.bhw.Hn(), ((global::Life.Model.ViewProxy)this.Facade).d().Format(global::za.bhw.HO(), this.i18nPlaceholders), global::za.bhw.Ho(), global::za.bhw.HP(), global::za.bhw.Ga()), this, null));
		}

		/// <summary>
		/// The first call builds the UI component with OnViewEvent as its callback and the bridge
		/// as custom data, then loads its resources. Later calls send an update for the coins offer
		/// and reactivate the existing component.
		/// </summary>
		private void ShowView()
		{
			if (this.uiComponent == null)
			{
				this.uiComponent = new global::Life.Unity.View.UnityUISimpleViewComponent(this.Facade, this.uiAssetName, new global::Life.Unity.View.UnityUISimpleViewComponent.Settings
				{
					Callback = new global::System.Action<object, global::Life.Unity.Model.ViewEventArguments>(this.OnViewEvent)
				});
				this.uiComponent.SetCustomData(new global::Life.Unity.Model.ViewCustomDataSet
				{
					{
						global::za.bhw.Hp(),
						this.bridge
					}
				});
				this.uiComponent.InitializeResources();
				return;
			}
			this.GetController().SendNotification(new global::Life.Controller.OfferUpdateSingleNotification
			{
				OfferItem = this.bridge.CurrentCoinsOfferItem
			});
			this.uiComponent.SetActive(true);
		}

		private void HideView()
		{
			if (this.uiComponent != null)
			{
				this.uiComponent.SetActive(false);
			}
		}

		private void OnViewEvent(object sender, global::Life.Unity.Model.ViewEventArguments args)
		{
			// Every UI action is ignored while the bridge reports AnimationRunning.
			if (!this.bridge.AnimationRunning)
			{
				switch (args.Action)
				{
				case global::Life.Unity.Model.ViewEventAction.Close:
				case global::Life.Unity.Model.ViewEventAction.Back:
				case global::Life.Unity.Model.ViewEventAction.Cancel:
					this.MoveCamera(this.storedCameraPosition, this.storedCameraOrthographicsize, false);
					break;
				case global::Life.Unity.Model.ViewEventAction.Apply:
					this.ExecuteOffer(this.bridge.CurrentCoinsOfferItem);
					break;
				case global::Life.Unity.Model.ViewEventAction.Boost:
					// The boost offer runs only when its state is OfferState.OK. Otherwise a
					// charge-deficiencies prompt opens, with the boost offer passed along as an
					// argument.
					if (this.bridge.BoostOfferItem.B() == global::Life.Model.OfferState.OK)
					{
						this.bridge.b();
						this.ExecuteOffer(this.bridge.BoostOfferItem);
					}
					else
					{
						this.GetView().NotifyObservers(new global::Life.Unity.View.UnityOpenPromptNotification(new global::Life.Unity.View.UnityPromptChargeDeficienciesViewComponent(this, this.Facade, global::za.bhw.HQ(), global::za.bhw.Hq(), this.bridge.BoostOfferItem, null), null, new object[]
						{
							this.bridge.BoostOfferItem
						}));
					}
					break;
				default:
					break;
				}
			}
		}

		/// <summary>
		/// Collects the reward items whose RewardSourceItemId equals the demand's an value and does
		/// nothing when there are none. Otherwise it picks one at random, books its GainedAmount
		/// for its gain definition, and passes the same amount and definition to the bridge.
		/// </summary>
		private void GrantRandomReward(global::Life.Model.DemandItem demandItem)
		{
			global::System.Collections.Generic.List<global::Life.Model.RewardItem> rewardCandidates = global::Common.Linq.Enumerable.ToList<global::Life.Model.RewardItem>(global::Common.Linq.Enumerable.Where(demandItem.Manager.d(), new global::System.Func<global::Life.Model.RewardItem, bool>(delegate(global::Life.Model.RewardItem r)
			{
				return r.RewardSourceItemId == demandItem.an;
			})));
			if (rewardCandidates.Count > 0)
			{
				int rewardIndex = global::Common.Utility.RandomHelper.Between(0, rewardCandidates.Count - 1);
				this.GetController().SendNotification(new global::Life.Controller.PlayerBookNotification
				{
					Amount = rewardCandidates[rewardIndex].GainedAmount,
					DefinitionId = rewardCandidates[rewardIndex].Definition.GainDefinition.X
				});
				this.bridge.A(new global::System.Collections.Generic.List<global::Life.Model.RewardDefinition.RewardStruct>
				{
					new global::Life.Model.RewardDefinition.RewardStruct
					{
						TotalAmount = rewardCandidates[rewardIndex].GainedAmount,
						Definition = rewardCandidates[rewardIndex].Definition.GainDefinition
					}
				});
			}
		}

		/// <summary>
		/// Offers are not executed directly: an ExecuteEvent is fired on the current demand item's
		/// behaviour, and the resulting OfferExecutedNotification drives the reward path in
		/// HandleNotification.
		/// </summary>
		private void ExecuteOffer(global::Life.Model.OfferItem offer)
		{
			this.GetController().SendNotification(new global::Life.Controller.BehaviourFireEventRegisteredNotification
			{
				BehaviourActor = this.bridge.CurrentDemandItem,
				BehaviourTreeEvent = new global::Life.Model.ExecuteEvent
				{
					Item = offer
				}
			});
		}

		private static bool IsHiddenEnvironmentTile(global::Life.Model.IdleBuildingItem idleBuildingItem)
		{
			// A tile qualifies when it is a default environment tile, its h() value is 11–29, its
			// i() value is 1–9, and its asset name contains the given text. All three cells in
			// hiddenCells fall inside these ranges.
			return idleBuildingItem.B().Family == global::Life.Model.Family.IdleBuildingEnvironmentDefault && idleBuildingItem.h() > 10 && idleBuildingItem.h() < 30 && idleBuildingItem.i() > 0 && idleBuildingItem.i() < 10 && idleBuildingItem.B().Asset.Contains(global::za.bhw.HR());
		}

		private static bool IsBridgeDemand(global::Life.Model.DemandItem demandItem)
		{
			return demandItem.Definition.Family == global::Life.Model.Family.DemandCustom;
		}

		private static bool IsFallbackDemand(global::Life.Model.DemandItem demandItem)
		{
			return demandItem.Definition.Family == global::Life.Model.Family.DemandCustom;
		}

		private static bool RequiresPrimaryResource(global::Life.Model.RequirementDefinition req)
		{
			// True when the requirement observes any definition whose X is 100, the same resource
			// id that ShowMissingResourceAlert names.
			return global::Common.Linq.Enumerable.Any(req.ObserveDefinitions, new global::System.Func<global::Life.Model.RootDefinition, bool>((global::Life.Model.RootDefinition item) => item.X == 100u));
		}
	}
}
