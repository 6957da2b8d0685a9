namespace Life.Controller.Behaviour
{
    using Common.Tree;

    using Life.Model;

    //
    // Default behaviour of a story quest: start it once available, check its tasks while it runs,
    // then reward it by its result. A quest that awaits confirmation is offered (Unaccepted) until
    // the player applies, and yields its result (Yield) until the player applies again.
    internal class DefaultStoryBehaviour : QuestBehaviourBase
    {
        public override Composite<QuestBehaviourContext> CreateComposite()
        {
            var start = new Sequence<QuestBehaviourContext>
            (
                new RestartAction(this),
                new FirstStartRewardAction(this),
                new SetViewStateDecoratorContinue(this, QuestViewState.Running)
            );
            var finish = new Sequence<QuestBehaviourContext>
            (
                new StopAction(this),
                new IsSuccessChoice(this, new SuccessRewardAction(this), new FailureRewardAction(this)),
                new SetViewStateDecoratorContinue(this, QuestViewState.Completed),
                new RemoveBehaviourAction(this)
            );

            return new PrioritySelector<QuestBehaviourContext>
            (
                new IsUnacceptedCondition(this, new IsAvailableCondition(this, new IsAwaitingConfirmationChoice(this,
                    new PrioritySelector<QuestBehaviourContext>
                    (
                        new IsApplyEventCondition(this, start),
                        new SetViewStateDecoratorContinue(this, QuestViewState.Unaccepted)
                    ),
                    start))),

                new IsWaitingCondition(this, new SetViewStateDecoratorContinue(this, QuestViewState.Waiting)),

                // A running quest fails on timeout, or succeeds once every task passed its check.
                new IsRunningCondition(this, new IsTimeoutChoice(this,
                    new SetResultAction(this, false),
                    new Sequence<QuestBehaviourContext>
                    (
                        new DynamicMultiplexSequence<QuestBehaviourContext, TaskDefinition>
                        (
                            // A task whose offer was bought (QuestModule's QuestTaskFinishEvent) is finished as
                            // a completed one, then rewarded and announced.
                            startup: new Sequence<QuestBehaviourContext>
                            (
                                new PrioritySelector<QuestBehaviourContext>
                                (
                                    new IsQuestTaskFinishEventCondition(this, new StopTaskAction(this)),
                                    new TreeAction<QuestBehaviourContext>(context => { })
                                ),
                                new CheckTaskAndNotifyDecorator(this)
                            ),
                            activator: delegate(TaskDefinition task, QuestBehaviourContext context)
                            {
                                context.Task = task;
                                return context;
                            },
                            construct: context => context.Quest.c().QuestObserveTasks
                        ),
                        new SetResultAction(this, true)
                    ))),

                new IsUncompletedCondition(this, new IsAwaitingConfirmationChoice(this,
                    new PrioritySelector<QuestBehaviourContext>
                    (
                        new IsApplyEventCondition(this, finish),
                        new SetViewStateDecoratorContinue(this, QuestViewState.Yield)
                    ),
                    finish))
            );
        }
    }
}
