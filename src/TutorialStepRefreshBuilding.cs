/*
 * Sends again the current view state of every Producing or Idle building of one definition, as a
 * PlayfieldTileObjectSetViewStateNotification through the mediator's controller. The step keeps no
 * state between calls, and a() does nothing.
 */
using Common.Linq ;
using Common.Mvc ;

using Life ;
using Life.Controller ;
using Life.Model ;

namespace CastleLife . View . Tutorial
{
    internal sealed class TutorialStepRefreshBuilding : TutorialStepBase
    {
        private readonly TargetDefinitionId currentTileObjectDefinitionId ;

        internal TutorialStepRefreshBuilding ( TutorialMediator mediator , TargetDefinitionId definitionId )
            : base ( mediator )
        {
            currentTileObjectDefinitionId = definitionId ;
        }

        internal override void A ( )
        {
            // ToArray fixes the set of buildings before any notification is sent, so state changes
            // caused by sending cannot change which buildings are visited.
            var targetBuildings = Enumerable.ToArray < TileObjectItem > (
                    Enumerable.Where < TileObjectItem > ( gameItemCollectionProxy.G ( ).A ( ( uint ) currentTileObjectDefinitionId , false ) ,
                                                      b => b.C ( ) == TileObjectViewState.Producing
                                                           || b.C ( ) == TileObjectViewState.Idle ) ) ;
            // Each notification carries the building's own state, read again for each building.
            foreach ( var targetbuilding in targetBuildings )
            {
                ( ( CustomMediator < TutorialMediator > ) ParentMediator ).GetController().SendNotification (
                                       new PlayfieldTileObjectSetViewStateNotification
                                           {
                                                   TileObjectItem = targetbuilding , ViewState = targetbuilding.C ( )
                                           } ) ;
            }
        }

        internal override void a ( )
        {
        }
    }
}
