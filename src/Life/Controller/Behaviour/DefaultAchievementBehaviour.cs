/*
 * Builds the behaviour tree that checks an achievement's tasks. An unaccepted quest is restarted.
 * Otherwise each task the quest observes is checked in turn, then the behaviour is removed, and
 * finally the last completed task is notified and flushed.
 */
namespace Life.Controller.Behaviour
{
    using Common.Linq;


    using Common.Tree;

    using Life.Model;

    //
    // Check the tasks of an achievement.
    internal sealed class DefaultAchievementBehaviour : QuestBehaviourBase
    {
        public DefaultAchievementBehaviour()
        {
        }

        public override Composite<QuestBehaviourContext> CreateComposite()
        {
            // The unaccepted check is listed first, so the restart path is tried before any task
            // checking.
            return new PrioritySelector<QuestBehaviourContext>

            (

                new IsUnacceptedCondition(this, new RestartAction(this)),

                new Sequence<QuestBehaviourContext>
                (

                    new DecoratorContinue<QuestBehaviourContext>(new Sequence<QuestBehaviourContext>
                    (

                        // Check the next task in chain...
                        new DynamicMultiplexSequence<QuestBehaviourContext, TaskDefinition>
                        (

                            startup: new CheckTaskSelector(this),

                            activator: delegate(TaskDefinition task, QuestBehaviourContext context)
                            {
                                // Each task is stored on the shared context so that the check
                                // selector, which receives the context, can read it as
                                // context.Task.
                                context.Task = task;

                                return context;
                            },

                            construct: delegate(QuestBehaviourContext context)
                            {
                                // The tasks to multiplex over come from the quest's
                                // QuestObserveTasks.
                                return context.Quest.c().QuestObserveTasks;
                            }

                        ),

                        // Remove the behaviour.
                        new RemoveBehaviourAction(this)

                    )),

                    // Notify the last completed task and flush.
                    new NotifyLastCompletedTaskAndFlushAction(this)

                )

            );
        }
    }
}
