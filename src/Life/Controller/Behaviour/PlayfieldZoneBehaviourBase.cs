/*
 * Gives playfield zones a behaviour tree with the same lazy build-once, tick-per-call pattern as
 * demands, plus one helper that grants a zone's unlock rewards. The helper fires while the zone's
 * UnlockRewarded value is zero. It sends a PlayerRewardsNotification only when the zone definition
 * lists unlock rewards, then stamps UnlockRewarded with CurrentTime.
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
	abstract partial class PlayfieldZoneBehaviourBase : IBehaviourContainer
	{
		protected Composite<PlayfieldZoneBehaviourContext> composite;

		public IController Controller { get; internal set; }

		public abstract Composite<PlayfieldZoneBehaviourContext> CreateComposite();

		public virtual void ExecuteBehaviourTree( IMvcHandler handler, IBehaviourActor actor, IBehaviourTreeEvent treeEvent = null )
		{
			var context = new PlayfieldZoneBehaviourContext
			{
				Event = treeEvent,
				Zone = actor as PlayfieldZoneItem
			};

			if( null == composite )
				composite = CreateComposite();

			composite.Tick( context );
		}

		#region helper classes

		protected sealed partial class UnlockRewardDecoratorContinue : DecoratorContinue<PlayfieldZoneBehaviourContext>
		{
			public UnlockRewardDecoratorContinue( PlayfieldZoneBehaviourBase behaviour )
				: base( IsLocked, context => UnlockReward( behaviour, context ) )
			{
			}

			static bool IsLocked( PlayfieldZoneBehaviourContext context )
			{
				return 0L == context.Zone.UnlockRewarded;
			}

			static void UnlockReward( PlayfieldZoneBehaviourBase behaviour, PlayfieldZoneBehaviourContext context )
			{
				if( 0 < context.Zone.CastedDefinition.UnlockRewards.Count )
				{
					behaviour.Controller.SendNotification( new PlayerRewardsNotification
					{
						RewardDefinitions = context.Zone.CastedDefinition.UnlockRewards,
						Factor = 1f,
						ParentItem = context.Zone
					} );
				}

				// Stamped even when no rewards were sent, so zones without unlock rewards are
				// marked too, and IsLocked stops matching once a nonzero time is stored.
				context.Zone.UnlockRewarded = context.CurrentTime;
			}
		}

		#endregion
	}
}
