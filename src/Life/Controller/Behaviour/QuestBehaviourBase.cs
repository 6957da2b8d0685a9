using System;
using Common.Linq;
using Common.Mvc;
using Common.Tree;
using Common.Tree.Base;
using Common.Utility;
using Life.Controller.Module;
using Life.Model;
using Life.Model.Data;

namespace Life.Controller.Behaviour
{
	/// <summary>
	/// Base class for all quest behaviours.
	/// </summary>
	internal abstract class QuestBehaviourBase : IBehaviourContainer
	{
		/// <summary>
		/// Null until the first call to A, which fills it from CreateComposite.
		/// </summary>
		protected Composite<QuestBehaviourContext> composite;

		/// <summary>
		/// Called at most once per instance, lazily from A, so subclasses can rely on Controller
		/// and ItemManager being set by then if they are assigned before the first event.
		/// </summary>
		public abstract Composite<QuestBehaviourContext> CreateComposite();

		#region Conditions
		/// <summary>
		/// True if quest event is an apply event.
		/// </summary>
		protected sealed class IsApplyEventCondition : Condition<QuestBehaviourContext>
		{
			public IsApplyEventCondition(QuestBehaviourBase behaviour, Composite<QuestBehaviourContext> child) :
				base(Evaluate, child)
			{
			}

			private static bool Evaluate(QuestBehaviourContext c)
			{
				return c.IsEvent<ApplyEvent>();
			}
		}
		/// <summary>
		/// True if quest event is a cancel event.
		/// </summary>
		protected sealed class IsCancelEventCondition : Condition<QuestBehaviourContext>
		{
			public IsCancelEventCondition(QuestBehaviourBase behaviour, Composite<QuestBehaviourContext> child) :
				base(Evaluate, child)
			{
			}

			private static bool Evaluate(QuestBehaviourContext c)
			{
				return c.IsEvent<CancelEvent>();
			}
		}
		/// <summary>
		/// True if quest event is a task event and the task of the event belongs to the context quest.
		/// </summary>
		protected sealed class IsQuestTaskFinishEventCondition : Condition<QuestBehaviourContext>
		{
			public IsQuestTaskFinishEventCondition(QuestBehaviourBase behaviour, Composite<QuestBehaviourContext> child) :
				base(Evaluate, child)
			{
			}

			private static bool Evaluate(QuestBehaviourContext c)
			{
				// The second test only runs once the first is true, so the cast cannot yield null
				// here.
				return c.IsEvent<QuestTaskFinishEvent>() &&
				       c.Task == (c.Event as QuestTaskFinishEvent).Definition;
			}
		}
		/// <summary>
		/// True if quest has not been completed yet.
		/// </summary>
		protected sealed class IsUncompletedCondition : Condition<QuestBehaviourContext>
		{
			public IsUncompletedCondition(QuestBehaviourBase behaviour, Composite<QuestBehaviourContext> child) :
				base(Evaluate, child)
			{
			}

			private static bool Evaluate(QuestBehaviourContext c)
			{
				return 0L == c.Quest.QuestTimeFinished;
			}
		}
		/// <summary>
		/// True if quest has not been accepted yet and the requirements are met.
		/// </summary>
		protected sealed class IsAvailableCondition : Condition<QuestBehaviourContext>
		{
			public IsAvailableCondition(QuestBehaviourBase behaviour, Composite<QuestBehaviourContext> child) :
				base(context =>
				{
					// A nonzero value selects one availability check; zero selects a two-part
					// check against the definition returned by c(), with an empty Family array as
					// the second argument.
					if (0L < context.Quest.QuestTimeStart)
					{
						return context.Quest.c().HasQuestRequirements(behaviour.ItemManager);
					}
					else
					{
						return context.Quest.c().A(behaviour.ItemManager) && 
						       context.Quest.c().A(behaviour.ItemManager, new Family[0]);
					}
				}, child)
			{
			}
		}
		/// <summary>
		/// True if quest has not been accepted yet.
		/// </summary>
		protected sealed class IsUnacceptedCondition : Condition<QuestBehaviourContext>
		{
			public IsUnacceptedCondition(QuestBehaviourBase behaviour, Composite<QuestBehaviourContext> child) :
				base(Evaluate, child)
			{
			}

			private static bool Evaluate(QuestBehaviourContext c)
			{
				return 0L == c.Quest.QuestTimeStart;
			}
		}
		/// <summary>
		/// True if quests requires to wait for confirmation.
		/// </summary>
		protected sealed class IsAwaitingConfirmationChoice : Choice<QuestBehaviourContext>
		{
			public IsAwaitingConfirmationChoice(QuestBehaviourBase behaviour, Composite<QuestBehaviourContext> first, Composite<QuestBehaviourContext> second) :
				base(Evaluate, first, second)
			{
			}

			private static bool Evaluate(QuestBehaviourContext c)
			{
				return true == c.Quest.c().AwaitsConfirmation;
			}
		}
		/// <summary>
		/// True if quest is running (and not completed).
		/// </summary>
		protected sealed class IsRunningCondition : Condition<QuestBehaviourContext>
		{
			public IsRunningCondition(QuestBehaviourBase behaviour, Composite<QuestBehaviourContext> child) :
				base(Evaluate, child)
			{
			}

			private static bool Evaluate(QuestBehaviourContext c)
			{
				return false == c.Quest.QuestResult.HasValue;
			}
		}
		/// <summary>
		/// True if quest has not been waiting yet for the proper date - so it needs to wait
		/// </summary>
		protected sealed class IsWaitingCondition : Condition<QuestBehaviourContext>
		{
			public IsWaitingCondition(QuestBehaviourBase behaviour, Composite<QuestBehaviourContext> child) :
				base(Evaluate, child)
			{
			}

			private static bool Evaluate(QuestBehaviourContext c)
			{
				// A later value than the context time means the quest is still before its
				// scheduled moment.
				return c.A() < c.Quest.QuestTimeStart;
			}
		}
		/// <summary>
		/// True if quest has (previously) been declined
		/// </summary>
		protected sealed class IsDeclinedCondition : Condition<QuestBehaviourContext>
		{
			public IsDeclinedCondition(QuestBehaviourBase behaviour, Composite<QuestBehaviourContext> child) :
				base(Evaluate, child)
			{
			}

			private static bool Evaluate(QuestBehaviourContext c)
			{
				return 0L < c.Quest.QuestTimeDeclined;
			}
		}
		/// <summary>
		/// True if quest expires if not completed on time
		/// </summary>
		protected sealed class IsTimeoutChoice : Choice<QuestBehaviourContext>
		{
			public IsTimeoutChoice(QuestBehaviourBase behaviour, Composite<QuestBehaviourContext> first, Composite<QuestBehaviourContext> second) :
				base(Evaluate, first, second)
			{
			}

			private static bool Evaluate(QuestBehaviourContext c)
			{
				var iq = c.Quest;
				// Zero or a negative value disables the timeout, so only a positive value can
				// expire the quest; the context time must be strictly past it.
				return 0L < iq.QuestTimeFinish && c.A() > iq.QuestTimeFinish;
			}
		}
		/// <summary>
		/// True if quest has success or failure rewards defined.
		/// </summary>
		protected sealed class HasRewardsCondition : Condition<QuestBehaviourContext>
		{
			public HasRewardsCondition(QuestBehaviourBase behaviour, bool includeNonPublic, Composite<QuestBehaviourContext> child) :
				base(context =>
				{
					var iqQuestItem = context.Quest;
					if (includeNonPublic)
					{
						// With includeNonPublic, any defined reward counts; otherwise both lists
						// are first filtered against Quest.B() and only a remaining match counts.
						return 0 < iqQuestItem.c().SuccessRewards.Count ||
						       0 < iqQuestItem.c().FailureRewards.Count;
					}
					else
					{
						return iqQuestItem.c().SuccessRewards.
							   A(context.Quest.Manager).
							   Any() ||
							   iqQuestItem.c().FailureRewards.
							   A(context.Quest.Manager).
							   Any();
					}
				}, child)
			{
			}
		}
		/// <summary>
		/// True if quest loops and has not reached its loop limit yet.
		/// </summary>
		protected sealed class HasLoopChoice : Choice<QuestBehaviourContext>
		{
			public HasLoopChoice(QuestBehaviourBase behaviour, Composite<QuestBehaviourContext> first, Composite<QuestBehaviourContext> second) :
				base(Evaluate, first, second)
			{
			}

			private static bool Evaluate(QuestBehaviourContext c)
			{
				// A limit of zero means no looping. With a limit of 3, the choice holds while H()
				// is 0 to 3, so H() values up to the limit itself still loop.
				return 0u < c.Quest.c().Loops &&
				       c.Quest.QuestFinishedCount < c.Quest.c().Loops + 1u;
			}
		}
		#endregion

		#region Decorators & Selectors
		/// <summary>
		/// Filter context before stopping and processing a quest task.
		/// </summary>
		protected sealed class CheckTaskAndNotifyDecorator : Decorator<QuestBehaviourContext>
		{
			/// <summary>
			/// Runs two selectors in order: the first stops the task if it is not yet in the
			/// finished list, the second rewards and notifies a finished task that is not yet
			/// rewarded. Optional tasks let the second selector succeed without a reward, so the
			/// sequence does not fail on them.
			/// </summary>
			public CheckTaskAndNotifyDecorator(QuestBehaviourBase c) : 
				base(new Sequence<QuestBehaviourContext>(
					new PrioritySelector<QuestBehaviourContext>(
						new IsTaskFinishedCondition(c, null),
						new IsTaskCompletedSwitch(c, 
							new StopTaskAction(c)
					)),
					new PrioritySelector<QuestBehaviourContext>(
						new IsTaskRewardedCondition(c, null),
						new IsTaskFinishedCondition(c,
							new Sequence<QuestBehaviourContext>(
								new FinishTaskRewardAction(c), 
								new NotifyLastCompletedTaskAndFlushAction(c))
						),
						new IsTaskFamilyCondition(c, Family.TaskOptional, null)
					)
				)
			)
			{
			}
		}

		/// <summary>
		/// Filter context before stopping and processing a quest task.
		/// </summary>
		protected sealed class CheckTaskSelector : PrioritySelector<QuestBehaviourContext>
		{
			/// <summary>
			/// Stops and rewards in one step, without the notification flush that
			/// CheckTaskAndNotifyDecorator adds.
			/// </summary>
			public CheckTaskSelector(QuestBehaviourBase c) : 
				base(
					new IsTaskFinishedCondition(c, null),
					new IsTaskCompletedSwitch(c, new Sequence<QuestBehaviourContext>(
						new StopTaskAction(c),
						new FinishTaskRewardAction(c)
					))
				)
			{
			}
		}
		#endregion

		#region Task conditions
		/// <summary>
		/// True if task is in completed tasks list already.
		/// </summary>
		protected sealed class IsTaskFinishedCondition : Condition<QuestBehaviourContext>
		{
			public IsTaskFinishedCondition(QuestBehaviourBase behaviour, Composite<QuestBehaviourContext> child) :
				base(Evaluate, child)
			{
			}

			private static bool Evaluate(QuestBehaviourContext c)
			{
				return c.Quest.FinishedTaskIdsList.Contains(c.Task.X);
			}
		}
		/// <summary>
		/// True if task has been rewarded already.
		/// </summary>
		protected sealed class IsTaskRewardedCondition : Condition<QuestBehaviourContext>
		{
			public IsTaskRewardedCondition(QuestBehaviourBase behaviour, Composite<QuestBehaviourContext> child) :
				base(Evaluate, child)
			{
			}

			private static bool Evaluate(QuestBehaviourContext c)
			{
				return c.Quest.RewardedTaskIdsList.Contains(c.Task.X);
			}
		}
		/// <summary>
		/// Switches task completion family.
		/// </summary>
		protected sealed class IsTaskCompletedSwitch : Switch<QuestBehaviourContext, Family>
		{
			public IsTaskCompletedSwitch(QuestBehaviourBase behaviour, Composite<QuestBehaviourContext> child) :
				base(Evaluate,
					new SwitchArgument<QuestBehaviourContext, Family>(Family.TaskRequired, new IsRequiredTaskCompletedDecorator(behaviour, child)),
					new SwitchArgument<QuestBehaviourContext, Family>(Family.TaskOptional, new IsOptionalTaskCompletedDecoratorContinue(behaviour, child)))
			{
			}

			private static Family Evaluate(QuestBehaviourContext c)
			{
				return c.Task.Family;
			}
		}
		/// <summary>
		/// True if task has a family equal to specified (ie. Optional or Required Tasks)
		/// </summary>
		protected sealed class IsTaskFamilyCondition : Condition<QuestBehaviourContext>
		{
			public IsTaskFamilyCondition(QuestBehaviourBase behaviour, Family targetFamily, Composite<QuestBehaviourContext> child) :
				base(context => context.Task.Family == targetFamily, child)
			{
			}
		}
		#endregion

		#region Task decorators
		/// <summary>
		/// True if task - not neceesarily quest task - is completed.
		/// Use it when checking the result of an optional task, do not use it to
		/// filter the result of a required task (if quest checks only optional tasks, required tasks - that coul be finished -
		/// will be ignored!)
		/// </summary>
		protected sealed class IsOptionalTaskCompletedDecoratorContinue : DecoratorContinue<QuestBehaviourContext>
		{
			public IsOptionalTaskCompletedDecoratorContinue(QuestBehaviourBase behaviour, Composite<QuestBehaviourContext> child) :
				base(context => context.Task.IsMissionStepCompleted(behaviour.ItemManager, context.Quest.QuestTimeStart), child)
			{
			}
		}
		/// <summary>
		/// True if task - not neceesarily quest task - is completed.
		/// Use it when checking the result of a required task.
		/// </summary>
		protected sealed class IsRequiredTaskCompletedDecorator : Decorator<QuestBehaviourContext>
		{
			public IsRequiredTaskCompletedDecorator(QuestBehaviourBase behaviour, Composite<QuestBehaviourContext> child) :
				base(context => context.Task.IsMissionStepCompleted(behaviour.ItemManager, context.Quest.QuestTimeStart), child)
			{
			}
		}
		#endregion

		#region Actions
		/// <summary>
		/// Sets quest view state.
		/// </summary>
		protected sealed class SetViewStateDecoratorContinue : DecoratorContinue<QuestBehaviourContext>
		{
			/// <summary>
			/// The notification is only sent when the view state actually changes; the child is
			/// skipped if it already matches.
			/// </summary>
			public SetViewStateDecoratorContinue(QuestBehaviourBase behaviour, QuestViewState viewState) :
				base(context => viewState != context.Quest.QuestViewState,
					new TreeAction<QuestBehaviourContext>(context =>
					{
						behaviour.Controller.SendNotification(new QuestSetViewStateNotification
						{
							QuestItem = context.Quest,
							ViewState = viewState
						});
					}))
			{
			}
		}
		/// <summary>
		/// Sets quest result.
		/// </summary>
		protected sealed class SetResultAction : TreeAction<QuestBehaviourContext>
		{
			public SetResultAction(QuestBehaviourBase behaviour, bool result) :
				base(context => context.Quest.SetQuestResult(result))
			{
			}
		}

		/// <summary>
		/// True if quest final result is successful.
		/// </summary>
		protected sealed class IsSuccessChoice : Choice<QuestBehaviourContext>
		{
			public IsSuccessChoice(QuestBehaviourBase behaviour, Composite<QuestBehaviourContext> first, Composite<QuestBehaviourContext> second) :
				base(Evaluate, first, second)
			{
			}

			private static bool Evaluate(QuestBehaviourContext c)
			{
				// Reads Value without a HasValue check, so this choice must only be evaluated
				// after a result has been set.
				return true == c.Quest.QuestResult.Value;
			}
		}
		/// <summary>
		/// Stops quest.
		/// </summary>
		protected sealed class StopAction : TreeAction<QuestBehaviourContext>
		{
			public StopAction(QuestBehaviourBase behaviour) :
				base(Perform)
			{
			}

			private static void Perform(QuestBehaviourContext c)
			{
				var iq = c.Quest;
				// With no positive expiry the stop time is the current context time; otherwise the
				// stop is stamped with the expiry time.
				iq.SetQuestTimeFinished(0L >= iq.QuestTimeFinish ? c.A() : iq.QuestTimeFinish);
			}
		}
		/// <summary>
		/// Declines quest.
		/// </summary>
		protected sealed class DeclineAction : TreeAction<QuestBehaviourContext>
		{
			public DeclineAction(QuestBehaviourBase behaviour) :
				base(Perform)
			{
			}

			private static void Perform(QuestBehaviourContext c)
			{
				c.Quest.SetQuestTimeDeclined(c.A());
			}
		}
		/// <summary>
		/// Removes complete behaviour if quest type is non-persistent.
		/// </summary>
		protected sealed class RemoveBehaviourAction : TreeAction<QuestBehaviourContext>
		{
			public RemoveBehaviourAction(QuestBehaviourBase behaviour) :
				base(context =>
				{
					behaviour.Controller.SendNotification(new BehaviourUnregisterQuestNotification
					{
						QuestItem = context.Quest
					});
				})
			{
			}
		}
		/// <summary>
		/// Restarts quest.
		/// </summary>
		protected sealed class RestartAction : TreeAction<QuestBehaviourContext>
		{
			public RestartAction(QuestBehaviourBase behaviour) :
				base(Perform)
			{
			}

			private static void Perform(QuestBehaviourContext c)
			{
				var iq = c.Quest;
				// The next start is the current context time plus the definition's aZ seconds. For
				// example, aZ = 3600 puts the restart one hour later.
				var time = new DateTime(c.A()).AddSeconds(iq.c().StartDelay);
				iq.SetQuestTimeStart(time.Ticks);
				// The stop time and result are cleared so IsRunningCondition and
				// IsUncompletedCondition hold again after the restart.
				iq.SetQuestTimeFinished(0L);
				iq.SetQuestResult(null);
				// A positive Bb gives the restarted quest an expiry Bb seconds after the new
				// start; otherwise zero disables the timeout check.
				if (0f < iq.c().QuestTimeDuration)
				{
					iq.SetQuestTimeFinish(time.AddSeconds(iq.c().QuestTimeDuration).Ticks);
				}
				else
				{
					iq.SetQuestTimeFinish(0L);
				}
			}
		}

		/// <summary>
		/// Replicate user reward point for quest.
		/// But instead of adding the reward directly to the user entity iteself (as UserItem's reward behaviour does)
		/// it notifies the first flush which sends the player rewards together with the quest response
		/// (This way it guarantees that the rewards are subscribed before sending the response!)
		/// </summary>
		protected sealed class FirstStartRewardAction : TreeAction<QuestBehaviourContext>
		{
			public FirstStartRewardAction(QuestBehaviourBase behaviour) :
				base(context =>
				{
					if (Evaluate(context))
					{
						GiveRewards(behaviour, context);
					}
				})
			{
			}

			private static bool Evaluate(QuestBehaviourContext c)
			{
				// Zero or negative means the start reward has not been marked yet.
				return 0L >= c.Quest.QuestFirstStartRewarded;
			}

			private static void GiveRewards(QuestBehaviourBase behaviour, QuestBehaviourContext context)
			{
				var iq = context.Quest;
				if (0 < iq.c().FirstStartRewards.Count)
				{
					// Rewards are not retrieved directly into user's inventory, but
					// send first to display reward views and then flush the inventory
					behaviour.Controller.SendNotification(new PlayerRewardsNotification
					{
						RewardDefinitions = iq.c().FirstStartRewards,
						Factor = 1f,
						ParentItem = iq
					});
				}
				// Mark reward
				iq.SetQuestFirstStartRewarded(behaviour.ItemManager.a());
			}
		}
		/// <summary>
		/// Replicate user reward point for quest success.
		/// </summary>
		protected sealed class SuccessRewardAction : TreeAction<QuestBehaviourContext>
		{
			public SuccessRewardAction(QuestBehaviourBase behaviour) :
				base(context =>
				{
					var iq = context.Quest;
					if (0 < iq.c().SuccessRewards.Count)
					{
						// Rewards are not retrieved directly into user's inventory, but
						// send first to display reward views and then flush the inventory
						behaviour.Controller.SendNotification(new PlayerRewardsNotification
						{
							RewardDefinitions = iq.c().SuccessRewards,
							Factor = 1f,
							ParentItem = iq
						});
					}
				})
			{
			}
		}
		/// <summary>
		/// Replicate user reward point for quest failure.
		/// </summary>
		protected sealed class FailureRewardAction : TreeAction<QuestBehaviourContext>
		{
			public FailureRewardAction(QuestBehaviourBase behaviour) :
				base(context =>
				{
					var iq = context.Quest;
					if (0 < iq.c().FailureRewards.Count)
					{
						// Rewards are not retrieved directly into user's inventory, but
						// send first to display reward views and then flush the inventory
						behaviour.Controller.SendNotification(new PlayerRewardsNotification
						{
							RewardDefinitions = iq.c().FailureRewards,
							Factor = 1f,
							ParentItem = iq
						});
					}
				})
			{
			}
		}
		/// <summary>
		/// Replicate user reward point for a quest task finish. 
		/// Also flags the task as rewarded in quest.
		/// </summary>
		protected sealed class FinishTaskRewardAction : TreeAction<QuestBehaviourContext>
		{
			public FinishTaskRewardAction(QuestBehaviourBase behaviour) :
				base(context =>
				{
					var td = context.Task;
					if (0 < td.FinishRewards.Count)
					{
						// Rewards are not retrieved directly into user's inventory, but
						// send first to display reward views and then flush the inventory
						behaviour.Controller.SendNotification(new PlayerRewardsNotification
						{
							RewardDefinitions = td.FinishRewards,
							Factor = 1f,
							ParentItem = context.Quest
						});
					}
					// The check keeps the rewarded list free of duplicates when the action runs
					// again for the same task.
					if (!context.Quest.RewardedTaskIdsList.Contains(td.X))
					{
						context.Quest.RewardedTaskIdsList.Add(td.X);
					}
				})
			{
			}
		}

		/// <summary>
		/// Stops quest task.
		/// </summary>
		protected sealed class StopTaskAction : TreeAction<QuestBehaviourContext>
		{
			public StopTaskAction(QuestBehaviourBase behaviour) :
				base(Perform)
			{
			}

			private static void Perform(QuestBehaviourContext c)
			{
				var td = c.Task;
				// The task is pushed only on its first addition to the finished list, so a
				// repeated stop sends no second notification.
				if (!c.Quest.FinishedTaskIdsList.Contains(td.X))
				{
					c.Quest.FinishedTaskIdsList.Add(td.X);
					if (!c.CompletedTaskDefinitions.Contains(td))
					{
						c.CompletedTaskDefinitions.Push(td);
					}
				}
			}
		}
		/// <summary>
		/// Sends quest task completed notification for the last completed task.
		/// Resets completed tasks list.
		/// </summary>
		protected sealed class NotifyLastCompletedTaskAndFlushAction : TreeAction<QuestBehaviourContext>
		{
			public NotifyLastCompletedTaskAndFlushAction(QuestBehaviourBase behaviour) :
				base(context =>
				{
					if (0 < context.CompletedTaskDefinitions.Count)
					{
						// Only the most recently stopped task is announced; any older entries are
						// discarded by the Clear below.
						var iiTaskDefinition = context.CompletedTaskDefinitions.Pop();
						behaviour.Controller.SendNotification(new QuestFinishTaskNotification
						{
							TaskDefinition = iiTaskDefinition,
							ParentQuestItem = context.Quest
						});
						context.CompletedTaskDefinitions.Clear();
					}
				})
			{
			}
		}
		#endregion

		#region Properties
		public IController Controller
		{
			get;
			internal set;
		}
		public UserItem User
		{
			get;
			internal set;
		}
		public ItemManager ItemManager
		{
			get;
			internal set;
		}
		#endregion

		#region Overrides
		public virtual void ExecuteBehaviourTree(IMvcHandler handler, IBehaviourActor actor, IBehaviourTreeEvent treeEvent = null)
		{
			var iqc = new QuestBehaviourContext
			{
				Event = treeEvent,
				Quest = actor as QuestItem
			};
			// The tree is built once, on the first call, and reused for every later call; each
			// call gets a fresh context, so per-event state such as the completed task stack never
			// carries over between calls.
			if (null == composite)
			{
				composite = CreateComposite();
			}
			composite.Tick(iqc);
		}
		#endregion
	}
}
