/*
 * Defines a production building's behaviour tree, a selector that puts construction, destruction
 * and editing decorators ahead of the production decorators at the end of the list.
 */
using Common.Tree;
using Life.Model;
using System;
using UnityEngine;

namespace Life.Controller.Behaviour
{
  internal sealed class DefaultProductionBehaviour : HarvestBuildingBehaviourBase
  {
    public DefaultProductionBehaviour()
      : base()
    {
    }

    public override Composite<TileObjectBehaviourContext> GetRootComposite()
    {
      // ProductionLoopDecorator gets 1 and Math.Round(1 / 13.0, 4), which rounds 0.076923 to
      // 0.0769. RepairDecorator also sits ahead of the loop, besides the repair inside
      // ConstructAndRepairDecorator.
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
