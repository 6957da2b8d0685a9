using System;
using UnityEngine;
using Common.Tree;
using Common.Linq;
using Life.Controller;
using Life.Model;
using Life.Unity.View;
using Common.Mvc;

namespace Life.Unity.Model.Behaviour
{
    /// <summary>
    /// Citizen story behaviour base.
    /// </summary>
    public abstract class CitizenStoryBehaviourBase
    {
        /// <summary>
        /// Gets the tree.
        /// </summary>
        public abstract Composite<object> BehaviourTree();

        /// <summary>
        /// Gets or sets the citizen story mediator.
        /// </summary>
        public UnityCitizenStoryMediator Mediator { get; set; }

        /// <summary>
        /// The initialize citizen story entities action.
        /// </summary>
        public sealed class InitializeCitizenStoryEntitiesAction : TreeAction
        {
            public InitializeCitizenStoryEntitiesAction()
                : base(InitializeEntities)
            {
            }

            /// <summary>
            /// Initializes the citizen story entities.
            /// </summary>
            /// <param name="enterFrame">Enter frame.</param>
            private static void InitializeEntities(object enterFrame)
            {
            }
        }

        /// <summary>
        /// The create all available citizen story entities action.
        /// </summary>
        public sealed class CreateAllAvailableCitizenStoryEntitiesAction : TreeAction
        {
            public CreateAllAvailableCitizenStoryEntitiesAction(CitizenStoryBehaviourBase behaviour)
                : base(o => CreateAllAvailableEntities(behaviour, o))
            {
            }

            /// <summary>
            /// Creates a citizen for each available quest.
            /// </summary>
            /// <param name="behaviour">Behaviour.</param>
            /// <param name="enterFrame">Enter frame.</param>
            private static void CreateAllAvailableEntities(CitizenStoryBehaviourBase behaviour, object enterFrame)
            {
                // Quests are read from the item manager of the mediator's facade.
                QuestItemGroup character = behaviour.Mediator.Facade.D().J();

                var availableQuests = character.Where(
                    delegate(QuestItem questItem)
                    {
                        // Only quest-NPC quests whose state is 3, 4 or 5 as an integer count; both
                        // bounds are exclusive.
                        return Family.QuestNpc == questItem.Definition.Family &&
                            2 < (int)questItem.State &&
                            6 > (int)questItem.State;
                    }).ToArray();
                
                foreach (QuestItem questItem in availableQuests)
                {
					// Only character-NPC roots can be spawned; a quest without any gets no entity.
					var rootDefinitions = questItem.Definition.OwnerDefinitions.Where(delegate(RootDefinition item) {
						return Family.CharacterNpc == item.Family;
					}).ToArray();
					if(rootDefinitions.Length == 0)
					{
						continue;
					}
                    // Creation is asked of the controller, and the entity is tied to its quest
                    // only when the callback gets the new item.
                    behaviour.Mediator.GetController().SendNotification(new CharacterCreateSingleNotification()
                    {
						Definition = rootDefinitions[UnityEngine.Random.Range(0,rootDefinitions.Length)] as CharacterDefinition,
                        Owner = behaviour.Mediator,
						Callback = delegate(CharacterItem item) {
							// Each callback captures its own quest item from the foreach.
							behaviour.Mediator.AddCitizenStoryEntity(questItem, item);
						}
                    });
                }
            }
        }

        /// <summary>
        /// The create changed citizen story entity action.
        /// </summary>
        public sealed class CreateChangedCitizenStoryEntityAction : TreeAction
        {
            public CreateChangedCitizenStoryEntityAction(CitizenStoryBehaviourBase behaviour)
                : base(o => CreateChangedEntity(behaviour, o))
            {
            }

            /// <summary>
            /// Creates a citizen for the quest whose view state changed.
            /// </summary>
            /// <param name="behaviour">Behaviour.</param>
            /// <param name="updateEvent">Update event.</param>
            private static void CreateChangedEntity(CitizenStoryBehaviourBase behaviour, object updateEvent)
            {
                // Runs after the change has been matched, so the notification is assumed to be
                // this type.
                QuestViewStateChangedNotification notification = (updateEvent as NotificationEvent).Notification as QuestViewStateChangedNotification;

                QuestItem questItem = notification.QuestItem;
                var rootDefinitions = questItem.Definition.OwnerDefinitions.Where(delegate(RootDefinition item) {
					return Family.CharacterNpc == item.Family;
				}).ToArray();
				if(rootDefinitions.Length == 0)
				{
					// No spawnable character roots, so no entity is made.
					return;
		        }
                // A root is picked at random from the matches, so repeated changes can give
                // different characters; a root that is not a CharacterDefinition goes through as
                // null.
                behaviour.Mediator.GetController().SendNotification(new CharacterCreateSingleNotification()
                {
					Definition = rootDefinitions[UnityEngine.Random.Range(0, rootDefinitions.Length)] as CharacterDefinition,
                    Owner = behaviour.Mediator,
					Callback = delegate(CharacterItem item) {
						behaviour.Mediator.AddCitizenStoryEntity(questItem, item);
					}
                });
            }
        }
    }
}
