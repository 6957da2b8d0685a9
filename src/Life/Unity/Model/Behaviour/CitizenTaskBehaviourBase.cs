using System.Linq;
using Common.Tree;
using Life.Model;
using Life.Unity.View;

namespace Life.Unity.Model.Behaviour
{
    /// <summary>
    /// Citizen task behaviour base: the tree that times the creation of citizen tasks.
    /// </summary>
    public abstract class CitizenTaskBehaviourBase
    {
        /// <summary>
        /// Gets the citizen task mediator.
        /// </summary>
        public UnityCitizenTaskMediator Mediator { get; private set; }

        /// <summary>
        /// Gets the tree, built by Init.
        /// </summary>
        public Composite<object> Root { get; private set; }

        /// <summary>
        /// Builds the tree; Mediator is set by then.
        /// </summary>
        public abstract Composite<object> BehaviourTree();

        public void Init(UnityCitizenTaskMediator mediator)
        {
            this.Mediator = mediator;
            this.Root = this.BehaviourTree();
        }

        /// <summary>
        /// Starts the task creation timer with a random time between min and max seconds.
        /// </summary>
        public sealed class SetCreateTaskTimerAction : TreeAction
        {
            public SetCreateTaskTimerAction(CitizenTaskBehaviourBase behaviour, float min, float max)
                : base(enterFrame => behaviour.Mediator.StartTaskCreateTimer(UnityEngine.Random.Range(min, max)))
            {
            }
        }

        /// <summary>
        /// Updates the mediator's count of citizens that wait for a task.
        /// </summary>
        public sealed class UpdateMaxCitizensAction : TreeAction
        {
            public UpdateMaxCitizensAction(CitizenTaskBehaviourBase behaviour)
                : base(enterFrame => behaviour.Mediator.PendingCitizenItems = behaviour.Mediator.GetTasksByCitizen().Count(pair => null == pair.Value))
            {
            }
        }

        /// <summary>
        /// Gives the first citizen without a task a new one.
        /// </summary>
        public sealed class CreateTaskAction : TreeAction
        {
            public CreateTaskAction(CitizenTaskBehaviourBase behaviour)
                : base(delegate
                {
                    foreach (var pair in behaviour.Mediator.GetTasksByCitizen())
                    {
                        if (null == pair.Value)
                        {
                            behaviour.Mediator.AddTaskIntern(pair.Key);
                            return;
                        }
                    }
                })
            {
            }
        }
    }
}
