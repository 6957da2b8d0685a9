/*
 * Guides the player to demolish buildings of one or more definitions. A() marks every matching
 * building in Idle, Repairing or Producing state, then passes each definition id and the
 * PromptDestructButton section to TutorialConditionBase. As soon as any building of those
 * definitions reports Destructing, the markers are removed from all of them at once. a() does the
 * same and also calls TutorialConditionBase.a().
 */
using System.Collections.Generic ;

using Common.Linq ;

using Life.Model ;
using Life.Model.Data ;

namespace CastleLife . View . Tutorial
{
    internal class TutorialStepDestruct : TutorialStepBase
    {
        /// <summary>
        /// With an empty array, no buildings are collected and no ids are passed on.
        /// </summary>
        protected readonly TargetDefinitionId [ ] CurrentTileObjectDefinitionIds ;

        internal TutorialStepDestruct ( TutorialMediator mediator , params TargetDefinitionId [ ] targetDefinitionIds )
            : base ( mediator )
        {
            CurrentTileObjectDefinitionIds = targetDefinitionIds ;
        }

        internal override void A ( )
        {
            HighlightTargetBuildings ( ) ;
        }

        internal override void a ( )
        {
            AddMarkerIcon ( false , Enumerable.ToArray < TileObjectItem > ( GetTargetBuildings ( ) ) ) ;
            ApplicationViewMonoBehaviour.TutorialConditionBase.a ( ) ;
        }

        internal void A ( PlayfieldTileObjectViewStateChangedNotification notification )
        {
            // Any listed definition matches, and the state must be Destructing; one demolition is
            // enough to clear the markers from every target building.
            if ( Enumerable.Any < TargetDefinitionId > ( CurrentTileObjectDefinitionIds ,
                                                       definitionId => ( uint ) definitionId
                                                                       == ( ( EntityDefinitionBase ) notification
                                                                                   .TileObjectItem.F ( ) ).X )
                 && notification.TileObjectItem.C ( ) == TileObjectViewState.Destructing )
            {
                var targetBuildings = GetTargetBuildings ( ) ;
                AddMarkerIcon ( false , Enumerable.ToArray < TileObjectItem > ( targetBuildings ) ) ;
            }
        }

        /// <summary>
        /// Builds a new list on each call by querying every definition id, so buildings added since
        /// A() are included. A definition listed twice adds its buildings twice.
        /// </summary>
        private IEnumerable < TileObjectItem > GetTargetBuildings ( )
        {
            var targetBuildings = new List < TileObjectItem >() ;
            foreach ( var definitionIds in CurrentTileObjectDefinitionIds )
            {
                targetBuildings.AddRange ( gameItemCollectionProxy.G ( ).A ( ( uint ) definitionIds , false ) ) ;
            }
            return targetBuildings ;
        }

        private void HighlightTargetBuildings ( )
        {
            // Buildings in other states, for example already Destructing, get no marker.
            var targetBuildings = Enumerable.Where < TileObjectItem > ( GetTargetBuildings ( ) ,
                                                                   c => c.C ( ) == TileObjectViewState.Idle
                                                                        || c.C ( ) == TileObjectViewState.Repairing
                                                                        || c.C ( ) == TileObjectViewState.Producing ) ;

            AddMarkerIcon ( true , Enumerable.ToArray < TileObjectItem > ( targetBuildings ) ) ;

            foreach ( var definitionId in CurrentTileObjectDefinitionIds )
            {
                ApplicationViewMonoBehaviour.TutorialConditionBase.a ( ( uint ) definitionId ) ;
            }
            ApplicationViewMonoBehaviour.TutorialConditionBase.A ( new [ ]
                                                                       {
                                                                               ApplicationViewMonoBehaviour
                                                                                       .TutorialConditionBase
                                                                                       .UISection.PromptDestructButton
                                                                       } ) ;
        }
    }
}
