using System;
using System.Collections.Generic;
using Common.Linq;
using Common.Mvc;
using UnityEngine;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.Utility;
using Life.Model;
using Life.Controller;
using Life.Unity.View;

namespace CastleLife.View
{
	/// <summary>
	/// Autobot task job base.
	/// </summary>
	public abstract class AutobotTaskJobBase
	{
		/// <summary>
		/// The task definition.
		/// </summary>
		/// task definition.
		protected TaskDefinition taskDefinition;

		/// <summary>
		/// The quest item.
		/// </summary>
		/// quest item.
		protected QuestItem questItem;

		/// <summary>
		/// The parent mediator.
		/// </summary>
		/// parent mediator.
		protected IUnityModuleMediator parentMediator;

		/// <summary>
		/// Initializes a new instance of the <see cref="CastleLife.View.AutobotTaskJobBase"/> class.
		/// </summary>
		/// <param name="taskDefinition">Task definition.</param>
		/// <param name="questItem">Quest item.</param>
		/// <param name="parentMediator">Parent mediator.</param>
		public AutobotTaskJobBase (TaskDefinition taskDefinition, QuestItem questItem, IUnityModuleMediator parentMediator)
		{
			this.taskDefinition = taskDefinition;
			this.questItem = questItem;
			this.parentMediator = parentMediator;
		}

		/// <summary>
		/// Gets the view model.
		/// </summary>
		/// <returns>The view model.</returns>
		protected UnityViewProxy ViewModel ()
		{
			return this.parentMediator.Facade;
		}
		
		/// <summary>
		/// Gets the model.
		/// </summary>
		/// <returns>The model.</returns>
		protected IModel Model ()
		{
			return ((BaseMediator)this.parentMediator).Mvc.ModelHandler;
		}

		/// <summary>
		/// Gets the view.
		/// </summary>
		/// <returns>The view.</returns>
		protected IView View ()
		{
			return this.parentMediator.GetView ();
		}

		/// <summary>
		/// Gets the controller.
		/// </summary>
		/// <returns>The controller.</returns>
		protected IController Controller ()
		{
			return this.parentMediator.GetController ();
		}
		
		/// <summary>
		/// Runs the job.
		/// </summary>
		public virtual void Run ()
		{

		}

		/// <summary>
		/// Jobs the complete.
		/// </summary>
		/// <returns><c>true</c>, if complete was jobed, <c>false</c> otherwise.</returns>
		public bool JobComplete ()
		{
			// A task counts as done once its definition ID appears in the quest item's completed
			// details; the progress counters are not consulted here.
			return  this.questItem.FinishedTaskIdsList.Contains (this.taskDefinition.Id);
		}

		/// <summary>
		/// Gets the playfield.
		/// </summary>
		/// <returns>The playfield.</returns>
		protected PlayfieldItem GetPlayfield ()
		{
			return Model ().GetProxy<PlayfieldProxy> ().Item;
		}

		/// <summary>
		/// Gets the job count.
		/// </summary>
		/// <returns>The count.</returns>
		protected long GetJobCount ()
		{
			return this.taskDefinition.IsCompleted (((Life.Model.Data.EntityItemBase)this.questItem).Manager, this.GetAchieveCount);
		}

		/// <summary>
		/// Gets the achieve count.
		/// </summary>
		/// <returns>The count.</returns>
		/// <param name="def">Def.</param>
		long GetAchieveCount (TaskDefinition def)
		{
			// Definitions that are not future-checked report long.MinValue so the progress
			// calculation can tell them apart from a real count of zero.
			if (true != def.IsFutureCheck) {
				return long.MinValue;
			}

			// A future-checked task counts progress from the quest's start.
			return this.questItem.QuestTimeStart;
		}

		/// <summary>
		/// Gets the job quantity in taskDefinition.
		/// </summary>
		/// <returns>The job quantity.</returns>
		protected long GetJobQuantity ()
		{
			return this.taskDefinition.MinimumAmount;
		}

		/// <summary>
		/// Tries the get playfield tile.
		/// </summary>
		/// <returns><c>true</c>, if get playfield tile was gotten, <c>false</c> otherwise.</returns>
		/// <param name="mTileObjectDefinition">Tile definition.</param>
		/// <param name="viewTile">View tile.</param>
		protected bool TryGetPlayfieldTile (TileObjectDefinition mTileObjectDefinition, out ViewPlayfieldTile viewTile)
		{
			// Zones are scanned in the order the stage returns them, and X then Z ascending inside
			// each zone; the first tile the definition accepts wins, so placement is deterministic
			// for a given playfield.
			IEnumerable<PlayfieldZoneDefinition> allDefinitions = PlayfieldZoneDefinition.A (this.parentMediator.Facade.ModelProxy);

			viewTile = new ViewPlayfieldTile ();
			// This value is never read; viewTile keeps the default tile when no zone has a free
			// spot.
			ViewPlayfieldTile invidTile = UnityConversionHelper.FloatToTile (0, 0, 0);

			foreach (var zone in allDefinitions) {
				// Bounds are inclusive and truncated to int, so a zone with X from 2.7 to 5.2
				// scans columns 2 through 5.
				for (int dX = (int)zone.Points.X1; dX <= (int)zone.Points.X2; dX ++) {
					for (int dZ = (int)zone.Points.Z1; dZ <= (int)zone.Points.Z2; dZ ++) {
						var tile = new ViewPlayfieldTile (dX, 0, dZ);
						if (mTileObjectDefinition.a (GetPlayfield (), tile.X, tile.Z)) {
							viewTile = tile;
							return true;
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Tries the place offer.
		/// </summary>
		/// <returns><c>true</c>, if place offer was tryed, <c>false</c> otherwise.</returns>
		/// <param name="mTileObjectDefinition">Tile definition.</param>
		protected bool TryPlaceOffer(TileObjectDefinition mTileObjectDefinition)
		{
			var success = false;
			// Only shop offers whose model is this exact definition instance are tried.
			var placeableTileDefs = ViewModel ().Definitions.Offers.GetByFamily (Family.OfferShop).Where (def => def.Offered == mTileObjectDefinition);
			foreach (var offerDef in placeableTileDefs) {
				// success is set inside the callback, so this break only stops the loop if the
				// controller runs the callback before HandleNotification returns.
				if (success) {
					break;
				}

				Controller ().SendNotification (new OfferCreateSingleNotification () {
					Definition = offerDef,
					Callback = newOfferItem =>
					{
						ViewPlayfieldTile viewTile;
						// The tile is searched only after the offer is created, so the placement
						// uses the playfield state at that moment.
						if (newOfferItem.State == OfferState.OK && this.TryGetPlayfieldTile (mTileObjectDefinition, out viewTile)) {
							Controller ().SendNotification (new PlayfieldTileObjectPlaceOfferNotification () {
								OfferItem = newOfferItem,
								PlayfieldItem = this.GetPlayfield (),
								PositionTileX = viewTile.X,
								PositionTileZ = viewTile.Z,
							});
							success = true;
						}
					}
				});
			}

			return success;
		}

		/// <summary>
		/// Tries the upgrade offer.
		/// </summary>
		/// <returns><c>true</c>, if upgrade offer was tryed, <c>false</c> otherwise.</returns>
		/// <param name="mTileObjectDefinition">Tile definition.</param>
		protected bool TryUpgradeOffer(TileObjectDefinition mTileObjectDefinition)
		{
			var success = false;
			// An existing building of this definition is upgraded in place; with none on the field
			// the code falls through to buying and placing a new one.
			TileObjectItem tileObjectItem = mTileObjectDefinition.a (GetPlayfield (), true);

			// update
			if (null != tileObjectItem) {
				// Buildings in any other state, such as under construction, are left untouched and
				// the method returns false.
				if (tileObjectItem.State == TileObjectViewState.Idle 
				    || tileObjectItem.State == TileObjectViewState.Producing 
				    || tileObjectItem.State == TileObjectViewState.WaitForHarvestHalf 
				    || tileObjectItem.State == TileObjectViewState.WaitForHarvestFull
				    ) {
					var updatableTileDefs = ViewModel ().Definitions.Offers.GetByFamily (Family.OfferConstruct).Where (def => def.c ().Contains (tileObjectItem.Definition));
					foreach (var offerDef in updatableTileDefs) {
						if (success) {
							break;
						}

						Controller ().SendNotification (new OfferCreateSingleNotification () {
							Definition = offerDef,
							Callback = newOfferItem =>
							{
								if (newOfferItem.State == OfferState.OK) {
									Controller ().SendNotification (new PlayfieldTileObjectReplaceOfferNotification () {
										OfferItem = newOfferItem,
										PlayfieldItem = this.GetPlayfield (),
										ReplaceTileObjectItem = tileObjectItem
									});
									success = true;
								}
							}
						});
					}
				}
			} else {
				// Same placement path as TryPlaceOffer.
				var placeableTileDefs = ViewModel ().Definitions.Offers.GetByFamily (Family.OfferShop).Where (def => def.Offered == mTileObjectDefinition);
				foreach (var offerDef in placeableTileDefs) {
					if (success) {
						break;
					}

					Controller ().SendNotification (new OfferCreateSingleNotification () {
						Definition = offerDef,
						Callback = newOfferItem =>
						{
							ViewPlayfieldTile viewTile;
							if (newOfferItem.State == OfferState.OK && this.TryGetPlayfieldTile (mTileObjectDefinition, out viewTile)) {
								Controller ().SendNotification (new PlayfieldTileObjectPlaceOfferNotification () {
									OfferItem = newOfferItem,
									PlayfieldItem = this.GetPlayfield (),
									PositionTileX = viewTile.X,
									PositionTileZ = viewTile.Z,
								});
								success = true;
							}
						}
					});
				}
			}

			return success;
		}

		/// <summary>
		/// Tries the harvest offer.
		/// </summary>
		/// <returns><c>true</c>, if harvest offer was tryed, <c>false</c> otherwise.</returns>
		/// <param name="mTileObjectItem">Tile item.</param>
		/// <param name="needExecuteBoost">if set to <c>true</c> need execute boost.</param>
		protected bool TryHarvestOffer(TileObjectItem mTileObjectItem, bool needExecuteBoost)
		{
			// check is harvestable
			if (mTileObjectItem.State == TileObjectViewState.WaitForHarvestHalf || mTileObjectItem.State == TileObjectViewState.WaitForHarvestFull) {
				this.Controller ().SendNotification (new BehaviourFireEventRegisteredNotification () {
					BehaviourActor = mTileObjectItem,
					BehaviourTreeEvent = new ApplyEvent ()
				});

				return true;
			} else {
				var success = false;

				// check if is boosted
				if(needExecuteBoost && mTileObjectItem.State == TileObjectViewState.Producing)
				{
					// search boostable
					var boostableOfferDef = ViewModel().Definitions.Offers.GetByFamily(Family.OfferBoostProduce).FirstOrDefault();

					// create offer
					if(null != boostableOfferDef)
					{
						// The offer is created with a count of 3 boosts.
						Controller().SendNotification(new OfferCreateSingleNotification()
						                                {
							Definition = boostableOfferDef,
							Count = 3,
							Callback = (newOfferItem) =>
							{
								// execute offer
								if(newOfferItem.State == OfferState.OK)
								{
									this.Controller().SendNotification(new OfferExecuteNotification()
									                                     {
										OfferItem = newOfferItem,
										Callback = (isSuccessExecuate, resultRoots) => 
										{
											if(isSuccessExecuate)
											{
												// The state is checked again after the boost, since
												// the boost may not have brought the building to a
												// harvestable state.
												if(mTileObjectItem.State == TileObjectViewState.WaitForHarvestHalf || mTileObjectItem.State == TileObjectViewState.WaitForHarvestFull)
												{
													this.Controller ().SendNotification (new BehaviourFireEventRegisteredNotification () {
														BehaviourActor = mTileObjectItem,
														BehaviourTreeEvent = new ApplyEvent ()
													});
													success = true;
												}
											}
										}
									});
								}
							}
						});
					}
				}

				// This is true only if the offer and execute callbacks ran synchronously;
				// otherwise it returns false even when the harvest fires later.
				return success;
			}
		}

		/// <summary>
		/// Tries the destruct.
		/// </summary>
		/// <returns>The destruct.</returns>
		/// <param name="mTileObjectDefinition">Tile definition.</param>
		protected TileObjectItem TryDestruct(TileObjectDefinition mTileObjectDefinition)
		{
			// Evaluate can return null when nothing matches; the result is then null.
			var destructTargetTileObjects = mTileObjectDefinition.Evaluate (GetPlayfield (), true);

			// cache destructing success
			TileObjectItem destructingTileObjectItem = null;

			if (null != destructTargetTileObjects) {
				var destructableTileObjects = destructTargetTileObjects.Where (tileObject => 
				{
					// Only settled buildings qualify; ones under construction or already being
					// demolished are skipped.
					return TileObjectViewState.Producing == tileObject.State 
					   || TileObjectViewState.WaitForHarvestHalf == tileObject.State 
					   || TileObjectViewState.WaitForHarvestFull == tileObject.State 
					   || TileObjectViewState.Idle    == tileObject.State;
				}).Where (tileObject => tileObject.IsInside (GetPlayfield ()));

				foreach(var tileObjectItem in destructableTileObjects) {
					var offerDefinitions = ViewModel().Definitions.Offers.GetByFamily(Family.OfferDestruct).Where(def => def.c ().Contains (tileObjectItem.Definition));
					
					if(null != destructingTileObjectItem) {
						break;
					}

					foreach(var offerDef in offerDefinitions) {
						if(null != destructingTileObjectItem) {
							break;
						}

						Controller().SendNotification(new OfferCreateSingleNotification()
						{
							Definition = offerDef,
							Callback = (newOfferItem) =>
							{
								if(newOfferItem.State == OfferState.OK) 
								{
									// Demolition is started through the view's behaviour event
									// with the created offer, not through the controller.
									View().NotifyObservers(new UnityTileObjectFireEventNotification()
									                    {
										Item = tileObjectItem,
										BehaviourTreeEvent = new ViewDestructEvent(newOfferItem)
									});
									
									// Returning this item lets callers record it so it is not
									// targeted twice.
									destructingTileObjectItem = tileObjectItem;
								}
							}
						});
					}
				}
			}

			return destructingTileObjectItem;
		}
	}
}
