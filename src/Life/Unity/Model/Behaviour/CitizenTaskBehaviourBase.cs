using System.Collections.Generic;
using System.Linq;
using Common.Tree;
using Life.Controller;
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
        /// Brings the citizens that wait for tasks to what the pedestrian definitions allow: a definition
        /// whose requirements the player meets allows its Limit. Missing citizens are created
        /// (CharacterModule), registered and put on the street; surplus ones without a task are
        /// unregistered and taken off the street.
        /// </summary>
        public sealed class UpdateMaxCitizensAction : TreeAction
        {
            public UpdateMaxCitizensAction(CitizenTaskBehaviourBase behaviour)
                : base(enterFrame => UpdateMaxCitizens(behaviour.Mediator))
            {
            }

            private static void UpdateMaxCitizens(UnityCitizenTaskMediator mediator)
            {
                foreach (CharacterDefinition definition in mediator.Facade.c().Characters.GetByFamily(Family.CharacterPedestrian))
                {
                    int allowed = definition.A(mediator.Facade.D()) ? definition.Limit : 0;
                    int registered = mediator.PendingCharacterItemsOfType(definition);
                    if (registered < allowed)
                    {
                        mediator.GetController().SendNotification(new CharacterCreateListNotification
                        {
                            Definitions = Enumerable.Repeat(definition, allowed - registered).ToList(),
                            Owner = mediator,
                            Callback = delegate(ICollection<CharacterItem> items)
                            {
                                foreach (CharacterItem item in items)
                                {
                                    mediator.RegisterTask(item);
                                    mediator.GetView().NotifyObservers(new UnityCitizenAddNotification(item, string.Empty));
                                }
                            }
                        });
                    }

                    foreach (CharacterItem item in mediator.GetTasksByCitizen().Where(pair => pair.Key.Definition == definition && null == pair.Value).Select(pair => pair.Key).Take(registered - allowed).ToList())
                    {
                        mediator.UnregisterTask(item);
                        mediator.GetView().NotifyObservers(new UnityCitizenRemoveNotification(item));
                    }
                }

                mediator.PendingCitizenItems = mediator.GetTasksByCitizen().Count;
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
