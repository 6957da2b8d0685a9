/*
 * Extends the market-buying step with a second phase driven by two task ids of quest questId.
 * Until ConstructCabin is finished it runs the shop highlighting of TutorialStepBuyFromMarket.
 * After that it marks buildings of the offered definition that wait for harvest, until CollectSC
 * is finished. doneCollectSC is read from the finished task list in A(), set by A(uint) when a
 * task completes, and gates marker updates in the view-state handler. When ConstructCabin
 * completes, A(uint) clears the shop highlight and may send a BoostEvent to one producing building
 * before marking harvest targets.
 */
using System ;

using Common.Linq ;
using Common.Mvc ;

using Life ;
using Life.Controller ;
using Life.Model ;
using Life.Model.Data ;

namespace CastleLife.View.Tutorial
{
    internal class TutorialStepTaxes : TutorialStepBuyFromMarket
    {
        /// <summary>
        /// Task ids matched against the uint entries of FinishedTaskIdsList and against the taskId
        /// passed to A(uint).
        /// </summary>
        private enum Tasks : uint
        {
            CollectSC = 4441u ,
            ConstructCabin = 4605u
        }

        /// <summary>
        /// False until CollectSC is seen as finished; while false, buildings ready for harvest keep
        /// getting marker updates.
        /// </summary>
        private bool doneCollectSC ;

        private readonly uint questId = 4440u ;

        internal TutorialStepTaxes ( TutorialMediator mediator , CategoryDefinitionId categoryDefinitionId ,
                                     TargetDefinitionId targetDefinitionId )
            : base ( mediator , categoryDefinitionId , targetDefinitionId )
        {
        }

        internal override void A ( )
        {
            // Read again on every A() call, so a step entered after CollectSC was already finished
            // marks nothing.
            doneCollectSC = gameItemCollectionProxy.J ( ).C ( questId ).FinishedTaskIdsList.Contains ( ( uint ) Tasks.CollectSC ) ;
            
           // we are in the middle - this taxe step must be repeatable
            if ( ! gameItemCollectionProxy.J ( ).C ( questId ).FinishedTaskIdsList.Contains ( ( uint ) Tasks.ConstructCabin ) )
            {
                // ConstructCabin is not finished yet, so the shop highlighting from the base class
                // runs.
                base.A ( ) ;
            }
            else if ( ! doneCollectSC )
            {
                // Cabin built but not harvested: skip the shop and mark buildings waiting for
                // harvest. If both tasks are finished, A() does nothing.
                HighlightHarvestTargets ( ) ;
            }
        }

        /// <summary>
        /// Left empty so the shop highlight is not cleared here; A(uint) calls base.a() instead
        /// when ConstructCabin completes.
        /// </summary>
        internal override void a ( )
        {
        }

        internal override void A ( uint taskId )
        {
            if ( taskId == ( uint ) Tasks.ConstructCabin )
            {
                // Runs the base HideShopHighlight, ending the shop phase started by base.A().
                base.a ( ) ;

                if ( ! doneCollectSC )
                {
                    var targets = gameItemCollectionProxy.k ( ).A ( ( uint ) CurrentOfferedDefinitionId , false ) ;
                    // Only the first producing building of CurrentOfferedDefinitionId gets the
                    // BoostEvent; when none is producing, no notification is sent.
                    var harvestCabin = Enumerable.FirstOrDefault < HarvestBuildingItem > ( targets , IsProducing ) ;

                    if ( null != harvestCabin )
                    {
                        ( ( CustomMediator < TutorialMediator > ) ParentMediator ).GetController().SendNotification (
                                               new BehaviourFireEventRegisteredNotification
                                                   {
                                                           BehaviourTreeEvent = new BoostEvent ( ) ,
                                                           BehaviourActor = harvestCabin
                                                   } ) ;
                    }

                    HighlightHarvestTargets ( ) ;
                }
            }
            else if ( taskId == ( uint ) Tasks.CollectSC )
            {
                // Set before clearing, so later view-state notifications no longer add markers.
                doneCollectSC = true ;
                ClearHarvestTargets ( ) ;
            }
        }

        internal void A ( PlayfieldTileObjectViewStateChangedNotification notification )
        {
            if ( ! doneCollectSC )
            {
                // A marker is added only for buildings of CurrentOfferedDefinitionId that reach a
                // WaitForHarvest state; other states leave existing markers as they are.
                if ( ( ( EntityDefinitionBase ) notification.TileObjectItem.F ( ) ).X == ( uint ) CurrentOfferedDefinitionId )
                {
                    if ( notification.TileObjectItem.C ( ) == TileObjectViewState.WaitForHarvestFull
                         || notification.TileObjectItem.C ( ) == TileObjectViewState.WaitForHarvestHalf )
                    {
                        AddMarkerIcon ( true , notification.TileObjectItem ) ;
                    }
                }
            }
        }

        private void HighlightHarvestTargets ( )
        {
            var targets = gameItemCollectionProxy.k ( ).A ( ( uint ) CurrentOfferedDefinitionId , false ) ;
            var harvestTargets = Enumerable.ToArray < HarvestBuildingItem > (
                    Enumerable.Where < HarvestBuildingItem > ( targets , IsWaitingForHarvest ) ) ;
            AddMarkerIcon ( true , ( TileObjectItem [ ] ) harvestTargets ) ;
        }

        private void ClearHarvestTargets ( )
        {
            var targets = Enumerable.ToArray < HarvestBuildingItem > ( gameItemCollectionProxy.k ( ).A ( ( uint ) CurrentOfferedDefinitionId , false ) ) ;
            AddMarkerIcon ( false , ( TileObjectItem [ ] ) targets ) ;
        }

        private static bool IsProducing ( HarvestBuildingItem c )
        {
            return c.State == TileObjectViewState.Producing ;
        }

        private static bool IsWaitingForHarvest ( HarvestBuildingItem c )
        {
            return c.State == TileObjectViewState.WaitForHarvestHalf
                   || c.State == TileObjectViewState.WaitForHarvestFull ;
        }
    }
}
