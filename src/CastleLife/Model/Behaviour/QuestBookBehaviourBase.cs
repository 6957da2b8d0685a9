/*
 * Supplies the building blocks for quest book behaviour trees: decorators that test a notification
 * event or a view event's object parameter, and actions that call the quest mediator or send
 * notifications through its controller or view. A subclass supplies Root, and the owner must set
 * Mediator before any node runs, because every action and several checks go through it. The only
 * shared state is the selected quest item. The set and open-from-notification actions write it,
 * and the start action reads it later, so a selection step must run before a start.
 */
using System;
using CastleLife.View;
using Common.Linq;
using Common.Math;
using Common.Tree;
using Common.Utility;
using Life.Controller;
using Life.Model;
using Life.Model.Data;
using Life.Unity.Common.Mvc;
using Life.Unity.Model;
using Life.Unity.View;
using static LifeViewMonoBehaviour;

namespace CastleLife.Model.Behaviour
{
	public abstract class QuestBookBehaviourBase
	{
		#region Comparison schemes

		/// <summary>
		/// Passes only for a NotificationEvent carrying a UnityOpenQuestBookNotification. Null
		/// arguments and any other event type fail.
		/// </summary>
		internal sealed class IsOpenQuestBookNotificationDecorator : Decorator
		{
			public IsOpenQuestBookNotificationDecorator(Composite<object> child)
				: base(Evaluate, child)
			{
			}

			private static bool Evaluate(object arguments)
			{
				return arguments != null &&
				       arguments is NotificationEvent &&
				       (arguments as NotificationEvent).Notification is UnityOpenQuestBookNotification;
			}
		}

		/// <summary>
		/// Passes when the quest behind the view event is in the configured view state.
		/// </summary>
		internal sealed class IsEventQuestItemViewStateDecorator : Decorator
		{
			private Life.Model.QuestViewState state;

			public IsEventQuestItemViewStateDecorator(Life.Model.QuestViewState state, Composite<object> child)
				: base(child)
			{
				this.state = state;
			}

			protected override bool Check(object arguments)
			{
				// The parameter may be a QuestItem itself or a ViewQuestTaskEntity. In the second
				// case the task's QuestItem is compared, so clicking a task row tests its parent
				// quest.
				QuestItem questItem = (arguments as ViewEventArguments).ObjectParameter as QuestItem;
				if (null == questItem)
				{
					questItem = ((arguments as ViewEventArguments).ObjectParameter as ViewQuestTaskEntity).QuestItem;
				}
				return null != questItem && this.state == questItem.QuestViewState;
			}
		}

		/// <summary>
		/// Passes only when the quest's definition has a non-empty outro tag. A task parameter is
		/// resolved to its parent quest first, as in the state check.
		/// </summary>
		internal sealed class HasEventQuestItemOutroDecorator : Decorator
		{
			public HasEventQuestItemOutroDecorator(Composite<object> child)
				: base(Evaluate, child)
			{
			}

			private static bool Evaluate(object arguments)
			{
				QuestItem questItem = (arguments as ViewEventArguments).ObjectParameter as QuestItem;
				if (null == questItem)
				{
					questItem = ((arguments as ViewEventArguments).ObjectParameter as ViewQuestTaskEntity).QuestItem;
				}
				return null != questItem && !string.IsNullOrEmpty(questItem.c().QuestLocalizationOutroTag);
			}
		}

		/// <summary>
		/// Passes when the view event's object parameter is a ViewQuestTaskEntity. It can be paired
		/// with the next decorator to route task rows and quest rows to different actions.
		/// </summary>
		internal sealed class IsEventObjectParameterTypeTaskDecorator : Decorator
		{
			public IsEventObjectParameterTypeTaskDecorator(Composite<object> child)
				: base(Evaluate, child)
			{
			}

			private static bool Evaluate(object arguments)
			{
				return (arguments as ViewEventArguments).ObjectParameter is ViewQuestTaskEntity;
			}
		}

		internal sealed class IsEventObjectParameterTypeQuestItemDecorator : Decorator
		{
			public IsEventObjectParameterTypeQuestItemDecorator(Composite<object> child)
				: base(Evaluate, child)
			{
			}

			private static bool Evaluate(object arguments)
			{
				return (arguments as ViewEventArguments).ObjectParameter is QuestItem;
			}
		}

		/// <summary>
		/// Expects a NotificationEvent whose Notification is a QuestViewStateChangedNotification.
		/// </summary>
		internal sealed class IsChangedQuestItemCategoryDecorator : Decorator
		{
			private string category;

			public IsChangedQuestItemCategoryDecorator(string category, Composite<object> child)
				: base(child)
			{
				this.category = category;
			}

			protected override bool Check(object arguments)
			{
				QuestViewStateChangedNotification notification =
					(arguments as NotificationEvent).Notification as QuestViewStateChangedNotification;
				// IsContentsStore is called with the stored category on the result of c() for the
				// changed quest item. Its result is the check's result.
				return notification.QuestItem.c().IsContentsStore(this.category);
			}
		}

		/// <summary>
		/// Compares the configured flag with the mediator's CanProceed() result, so one class covers both
		/// the open and the not-open branch.
		/// </summary>
		internal sealed class IsQuestItemOpenDecorator : Decorator
		{
			/// <summary>
			/// Expected value of CanProceed(). With true the child runs when the mediator can
			/// proceed; with false it runs when it cannot.
			/// </summary>
			private bool state;

			private QuestBookBehaviourBase behaviour;

			public IsQuestItemOpenDecorator(bool state, QuestBookBehaviourBase behaviour, Composite<object> child)
				: base(child)
			{
				this.state = state;
				this.behaviour = behaviour;
			}

			protected override bool Check(object arguments)
			{
				return this.state == this.behaviour.Mediator.CanProceed();
			}
		}

		/// <summary>
		/// Checks whether named window containers have no children. It is built either with one
		/// name or with an array of names.
		/// </summary>
		internal sealed class IsUIContainerEmptyDecorator : Decorator
		{
			private QuestBookBehaviourBase behaviour;

			private string name;

			private string[] names;

			public IsUIContainerEmptyDecorator(QuestBookBehaviourBase behaviour, string name, Composite<object> child)
				: base(child)
			{
				this.behaviour = behaviour;
				this.name = name;
			}

			public IsUIContainerEmptyDecorator(QuestBookBehaviourBase behaviour, string[] names, Composite<object> child)
				: base(child)
			{
				this.behaviour = behaviour;
				this.names = names;
			}

			protected override bool Check(object arguments)
			{
				// Only one constructor sets names, so a null array means the single-name form was
				// used.
				return null == this.names ? this.IsEmpty(arguments) : this.AreAllEmpty(arguments);
			}

			private bool IsEmpty(object arguments)
			{
				// The mediator must be a UnityMediator<UnityQuestMediator>, and the found element
				// must be a HierarchyGroup, or the casts throw InvalidCastException. A count of 0
				// means empty.
				return 0 ==
				       ((HierarchyGroup<UnityWindowElement, WidgetWindowBase>)
					       ((UnityMediator<UnityQuestMediator>)this.behaviour.Mediator).Facade.WindowManager.FindElement(this.name)).Children.Count;
			}

			private bool AreAllEmpty(object arguments)
			{
				string[] containerNames = this.names;
				// Stops at the first container with children. An empty names array passes, because
				// the loop never returns false.
				for (int i = 0; i < containerNames.Length; i++)
				{
					string containerName = containerNames[i];
					if (0 != ((HierarchyGroup<UnityWindowElement, WidgetWindowBase>)
						         ((UnityMediator<UnityQuestMediator>)this.behaviour.Mediator).Facade.WindowManager.FindElement(containerName))
					         .Children.Count)
					{
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Passes only for a social publish result whose Parent is this behaviour's own mediator.
		/// </summary>
		internal sealed class IsRewardPublishedParentDecorator : Decorator
		{
			private QuestBookBehaviourBase behaviour;

			public IsRewardPublishedParentDecorator(QuestBookBehaviourBase behaviour, Composite<object> child)
				: base(child)
			{
				this.behaviour = behaviour;
			}

			protected override bool Check(object arguments)
			{
				SocialPublishedNotification notification =
					(arguments as NotificationEvent).Notification as SocialPublishedNotification;
				// The cast to object makes this a reference comparison, so a result raised by
				// another mediator is ignored even if it is equal by value.
				return (object)this.behaviour.Mediator == notification.Parent;
			}
		}

		internal sealed class IsOpenQuestItemNotificationDecorator : Decorator
		{
			public IsOpenQuestItemNotificationDecorator(Composite<object> child)
				: base(Evaluate, child)
			{
			}

			private static bool Evaluate(object arguments)
			{
				return arguments != null &&
				       arguments is NotificationEvent &&
				       (arguments as NotificationEvent).Notification is UnityOpenQuestItemNotification;
			}
		}

		#endregion

		#region Actions

		/// <summary>
		/// Opens the book under the asset name carried by the open-book notification.
		/// </summary>
		internal sealed class OpenQuestBookAction : TreeAction
		{
			private QuestBookBehaviourBase behaviour;

			public OpenQuestBookAction(QuestBookBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				UnityOpenQuestBookNotification notification =
					(arguments as NotificationEvent).Notification as UnityOpenQuestBookNotification;
				this.behaviour.Mediator.OpenBook(notification.AssetName);
			}
		}

		/// <summary>
		/// The three close actions differ only in the mediator call: ClearBook here, ClearReward
		/// for the reward view, and Clear for everything.
		/// </summary>
		internal sealed class CloseQuestBookAction : TreeAction
		{
			private QuestBookBehaviourBase behaviour;

			public CloseQuestBookAction(QuestBookBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				this.behaviour.Mediator.ClearBook();
			}
		}

		internal sealed class CloseRewardAction : TreeAction
		{
			private QuestBookBehaviourBase behaviour;

			public CloseRewardAction(QuestBookBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				this.behaviour.Mediator.ClearReward();
			}
		}

		internal sealed class CloseAllAction : TreeAction
		{
			private QuestBookBehaviourBase behaviour;

			public CloseAllAction(QuestBookBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				this.behaviour.Mediator.Clear();
			}
		}

		/// <summary>
		/// Stores the clicked quest as the selection. When the parameter is a task entity rather
		/// than a QuestItem, the as-cast yields null and the selection is cleared.
		/// </summary>
		internal sealed class SetSelectedQuestItemAction : TreeAction
		{
			private QuestBookBehaviourBase behaviour;

			public SetSelectedQuestItemAction(QuestBookBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				QuestItem questItem = (arguments as ViewEventArguments).ObjectParameter as QuestItem;
				this.behaviour.selectedQuestItem = questItem;
			}
		}

		/// <summary>
		/// Takes the selection from a view-state change notification rather than from a view click.
		/// </summary>
		internal sealed class SetChangedSelectedQuestItemAction : TreeAction
		{
			private QuestBookBehaviourBase behaviour;

			public SetChangedSelectedQuestItemAction(QuestBookBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				QuestViewStateChangedNotification notification =
					(arguments as NotificationEvent).Notification as QuestViewStateChangedNotification;
				this.behaviour.selectedQuestItem = notification.QuestItem;
			}
		}

		/// <summary>
		/// Fires an ApplyEvent through the controller for the stored selection. It relies on an
		/// earlier set action, because a null selection is sent unchanged as the actor.
		/// </summary>
		internal sealed class StartSelectedQuestItemAction : TreeAction
		{
			private QuestBookBehaviourBase behaviour;

			public StartSelectedQuestItemAction(QuestBookBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				Common.Mvc.IController controller = this.behaviour.Mediator.GetController();
				BehaviourFireEventRegisteredNotification notification = new BehaviourFireEventRegisteredNotification();
				notification.BehaviourTreeEvent = new ApplyEvent();
				notification.BehaviourActor = this.behaviour.selectedQuestItem;
				controller.SendNotification(notification);
			}
		}

		/// <summary>
		/// Same ApplyEvent notification as the start action, but the actor is the quest in the
		/// current view event, and the stored selection is neither read nor changed.
		/// </summary>
		internal sealed class ApplyStoryRewardAction : TreeAction
		{
			private QuestBookBehaviourBase behaviour;

			public ApplyStoryRewardAction(QuestBookBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				QuestItem questItem = (arguments as ViewEventArguments).ObjectParameter as QuestItem;
				Common.Mvc.IController controller = this.behaviour.Mediator.GetController();
				BehaviourFireEventRegisteredNotification notification = new BehaviourFireEventRegisteredNotification();
				notification.BehaviourTreeEvent = new ApplyEvent();
				notification.BehaviourActor = questItem;
				controller.SendNotification(notification);
			}
		}

		/// <summary>
		/// Opens the item view for the clicked quest using the asset fixed at construction.
		/// </summary>
		internal sealed class OpenQuestItemViewAction : TreeAction
		{
			private QuestBookBehaviourBase behaviour;

			private string asset;

			public OpenQuestItemViewAction(QuestBookBehaviourBase behaviour, string asset)
			{
				this.behaviour = behaviour;
				this.asset = asset;
			}

			protected override void Execute(object arguments)
			{
				QuestItem questItem = (arguments as ViewEventArguments).ObjectParameter as QuestItem;
				this.behaviour.Mediator.OpenItem(questItem, this.asset);
			}
		}

		/// <summary>
		/// Unlike the other open actions, this one also makes the notification's quest the
		/// selection, and it uses the asset carried by the notification instead of a fixed one.
		/// </summary>
		internal sealed class OpenNotifcationQuestItemViewAction : TreeAction
		{
			private QuestBookBehaviourBase behaviour;

			public OpenNotifcationQuestItemViewAction(QuestBookBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				UnityOpenQuestItemNotification notification =
					(arguments as NotificationEvent).Notification as UnityOpenQuestItemNotification;
				this.behaviour.selectedQuestItem = notification.QuestItem;
				this.behaviour.Mediator.OpenItem(notification.QuestItem, notification.Asset);
			}
		}

		/// <summary>
		/// Opens the item view for the quest named in a view-state change notification, with the
		/// fixed asset.
		/// </summary>
		internal sealed class OpenChangedQuestItemViewAction : TreeAction
		{
			private QuestBookBehaviourBase behaviour;

			private string asset;

			public OpenChangedQuestItemViewAction(QuestBookBehaviourBase behaviour, string asset)
			{
				this.behaviour = behaviour;
				this.asset = asset;
			}

			protected override void Execute(object arguments)
			{
				QuestViewStateChangedNotification notification =
					(arguments as NotificationEvent).Notification as QuestViewStateChangedNotification;
				this.behaviour.Mediator.OpenItem(notification.QuestItem, this.asset);
			}
		}

		/// <summary>
		/// Opens the reward view for the clicked quest. The auto variant below does the same for
		/// the quest in a view-state change notification.
		/// </summary>
		internal sealed class OpenQuestRewardViewAction : TreeAction
		{
			private QuestBookBehaviourBase behaviour;

			private string asset;

			public OpenQuestRewardViewAction(QuestBookBehaviourBase behaviour, string asset)
			{
				this.behaviour = behaviour;
				this.asset = asset;
			}

			protected override void Execute(object arguments)
			{
				QuestItem questItem = (arguments as ViewEventArguments).ObjectParameter as QuestItem;
				this.behaviour.Mediator.OpenReward(questItem, this.asset);
			}
		}

		internal sealed class AutoOpenQuestRewardViewAction : TreeAction
		{
			private QuestBookBehaviourBase behaviour;

			private string asset;

			public AutoOpenQuestRewardViewAction(QuestBookBehaviourBase behaviour, string asset)
			{
				this.behaviour = behaviour;
				this.asset = asset;
			}

			protected override void Execute(object arguments)
			{
				QuestViewStateChangedNotification notification =
					(arguments as NotificationEvent).Notification as QuestViewStateChangedNotification;
				this.behaviour.Mediator.OpenReward(notification.QuestItem, this.asset);
			}
		}

		/// <summary>
		/// Sends an offer-execute notification only when the parameter is a task entity that has an
		/// offer. Otherwise it does nothing.
		/// </summary>
		internal sealed class TaskOfferExecuteAction : TreeAction
		{
			private QuestBookBehaviourBase behaviour;

			public TaskOfferExecuteAction(QuestBookBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				ViewQuestTaskEntity taskEntity = (arguments as ViewEventArguments).ObjectParameter as ViewQuestTaskEntity;
				if (taskEntity != null && taskEntity.HasOffer)
				{
					Common.Mvc.IController controller = this.behaviour.Mediator.GetController();
					QuestTaskOfferExecuteNotification notification = new QuestTaskOfferExecuteNotification();
					notification.OfferItem = taskEntity.Offer;
					notification.TaskDefinition = taskEntity.QuestTask;
					// The task's own quest is passed as the parent, so the offer keeps its link to
					// the quest.
					notification.ParentQuestItem = taskEntity.QuestItem;
					controller.SendNotification(notification);
				}
			}
		}

		/// <summary>
		/// Either points the camera at a tile object tied to the task or opens the task's shop
		/// category.
		/// </summary>
		internal sealed class TakeMeThereTaskAction : TreeAction
		{
			private QuestBookBehaviourBase behaviour;

			public TakeMeThereTaskAction(QuestBookBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				ViewQuestTaskEntity taskEntity = (arguments as ViewEventArguments).ObjectParameter as ViewQuestTaskEntity;
				if (taskEntity != null)
				{
					TaskDefinition task = taskEntity.QuestTask;
					// Both values are required up front because the shop fallback uses Shop as the
					// shop and Category as the category. Without them neither branch runs.
					if (null != task.Shop && null != task.Category)
					{
						TileObjectItem tileObjectItem = null;
						// Only quests whose Family, read through c(), is QuestNpc search the
						// playfield. For any other family tileObjectItem stays null, and the shop
						// branch runs.
						if (taskEntity.QuestItem.c().Family == Life.Model.Family.QuestNpc)
						{
							PlayfieldItem playfield = this.behaviour.Mediator.GetProxy<Life.Model.PlayfieldProxy>().c();
							// Only observed definitions that are TileObjectDefinition are tried,
							// in order. The search stops at the first call to a(playfield, true)
							// that returns a non-null item.
							foreach (RootDefinition observedDefinition in Common.Linq.Enumerable.Where<RootDefinition>(
								((RequirementDefinition)task).ObserveDefinitions, ObjectHelper.IsOf<TileObjectDefinition>))
							{
								tileObjectItem = (observedDefinition as TileObjectDefinition).a(playfield, true);
								if (null != tileObjectItem)
								{
									break;
								}
							}
						}
						if (null != tileObjectItem)
						{
							// The camera focus over 0.75 is sent before the one-shot request icon,
							// which is drawn 2 units lower on Y at the same tile object.
							Common.Mvc.IView focusView = this.behaviour.Mediator.GetView();
							UnityCameraFocusTileObjectNotification focusNotification = new UnityCameraFocusTileObjectNotification();
							focusNotification.TileObjectItem = tileObjectItem;
							focusNotification.Duration = 0.75f;
							focusView.NotifyObservers(focusNotification);
							Common.Mvc.IView iconView = this.behaviour.Mediator.GetView();
							UnityIngameIconOneShotItemNotification iconNotification = new UnityIngameIconOneShotItemNotification();
							iconNotification.Item = tileObjectItem;
							iconNotification.Asset = "prop.object.request";
							iconNotification.Offset = new Vector3F(0f, -2f, 0f);
							iconView.NotifyObservers(iconNotification);
						}
						else
						{
							Common.Mvc.IView shopView = this.behaviour.Mediator.GetView();
							UnityShopEventNotification shopNotification = new UnityShopEventNotification();
							shopNotification.Event = ViewEventAction.SelectCategory;
							shopNotification.ShopDefinition = task.Shop;
							// The shop receives the category first, then the result of
							// Enumerable.ToArray applied to the task's offers.
							shopNotification.ObjectParameters = new object[]
							{
								task.Category,
								Common.Linq.Enumerable.ToArray<OfferDefinition>(task.HighlightOffers)
							};
							shopView.NotifyObservers(shopNotification);
						}
					}
				}
			}
		}

		/// <summary>
		/// Hands the clicked quest to the mediator's ShareQuestItem.
		/// </summary>
		internal sealed class PublishStoryRewardAction : TreeAction
		{
			private QuestBookBehaviourBase behaviour;

			public PublishStoryRewardAction(QuestBookBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				QuestItem questItem = (arguments as ViewEventArguments).ObjectParameter as QuestItem;
				this.behaviour.Mediator.ShareQuestItem(questItem);
			}
		}

		/// <summary>
		/// A successful publish resets the reward view, while a failed one resets the book.
		/// </summary>
		internal sealed class RewardPublishedAction : TreeAction
		{
			private QuestBookBehaviourBase behaviour;

			public RewardPublishedAction(QuestBookBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				this.behaviour.Mediator.ResetReward();
			}
		}

		internal sealed class RewardPublishFailedAction : TreeAction
		{
			private QuestBookBehaviourBase behaviour;

			public RewardPublishFailedAction(QuestBookBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				this.behaviour.Mediator.ResetBook();
			}
		}

		/// <summary>
		/// Unlike the other nodes, this action is public. It notifies the view twice: first a
		/// custom event whose parameter comes from za.bhw.iJ(), then a notification disabling tile
		/// object place offers.
		/// </summary>
		public sealed class TileObjectToolDisableAction : TreeAction
		{
			private QuestBookBehaviourBase behaviour;

			public TileObjectToolDisableAction(QuestBookBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				Common.Mvc.IView view = this.behaviour.Mediator.GetView();
				UnityDefaultCustomEventNotification unityDefaultCustomEventNotification =
					new UnityDefaultCustomEventNotification();
				unityDefaultCustomEventNotification.Parameter = za.bhw.iJ();
				view.NotifyObservers(unityDefaultCustomEventNotification);
				this.behaviour.Mediator.GetView().NotifyObservers(new UnityTileObjectPlaceOfferDisableNotification());
			}
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Private to the outer class but written and read by the nested actions through their
		/// behaviour reference. It is the only state shared across tree runs.
		/// </summary>
		private QuestItem selectedQuestItem;

		public abstract Composite<object> Root { get; }

		/// <summary>
		/// Every action and several decorators dereference Mediator, so it must be assigned before
		/// the tree is evaluated.
		/// </summary>
		public UnityQuestMediator Mediator { get; set; }

		#endregion
	}
}
