/*
 * Builds the plant tree with two swaps. The asset step is AssetInterstageDecoratorContinue instead
 * of AssetDecoratorContinue. Production runs through ProducingLoopIgnoreHarvestHalfDecorator
 * instead of ProducingLoopDecorator. The order of the sequence and the selector, the plant
 * construction and production icons, and the lack of construct, constructed and selected effects
 * all match the plain plant composite.
 */
using Common.Math;
using Common.Tree;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;

namespace CastleLife.Model.Behaviour
{

	public class UnityDefaultPlantDecayComposite : TileObjectCompositeBaseView
	{
		public UnityDefaultPlantDecayComposite ()
		{
		}

		override public Composite<object> tree
		{
			get {
				// Actions handed to the edit loop: Apply, Cancel, Rotate and Destruct.
				ViewEventAction[] canceledRotateAndDestructed = new ViewEventAction[]{ViewEventAction.Apply, ViewEventAction.Cancel, ViewEventAction.Rotate, ViewEventAction.Destruct};

				return new Sequence
				(
					new ProduceSpritesDecoratorContinue(this),
					new IconsLoopHarvestDecoratorContinue(this, GfxInGameIconName.Convert.CurrentOffers),
					new AssetInterstageDecoratorContinue(this),
					new PrioritySelector
					(
						new RemoveEventDecorator(this),
						new ConstructLoopDecorator(this, AudioClipName.Convert.MonsterHouseConstruction, AfxInGameIconName.Convert.ConstructionPlant),
						new DestructingLoopDecorator(this),
						new DestructedLoopDecorator(this),
						new EditLoopDecorator(this, canceledRotateAndDestructed),
						new ProducingLoopIgnoreHarvestHalfDecorator(ProductionWarningType.Normal, this, GfxInGameIconName.Convert.ProductionPlant),
						new ProducingFinishedLoopDecorator(ProductionWarningType.Normal, this),
						new RepairLoopDecorator(this)
					)
				);
			}
		}
	}
}
