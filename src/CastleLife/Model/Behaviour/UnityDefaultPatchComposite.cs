/*
 * Builds the behaviour tree for a patch tile object. It has the monster tree's shape, but the
 * patch icon loop replaces the sprite and harvest steps. Its selector adds a step between removal
 * and construction: in the Idle view state, a Focused event opens the Building popup in
 * FixBuilding mode. There are no production, finished-production or repair handlers, so the edit
 * loop is the selector's last child.
 */
using Common.Math;
using Common.Tree;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;

namespace CastleLife.Model.Behaviour
{

	public class UnityDefaultPatchComposite : TileObjectCompositeBaseView
	{
		public UnityDefaultPatchComposite ()
		{
		}

		override public Composite<object> tree
		{
			get {
				// Holds the same four edit actions as the other default composites, but with
				// Destruct listed second.
				ViewEventAction[] canceledAndRotated = new ViewEventAction[]{ViewEventAction.Apply, ViewEventAction.Destruct, ViewEventAction.Cancel, ViewEventAction.Rotate};

				return new Sequence
				(
					new IconsLoopPatchDecoratorContinue(this),
					new AssetDecoratorContinue(this),
					new ConstructEffectDecoratorContinue(this),
					new ConstructedEffectDecoratorContinue(this),
					new SelectedEffectDecoratorContinue(this, GfxInGameIconName.Convert.Focused),
					new PrioritySelector
					(
						new RemoveEventDecorator(this),
						new IsCurrentViewStateDecorator(this, TileObjectViewState.Idle,
							new IsEventOfTypeDecorator(TileObjectBehaviourTreeEventType.Focused, new OpenPopupAction(this, PopupNames.Names.Building, PopupOpenType.PopupOpenTypes.FixBuilding))
						),
						new ConstructLoopDecorator(this, AudioClipName.Convert.MonsterHouseConstruction, AfxInGameIconName.Convert.ConstructionPatch),
						new DestructingLoopDecorator(this),
						new DestructedLoopDecorator(this),
						new EditLoopDecorator(this, canceledAndRotated)
					)
				);
			}
		}
	}
}
