using Common.Tree;
using Life.Model;
using Life.Unity.Model;
using CastleLife.View;

namespace CastleLife.Model.Behaviour
{
	/// <summary>
	/// Base for the playfield behaviour tree. Subclasses build the tree in Root, and every node
	/// reaches the playfield view through Mediator.
	/// </summary>
	public abstract class PlayfieldBehaviourBase
	{
		internal sealed class IsPlayfieldActiveChangedNotificationDecorator : Decorator
		{
			public IsPlayfieldActiveChangedNotificationDecorator(Composite<object> child)
				: base(Evaluate, child)
			{
			}

			private static bool Evaluate(object arguments)
			{
				return arguments is NotificationEvent &&
				       (arguments as NotificationEvent).Notification is PlayfieldActiveChangedNotification;
			}
		}

		internal sealed class CleanUpAction : TreeAction
		{
			private PlayfieldBehaviourBase behaviour;

			public CleanUpAction(PlayfieldBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				this.behaviour.Mediator.CleanUp();
			}
		}

		/// <summary>
		/// Highlights the zones that border the selected zone along an edge.
		/// </summary>
		internal sealed class HighlightNeighbourZonesAction : TreeAction
		{
			private PlayfieldBehaviourBase behaviour;

			public HighlightNeighbourZonesAction(PlayfieldBehaviourBase behaviour)
			{
				this.behaviour = behaviour;
			}

			protected override void Execute(object arguments)
			{
				var zones = this.behaviour.Mediator.AnimateToZone((arguments as PlayfieldZoneSelectedEvent).PlayfieldZoneDefinition);
				this.behaviour.Mediator.AssignNewUnits(Common.Linq.Enumerable.ToArray(zones), true);
			}
		}

		public abstract Composite<object> Root { get; }

		public UnityPlayfieldMainMediator Mediator { get; private set; }

		public void Initialize(UnityPlayfieldMainMediator mediator)
		{
			this.Mediator = mediator;
		}
	}
}
