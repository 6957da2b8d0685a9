/*
 * Drives one demand item through a behaviour tree whose nodes are small helper classes built from
 * predicates and actions over a DemandBehaviourContext. ExecuteBehaviourTree wraps the actor and
 * optional event in a fresh context, builds the tree through the subclass's CreateComposite on
 * first use, and ticks it. Conditions read timing and flag fields on the DemandItem. Actions
 * either change those fields directly or send notifications through Controller, so Controller must
 * be assigned before a tick reaches an action.
 */
using System;
using System.Linq;
using Common.Utility;
using Common.Tree;
using Common.Mvc;
using Common.Tree.Base;
using Life.Model;
using Life.Model.Data;

namespace Life.Controller.Behaviour
{
	abstract partial class DemandBehaviourBase : IBehaviourContainer
	{
		#region members

		/// <summary>
		/// Built once and then reused, so the same node instances serve every actor ticked through
		/// this behaviour; per-call data lives only in the context passed to Tick.
		/// </summary>
		protected Composite<DemandBehaviourContext> composite;

		/// <summary>
		/// The helpers capture this behaviour and read Controller when their lambda runs, not when
		/// they are constructed.
		/// </summary>
		public IController Controller { get; internal set; }

		#endregion

		/// <summary>
		/// Called from ExecuteBehaviourTree only while composite is null.
		/// </summary>
		public abstract Composite<DemandBehaviourContext> CreateComposite();

		public virtual void ExecuteBehaviourTree( IMvcHandler handler, IBehaviourActor actor, IBehaviourTreeEvent treeEvent = null )
		{
			// Nodes read context.Demand without a null check, so the actor must be a DemandItem;
			// any other actor leaves Demand null.
			var context = new DemandBehaviourContext
			{
				Event = treeEvent,
				Demand = actor as DemandItem
			};

			if( null == composite )
				composite = CreateComposite();

			composite.Tick( context );
		}

		#region helper classes

		protected sealed partial class NeedsSetupDecoratorContinue : DecoratorContinue<DemandBehaviourContext>
		{
			public NeedsSetupDecoratorContinue( DemandBehaviourBase behaviour, Composite<DemandBehaviourContext> child )
				: base( NeedsSetup, child )
			{
			}

			static bool NeedsSetup( DemandBehaviourContext context )
			{
				return !context.Demand.ExecutionPossible;
			}
		}

		protected sealed class SetupAction : TreeAction<DemandBehaviourContext>
		{
			/// <summary>
			/// Second counts become TimeSpan ticks before sending; for example 14400 seconds gives
			/// 144,000,000,000 ticks at 10,000,000 ticks per second.
			/// </summary>
			public SetupAction( DemandBehaviourBase behaviour, int absenceDurationInSeconds, int runningDurationInSeconds )
				: base( context => behaviour.Controller.SendNotification( new DemandSetupItemNotification
				{
					DemandItem = context.Demand,
					DemandAbsenceDuration = TimeSpan.FromSeconds( absenceDurationInSeconds ).Ticks,
					DemandRunningDuration = TimeSpan.FromSeconds( runningDurationInSeconds ).Ticks
				} ) )
			{
			}
		}

		protected sealed class SetupWithoutWaitingAction : TreeAction<DemandBehaviourContext>
		{
			/// <summary>
			/// Same as SetupAction but with an absence duration of 0 ticks, so no waiting period is
			/// requested.
			/// </summary>
			public SetupWithoutWaitingAction( DemandBehaviourBase behaviour, int runningDurationInSeconds )
				: base( context => behaviour.Controller.SendNotification( new DemandSetupItemNotification
				{
					DemandItem = context.Demand,
					DemandAbsenceDuration = 0L,
					DemandRunningDuration = TimeSpan.FromSeconds( runningDurationInSeconds ).Ticks
				} ) )
			{
			}
		}

		protected sealed partial class HasExistingOffersChoice : Choice<DemandBehaviourContext>
		{
			public HasExistingOffersChoice( DemandBehaviourBase behaviour, Composite<DemandBehaviourContext> first, Composite<DemandBehaviourContext> second )
				: base( HasExistingOffers, first, second )
			{
			}

			static bool HasExistingOffers( DemandBehaviourContext context )
			{
				// Any offer picks the first branch; an empty Offers collection picks the second.
				return 0 != context.Demand.Offers.Count;
			}
		}
		protected sealed partial class IsSetupDecoratorContinue : DecoratorContinue<DemandBehaviourContext>
		{
			public IsSetupDecoratorContinue( DemandBehaviourBase behaviour, Composite<DemandBehaviourContext> child )
				: base( IsDemandSetup, child )
			{
			}

			static bool IsDemandSetup( DemandBehaviourContext context )
			{
				// Complement of NeedsSetup and checked after it in the sequence, so if the setup
				// notification makes ExecutionPossible true, the set-up branch can run in the same
				// tick.
				return context.Demand.ExecutionPossible;
			}
		}

		protected sealed partial class AbsenceBoostAction : TreeAction<DemandBehaviourContext>
		{
			/// <summary>
			/// Does nothing unless the tick carries a BoostEvent.
			/// </summary>
			public AbsenceBoostAction( DemandBehaviourBase behaviour )
				: base( context =>
				{
					if( IsBoostEvent( context ) )
						ApplyBoost( context );
				} )
			{
			}

			static bool IsBoostEvent( DemandBehaviourContext context )
			{
				return context.IsEvent<BoostEvent>();
			}

			static void ApplyBoost( DemandBehaviourContext context )
			{
				DemandItem demand = context.Demand;
				// With AbsenceDuration 36,000,000,000 ticks and BoostFactor 0.5, boost is
				// 18,000,000,000 ticks, which moves the start that much earlier.
				double boost = (double)demand.AbsenceDuration * (double)( context.Event as BoostEvent ).BoostFactor;
				long startTime = new DateTime( demand.DemandTimeStart ).AddTicks( (long)( boost * -1d ) ).Ticks;
				// The start is clamped so it never moves before CurrentTime; start 1000, boost 300
				// and current 900 give max(700, 900) = 900.
				demand.DemandTimeStart = Math.Max( startTime, context.CurrentTime );
				// Finish is recomputed from the new start so the run keeps its length; start 900
				// with RunningDuration 500 gives finish 1400.
				demand.DemandTimeFinish = demand.DemandTimeStart + demand.RunningDuration;
			}
		}

		protected sealed partial class IsApplyEventDecoratorContinue : DecoratorContinue<DemandBehaviourContext>
		{
			public IsApplyEventDecoratorContinue( Composite<DemandBehaviourContext> child )
				: base( IsApplyEvent, child )
			{
			}

			/// <summary>
			/// Event gates differ only in the type passed to IsEvent, which is false when the tick
			/// has no event.
			/// </summary>
			static bool IsApplyEvent( DemandBehaviourContext context )
			{
				return context.IsEvent<ApplyEvent>();
			}
		}
		protected sealed partial class IsCancelEventDecoratorContinue : DecoratorContinue<DemandBehaviourContext>
		{
			public IsCancelEventDecoratorContinue( Composite<DemandBehaviourContext> child )
				: base( IsCancelEvent, child )
			{
			}

			static bool IsCancelEvent( DemandBehaviourContext context )
			{
				return context.IsEvent<CancelEvent>();
			}
		}
		protected sealed partial class IsExecuteEventDecoratorContinue : DecoratorContinue<DemandBehaviourContext>
		{
			public IsExecuteEventDecoratorContinue( Composite<DemandBehaviourContext> child )
				: base( IsExecuteEvent, child )
			{
			}

			static bool IsExecuteEvent( DemandBehaviourContext context )
			{
				return context.IsEvent<ExecuteEvent>();
			}
		}

		protected sealed partial class CanFinishDecoratorContinue : DecoratorContinue<DemandBehaviourContext>
		{
			public CanFinishDecoratorContinue( DemandBehaviourBase behaviour, Composite<DemandBehaviourContext> child )
				: base( CanFinish, child )
			{
			}

			static bool CanFinish( DemandBehaviourContext context )
			{
				return context.Demand.FinishGuaranteed;
			}
		}

		protected sealed partial class AllOffersExecutedChoice : Choice<DemandBehaviourContext>
		{
			public AllOffersExecutedChoice( DemandBehaviourBase behaviour, Composite<DemandBehaviourContext> first, Composite<DemandBehaviourContext> second )
				: base( AllOffersExecuted, first, second )
			{
			}

			/// <summary>
			/// Uses the same FinishGuaranteed flag as CanFinish, so both nodes agree for the same
			/// demand state.
			/// </summary>
			static bool AllOffersExecuted( DemandBehaviourContext context )
			{
				return context.Demand.FinishGuaranteed;
			}
		}

		protected sealed class ExecuterOfferAction : TreeAction<DemandBehaviourContext>
		{
			public ExecuterOfferAction( DemandBehaviourBase behaviour )
				: base( context =>
				{
					// The ExecuteEvent item must be a DemandOfferItem; in DemandDefaultBehaviour
					// this action sits behind IsExecuteEventDecoratorContinue.
					var demandOfferItem = ( context.Event as ExecuteEvent ).Item as DemandOfferItem;

					behaviour.Controller.SendNotification( new OfferExecuteNotification
					{
						OfferItem = demandOfferItem.ScenarioOffer,
						Owner = demandOfferItem,
						Callback = ( success, items ) =>
						{
							// Executed is set only when the callback runs and reports success; a
							// failure leaves the flag as it was.
							if( success )
								demandOfferItem.Executed = true;
						}
					} );
				} )
			{
			}
		}

		protected sealed class CancelDemandAction : TreeAction<DemandBehaviourContext>
		{
			public CancelDemandAction( DemandBehaviourBase behaviour )
				: base( context =>
				{
					// Ending at the current time makes the demand count as finished (DemandTimeFinish <=
					// CurrentTime) on the next tick, which then renews it.
					context.Demand.DemandTimeFinish = context.CurrentTime;
					context.Demand.DemandTimeFinished = context.Demand.DemandTimeFinish;

					behaviour.Controller.SendNotification( new PlayerDismissRewardsNotification
					{
						ParentItem = context.Demand
					} );

					behaviour.Controller.SendNotification( new DemandCancelNotification
					{
						DemandItem = context.Demand
					} );
				} )
			{
			}
		}

		protected sealed class RenewDemandAction : TreeAction<DemandBehaviourContext>
		{
			public RenewDemandAction( DemandBehaviourBase behaviour, int absenceDurationInSeconds, int runningDurationInSeconds )
				: base( context => behaviour.Controller.SendNotification( new DemandRenewNotification
				{
					DemandItem = context.Demand,
					DemandAbsenceDuration = TimeSpan.FromSeconds( absenceDurationInSeconds ).Ticks,
					DemandRunningDuration = TimeSpan.FromSeconds( runningDurationInSeconds ).Ticks
				} ) )
			{
			}
		}
		protected sealed class ExecuteDemandAction : TreeAction<DemandBehaviourContext>
		{
			public ExecuteDemandAction( DemandBehaviourBase behaviour )
				: base( context =>
				{
					// Upfront rewards are requested first, and the finish fields are set before
					// DemandIncreaseExecutedNotification goes out.
					behaviour.Controller.SendNotification( new PlayerRewardUpfrontNotification
					{
						ParentItem = context.Demand
					} );

					context.Demand.DemandTimeFinish = context.CurrentTime;
					context.Demand.DemandTimeFinished = context.Demand.DemandTimeFinish;

					behaviour.Controller.SendNotification( new DemandIncreaseExecutedNotification
					{
						DemandItem = context.Demand
					} );
				} )
			{
			}
		}
		protected sealed class ExpireDemandAction : TreeAction<DemandBehaviourContext>
		{
			/// <summary>
			/// Unlike CancelDemandAction, this action leaves the finish times untouched and sends
			/// DemandExpireNotification.
			/// </summary>
			public ExpireDemandAction( DemandBehaviourBase behaviour )
				: base( context =>
				{
					behaviour.Controller.SendNotification( new PlayerDismissRewardsNotification
					{
						ParentItem = context.Demand
					} );

					behaviour.Controller.SendNotification( new DemandExpireNotification
					{
						DemandItem = context.Demand
					} );
				} )
			{
			}
		}
		protected sealed partial class HasExpiredChoice : Choice<DemandBehaviourContext>
		{
			public HasExpiredChoice( DemandBehaviourBase behaviour, Composite<DemandBehaviourContext> first, Composite<DemandBehaviourContext> second )
				: base( HasExpired, first, second )
			{
			}

			static bool HasExpired( DemandBehaviourContext context )
			{
				// Strict < means finish 1000 at current 1000 is not expired, but it is at 1001.
				return context.Demand.DemandTimeFinish < context.CurrentTime;
			}
		}
		protected sealed partial class IsRunningChoice : Choice<DemandBehaviourContext>
		{
			public IsRunningChoice( DemandBehaviourBase behaviour, Composite<DemandBehaviourContext> first, Composite<DemandBehaviourContext> second )
				: base( IsRunning, first, second )
			{
			}

			static bool IsRunning( DemandBehaviourContext context )
			{
				// Half-open interval: start 900 and finish 1400 count as running for current 900
				// through 1399.
				return context.Demand.DemandTimeStart <= context.CurrentTime &&
				       context.Demand.DemandTimeFinish > context.CurrentTime;
			}
		}
		protected sealed partial class IsFinishedChoice : Choice<DemandBehaviourContext>
		{
			public IsFinishedChoice( DemandBehaviourBase behaviour, Composite<DemandBehaviourContext> first, Composite<DemandBehaviourContext> second )
				: base( IsFinished, first, second )
			{
			}

			static bool IsFinished( DemandBehaviourContext context )
			{
				// Uses <= unlike HasExpired, so a finish set equal to CurrentTime by the cancel or
				// execute actions counts as finished without counting as expired.
				return context.Demand.DemandTimeFinish <= context.CurrentTime;
			}
		}
		protected sealed class SetViewStateDecoratorContinue : DecoratorContinue<DemandBehaviourContext>
		{
			/// <summary>
			/// The notification goes out only when State differs from the target, so repeated ticks
			/// in the same state send nothing.
			/// </summary>
			public SetViewStateDecoratorContinue( DemandBehaviourBase behaviour, DemandViewState viewState )
				: base(
					context => viewState != context.Demand.State,
					context => behaviour.Controller.SendNotification( new DemandSetViewStateNotification
					{
						DemandItem = context.Demand,
						ViewState = viewState
					} ) )
			{
			}
		}

		#endregion
	}
}
