/*
 * Builds the behaviour tree for a plant tile object. The Sequence produces sprites, shows harvest
 * icons with the general offers icon and the asset. A PrioritySelector then handles removal,
 * construction with the plant construction icon, destructing, destructed, edit, production with
 * the plant production icon, finished production and repair. Unlike the monster and production
 * trees, it has no construct, constructed or selected effect steps.
 */
using Common.Math;
using Common.Tree;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;

namespace CastleLife.Model.Behaviour
{

	public class UnityDefaultPlantComposite : TileObjectCompositeBaseView
	{
		public UnityDefaultPlantComposite ()
		{
		}

		/// <summary>
		/// A new tree is built on every read.
		/// </summary>
		override public Composite<object> tree
		{
			get {
				// Actions handed to the edit loop: Apply, Cancel, Rotate and Destruct.
				ViewEventAction[] canceledRotateAndDestructed = new ViewEventAction[]{ViewEventAction.Apply, ViewEventAction.Cancel, ViewEventAction.Rotate, ViewEventAction.Destruct};

				return new Sequence
				(
					new ProduceSpritesDecoratorContinue(this),
					new IconsLoopHarvestDecoratorContinue(this, GfxInGameIconName.Convert.CurrentOffers),
					new AssetDecoratorContinue(this),
					new PrioritySelector
					(
						new RemoveEventDecorator(this),
						new ConstructLoopDecorator(this, AudioClipName.Convert.MonsterHouseConstruction, AfxInGameIconName.Convert.ConstructionPlant),
						new DestructingLoopDecorator(this),
						new DestructedLoopDecorator(this),
						new EditLoopDecorator(this, canceledRotateAndDestructed),
						new ProducingLoopDecorator(ProductionWarningType.Normal, this, GfxInGameIconName.Convert.ProductionPlant),
						new ProducingFinishedLoopDecorator(ProductionWarningType.Normal, this),
						new RepairLoopDecorator(this)
					)
				);
			}
		}
	}
}
