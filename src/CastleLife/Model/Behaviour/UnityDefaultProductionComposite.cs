/*
 * Builds the behaviour tree for a general production building. It is node for node the monster
 * tree, but it uses the general offers, construction and production icons instead of the monster
 * ones. The selector runs removal, construction, destructing, destructed, edit, production,
 * finished production and repair.
 */
using Common.Math;
using Common.Tree;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Model.Behaviour;
using System;

namespace CastleLife.Model.Behaviour
{

	public class UnityDefaultProductionComposite : TileObjectCompositeBaseView
	{
		public UnityDefaultProductionComposite ()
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
					new AssetDecoratorContinue(this),
					new ConstructEffectDecoratorContinue(this),
					new ConstructedEffectDecoratorContinue(this),
					new SelectedEffectDecoratorContinue(this, GfxInGameIconName.Convert.Focused),
					new PrioritySelector
					(
						new RemoveEventDecorator(this),
						new ConstructLoopDecorator(this, AudioClipName.Convert.MonsterHouseConstruction, AfxInGameIconName.Convert.Construction),
						new DestructingLoopDecorator(this),
						new DestructedLoopDecorator(this),
						new EditLoopDecorator(this, canceledRotateAndDestructed),
						new ProducingLoopDecorator(ProductionWarningType.Normal, this, GfxInGameIconName.Convert.Production),
						new ProducingFinishedLoopDecorator(ProductionWarningType.Normal, this),
						new RepairLoopDecorator(this)
					)
				);
			}
		}
	}
}
