/*
 * Marks every building of one definition when the step starts and passes the same buildings with
 * false when it ends.
 */
using Common.Linq ;

using Life.Model ;

namespace CastleLife . View . Tutorial
{
    internal class TutorialStepHighlight : TutorialStepBase
    {
        protected readonly TargetDefinitionId CurrentTileObjectDefinitionId ;
        /// <summary>
        /// Snapshot taken in A(); a() reuses it, so buildings created after A() are not unmarked
        /// and a() relies on A() having run first.
        /// </summary>
        private Life.Model.TileObjectItem [ ] tileObjects ;

        internal TutorialStepHighlight ( TutorialMediator mediator , TargetDefinitionId definitionId )
            : base ( mediator )
        {
            CurrentTileObjectDefinitionId = definitionId ;
        }

        internal override void A ( )
        {
            tileObjects = Enumerable.ToArray < TileObjectItem > ( gameItemCollectionProxy.G ( ).A ( ( uint ) CurrentTileObjectDefinitionId , false ) ) ;
            AddMarkerIcon ( true , tileObjects ) ;
        }

        internal override void a ( )
        {
            AddMarkerIcon ( false , tileObjects ) ;
        }
    }
}
