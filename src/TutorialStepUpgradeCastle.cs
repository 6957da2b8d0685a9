/*
 * Marks the first building whose definition family is IdleBuildingMainBuilding and, in A(), passes
 * its definition id X and the InfoPopupUpgradeButton section to TutorialConditionBase. In a() it
 * unmarks that building and calls TutorialConditionBase.a().
 */
using Common.Linq ;

using Life ;
using Life.Model ;
using Life.Model.Data ;

namespace CastleLife . View . Tutorial
{
    internal class TutorialStepUpgradeCastle : TutorialStepBase
    {
        /// <summary>
        /// Found once in A() and kept, so a() unmarks the same building even if the collection has
        /// changed since.
        /// </summary>
        private IdleBuildingItem castle ;

        internal TutorialStepUpgradeCastle ( TutorialMediator mediator )
            : base ( mediator )
        {
        }

        internal override void A ( )
        {
            // FirstOrDefault picks the first match in collection order; with no match, castle is
            // null.
            castle = Enumerable.FirstOrDefault < IdleBuildingItem > ( gameItemCollectionProxy.c ( ) ,
                                                         b => ( ( EntityDefinitionBase ) b.B ( ) ).Family == Family.IdleBuildingMainBuilding ) ;

            AddMarkerIcon ( true , castle ) ;

            ApplicationViewMonoBehaviour.TutorialConditionBase.a ( ( ( EntityDefinitionBase ) castle.B ( ) ).X ) ;

            ApplicationViewMonoBehaviour.TutorialConditionBase.A ( new [ ]
                                                                       {
                                                                               ApplicationViewMonoBehaviour
                                                                                       .TutorialConditionBase
                                                                                       .UISection.InfoPopupUpgradeButton
                                                                       } ) ;
        }

        internal override void a ( )
        {
            AddMarkerIcon ( false , castle ) ;

            ApplicationViewMonoBehaviour.TutorialConditionBase.a ( ) ;
        }
    }
}
