/*
 * Gives tile objects behaviour-tree logic: an abstract base that builds its root node once, then
 * ticks it with a fresh context on each ExecuteBehaviourTree call, plus nested node classes that
 * subclasses assemble into trees. The nodes cover construction, destruction, edit mode, offers,
 * unregistering and downgrading. Condition and Choice nodes read tick values and event types from
 * the tile object item in the context. Action nodes write timestamps back to that item or send
 * controller notifications. Reinitialize must supply the controller before any node sends a
 * notification, because every handler fetches it through a() at the moment it runs.
 */
using Common.Linq;
using Common.Mvc;
using Common.Tree;
using Common.Tree.Base;
using Life.Model;
using Life.Model.Data;
using System;
using System.Collections.Generic;

namespace Life.Controller.Behaviour
{
  internal abstract partial class TileObjectBehaviourBase: IBehaviourContainer
  {
    /// <summary>
    /// Set only by Reinitialize and read only through a(); it stays null until Reinitialize runs.
    /// Handlers keep the behaviour rather than the controller, so replacing it later reaches trees
    /// that are already built.
    /// </summary>
    private IController controller;
    /// <summary>
    /// Cached root node. ExecuteBehaviourTree fills it from GetRootComposite on the first tick and
    /// reuses it on every later tick.
    /// </summary>
    protected Composite<TileObjectBehaviourContext> composite;

    /// <summary>
    /// Subclasses return the root node of their tree. ExecuteBehaviourTree calls this only while
    /// composite is null, so it normally runs once per instance.
    /// </summary>
    public abstract Composite<TileObjectBehaviourContext> GetRootComposite();

    protected TileObjectBehaviourBase()
    {
    }

    /// <summary>
    /// Returns the controller passed to Reinitialize, or null before that call. Every notifying
    /// handler in this file reads the controller through here when it executes.
    /// </summary>
    public IController a()
    {
      return this.controller;
    }

    /// <summary>
    /// Only swaps the controller. The cached tree is kept and picks up the new controller on its
    /// next notification.
    /// </summary>
    internal void Reinitialize(IController controller)
    {
      this.controller = controller;
    }

    /// <summary>
    /// A new context is built on every call, so the event and actor apply to this tick alone.
    /// treeEvent defaults to null for ticks that carry no event.
    /// </summary>
    public virtual void ExecuteBehaviourTree(IMvcHandler handler, IBehaviourActor actor, IBehaviourTreeEvent treeEvent = null)
    {
      TileObjectBehaviourContext objectBehaviourContext = new TileObjectBehaviourContext();
      // The event is stored first; the event-type conditions and the boost handlers read it back
      // during the tick.
      objectBehaviourContext.A(treeEvent);
      // Both as-casts give null when the actor is not of that type, so an actor of neither type
      // leaves both slots null rather than throwing.
      objectBehaviourContext.A(actor as TileObjectItem);
      objectBehaviourContext.A(actor as HarvestBuildingItem);
      TileObjectBehaviourContext context = objectBehaviourContext;
      // The root is built lazily on the first tick and then cached.
      if (null == (CompositeBase) this.composite)
        this.composite = this.GetRootComposite();
      this.composite.Tick(context);
    }

    protected sealed class ConstructDecorator : Decorator<TileObjectBehaviourContext>
    {
      public ConstructDecorator(TileObjectBehaviourBase behaviour, TileObjectViewState viewState, bool notify = true)
        : base((Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.IsUnconstructedCondition(behaviour, (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.IsConstructingChoice(behaviour, (Composite<TileObjectBehaviourContext>) new Sequence<TileObjectBehaviourContext>(new Composite<TileObjectBehaviourContext>[2]
        {
          (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.ConstructBoostDecoratorContinue(behaviour),
          (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.FinishConstructionSelector(behaviour, viewState, notify)
        }), (Composite<TileObjectBehaviourContext>) new Sequence<TileObjectBehaviourContext>(new Composite<TileObjectBehaviourContext>[3]
        {
          (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.ConstructStartAction(behaviour),
          (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.ConstructStartRewardDecoratorContinue(behaviour),
          (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.FinishConstructionSelector(behaviour, viewState, notify)
        }))))
      {
      }
    }

    /// <summary>
    /// Two children: the first is gated by IsConstructFinishCondition (timestamp at or past j())
    /// and runs stop, finish reward, then sets the requested view state. The second sends the
    /// Constructing view state. The viewState argument therefore only applies once construction has
    /// finished.
    /// </summary>
    protected sealed class FinishConstructionSelector : PrioritySelector<TileObjectBehaviourContext>
    {
      public FinishConstructionSelector(TileObjectBehaviourBase behaviour, TileObjectViewState viewState, bool notify = true)
        : base(new Composite<TileObjectBehaviourContext>[2]
        {
          (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.IsConstructFinishCondition(behaviour, (Composite<TileObjectBehaviourContext>) new Sequence<TileObjectBehaviourContext>(new Composite<TileObjectBehaviourContext>[3]
          {
            (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.ConstructStopAction(behaviour),
            (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.ConstructFinishRewardDecoratorContinue(behaviour, notify),
            (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.SetViewStateDecoratorContinue(behaviour, viewState)
          })),
          (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.SetViewStateDecoratorContinue(behaviour, TileObjectViewState.Constructing)
        })
      {
      }
    }

    protected sealed partial class IsUnconstructedCondition : Condition<TileObjectBehaviourContext>
    {
      public IsUnconstructedCondition(TileObjectBehaviourBase behaviour, Composite<TileObjectBehaviourContext> child)
        : base(IsUnconstructed, child)
      {
      }

      /// <summary>
      /// True only while o() on the tile object item is exactly 0, so any nonzero value, negative
      /// included, skips the whole construct branch.
      /// </summary>
      private static bool IsUnconstructed(TileObjectBehaviourContext context)
      {
        return 0L == context.a().o();
      }
    }

    protected sealed partial class IsConstructFinishCondition : Condition<TileObjectBehaviourContext>
    {
      public IsConstructFinishCondition(TileObjectBehaviourBase behaviour, Composite<TileObjectBehaviourContext> child)
        : base(IsConstructFinished, child)
      {
      }

      /// <summary>
      /// Inclusive comparison: with j() = 5000 and a timestamp of 5000, construction counts as
      /// finished on that tick.
      /// </summary>
      private static bool IsConstructFinished(TileObjectBehaviourContext context)
      {
        return context.GetUnixTimeStamp() >= context.a().j();
      }
    }

    protected sealed partial class IsConstructingChoice : Choice<TileObjectBehaviourContext>
    {
      public IsConstructingChoice(TileObjectBehaviourBase behaviour, Composite<TileObjectBehaviourContext> first, Composite<TileObjectBehaviourContext> second)
        : base(IsConstructing, first, second)
      {
      }

      /// <summary>
      /// Decides between the two Sequence children of ConstructDecorator. A positive j() takes the
      /// boost-then-finish sequence, while 0 or below takes the start sequence, which sets the
      /// value this check reads.
      /// </summary>
      private static bool IsConstructing(TileObjectBehaviourContext context)
      {
        return 0L < context.a().j();
      }
    }

    protected sealed partial class ConstructStartAction : TreeAction<TileObjectBehaviourContext>
    {
      public ConstructStartAction(TileObjectBehaviourBase behaviour)
        : base(Execute)
      {
      }

      /// <summary>
      /// Start time is the context timestamp plus the definition's Bt in seconds. For example, Bt =
      /// 30 adds 30 × 10,000,000 = 300,000,000 ticks before the result is passed to b().
      /// </summary>
      private static void Execute(TileObjectBehaviourContext context)
      {
        // The timestamp goes to the DateTime(long ticks) constructor, so it is read as ticks. A
        // value outside DateTime's range makes the constructor throw ArgumentOutOfRangeException.
        DateTime dateTime = new DateTime(context.GetUnixTimeStamp());
        DateTime delayedClaimingTime =dateTime.AddSeconds((double) context.a().F().Bt);
        context.a().b(delayedClaimingTime.Ticks);
        // With no entries in T(), k() is left untouched.
        if (0 >= context.a().T().Count)
          return;
        // Max on an empty sequence throws InvalidOperationException. The Any check with the same
        // family test ensures the Where below yields at least one item. If no entry is outside the
        // two building-site families, k() is not changed.
        if (Enumerable.Any<TileObjectItem>(context.a().T(), IsNotBuildingSite))
          context.a().k(Enumerable.Max<TileObjectItem>(Enumerable.Where<TileObjectItem>(context.a().T(), IsNotBuildingSiteForMax), SelectTicks));
      }

      private static bool IsNotBuildingSite(TileObjectItem item)
      {
        return item.F().Family != Life.Model.Family.TileObjectBuildingSites && !(item.F().Family == Life.Model.Family.TileObjectBuildingSiteStatic);
      }

      /// <summary>
      /// Must keep the same test as IsNotBuildingSite; if the two diverged, the Where could come up
      /// empty after Any passed and Max would throw.
      /// </summary>
      private static bool IsNotBuildingSiteForMax(TileObjectItem item)
      {
        return item.F().Family != Life.Model.Family.TileObjectBuildingSites && !(item.F().Family == Life.Model.Family.TileObjectBuildingSiteStatic);
      }

      /// <summary>
      /// Key for Max: the largest x() among the non-building-site entries is what reaches k().
      /// </summary>
      private static long SelectTicks(TileObjectItem item)
      {
        return item.x();
      }
    }

    protected sealed partial class ConstructBoostDecoratorContinue : DecoratorContinue<TileObjectBehaviourContext>
    {
      public ConstructBoostDecoratorContinue(TileObjectBehaviourBase behaviour)
        : base(IsBoostEvent, Execute)
      {
      }

      /// <summary>
      /// Execute reads BoostFactor from b() as BoostEvent without a null check, so it relies on
      /// this gate having matched the event type.
      /// </summary>
      private static bool IsBoostEvent(TileObjectBehaviourContext context)
      {
        return context.C<BoostEvent>();
      }

      private static void Execute(TileObjectBehaviourContext context)
      {
        // Reduction in seconds is Bt times the boost factor. For example, Bt = 120 with factor
        // 0.25 gives 30 seconds.
        float reduction = context.a().F().Bt * (context.b() as BoostEvent).BoostFactor;
        DateTime dateTime = new DateTime(context.a().j());
        // Negating moves the finish earlier. Thirty seconds removes 300,000,000 ticks from j().
        long finishTime = dateTime.AddSeconds((double)(reduction * -1f)).Ticks;
        // Math.Max keeps the result at or after the current timestamp. If j() is 100,000,000 ticks
        // ahead and the boost removes 300,000,000, the result is the timestamp itself, and
        // IsConstructFinished then holds on this same tick.
        context.a().b(Math.Max(finishTime, context.GetUnixTimeStamp()));
        TileObjectItem item = context.a();
        // Passes u() + 1 to c(). The uint addition wraps from uint.MaxValue to 0 unless checked
        // arithmetic is enabled.
        item.c(item.u() + 1u);
      }
    }

    protected sealed partial class ConstructStopAction : TreeAction<TileObjectBehaviourContext>
    {
      public ConstructStopAction(TileObjectBehaviourBase behaviour)
        : base(new StopHandler { behaviour = behaviour }.Execute)
      {
      }

      /// <summary>
      /// Carries the behaviour so Execute can reach the controller when the node runs.
      /// </summary>
      internal sealed class StopHandler
      {
        internal TileObjectBehaviourBase behaviour;

        /// <summary>
        /// Passes j() to g(), sends a trust-account clear notification parented to the tile object
        /// item, then copies j() onward only when no non-building-site entries remain.
        /// </summary>
        internal void Execute(TileObjectBehaviourContext context)
        {
          context.a().g(context.a().j());
          IController controller1 = this.behaviour.a();
          PlayerTrustAccountClearNotification accountClearNotification = new PlayerTrustAccountClearNotification();
          accountClearNotification.ParentItem = (RootItem) context.a();
          IController controller2 = controller1;
          controller2.SendNotification((IControllerNotification) accountClearNotification);
          // Returns early when T() has at least one entry outside both building-site families. An
          // empty list or a list of only building sites falls through to the two calls below.
          if (0 != context.a().T().Count && !Enumerable.All<TileObjectItem>(context.a().T(), IsBuildingSite))
            return;
          context.a().j(context.a().j());
          context.a().k(context.a().j());
        }

        /// <summary>
        /// True for either building-site family; every other family gives false.
        /// </summary>
        private static bool IsBuildingSite(TileObjectItem item)
        {
          if (item.F().Family != Life.Model.Family.TileObjectBuildingSites)
            return item.F().Family == Life.Model.Family.TileObjectBuildingSiteStatic;
          return true;
        }
      }
    }

    protected sealed partial class ConstructStartRewardDecoratorContinue : DecoratorContinue<TileObjectBehaviourContext>
    {
      public ConstructStartRewardDecoratorContinue(TileObjectBehaviourBase behaviour)
        : base(IsStartRewardPending, new RewardHandler { behaviour = behaviour }.Execute)
      {
      }

      /// <summary>
      /// Start rewards are gated on l() being 0. The handler stamps d() instead, so this gate and
      /// that stamp are separate values.
      /// </summary>
      private static bool IsStartRewardPending(TileObjectBehaviourContext context)
      {
        return 0L == context.a().l();
      }

      /// <summary>
      /// Holds the behaviour so the reward notification can reach the controller at execution time.
      /// </summary>
      internal sealed class RewardHandler
      {
        internal TileObjectBehaviourBase behaviour;

        internal void Execute(TileObjectBehaviourContext context)
        {
          // An empty D() list sends no notification. The d() timestamp below is written either
          // way.
          if (0 < context.a().F().D().Count)
          {
            IController controller1 = this.behaviour.a();
            PlayerRewardsNotification rewardsNotification = new PlayerRewardsNotification();
            rewardsNotification.RewardDefinitions = (IList<RewardDefinition>) context.a().F().D();
            rewardsNotification.Factor = 1f;
            rewardsNotification.ParentItem = (RootItem) context.a();
            IController controller2 = controller1;
            controller2.SendNotification((IControllerNotification) rewardsNotification);
          }
          context.a().d(context.GetUnixTimeStamp());
        }
      }
    }

    protected sealed partial class ConstructFinishRewardDecoratorContinue : DecoratorContinue<TileObjectBehaviourContext>
    {
      /// <summary>
      /// notify is captured into the handler and only affects the first of its two notifications.
      /// </summary>
      public ConstructFinishRewardDecoratorContinue(TileObjectBehaviourBase behaviour, bool notify)
        : base(IsFinishRewardPending, new RewardHandler { behaviour = behaviour, notify = notify }.Execute)
      {
      }

      private static bool IsFinishRewardPending(TileObjectBehaviourContext context)
      {
        // Finish rewards run only while k() is 0. ConstructStopAction can set k() just before this
        // node in the same sequence, so the order of those two nodes matters.
        return 0L == context.a().k();
      }

      internal sealed class RewardHandler
      {
        internal TileObjectBehaviourBase behaviour;
        internal bool notify;

        internal void Execute(TileObjectBehaviourContext context)
        {
          // Regular finish rewards from f(). DoNotNotify is the inverse of the notify flag given
          // to the decorator.
          if (0 < context.a().F().f().Count)
          {
            IController controller1 = this.behaviour.a();
            PlayerRewardsNotification rewardsNotification = new PlayerRewardsNotification();
            rewardsNotification.RewardDefinitions = (IList<RewardDefinition>) context.a().F().f();
            rewardsNotification.Factor = 1f;
            rewardsNotification.ParentItem = (RootItem) context.a();
            rewardsNotification.DoNotNotify = !this.notify;
            IController controller2 = controller1;
            controller2.SendNotification((IControllerNotification) rewardsNotification);
          }
          // Rewards from j() on the definition go out as the Loan reward type with DoNotNotify
          // always true, whatever notify says.
          if (0 < context.a().F().j().Count)
          {
            IController controller1 = this.behaviour.a();
            PlayerRewardsNotification rewardsNotification = new PlayerRewardsNotification();
            rewardsNotification.RewardDefinitions = (IList<RewardDefinition>) context.a().F().j();
            rewardsNotification.Factor = 1f;
            rewardsNotification.ParentItem = (RootItem) context.a();
            rewardsNotification.DoNotNotify = true;
            rewardsNotification.RewardType = RewardDefinition.RewardType.Loan;
            IController controller2 = controller1;
            controller2.SendNotification((IControllerNotification) rewardsNotification);
          }
          // Stamped after both optional notifications, even when both lists are empty.
          context.a().c(context.GetUnixTimeStamp());
        }
      }
    }

    /// <summary>
    /// Runs only while p() is positive. A RemoveEvent during that time resets through
    /// DestructResetAction. Otherwise a boost may shorten the timer; once the timestamp reaches
    /// p(), it sets Destructed, grants finish rewards and stops, and before that it keeps the
    /// Destructing view state. Unlike construction, the view state here is set before the rewards.
    /// </summary>
    protected sealed class DestructRunningDecorator : Decorator<TileObjectBehaviourContext>
    {
      public DestructRunningDecorator(TileObjectBehaviourBase behaviour)
        : base((Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.IsDestructingCondition(behaviour, (Composite<TileObjectBehaviourContext>) new PrioritySelector<TileObjectBehaviourContext>(new Composite<TileObjectBehaviourContext>[2]
        {
          (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.IsRemoveEventCondition((Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.DestructResetAction(behaviour)),
          (Composite<TileObjectBehaviourContext>) new Sequence<TileObjectBehaviourContext>(new Composite<TileObjectBehaviourContext>[2]
          {
            (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.DestructBoostDecoratorContinue(behaviour),
            (Composite<TileObjectBehaviourContext>) new PrioritySelector<TileObjectBehaviourContext>(new Composite<TileObjectBehaviourContext>[2]
            {
              (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.IsDestructFinishCondition(behaviour, (Composite<TileObjectBehaviourContext>) new Sequence<TileObjectBehaviourContext>(new Composite<TileObjectBehaviourContext>[3]
              {
                (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.SetViewStateDecoratorContinue(behaviour, TileObjectViewState.Destructed),
                (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.DestructFinishRewardDecoratorContinue(behaviour),
                (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.DestructStopAction(behaviour)
              })),
              (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.SetViewStateDecoratorContinue(behaviour, TileObjectViewState.Destructing)
            })
          })
        })))
      {
      }
    }

    /// <summary>
    /// On a RemoveEvent it starts destruction: DestructStartAction computes the end time, start
    /// rewards are granted, and the Destructing view state is requested. DestructRunningDecorator
    /// also reacts to RemoveEvent, so the same event starts or resets depending on p().
    /// </summary>
    protected sealed class DestructTriggerDecorator : Decorator<TileObjectBehaviourContext>
    {
      public DestructTriggerDecorator(TileObjectBehaviourBase behaviour)
        : base((Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.IsRemoveEventCondition((Composite<TileObjectBehaviourContext>) new Sequence<TileObjectBehaviourContext>(new Composite<TileObjectBehaviourContext>[3]
        {
          (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.DestructStartAction(behaviour),
          (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.DestructStartRewardDecoratorContinue(behaviour),
          (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.SetViewStateDecoratorContinue(behaviour, TileObjectViewState.Destructing)
        })))
      {
      }
    }

    protected sealed partial class IsUndestructedCondition : Condition<TileObjectBehaviourContext>
    {
      public IsUndestructedCondition(Composite<TileObjectBehaviourContext> child)
        : base(IsUndestructed, child)
      {
      }

      /// <summary>
      /// True only while s() on the tile object item is exactly 0.
      /// </summary>
      private static bool IsUndestructed(TileObjectBehaviourContext context)
      {
        return 0L == context.a().s();
      }
    }

    protected sealed partial class IsDestructFinishCondition : Condition<TileObjectBehaviourContext>
    {
      public IsDestructFinishCondition(TileObjectBehaviourBase behaviour, Composite<TileObjectBehaviourContext> child)
        : base(IsDestructFinished, child)
      {
      }

      private static bool IsDestructFinished(TileObjectBehaviourContext context)
      {
        // Inclusive, like the construction check: a timestamp equal to p() counts as finished.
        return context.GetUnixTimeStamp() >= context.a().p();
      }
    }

    protected sealed partial class IsDestructingCondition : Condition<TileObjectBehaviourContext>
    {
      public IsDestructingCondition(TileObjectBehaviourBase behaviour, Composite<TileObjectBehaviourContext> child)
        : base(IsDestructing, child)
      {
      }

      private static bool IsDestructing(TileObjectBehaviourContext context)
      {
        // Strictly positive; after DestructResetAction passes 0 to h(), the running decorator is
        // gated off if p() reflects that value.
        return 0L < context.a().p();
      }
    }

    protected sealed partial class DestructStartAction : TreeAction<TileObjectBehaviourContext>
    {
      public DestructStartAction(TileObjectBehaviourBase behaviour)
        : base(Execute)
      {
      }

      /// <summary>
      /// End time is the timestamp plus BX seconds. For example, BX = 10 adds 100,000,000 ticks
      /// before the result goes to h().
      /// </summary>
      private static void Execute(TileObjectBehaviourContext context)
      {
        DateTime dateTime = new DateTime(context.GetUnixTimeStamp());
        DateTime destructDate = dateTime.AddSeconds((double) context.a().F().BX);
        context.a().h(destructDate.Ticks);
      }
    }

    protected sealed partial class DestructBoostDecoratorContinue : DecoratorContinue<TileObjectBehaviourContext>
    {
      public DestructBoostDecoratorContinue(TileObjectBehaviourBase behaviour)
        : base(IsBoostEvent, Execute)
      {
      }

      private static bool IsBoostEvent(TileObjectBehaviourContext context)
      {
        return context.C<BoostEvent>();
      }

      private static void Execute(TileObjectBehaviourContext context)
      {
        // Same arithmetic as the construction boost, using BX and p(). For example, BX = 60 with
        // factor 0.5 pulls the end 30 seconds earlier, clamped at the current timestamp.
        float reduction = context.a().F().BX * (context.b() as BoostEvent).BoostFactor;
        DateTime dateTime = new DateTime(context.a().p());
        long finishTime = dateTime.AddSeconds((double)(reduction * -1f)).Ticks;
        context.a().h(Math.Max(finishTime, context.GetUnixTimeStamp()));
        TileObjectItem item = context.a();
        // Passes v() + 1 to d(), with the same uint wrap at the maximum as the construction boost.
        item.d(item.v() + 1u);
      }
    }

    protected sealed partial class DestructResetAction : TreeAction<TileObjectBehaviourContext>
    {
      public DestructResetAction(TileObjectBehaviourBase behaviour)
        : base(Execute)
      {
      }

      private static void Execute(TileObjectBehaviourContext context)
      {
        // Passes 0 to h(), the same setter DestructStartAction uses for the end time.
        context.a().h(0L);
      }
    }

    protected sealed partial class DestructStopAction : TreeAction<TileObjectBehaviourContext>
    {
      public DestructStopAction(TileObjectBehaviourBase behaviour)
        : base(Execute)
      {
      }

      private static void Execute(TileObjectBehaviourContext context)
      {
        // Hands p() to i() without checking it against the timestamp; the enclosing finish
        // condition has already done that.
        context.a().i(context.a().p());
      }
    }

    protected sealed partial class DestructStartRewardDecoratorContinue : DecoratorContinue<TileObjectBehaviourContext>
    {
      public DestructStartRewardDecoratorContinue(TileObjectBehaviourBase behaviour)
        : base(IsStartRewardPending, new RewardHandler { behaviour = behaviour }.Execute)
      {
      }

      private static bool IsStartRewardPending(TileObjectBehaviourContext context)
      {
        // Destruction start rewards are gated on n() being 0, and the handler stamps f(), not n().
        return 0L == context.a().n();
      }

      internal sealed class RewardHandler
      {
        internal TileObjectBehaviourBase behaviour;

        internal void Execute(TileObjectBehaviourContext context)
        {
          // Rewards from g() on the definition are sent only when that list has entries. The f()
          // stamp below is written regardless.
          if (0 < context.a().F().g().Count)
          {
            IController controller1 = this.behaviour.a();
            PlayerRewardsNotification rewardsNotification = new PlayerRewardsNotification();
            rewardsNotification.RewardDefinitions = (IList<RewardDefinition>) context.a().F().g();
            rewardsNotification.Factor = 1f;
            rewardsNotification.ParentItem = (RootItem) context.a();
            IController controller2 = controller1;
            controller2.SendNotification((IControllerNotification) rewardsNotification);
          }
          context.a().f(context.GetUnixTimeStamp());
        }
      }
    }

    protected sealed partial class DestructFinishRewardDecoratorContinue : DecoratorContinue<TileObjectBehaviourContext>
    {
      public DestructFinishRewardDecoratorContinue(TileObjectBehaviourBase behaviour)
        : base(IsFinishRewardPending, new RewardHandler { behaviour = behaviour }.Execute)
      {
      }

      private static bool IsFinishRewardPending(TileObjectBehaviourContext context)
      {
        // Destruction finish rewards are gated on m() being 0, and the handler stamps e().
        return 0L == context.a().m();
      }

      internal sealed class RewardHandler
      {
        internal TileObjectBehaviourBase behaviour;

        internal void Execute(TileObjectBehaviourContext context)
        {
          // Sends only when h() on the definition has entries. No DoNotNotify or reward type is
          // set, unlike the construction finish.
          if (0 < context.a().F().h().Count)
          {
            IController controller1 = this.behaviour.a();
            PlayerRewardsNotification rewardsNotification = new PlayerRewardsNotification();
            rewardsNotification.RewardDefinitions = (IList<RewardDefinition>) context.a().F().h();
            rewardsNotification.Factor = 1f;
            rewardsNotification.ParentItem = (RootItem) context.a();
            IController controller2 = controller1;
            controller2.SendNotification((IControllerNotification) rewardsNotification);
          }
          context.a().e(context.GetUnixTimeStamp());
        }
      }
    }

    /// <summary>
    /// On an EditEnterEvent it requests the Editing action state. The inner node sends nothing if
    /// the item already reports Editing.
    /// </summary>
    protected sealed class EditTriggerDecorator : Decorator<TileObjectBehaviourContext>
    {
      public EditTriggerDecorator(TileObjectBehaviourBase behaviour)
        : base((Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.IsEditEnterEventCondition((Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.SetActionStateDecoratorContinue(behaviour, TileObjectActionState.Editing)))
      {
      }
    }

    /// <summary>
    /// Leaves Editing only when the item is in the Editing state and the event is an EditExitEvent;
    /// then it requests Default.
    /// </summary>
    protected sealed class EditRunningDecorator : Decorator<TileObjectBehaviourContext>
    {
      public EditRunningDecorator(TileObjectBehaviourBase behaviour)
        : base((Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.IsActionStateCondition(behaviour, TileObjectActionState.Editing, (Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.IsEditExitEventCondition((Composite<TileObjectBehaviourContext>) new TileObjectBehaviourBase.SetActionStateDecoratorContinue(behaviour, TileObjectActionState.Default))))
      {
      }
    }

    protected sealed partial class IsArchived : Condition<TileObjectBehaviourContext>
    {
      public IsArchived(Composite<TileObjectBehaviourContext> child)
        : base(IsItemArchived, child)
      {
      }

      private static bool IsItemArchived(TileObjectBehaviourContext context)
      {
        // Reads b() through the RootItem view of the tile object item.
        return ((RootItem) context.a()).b();
      }
    }

    protected sealed partial class IsApplyEventCondition : Condition<TileObjectBehaviourContext>
    {
      /// <summary>
      /// Gates its child on C&lt;ApplyEvent&gt;(). The other event conditions below follow the same
      /// shape with a different type argument.
      /// </summary>
      public IsApplyEventCondition(Composite<TileObjectBehaviourContext> child)
        : base(IsApplyEvent, child)
      {
      }

      private static bool IsApplyEvent(TileObjectBehaviourContext context)
      {
        return context.C<ApplyEvent>();
      }
    }

    protected sealed partial class IsCancelEventCondition : Condition<TileObjectBehaviourContext>
    {
      public IsCancelEventCondition(Composite<TileObjectBehaviourContext> child)
        : base(IsCancelEvent, child)
      {
      }

      private static bool IsCancelEvent(TileObjectBehaviourContext context)
      {
        return context.C<CancelEvent>();
      }
    }

    protected sealed partial class IsRemoveEventCondition : Condition<TileObjectBehaviourContext>
    {
      public IsRemoveEventCondition(Composite<TileObjectBehaviourContext> child)
        : base(IsRemoveEvent, child)
      {
      }

      private static bool IsRemoveEvent(TileObjectBehaviourContext context)
      {
        return context.C<RemoveEvent>();
      }
    }

    protected sealed partial class IsEditEnterEventCondition : Condition<TileObjectBehaviourContext>
    {
      public IsEditEnterEventCondition(Composite<TileObjectBehaviourContext> child)
        : base(IsEditEnterEvent, child)
      {
      }

      private static bool IsEditEnterEvent(TileObjectBehaviourContext context)
      {
        return context.C<EditEnterEvent>();
      }
    }

    protected sealed partial class IsEditExitEventCondition : Condition<TileObjectBehaviourContext>
    {
      public IsEditExitEventCondition(Composite<TileObjectBehaviourContext> child)
        : base(IsEditExitEvent, child)
      {
      }

      private static bool IsEditExitEvent(TileObjectBehaviourContext context)
      {
        return context.C<EditExitEvent>();
      }
    }

    protected sealed partial class SetViewStateDecoratorContinue : DecoratorContinue<TileObjectBehaviourContext>
    {
      /// <summary>
      /// Both delegates share one handler, so the test and the action see the same target view
      /// state.
      /// </summary>
      public SetViewStateDecoratorContinue(TileObjectBehaviourBase behaviour, TileObjectViewState viewState)
        : this(new ViewStateHandler { viewState = viewState, behaviour = behaviour })
      {
      }

      private SetViewStateDecoratorContinue(ViewStateHandler handler)
        : base(handler.IsChanged, handler.Execute)
      {
      }

      internal sealed class ViewStateHandler
      {
        internal TileObjectViewState viewState;
        internal TileObjectBehaviourBase behaviour;

        /// <summary>
        /// Compares against C() on the item. Nothing is sent when the state already matches, so
        /// repeated ticks in the same state stay silent.
        /// </summary>
        internal bool IsChanged(TileObjectBehaviourContext context)
        {
          return this.viewState != context.a().C();
        }

        /// <summary>
        /// The node never sets the state on the item itself; any change depends on whoever handles
        /// this notification.
        /// </summary>
        internal void Execute(TileObjectBehaviourContext context)
        {
          IController controller1 = this.behaviour.a();
          PlayfieldTileObjectSetViewStateNotification objectSetViewStateNotification = new PlayfieldTileObjectSetViewStateNotification();
          objectSetViewStateNotification.TileObjectItem = context.a();
          objectSetViewStateNotification.ViewState = this.viewState;
          IController controller2 = controller1;
          controller2.SendNotification((IControllerNotification) objectSetViewStateNotification);
        }
      }
    }

    protected sealed partial class SetActionStateDecoratorContinue : DecoratorContinue<TileObjectBehaviourContext>
    {
      public SetActionStateDecoratorContinue(TileObjectBehaviourBase behaviour, TileObjectActionState actionState)
        : this(new ActionStateHandler { actionState = actionState, behaviour = behaviour })
      {
      }

      private SetActionStateDecoratorContinue(ActionStateHandler handler)
        : base(handler.IsChanged, handler.Execute)
      {
      }

      internal sealed class ActionStateHandler
      {
        internal TileObjectActionState actionState;
        internal TileObjectBehaviourBase behaviour;

        /// <summary>
        /// Same shape as the view-state handler, comparing against c() on the item with != .
        /// </summary>
        internal bool IsChanged(TileObjectBehaviourContext context)
        {
          return this.actionState != context.a().c();
        }

        internal void Execute(TileObjectBehaviourContext context)
        {
          IController controller1 = this.behaviour.a();
          PlayfieldTileObjectSetActionStateNotification actionStateNotification = new PlayfieldTileObjectSetActionStateNotification();
          actionStateNotification.TileObjectItem = context.a();
          actionStateNotification.ActionState = this.actionState;
          IController controller2 = controller1;
          controller2.SendNotification((IControllerNotification) actionStateNotification);
        }
      }
    }

    protected sealed partial class IsActionStateCondition : Condition<TileObjectBehaviourContext>
    {
      /// <summary>
      /// The behaviour argument is accepted but not kept; only the action state goes into the
      /// matcher.
      /// </summary>
      public IsActionStateCondition(TileObjectBehaviourBase behaviour, TileObjectActionState actionState, Composite<TileObjectBehaviourContext> child)
        : base(new ActionStateMatcher { actionState = actionState }.IsMatch, child)
      {
      }

      internal sealed class ActionStateMatcher
      {
        internal TileObjectActionState actionState;

        internal bool IsMatch(TileObjectBehaviourContext context)
        {
          // Equals on the boxed enum gives the same result as == for the same enum type.
          return context.a().c().Equals((object) this.actionState);
        }
      }
    }

    protected sealed partial class IsInsideAnyPlayfieldZoneCondition : Condition<TileObjectBehaviourContext>
    {
      public IsInsideAnyPlayfieldZoneCondition(Composite<TileObjectBehaviourContext> child)
        : base(IsInsideAnyZone, child)
      {
      }

      private static bool IsInsideAnyZone(TileObjectBehaviourContext context)
      {
        // Passes e() on the tile object item straight through as the condition result.
        return context.a().e();
      }
    }

    protected sealed partial class IsOfferStateChoice : Choice<TileObjectBehaviourContext>
    {
      /// <summary>
      /// The offer is chosen by id at construction time. Each evaluation asks the controller to
      /// create an offer for that definition before comparing its state.
      /// </summary>
      public IsOfferStateChoice(HarvestBuildingBehaviourBase behaviour, uint offerId, OfferState offerState, Composite<TileObjectBehaviourContext> first, Composite<TileObjectBehaviourContext> second)
        : base(new OfferStateMatcher { offerId = offerId, behaviour = behaviour, offerState = offerState }.IsMatch, first, second)
      {
      }

      internal sealed class OfferStateMatcher
      {
        internal uint offerId;
        internal HarvestBuildingBehaviourBase behaviour;
        internal OfferState offerState;

        /// <summary>
        /// The callback stores the offer in a local receiver. The check after SendNotification only
        /// sees it if the callback ran before SendNotification returned; otherwise offerItem is
        /// still null and the result is false. Every evaluation sends a create notification, so
        /// this test has side effects.
        /// </summary>
        internal bool IsMatch(TileObjectBehaviourContext context)
        {
          OfferItemReceiver receiver = new OfferItemReceiver();
          OfferDefinition offerDefinition = ((DefinitionGroupCollection<OfferDefinition>) context.a().F().Manager.Offers).A(this.offerId);
          receiver.offerItem = (OfferItem) null;
          IController controller1 = this.behaviour.a();
          OfferCreateSingleNotification offerCreateSingleNotification = new OfferCreateSingleNotification();
          offerCreateSingleNotification.Definition = offerDefinition;
          offerCreateSingleNotification.Callback = new Action<OfferItem>(receiver.Receive);
          IController controller2 = controller1;
          controller2.SendNotification((IControllerNotification) offerCreateSingleNotification);
          if ((EntityItemBase) null == (EntityItemBase) receiver.offerItem)
            return false;
          // Compares the offer's B() against the configured state. A null offer returns false
          // before this line.
          return this.offerState == receiver.offerItem.B();
        }

        internal sealed class OfferItemReceiver
        {
          internal OfferItem offerItem;

          internal void Receive(OfferItem offerItem)
          {
            this.offerItem = offerItem;
          }
        }
      }
    }

    protected sealed partial class BookOfferAction : TreeAction<TileObjectBehaviourContext>
    {
      public BookOfferAction(TileObjectBehaviourBase behaviour, uint offerId)
        : base(new BookHandler { offerId = offerId, behaviour = behaviour }.Execute)
      {
      }

      internal sealed class BookHandler
      {
        internal uint offerId;
        internal TileObjectBehaviourBase behaviour;

        /// <summary>
        /// The callback may run whenever the controller supplies the offer, so the executor keeps
        /// the context and its owner handler alive until then.
        /// </summary>
        internal void Execute(TileObjectBehaviourContext context)
        {
          TileObjectBehaviourBase.BookOfferAction.BookHandler.OfferExecutor executor = new TileObjectBehaviourBase.BookOfferAction.BookHandler.OfferExecutor();
          executor.owner = this;
          executor.context = context;
          OfferDefinition offerDefinition = ((DefinitionGroupCollection<OfferDefinition>) executor.context.a().F().Manager.Offers).A(this.offerId);
          IController controller1 = this.behaviour.a();
          OfferCreateSingleNotification offerCreateSingleNotification = new OfferCreateSingleNotification();
          offerCreateSingleNotification.Definition = offerDefinition;
          offerCreateSingleNotification.Callback = new Action<OfferItem>(executor.Execute);
          IController controller2 = controller1;
          controller2.SendNotification((IControllerNotification) offerCreateSingleNotification);
        }

        internal sealed class OfferExecutor
        {
          internal TileObjectBehaviourContext context;
          internal TileObjectBehaviourBase.BookOfferAction.BookHandler owner;

          /// <summary>
          /// Sends the execute notification with the tile object item from the captured context as
          /// owner.
          /// </summary>
          internal void Execute(OfferItem offerItem)
          {
            IController controller1 = this.owner.behaviour.a();
            OfferExecuteNotification offerExecuteNotification = new OfferExecuteNotification();
            offerExecuteNotification.OfferItem = offerItem;
            offerExecuteNotification.Owner = (RootItem) this.context.a();
            IController controller2 = controller1;
            controller2.SendNotification((IControllerNotification) offerExecuteNotification);
          }
        }
      }
    }

    protected sealed partial class RemoveBehaviourAction : TreeAction<TileObjectBehaviourContext>
    {
      public RemoveBehaviourAction(TileObjectBehaviourBase behaviour)
        : base(new UnregisterHandler { behaviour = behaviour }.Execute)
      {
      }

      internal sealed class UnregisterHandler
      {
        internal TileObjectBehaviourBase behaviour;

        /// <summary>
        /// Sends an unregister notification for the tile object item and changes no item values
        /// itself.
        /// </summary>
        internal void Execute(TileObjectBehaviourContext context)
        {
          IController controller1 = this.behaviour.a();
          BehaviourUnregisterTileObjectNotification objectNotification = new BehaviourUnregisterTileObjectNotification();
          objectNotification.TileObjectItem = context.a();
          IController controller2 = controller1;
          controller2.SendNotification((IControllerNotification) objectNotification);
        }
      }
    }

    protected sealed partial class DowngradeBehaviourAction : TreeAction<TileObjectBehaviourContext>
    {
      public DowngradeBehaviourAction(TileObjectBehaviourBase behaviour)
        : base(new DowngradeHandler { behaviour = behaviour }.Execute)
      {
      }

      internal sealed class DowngradeHandler
      {
        internal TileObjectBehaviourBase behaviour;

        /// <summary>
        /// Returns early in three cases: T() is empty, no OfferConstruct-family offer's c()
        /// contains this item's definition, or no playfield from Manager.g() contains the item.
        /// Otherwise it requests an offer and replaces the item through the callback.
        /// </summary>
        internal void Execute(TileObjectBehaviourContext context)
        {
          TileObjectBehaviourBase.DowngradeBehaviourAction.DowngradeHandler.DefinitionFilter filter = new TileObjectBehaviourBase.DowngradeBehaviourAction.DowngradeHandler.DefinitionFilter();
          filter.context = context;
          if (0 >= filter.context.a().T().Count)
            return;
          OfferDefinition offerDefinition1 = Enumerable.FirstOrDefault<OfferDefinition>((IEnumerable<OfferDefinition>) ((DefinitionGroupCollection<OfferDefinition>) filter.context.a().F().Manager.Offers).GetByFamily(Life.Model.Family.OfferConstruct), new Func<OfferDefinition, bool>(filter.ContainsDefinition));
          if ((EntityDefinitionBase) null == (EntityDefinitionBase) offerDefinition1)
            return;
          TileObjectBehaviourBase.DowngradeBehaviourAction.DowngradeHandler.ReplaceHandler replace = new TileObjectBehaviourBase.DowngradeBehaviourAction.DowngradeHandler.ReplaceHandler();
          replace.owner = this;
          replace.filter = filter;
          replace.playfieldItem = Enumerable.FirstOrDefault<PlayfieldItem>((IEnumerable<PlayfieldItem>) ((EntityItemBase) filter.context.a()).Manager.g(), new Func<PlayfieldItem, bool>(replace.ContainsItem));
          if ((EntityItemBase) null == (EntityItemBase) replace.playfieldItem)
            return;
          IController controller1 = this.behaviour.a();
          OfferCreateSingleNotification offerCreateSingleNotification = new OfferCreateSingleNotification();
          // LimitOffset is set to -1 only here; the other offer requests in this file leave it
          // unset.
          offerCreateSingleNotification.LimitOffset = -1;
          offerCreateSingleNotification.Definition = offerDefinition1;
          offerCreateSingleNotification.Callback = new Action<OfferItem>(replace.Execute);
          IController controller2 = controller1;
          controller2.SendNotification((IControllerNotification) offerCreateSingleNotification);
        }

        /// <summary>
        /// Shared by the definition search and by ReplaceHandler, so both read the same context.
        /// </summary>
        internal sealed class DefinitionFilter
        {
          internal TileObjectBehaviourContext context;

          internal bool ContainsDefinition(OfferDefinition offerDefinition)
          {
            return offerDefinition.c().Contains((RootDefinition) this.context.a().F());
          }
        }

        /// <summary>
        /// Created only after a matching playfield is found, so playfieldItem is non-null when
        /// Execute runs.
        /// </summary>
        internal sealed class ReplaceHandler
        {
          internal PlayfieldItem playfieldItem;
          internal TileObjectBehaviourBase.DowngradeBehaviourAction.DowngradeHandler owner;
          internal TileObjectBehaviourBase.DowngradeBehaviourAction.DowngradeHandler.DefinitionFilter filter;

          internal bool ContainsItem(PlayfieldItem item)
          {
            return item.Contains((RootItem) this.filter.context.a());
          }

          /// <summary>
          /// Sends a replace notification marked as a downgrade, pairing the supplied offer with
          /// the playfield and the tile object item found earlier.
          /// </summary>
          internal void Execute(OfferItem offerItem)
          {
            IController controller1 = this.owner.behaviour.a();
            PlayfieldTileObjectReplaceOfferNotification offerNotification = new PlayfieldTileObjectReplaceOfferNotification();
            offerNotification.OfferItem = offerItem;
            offerNotification.PlayfieldItem = this.playfieldItem;
            offerNotification.ReplaceTileObjectItem = this.filter.context.a();
            offerNotification.IsDowngrade = true;
            IController controller2 = controller1;
            controller2.SendNotification((IControllerNotification) offerNotification);
          }
        }
      }
    }
  }
}
