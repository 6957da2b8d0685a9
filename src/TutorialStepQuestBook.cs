/*
 * Points the player to the quest book. A() passes each highlight id and the QuestBookItem section
 * to TutorialConditionBase and switches the QuestBookHudButton state on. a() reverses these calls
 * in the opposite order: the section-array overload of a, then the B overload for each id, and
 * finally the button state off.
 */
namespace CastleLife . View . Tutorial
{
    internal class TutorialStepQuestBook : TutorialStepBase
    {
        /// <summary>
        /// Set once from the params array; an empty array skips both id loops, but the section and
        /// button calls still run.
        /// </summary>
        private TargetDefinitionId [ ] highlightIds ;

        internal TutorialStepQuestBook ( TutorialMediator mediator , params TargetDefinitionId [ ] highlightIds )
            : base ( mediator )
        {
            this.highlightIds = highlightIds ;
        }

        internal override void A ( )
        {
            foreach ( var highlightId in highlightIds )
            {
                ApplicationViewMonoBehaviour.TutorialConditionBase.a ( ( uint ) highlightId ) ;
            }
            ApplicationViewMonoBehaviour.TutorialConditionBase.A ( new [ ]
                                                                       {
                                                                               ApplicationViewMonoBehaviour
                                                                                       .TutorialConditionBase
                                                                                       .UISection.QuestBookItem
                                                                       } ) ;
            SetTutorialConditionUIState ( true , ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.QuestBookHudButton ) ;
        }

        internal override void a ( )
        {
            // Unlike most steps, a() never calls the parameterless TutorialConditionBase.a(); it
            // passes back only the section and ids that A() set.
            ApplicationViewMonoBehaviour.TutorialConditionBase.a ( new [ ]
                                                                       {
                                                                               ApplicationViewMonoBehaviour
                                                                                       .TutorialConditionBase
                                                                                       .UISection.QuestBookItem
                                                                       } ) ;
            foreach ( var highlightId in highlightIds )
            {
                ApplicationViewMonoBehaviour.TutorialConditionBase.B ( ( uint ) highlightId ) ;
            }
            SetTutorialConditionUIState ( false , ApplicationViewMonoBehaviour.TutorialConditionBase.UISection.QuestBookHudButton ) ;
        }
    }
}
