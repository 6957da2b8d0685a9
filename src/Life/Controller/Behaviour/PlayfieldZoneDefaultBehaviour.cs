/*
 * Default zone tree: a one-step sequence that grants unlock rewards until the zone is stamped as
 * rewarded.
 */
using Common.Utility;
using Common.Tree;
using Common.Mvc;
using Common.Tree.Base;
using Life.Model;
using Life.Model.Data;
namespace Life.Controller.Behaviour
{
	sealed class PlayfieldZoneDefaultBehaviour : PlayfieldZoneBehaviourBase
	{
		public override Composite<PlayfieldZoneBehaviourContext> CreateComposite()
		{
			return new Sequence<PlayfieldZoneBehaviourContext>(
				new UnlockRewardDecoratorContinue( this )
			);
		}
	}
}
