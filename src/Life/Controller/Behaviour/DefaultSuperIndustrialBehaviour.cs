/*
 * Defines the super-industrial building's behaviour tree, which is identical to
 * DefaultProductionBehaviour's, so a change meant for both must be made in each file.
 */
using Common.Tree;
using Life.Model;
using System;
using UnityEngine;

namespace Life.Controller.Behaviour
{
  internal sealed class DefaultSuperIndustrialBehaviour : HarvestBuildingBehaviourBase
  {
    public DefaultSuperIndustrialBehaviour()
      : base()
    {
    }

    public override Composite<TileObjectBehaviourContext> GetRootComposite()
    {
      // The production loop receives 1 and Math.Round(1 / 13.0, 4), which is 0.0769 after rounding
      // 0.076923 to four places.
      return new PrioritySelector<TileObjectBehaviourContext>(new Composite<TileObjectBehaviourContext>[] {
        new ConstructAndRepairDecorator(this, TileObjectViewState.Idle),
        new DestructRunningAndProduceDecorator(this),
        new DestructTriggerDecorator(this),
        new EditRunningDecorator(this),
        new EditTriggerDecorator(this),
        // Production:
        new RepairDecorator(this),
        new ProductionLoopDecorator(this, 1, Math.Round(1 / 13.0, 4)),
      });
    }
  }
}
