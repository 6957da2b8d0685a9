/*
 * Toggles one UI section through SetTutorialConditionUIState: on in A(), off in a().
 */
namespace CastleLife . View . Tutorial
{
    internal class TutorialStepHudButton : TutorialStepBase
    {
        /// <summary>
        /// Fixed at construction; the same section is used for both calls.
        /// </summary>
        private ApplicationViewMonoBehaviour.TutorialConditionBase.UISection section ;

        internal TutorialStepHudButton ( TutorialMediator mediator , ApplicationViewMonoBehaviour.TutorialConditionBase.UISection section )
            : base ( mediator )
        {
            this.section = section ;
        }

        internal override void A ( )
        {
            SetTutorialConditionUIState ( true , section ) ;
        }

        internal override void a ( )
        {
            SetTutorialConditionUIState ( false , section ) ;
        }
    }
}
