/*
 * Chooses how progress is loaded and how the cloud connection is settled before loading, with
 * remove, apply and cancel events selecting among branches. When loading is allowed and a progress
 * list exists with several owners, a remove event keeps local progress, an apply event keeps cloud
 * progress, and any other tick shows the load-source prompt. A single owner is adopted directly,
 * and a missing list is created. Otherwise, login state, the expected identifier and login attempt
 * counters choose between reconnecting, resetting local progress, logging out, prompting, or
 * trying a silent and then a user login.
 */
using Common.Utility;
using Common.Tree;
using Common.Mvc;
using Common.Tree.Base;
using Life.Model;
using Life.Model.Data;
namespace Life.Controller.Behaviour
{
	public sealed class ProgressLoadBehaviour : ProgressBehaviourBase
	{
		/// <summary>
		/// Returns a new tree on each call; the connection path is the second child of the root
		/// PrioritySelector, tried when the load path does not succeed.
		/// </summary>
		public override Composite<ProgressBehaviourContext> A()
		{
			// Branches that change flags end with ReTickAction. A matching identifier enables the
			// cloud connection and loading, then re-ticks so the next pass can take the load
			// branch. On a mismatch, cancel logs out, resets user login attempts and clears the
			// cloud setting to null. When not logged in, cancel or ConnectCloud(false) goes
			// offline with a hint. Apply or ConnectCloud(true) re-ticks offline if user login
			// attempts exist; otherwise it counts an attempt and logs in non-silently.
			return new PrioritySelector<ProgressBehaviourContext>(
				new CanLoadCondition(
			   		new IsProgressListAvailableChoice(
			   			new HasMultipleOwnersChoice(
			   				new PrioritySelector<ProgressBehaviourContext>(
			   					new IsRemoveEventCondition( new Sequence<ProgressBehaviourContext>(
			   						new FilterProgressesAction( ProgressSource.Local ),
			   						new ProgressAdoptAction()
			   					) ),
			   					new IsApplyEventCondition( new Sequence<ProgressBehaviourContext>(
			   						new FilterProgressesAction(ProgressSource.Cloud),
			   						new ProgressAdoptAction()
			   					) ),
								new Sequence<ProgressBehaviourContext>(
									new SetCurrentProgressesAction(),
									new PromptAction(ProgressPrompt.ProgressLoadSource)
								)
			   				),
			   				new ProgressAdoptAction()
			   			),
			   			new ProgressCreateListAction()
			   		)
				),

			   		new IsLoggedInChoice(
			   			new HasExpectedIdentifierChoice(
			   				new Sequence<ProgressBehaviourContext>(
			   					new SetConnectCloudDecoratorContinue(true),
			   					new ReplaceExpectedIdentifierAction( false ),
			   					new SetCanLoadDecoratorContinue( true ),
			   					new ReTickAction()
			   			 	),
			   				new PrioritySelector<ProgressBehaviourContext>(
			   					new IsApplyEventCondition(
			   						new Sequence<ProgressBehaviourContext>(
			   							new ReplaceExpectedIdentifierAction( false ),
			   							new ProgressResetAction(ProgressSource.Local),
			   							new ReTickAction()
			   						)
			   					),
			   					new IsCancelEventCondition(
			   						new Sequence<ProgressBehaviourContext>(
			   							new LogoutAction(),
			   							new ResetUserLoginAttemptsDecoratorContinue(),
			   							new SetConnectCloudDecoratorContinue( null ),
			   							new ReTickAction()
			   						)
			   					),
								new PromptAction(ProgressPrompt.ProgressReset)
			   				)
			   			),

			   			new HasSilentLoginAttemptsChoice(
			   				new PrioritySelector<ProgressBehaviourContext>(
			   					new Sequence<ProgressBehaviourContext>(
			   						new PrioritySelector<ProgressBehaviourContext>(
			   							new ConnectCloudCondition(false),
			   							new IsCancelEventCondition()
			   						),
			   						new Sequence<ProgressBehaviourContext>(
			   							new SetConnectCloudDecoratorContinue(false),
			   							new PromptAction(ProgressPrompt.HintOffline),
			   							new SetCanLoadDecoratorContinue(true),
			   							new ReTickAction()
			   						)
			   					),
			   					new Sequence<ProgressBehaviourContext>(
			   						new PrioritySelector<ProgressBehaviourContext>(
			   							new ConnectCloudCondition(true),
			   							new IsApplyEventCondition()
			   						),
			   						new HasUserLoginAttemptsChoice(
			   							new Sequence<ProgressBehaviourContext>(
			   								new SetConnectCloudDecoratorContinue(false),
			   								new ReTickAction()
			   							),
			   							new Sequence<ProgressBehaviourContext>(
			   								new SetConnectCloudDecoratorContinue(true),
			   								new IncreaseUserLoginAttemptsDecoratorContinue(),
			   								new LoginAction(false)
			   							)
			   					)
			   				),
			   				new PromptAction(ProgressPrompt.ConnectCloud)
			   			),

			   				new Sequence<ProgressBehaviourContext>(
			   					new IncreaseSilentLoginAttemptsDecoratorContinue(),
			   					new LoginAction(true)
			   				)
			   			)
		   			)
		   		);

		}
	}
}
