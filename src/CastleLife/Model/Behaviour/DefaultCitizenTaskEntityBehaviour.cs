#region Imports
using Common.Linq;
using Common.Tree;
using Life;
using Life.Model;
using Life.Unity;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using static Life.Unity.Model.Behaviour.GeneralComposites;
#endregion



namespace CastleLife.Model.Behaviour
{
	/// <summary>
	/// Life cycle of one task offer: creation, map icon, expiry, prompt, execution and server-side
	/// update handling.
	/// </summary>
	public sealed class DefaultCitizenTaskEntityBehaviour : CitizenTaskEntityBehaviourBase
	{
		#region Public constructors

		public DefaultCitizenTaskEntityBehaviour()
		{
		}

		#endregion

		#region Public methods

		public override Composite<object> BehaviourTree()
		{
			return new PrioritySelector(

				// Update offer event
				new IsUserUpdateItemValueNotificationDecorator(
					new IsTaskStartedDecorator(this,
						new UpdateOfferAction(this)
					)
				),


				// Create an offer for all listeners when this entity is created
				new IsAddTaskEventDecorator(
					new IsAddTaskEventOwnerDecorator(this,
						new SendCreateTaskOffersAction(this)
					)
				),

				// Create task icons on map and initialize remove timer
				new IsOfferCreatedNotificationDecorator(
					new IsOfferCreatedOwnerDecorator(this,
						new Sequence(

							// 1. Create task icon
							new StartCreatedOfferTaskAction(this, 10f),

							// 2. Start icon behaviour
							new PrioritySelector(

								// 2.1. Default behaviour from task definition
								new HasValidTaskDecorator(this,
									new Sequence(

										// Icons behaviour
										new PrioritySelector(

											// First offer type
											new HasResourceStockAmountDecorator(this,
												keys.stockType.resource,
												0, 
												60,
												new SendAddItemAction(this, keys.fields.offerIcons.first)
											),

											// Second offer type
											new HasResourceStockAmountDecorator(this,
												keys.stockType.resource,
												61, 
												80,
												new SendAddItemAction(this, keys.fields.offerIcons.second)
											),

											// Third offer type
											new HasResourceStockAmountDecorator(this,
												keys.stockType.resource,
												81, 
												90,
												new SendAddItemAction(this, keys.fields.offerIcons.third)
											),

											// Fourth offer type
											new HasResourceStockAmountDecorator(this,
												keys.stockType.resource,
												91, 
												100,
												new SendAddItemAction(this, keys.fields.offerIcons.fourth)
											)
										),

										// Change default behaviour from task definition
										new SendChangeBehaviourAction(this, keys.citizen.behaviour.offer)
									)
								),

								// 2.2. Remove from server
								new RemoveTaskAction(this)
							)
						)
					)
				),


				// Remove task icon from creation
				new IsTaskExpiredEventDecorator(
					new IsTaskExpiredEventOwnerDecorator(this,
						new IsExpiredTaskNotLockedDecorator(this,
							new Sequence(
								new SendRemoveIconAction(this),
								new SendChangeBehaviourAction(this, string.Empty),
								new SendOneShotBehaviourAction(this, keys.citizen.behaviour.disappear),
								new RemoveTaskAction(this)
							)
						)
					)
				),

				// Selection and opening offer prompt
				new IsIconSelectedNotificationDecorator(
					new IsSelectedIconParentDecorator(this,
						new Sequence(

							// Stop task remove timer
							new LockTaskAction(this),

							// Open offer prompt
							new PrioritySelector(					

								// Prompt with small icon
								new IsOfferRequirementAmountDecorator(this, keys.stockType.resource, 60,
									new OpenTaskPromptAction(this, keys.prompts.offerTask, keys.data.offer.dialog.small)
								),

								// Prompt with medium icon
								new IsOfferRequirementAmountDecorator(this, keys.stockType.resource, 80,
									new OpenTaskPromptAction(this, keys.prompts.offerTask, keys.data.offer.dialog.medium)
								),

								// Prompt with large icon
								new IsOfferRequirementAmountDecorator(this, keys.stockType.resource, 90,
									new OpenTaskPromptAction(this, keys.prompts.offerTask, keys.data.offer.dialog.large)
								),

								// Default prompt for custom icons
								new OpenTaskPromptAction(this, keys.prompts.offerTask, keys.data.offer.dialog.custom)
							)
						)
					)
				),



				// Handle prompt events
				new IsCustomEventDecorator(
					new IsCustomEventOwnerDecorator(this,
						new PrioritySelector(

							// Execute offer
							new IsCustomEventNameDecorator(ViewEventAction.Apply,
								new SendExecuteOfferAction(this)
							),

							// Restart or remove offer from world
							new IsCustomEventNameDecorator(ViewEventAction.Close,
								new PrioritySelector(

									// Remove from world
									new IsTaskExpiredDecorator(this,
										new Sequence(
											new SendRemoveIconAction(this),
											new SendChangeBehaviourAction(this, string.Empty),
											new RemoveTaskAction(this)
										)
									),

									// Restart remove timer
									new UnlockTaskAction(this)
								)
							)
						)
					)
				),


				// Handle execution result
				new IsOfferExecutedNotificationDecorator(
					new HasOfferExecutedItemDecorator(this,
						new Sequence(
							new SendRemoveIconAction(this),
							new SendChangeBehaviourAction(this, string.Empty),
							new SendOneShotBehaviourAction(this, "Icons/OfferIcons/Attribution/firework-0-0-75-0"),
							new RemoveTaskAction(this)
						)
					)
				),


				// Handle task update (cancel and restart offers)
				new IsOfferUpdatedNotificationDecorator(
					new PrioritySelector(

						// This entity was updated
						new IsOfferUpdatedOwnerDecorator(this,
							new PrioritySelector(

								// State has OK value -> do nothing
								new IsUpdatedOfferStateDecorator(OfferState.OK, 
									new EmptyAction()
								),

								// Remove mission from queue if state has a non-OK value
								new Sequence(
									new SendRemoveIconAction(this),
									new SendChangeBehaviourAction(this, string.Empty),
									new RemoveTaskAction(this)
								)
							)
						),

						// Parent offer was updated
						new IsParentOfferUpdatedOwnerDecorator(this,
							new PrioritySelector(

								// State has OK value -> do nothing
								new IsUpdatedOfferStateDecorator(OfferState.OK, 
									new EmptyAction()
								),

								// Refuse execution
								new OpenDeficienciesPromptAction(this, keys.prompts.offerTask, keys.data.offer.dialog.cancel)
							)
						)
					)
				)
			);
		}

		#endregion
	}
}
