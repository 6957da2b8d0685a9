/*
 * Builds the default demand tree. A demand that cannot execute yet is set up first, with an
 * absence wait if it already has offers and without one otherwise. Once set up, it is classified
 * as expired, running or waiting. An expired demand whose finish is guaranteed shows Complete and,
 * on an apply event, executes and renews; otherwise it expires and renews. A running demand
 * handles cancel, offer-execute and apply events, then renews once finished or refreshes its view
 * state. A waiting demand shows Waiting and accepts boosts.
 */
using Common.Utility;
using Common.Tree;
using Common.Mvc;
using Common.Tree.Base;
using Life.Model;
using Life.Model.Data;

namespace Life.Controller.Behaviour
{
	sealed class DemandDefaultBehaviour : DemandBehaviourBase
	{
		public override Composite<DemandBehaviourContext> CreateComposite()
		{
			// Setup and all three renewals use 14400 seconds of absence and 61200 of running, and
			// SetupWithoutWaitingAction repeats the running time. Setup precedes the set-up check
			// so that a freshly set-up demand can be classified in the same tick.
			return new Sequence<DemandBehaviourContext>(
				new NeedsSetupDecoratorContinue( this,
					new HasExistingOffersChoice( this,
						new SetupAction( this, 14400, 61200 ),
						new SetupWithoutWaitingAction( this, 61200 ) ) ),
				new IsSetupDecoratorContinue( this,
					new HasExpiredChoice( this,
						new AllOffersExecutedChoice( this,
							new Sequence<DemandBehaviourContext>(
								new SetViewStateDecoratorContinue( this, DemandViewState.Complete ),
								new IsApplyEventDecoratorContinue( new Sequence<DemandBehaviourContext>(
									new ExecuteDemandAction( this ),
									new SetViewStateDecoratorContinue( this, DemandViewState.Executed ),
									new RenewDemandAction( this, 14400, 61200 ) ) ) ),
							new Sequence<DemandBehaviourContext>(
								new ExpireDemandAction( this ),
								new SetViewStateDecoratorContinue( this, DemandViewState.Expired ),
								new RenewDemandAction( this, 14400, 61200 ) ) ),
						new IsRunningChoice( this,
							new Sequence<DemandBehaviourContext>(
								new IsCancelEventDecoratorContinue( new Sequence<DemandBehaviourContext>(
									new CancelDemandAction( this ),
									new SetViewStateDecoratorContinue( this, DemandViewState.Canceled ) ) ),
								new IsExecuteEventDecoratorContinue( new ExecuterOfferAction( this ) ),
								new IsApplyEventDecoratorContinue( new CanFinishDecoratorContinue( this,
									new Sequence<DemandBehaviourContext>(
										new ExecuteDemandAction( this ),
										new SetViewStateDecoratorContinue( this, DemandViewState.Executed ) ) ) ),
								new IsFinishedChoice( this,
									new RenewDemandAction( this, 14400, 61200 ),
									new AllOffersExecutedChoice( this,
										new SetViewStateDecoratorContinue( this, DemandViewState.Complete ),
										new SetViewStateDecoratorContinue( this, DemandViewState.Running ) ) ) ),
							new Sequence<DemandBehaviourContext>(
								new SetViewStateDecoratorContinue( this, DemandViewState.Waiting ),
								new AbsenceBoostAction( this ) ) ) ) ) );
		}

	}
}
