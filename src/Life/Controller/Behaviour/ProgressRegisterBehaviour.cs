using System.Linq;
using Life.Model;
using Common.Tree;
using Common.Mvc;

namespace Life.Controller.Behaviour
{
    //
    // Login workflow.
    public sealed class ProgressRegisterBehaviour : ProgressBehaviourBase
    {
        //
        // Root node of the behaviour sequence.
        // The root node is always a PrioritySelector that returns the highest priority of a selected action.
        public override Composite<ProgressBehaviourContext> A()
        {
            Composite<ProgressBehaviourContext>[] status = new Composite<ProgressBehaviourContext>[]
            {

                new IsInitializeEventCondition(new PromptAction(ProgressPrompt.DisconnectCloud)),
                
                new IsLogoutEventCondition(new Sequence<ProgressBehaviourContext>
                (

                    // Disconnect the expected identifier from the system.
                    new ReplaceExpectedIdentifierAction(reset: true),

                    // Logout from the progress behaviour actor.
                    new LogoutAction(),

                    // Reset the local progress.
                    new ProgressResetAction(ProgressSource.Local),

                    // Exit the game.
                    new PromptAction(ProgressPrompt.ExitGame)

                )),

                new HasExpectedIdentifierChoice
                (

                    new Switch<ProgressBehaviourContext, bool?>
                    (

                        delegate(ProgressBehaviourContext context)
                        {
                            // Tri-state outcome of the cloud fetch compare: true shows a source
                            // choice, false saves directly, null means not fetched yet, so the
                            // fetch runs first.
                            return context.BehaviourActor.IsAvailableCloudStorage;
                        },

                        new SwitchArgument<ProgressBehaviourContext, bool?>(true, new PrioritySelector<ProgressBehaviourContext>
                        (

                            new IsRemoveEventCondition(new Sequence<ProgressBehaviourContext>
                            (
                                // Set the current identifier as the expected identifier.
                                new ReplaceExpectedIdentifierAction(reset: false),

                                // Reset the local progress.
                                new ProgressResetAction(ProgressSource.Local),

                                // Exit the game instance.
                                new PromptAction(ProgressPrompt.ExitGame)

                            )),

                            new IsApplyEventCondition(new Sequence<ProgressBehaviourContext>
                            (
                                // Set the current identifier as the expected identifier.
                                new ReplaceExpectedIdentifierAction(reset: false),

                                // Save the progress.
                                new ProgressSaveAction()

                            )),

                            new IsCancelEventCondition(new LogoutAction()),

                            new PromptAction(ProgressPrompt.ProgressRegisterSource)
                        )),

                        new SwitchArgument<ProgressBehaviourContext, bool?>(false, new Sequence<ProgressBehaviourContext>
                        (
                            // Set the current identifier as the expected identifier.
                            new ReplaceExpectedIdentifierAction(reset: false),

                            // Save the progress.
                            new ProgressSaveAction()

                        )),

                        new SwitchArgument<ProgressBehaviourContext, bool?>(null, new ProgressFetchCompareAction())

                    ),

                    new PrioritySelector<ProgressBehaviourContext>
                    (

                        new IsApplyEventCondition(new Sequence<ProgressBehaviourContext>
                        (
                            // Set the current identifier as the expected identifier.
                            new ReplaceExpectedIdentifierAction(reset: false),

                            // Reset the local progress.
                            new ProgressResetAction(ProgressSource.Local),

                            // Exit the game.
                            new PromptAction(ProgressPrompt.ExitGame)

                        )),

                        new IsCancelEventCondition(new LogoutAction()),

                        new PromptAction(ProgressPrompt.ProgressReset)

                    )

                )

            };

            // Nothing in the status list runs until the actor reports being logged in; every other
            // case goes through login.
            return new IsLoggedInChoice
            (

                // If Logged into a game client, handle user related action.
                match: new PrioritySelector<ProgressBehaviourContext>(status),

                // Otherwise, login to the game client.
                mismatch: new PrioritySelector<ProgressBehaviourContext>
                (

                    // Login to the game client.
                    new IsInitializeEventCondition(new LoginAction(silent: false)),

                    // Show the login failed hint.
                    new PromptAction(ProgressPrompt.LoginFailedHint)
                )
            );
        }
    }
}
