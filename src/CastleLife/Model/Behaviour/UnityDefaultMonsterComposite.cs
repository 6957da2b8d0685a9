/*
 * Builds the behaviour tree that drives a monster building's view. A Sequence first runs continue
 * decorators for produced sprites, harvest icons with the monster offers icon, the asset, the
 * construct and constructed effects and the focused selection effect. It then hands over to a
 * PrioritySelector of state handlers: removal, construction with the monster construction icon,
 * destructing, destructed, edit, production with the monster production icon, finished production
 * and repair. Every node is given this view as its owner.
 */
using Common.Math;
using Common.Tree;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;

namespace CastleLife.Model.Behaviour
{

	public class UnityDefaultMonsterComposite : TileObjectCompositeBaseView
	{
		public UnityDefaultMonsterComposite ()
		{
		}

		/// <summary>
		/// Each read builds a new set of nodes and a new edit array, so nothing is cached or shared
		/// between two trees.
		/// </summary>
		override public Composite<object> tree
		{
			get {
				// Actions handed to the edit loop: Apply, Cancel, Rotate and Destruct, in that
				// order.
				ViewEventAction[] canceledRotateAndDestructed = new ViewEventAction[]{ViewEventAction.Apply, ViewEventAction.Cancel, ViewEventAction.Rotate, ViewEventAction.Destruct};

				return new Sequence
				(
					new ProduceSpritesDecoratorContinue(this),
					new IconsLoopHarvestDecoratorContinue(this, GfxInGameIconName.Convert.CurrentOffersMonster),
					new AssetDecoratorContinue(this),
					new ConstructEffectDecoratorContinue(this),
					new ConstructedEffectDecoratorContinue(this),
					new SelectedEffectDecoratorContinue(this, GfxInGameIconName.Convert.Focused),
					new PrioritySelector
					(
						new RemoveEventDecorator(this),
						new ConstructLoopDecorator(this, AudioClipName.Convert.MonsterHouseConstruction, AfxInGameIconName.Convert.ConstructionMonster),
						new DestructingLoopDecorator(this),
						new DestructedLoopDecorator(this),
						new EditLoopDecorator(this, canceledRotateAndDestructed),
						new ProducingLoopDecorator(ProductionWarningType.Normal, this, GfxInGameIconName.Convert.ProductionMonster),
						new ProducingFinishedLoopDecorator(ProductionWarningType.Normal, this),
						new RepairLoopDecorator(this)
					)
				);
			}
		}
	}
}
