/*
 * Guides the player to upgrade buildings of one definition into another and counts down the
 * upgrades still needed. The constructor subtracts the number of buildings that already have the
 * target definition from the requested count. A() therefore acts only while count is above zero.
 * The view-state handler keeps markers on current buildings in step with their state and
 * decrements count when a target-definition building enters Constructing. At zero it calls
 * TutorialConditionBase.a() and removes the markers from all current buildings.
 */
using Common.Linq ;

using Life ;
using Life.Model ;
using Life.Model.Data ;

namespace CastleLife.View.Tutorial
{
    internal sealed class TutorialStepUpgradeBuilding : TutorialStepBase
    {
        /// <summary>
        /// Upgrades still required; it can start at or below zero, and then the step does nothing.
        /// </summary>
        private int count ;

        private readonly TargetDefinitionId currentTileObjectDefinitionId ;

        private readonly TargetDefinitionId targetTileObjectDefinitionId ;

        internal TutorialStepUpgradeBuilding ( TutorialMediator mediator , TargetDefinitionId currentTileTandefinitionId ,
                                               TargetDefinitionId targetTileObjectDefinitionId , int count = 1 )

            : base ( mediator )
        {
            this.count = count ;
            currentTileObjectDefinitionId = currentTileTandefinitionId ;
            this.targetTileObjectDefinitionId = targetTileObjectDefinitionId ;
            // Example: count 2 with one target building already present leaves count 1, so one
            // more upgrade finishes the step.
            this.count -= gameItemCollectionProxy.G ( ).A ( ( uint ) this.targetTileObjectDefinitionId , false ).Count ;
        }

        internal override void A ( )
        {
            // After marking eligible buildings, A() passes the current definition id and the
            // InfoPopupUpgradeButton section to TutorialConditionBase.
            if ( 0 < count )
            {
                HighlightCurrentBuildings ( ) ;
                ApplicationViewMonoBehaviour.TutorialConditionBase.a ( ( uint ) currentTileObjectDefinitionId ) ;

                ApplicationViewMonoBehaviour.TutorialConditionBase.A ( new [ ]
                                                                           {
                                                                                   ApplicationViewMonoBehaviour
                                                                                           .TutorialConditionBase
                                                                                           .UISection.InfoPopupUpgradeButton
                                                                           } ) ;
            }
        }

        /// <summary>
        /// Nothing to undo here; the markers are cleared in the view-state handler when count
        /// reaches zero.
        /// </summary>
        internal override void a ( )
        {
        }

        internal void A ( PlayfieldTileObjectViewStateChangedNotification notification )
        {
            if ( 0 < count )
            {
                if ( ( ( EntityDefinitionBase ) notification.TileObjectItem.F ( ) ).X == ( uint ) currentTileObjectDefinitionId )
                {
                    // Producing and waiting-for-harvest buildings keep a marker; any other state
                    // of a current building passes false.
                    if ( notification.TileObjectItem.C ( ) == TileObjectViewState.Producing
                         || notification.TileObjectItem.C ( ) == TileObjectViewState.WaitForHarvestHalf
                         || notification.TileObjectItem.C ( ) == TileObjectViewState.WaitForHarvestFull )
                    {
                        AddMarkerIcon ( true , notification.TileObjectItem ) ;
                    }
                    else
                    {
                        AddMarkerIcon ( false , notification.TileObjectItem ) ;
                    }
                }
                else if ( ( ( EntityDefinitionBase ) notification.TileObjectItem.F ( ) ).X
                          == ( uint ) targetTileObjectDefinitionId
                          && notification.TileObjectItem.C ( ) == TileObjectViewState.Constructing )
                {
                    // Each Constructing notification for a target-definition building counts as
                    // one upgrade.
                    count-- ;
                }

                // Tested with == so it fires on the notification that brings count from 1 to 0;
                // after that, the outer 0 < count test blocks further work.
                if ( count == 0 )
                {
                    ApplicationViewMonoBehaviour.TutorialConditionBase.a ( ) ;
                    ClearCurrentBuildings ( ) ;
                }
            }
        }

        private void HighlightCurrentBuildings ( )
        {
            // Idle buildings are marked here, but the view-state handler keeps markers only for
            // Producing and WaitForHarvest states.
            var targetBuildings = Enumerable.Where < TileObjectItem > ( gameItemCollectionProxy.G ( ).A ( ( uint ) currentTileObjectDefinitionId , false ) ,
                                                                   c => c.C ( ) == TileObjectViewState.Producing
                                                                        || c.C ( ) == TileObjectViewState.Idle
                                                                        || c.C ( ) == TileObjectViewState.WaitForHarvestHalf
                                                                        || c.C ( ) == TileObjectViewState.WaitForHarvestFull ) ;

            AddMarkerIcon ( true , Enumerable.ToArray < TileObjectItem > ( targetBuildings ) ) ;
        }

        private void ClearCurrentBuildings ( )
        {
            var targetBuildings = Enumerable.ToArray < TileObjectItem > ( gameItemCollectionProxy.G ( ).A ( ( uint ) currentTileObjectDefinitionId , false ) ) ;
            AddMarkerIcon ( false , targetBuildings ) ;
        }
    }
}
