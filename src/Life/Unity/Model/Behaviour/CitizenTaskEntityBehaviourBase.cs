/*
 * Supplies the parts of a citizen task behaviour tree: nested Decorator subclasses wrap a child
 * composite with a true/false test on an incoming notification object, and TreeAction subclasses
 * carry out steps through a shared mediator and task entity. Each node holds a reference to its
 * owning CitizenTaskEntityBehaviourBase and reads the mediator and entity only when its delegate
 * runs, so both must be assigned through the A overloads before the tree returned by BehaviourTree
 * is evaluated. Actions reach the rest of the program in two ways: notifications sent to the
 * controller for offer work, and notifications pushed to the view's observers for icons, prompts
 * and citizen behaviour.
 */
using System;
using System.Collections.Generic;
using Common.Linq;
using Common.Mvc;
using Common.Tree;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Mvc;
using Life.Unity.View;

namespace Life.Unity.Model.Behaviour
{
	public abstract class CitizenTaskEntityBehaviourBase
	{
		/// <summary>
		/// The predicate passes only when the notification is an AddTaskEvent whose TaskEntity is
		/// this behaviour's entity; the notification must be of that type.
		/// </summary>
		public sealed class IsAddTaskEventOwnerDecorator : Decorator
		{
			public IsAddTaskEventOwnerDecorator(CitizenTaskEntityBehaviourBase behaviour, Composite<object> child)
				: base(delegate(object notification)
				{
					if (behaviour.B() != (notification as AddTaskEvent).TaskEntity)
					{
						return false;
					}
					return true;
				}, child)
			{
			}
		}

		/// <summary>
		/// Matches an OfferCreatedNotification, wrapped in a NotificationEvent, whose Owner is this
		/// behaviour's entity, which is the same object SendCreateTaskOffersAction sets as Owner on
		/// its request.
		/// </summary>
		public sealed class IsOfferCreatedOwnerDecorator : Decorator
		{
			public IsOfferCreatedOwnerDecorator(CitizenTaskEntityBehaviourBase behaviour, Composite<object> child)
				: base(delegate(object notification)
				{
					if (behaviour.B() != ((notification as NotificationEvent).Notification as OfferCreatedNotification).Owner)
					{
						return false;
					}
					return true;
				}, child)
			{
			}
		}

		/// <summary>
		/// Ignores the notification; the result comes from the entity's D().
		/// </summary>
		public sealed class HasValidTaskDecorator : Decorator
		{
			public HasValidTaskDecorator(CitizenTaskEntityBehaviourBase behaviour, Composite<object> child)
				: base((object notification) => behaviour.B().D(), child)
			{
			}
		}

		/// <summary>
		/// Owner test like IsAddTaskEventOwnerDecorator, but the notification must be a
		/// TaskExpiredEvent.
		/// </summary>
		public sealed class IsTaskExpiredEventOwnerDecorator : Decorator
		{
			public IsTaskExpiredEventOwnerDecorator(CitizenTaskEntityBehaviourBase behaviour, Composite<object> child)
				: base(delegate(object notification)
				{
					if (behaviour.B() != (notification as TaskExpiredEvent).TaskEntity)
					{
						return false;
					}
					return true;
				}, child)
			{
			}
		}

		/// <summary>
		/// Ignores the notification and returns the entity's Completed() result.
		/// </summary>
		public sealed class IsTaskExpiredDecorator : Decorator
		{
			public IsTaskExpiredDecorator(CitizenTaskEntityBehaviourBase behaviour, Composite<object> child)
				: base((object notification) => behaviour.B().Completed(), child)
			{
			}
		}

		/// <summary>
		/// Unlike most tests here, this reads the TaskEntity carried by the TaskExpiredEvent rather
		/// than this behaviour's entity, and it negates its C() result.
		/// </summary>
		public sealed class IsExpiredTaskNotLockedDecorator : Decorator
		{
			public IsExpiredTaskNotLockedDecorator(CitizenTaskEntityBehaviourBase behaviour, Composite<object> child)
				: base((object notification) => !(notification as TaskExpiredEvent).TaskEntity.C(), child)
			{
			}
		}

		/// <summary>
		/// Ignores the notification and returns the entity's IsAssembled() result.
		/// </summary>
		public sealed class IsTaskStartedDecorator : Decorator
		{
			public IsTaskStartedDecorator(CitizenTaskEntityBehaviourBase behaviour, Composite<object> child)
				: base((object notification) => behaviour.B().IsAssembled(), child)
			{
			}
		}

		public sealed class IsSelectedIconParentDecorator : Decorator
		{
			public IsSelectedIconParentDecorator(CitizenTaskEntityBehaviourBase behaviour, Composite<object> child)
				: base(delegate(object notification)
				{
					// Compares the icon item from the selection notification with the entity's
					// CitizenOfferReceiver instead of with the entity itself.
					EntityItemBase offerReceiver = behaviour.B().CitizenOfferReceiver;
					EntityItemBase entityItemBase = ((notification as NotificationEvent).Notification as UnityIngameIconSelectedNotification).Item;
					if (offerReceiver != entityItemBase)
					{
						return false;
					}
					return true;
				}, child)
			{
			}
		}

		public sealed class IsCustomEventOwnerDecorator : Decorator
		{
			public IsCustomEventOwnerDecorator(CitizenTaskEntityBehaviourBase behaviour, Composite<object> child)
				: base(delegate(object notification)
				{
					if (behaviour.B() != ((notification as NotificationEvent).Notification as UnityDefaultCustomEventNotification).Owner)
					{
						return false;
					}
					return true;
				}, child)
			{
			}
		}

		/// <summary>
		/// Passes when the stock of the named resource lies within min and max, both inclusive. For
		/// example, with min 5 and max 10, a stock of 7 passes and a stock of 11 fails.
		/// </summary>
		public sealed class HasResourceStockAmountDecorator : Decorator
		{
			public HasResourceStockAmountDecorator(CitizenTaskEntityBehaviourBase behaviour, string name, int min, int max, Composite<object> child)
				: base(delegate
				{
					// Takes the first resource definition whose Asset compares equal to name; when
					// names repeat, later entries are never seen.
					ResourceDefinition resource = Enumerable.FirstOrDefault<ResourceDefinition>(behaviour.a().Facade.c().Resources.Entries, (ResourceDefinition ri) => 0 == string.Compare(ri.Asset, name));
					// An unknown resource name fails the test instead of being treated as zero
					// stock.
					if (null != resource)
					{
						long stockAmount = behaviour.a().Facade.D().C()
							.GetItemAmount(resource);
						if (0 == ((min <= stockAmount && max >= stockAmount) ? 1 : 0))
						{
							return false;
						}
						return true;
					}
					return false;
				}, child)
			{
			}
		}

		public sealed class HasOfferExecutedItemDecorator : Decorator
		{
			public HasOfferExecutedItemDecorator(CitizenTaskEntityBehaviourBase behaviour, Composite<object> child)
				: base(delegate(object notification)
				{
					// Passes only for an OfferExecutedNotification about the offer item returned
					// by the entity's a().
					EntityItemBase offerItem = behaviour.B().a();
					EntityItemBase executedItem = ((notification as NotificationEvent).Notification as OfferExecutedNotification).OfferItem;
					if (offerItem != executedItem)
					{
						return false;
					}
					return true;
				}, child)
			{
			}
		}

		/// <summary>
		/// Matches updates owned by the entity, the Owner that UpdateOfferAction sends.
		/// </summary>
		public sealed class IsOfferUpdatedOwnerDecorator : Decorator
		{
			public IsOfferUpdatedOwnerDecorator(CitizenTaskEntityBehaviourBase behaviour, Composite<object> child)
				: base(delegate(object notification)
				{
					if (behaviour.B() != ((notification as NotificationEvent).Notification as OfferUpdatedNotification).Owner)
					{
						return false;
					}
					return true;
				}, child)
			{
			}
		}

		public sealed class IsParentOfferUpdatedOwnerDecorator : Decorator
		{
			public IsParentOfferUpdatedOwnerDecorator(CitizenTaskEntityBehaviourBase behaviour, Composite<object> child)
				: base(delegate(object notification)
				{
					// Unlike the other owner tests, which use !=, this calls Equals on
					// CitizenOfferReceiver, so an overridden Equals on that type decides the
					// match.
					if (!behaviour.B().CitizenOfferReceiver.Equals(((notification as NotificationEvent).Notification as OfferUpdatedNotification).Owner))
					{
						return false;
					}
					return true;
				}, child)
			{
			}
		}

		/// <summary>
		/// Passes when amount lies within the requirement's MinimumAmount and MaximumAmount, both
		/// inclusive. For example, with 2 and 4, an amount of 4 passes and 5 fails.
		/// </summary>
		public sealed class IsOfferRequirementAmountDecorator : Decorator
		{
			public IsOfferRequirementAmountDecorator(CitizenTaskEntityBehaviourBase behaviour, string name, int amount, Composite<object> child)
				: base(delegate
				{
					// A requirement is picked by the Asset of the first entry in its
					// ObserveDefinitions, and the first such requirement in RequirementsList wins.
					RequirementDefinition requirement = Enumerable.FirstOrDefault<RequirementDefinition>(behaviour.B().a().e().RequirementsList, (RequirementDefinition ri) => 0 == string.Compare(Enumerable.First<RootDefinition>(ri.ObserveDefinitions).Asset, name));
					if (null != requirement)
					{
						if (0 == ((requirement.MinimumAmount <= amount && requirement.MaximumAmount >= amount) ? 1 : 0))
						{
							return false;
						}
						return true;
					}
					// If no requirement matches name, the test fails.
					return false;
				}, child)
			{
			}
		}

		public sealed class SendCreateTaskOffersAction : TreeAction
		{
			public SendCreateTaskOffersAction(CitizenTaskEntityBehaviourBase behaviour)
				: base(delegate
				{
					// Asks the controller for offers from the OfferSupport family, with the entity
					// as Owner.
					behaviour.a().GetController().SendNotification(new OfferCreateListNotification
					{
						Definitions = behaviour.a().Facade.c().Offers.GetByFamily(Family.OfferSupport),
						Owner = behaviour.B()
					});
				})
			{
			}
		}

		public sealed class StartCreatedOfferTaskAction : TreeAction
		{
			public StartCreatedOfferTaskAction(CitizenTaskEntityBehaviourBase behaviour, float duration)
				: base(delegate(object notification)
				{
					OfferCreatedNotification offerCreatedNotification = (notification as NotificationEvent).Notification as OfferCreatedNotification;
					// Keeps only offer items whose state is OfferState.OK before choosing one.
					List<OfferItem> offerItems = Enumerable.ToList<OfferItem>(Enumerable.Where<OfferItem>(offerCreatedNotification.OfferItems, (OfferItem ri) => OfferState.OK == ri.B()));
					// If no item is OK, nothing is assembled and the action ends quietly.
					if (0 < offerItems.Count)
					{
						// UnityEngine.Random.Range with int arguments excludes its upper bound, so
						// with 3 items the index is 0, 1 or 2, each equally likely.
						OfferItem offerItem = offerItems[UnityEngine.Random.Range(0, offerItems.Count)];
						// The receiver is passed through an "as CharacterItem" cast, so a receiver
						// of any other type arrives as null.
						behaviour.a().AssembleTask(behaviour.B().CitizenOfferReceiver as CharacterItem, offerItem, duration);
					}
				})
			{
			}
		}

		public sealed class SendExecuteOfferAction : TreeAction
		{
			public SendExecuteOfferAction(CitizenTaskEntityBehaviourBase behaviour)
				: base(delegate
				{
					// Unlike UpdateOfferAction, the Owner here is the citizen receiver, not the
					// entity.
					behaviour.a().GetController().SendNotification(new OfferExecuteNotification
					{
						OfferItem = behaviour.B().a(),
						Owner = behaviour.B().CitizenOfferReceiver
					});
				})
			{
			}
		}

		public sealed class RemoveTaskAction : TreeAction
		{
			public RemoveTaskAction(CitizenTaskEntityBehaviourBase behaviour)
				: base(delegate
				{
					// Hands the receiver, cast to CharacterItem, to the mediator's RemoveTaskDone.
					behaviour.a().RemoveTaskDone((behaviour.B().CitizenOfferReceiver as CharacterItem));
				})
			{
			}
		}

		public sealed class LockTaskAction : TreeAction
		{
			public LockTaskAction(CitizenTaskEntityBehaviourBase behaviour)
				: base(delegate
				{
					// Calls the entity's one-argument a with true; UnlockTaskAction calls the same
					// member with false.
					behaviour.B().a(value: true);
				})
			{
			}
		}

		public sealed class UnlockTaskAction : TreeAction
		{
			public UnlockTaskAction(CitizenTaskEntityBehaviourBase behaviour)
				: base(delegate
				{
					behaviour.B().a(value: false);
				})
			{
			}
		}

		public sealed class SendAddItemAction : TreeAction
		{
			public SendAddItemAction(CitizenTaskEntityBehaviourBase behaviour, string asset)
				: base(delegate
				{
					// Sent to the view's observers, not to the controller, with the receiver as
					// the item that carries the asset.
					behaviour.a().GetView().NotifyObservers(new UnityIngameIconSetNotification
					{
						Item = behaviour.B().CitizenOfferReceiver,
						Asset = asset
					});
				})
			{
			}
		}

		public sealed class OpenTaskPromptAction : TreeAction
		{
			public OpenTaskPromptAction(CitizenTaskEntityBehaviourBase behaviour, string asset, string icon)
				: base(delegate
				{
					// The purchase component is given the mediator, the facade, the asset and icon
					// names, and the entity's a() item; the entity is then passed twice more to
					// the prompt notification.
					behaviour.a().GetView().NotifyObservers(new UnityOpenPromptNotification(new UnityPromptPurchaseViewComponent(behaviour.a(), behaviour.a().Facade, asset, icon, behaviour.B().a()), behaviour.B(), behaviour.B()));
				})
			{
			}
		}

		public sealed class SendRemoveIconAction : TreeAction
		{
			public SendRemoveIconAction(CitizenTaskEntityBehaviourBase behaviour)
				: base(delegate
				{
					// Names the same receiver item that SendAddItemAction attaches an asset to.
					behaviour.a().GetView().NotifyObservers(new UnityIngameIconRemoveNotification
					{
						Item = behaviour.B().CitizenOfferReceiver
					});
				})
			{
			}
		}

		public sealed class SendChangeBehaviourAction : TreeAction
		{
			public SendChangeBehaviourAction(CitizenTaskEntityBehaviourBase behaviour, string citizenBehaviour)
				: base(delegate
				{
					// The behaviour string goes to the view unchanged, together with the receiver
					// cast to CharacterItem.
					behaviour.a().GetView().NotifyObservers(new UnityCitizenChangeBehaviourNotification
					{
						CharacterItem = (behaviour.B().CitizenOfferReceiver as CharacterItem),
						Behaviour = citizenBehaviour
					});
				})
			{
			}
		}

		public sealed class SendOneShotBehaviourAction : TreeAction
		{
			public SendOneShotBehaviourAction(CitizenTaskEntityBehaviourBase behaviour, string citizenBehaviour)
				: base(delegate
				{
					// Same payload as SendChangeBehaviourAction, but it uses the one-shot
					// notification type.
					behaviour.a().GetView().NotifyObservers(new UnityCitizenOneShotBehaviourNotification
					{
						CharacterItem = (behaviour.B().CitizenOfferReceiver as CharacterItem),
						Behaviour = citizenBehaviour
					});
				})
			{
			}
		}

		public sealed class OpenDeficienciesPromptAction : TreeAction
		{
			public OpenDeficienciesPromptAction(CitizenTaskEntityBehaviourBase behaviour, string asset, string icon)
				: base(delegate
				{
					// The simple prompt gets the entity instead of the mediator, null for both
					// trailing arguments, and an empty object array in place of the two entity
					// arguments used by OpenTaskPromptAction.
					behaviour.a().GetView().NotifyObservers(new UnityOpenPromptNotification(new UnityPromptSimpleViewComponent(behaviour.B(), behaviour.a().Facade, asset, icon, null, null), behaviour.B(), new object[0]));
				})
			{
			}
		}

		public sealed class UpdateOfferAction : TreeAction
		{
			public UpdateOfferAction(CitizenTaskEntityBehaviourBase behaviour)
				: base(delegate
				{
					// Requests an update of the single offer item returned by the entity's a(),
					// with the entity as Owner.
					behaviour.a().GetController().SendNotification(new OfferUpdateSingleNotification
					{
						OfferItem = behaviour.B().a(),
						Owner = behaviour.B()
					});
				})
			{
			}
		}

		/// <summary>
		/// Set through A and read by every node through a(); nodes look it up each time they run,
		/// so a later assignment is seen by a tree that is already built.
		/// </summary>
		private UnityCitizenTaskMediator mediator;

		/// <summary>
		/// Set through the other A overload and read through B(); most tests and actions depend on
		/// it.
		/// </summary>
		private ViewCitizenTaskEntity entity;

		public UnityCitizenTaskMediator a()
		{
			return mediator;
		}

		public void A(UnityCitizenTaskMediator value)
		{
			mediator = value;
		}

		public ViewCitizenTaskEntity B()
		{
			return entity;
		}

		public void A(ViewCitizenTaskEntity value)
		{
			entity = value;
		}

		/// <summary>
		/// Subclasses build and return the tree from the nested nodes, passing this instance to
		/// each node so the nodes can reach the mediator and entity.
		/// </summary>
		public abstract Composite<object> BehaviourTree();
	}
}
