/*
 * Defines a rewards notification and a dismiss-rewards notification served by one command. For
 * rewards, RewardType selects the module call: loans go to CollectReward, upfront rewards to
 * CollectRewardItem, and every other type to BookReward, each scaled by Factor for the given
 * parent item. Dismissal debits the parent item's rewards instead. Both paths call PlayerProxy.B
 * first, call D unless Silent, and end with a Low-weight progress score, with c always in finally.
 */
using System;
using System.Collections.Generic;

using Common.Mvc;

using Life.Controller.Commands;
using Life.Controller.Module;
using Life.Model;
using Life.Model.Data;

namespace Life.Controller
{
  /// <summary>Player rewards notification.</summary>
  public sealed class PlayerRewardsNotification : Common.Mvc.CustomControllerNotification<PlayerRewardsNotification>
  {
    /// <summary>Reward type constant. This defines the type of this reward collection.</summary>
    /// <value>The reward type constant.</value>
    public RewardDefinition.RewardType RewardType;

    /// <summary>Parent item constant. Used for setting up.</summary>
    /// <value>The parent item constant.</value>
    public RootItem ParentItem;

    /// <summary>Do not notify constant. Used for not processing further actions for loan/upfront reward collections.</summary>
    /// <value><c>True</c> if do not notify constant; otherwise, <c>false</c>.</value>
    public bool DoNotNotify = false;

    /// <summary>Silent constant. Used for suppressing delayed notification.</summary>
    /// <value><c>true</c> if silent constant; otherwise, <c>false</c>.</value>
    public bool Silent = false;

    /// <summary>Reward definitions constant. Whether the owner item takes ownership of rewards.</summary>
    /// <value>The reward definitions constant.</value>
    public ICollection<RewardDefinition> RewardDefinitions = new List<RewardDefinition>();

    /// <summary>Factor constant. Used for scaling the rewards.</summary>
    /// <value>The factor constant.</value>
    public float Factor = 1.0f;
  }

  /// <summary>Player dismiss rewards notification.</summary>
  public sealed class PlayerDismissRewardsNotification : Common.Mvc.CustomControllerNotification<PlayerDismissRewardsNotification>
  {
    /// <summary>Parent item constant. Used for setting up.</summary>
    /// <value>The parent item constant.</value>
    public RootItem ParentItem;

    /// <summary>Do not notify constant. Used for not processing further actions for loan/upfront reward collections.</summary>
    /// <value><c>True</c> if do not notify constant; otherwise, <c>false</c>.</value>
    public bool DoNotNotify = false;

    /// <summary>Silent constant. Used for suppressing delayed notification.</summary>
    /// <value><c>true</c> if silent constant; otherwise, <c>false</c>.</value>
    public bool Silent = false;
  }
}

namespace Life.Controller.Commands
{
  /// <summary>Player reward command.</summary>
  internal sealed class PlayerRewardCommand : SimpleCommand
  {
    # region Members

    /// <summary>Player module.</summary>
    private readonly PlayerModule module;

    #endregion

    /// <summary>Initializes a new instance of the <see cref="Life.Controller.Commands.PlayerRewardCommand"/> class.</summary>
    /// <param name="module">Player module.</param>
    public PlayerRewardCommand(PlayerModule module)
    {
      this.module = module;
    }

    #region Methods

    /// <summary>Executes the specified <paramref name="notification"/>.</summary>
    /// <param name="notification">Notification.</param>
    /// <exception cref="Life.Controller.PlayerModuleException">Thrown if <paramref name="notification"/> is not valid.</exception>
    public override void Execute(IControllerNotification notification)
    {
      try
      {
        // Any other ID is treated as a dismissal, so an unrelated notification fails after the
        // cast and is wrapped.
        if (notification.GetID() == PlayerRewardsNotification.ID)
        {
          var castedNotification = notification as PlayerRewardsNotification;
          module.PlayerProxy.B();

          // RewardType has no initializer, so an unset field takes the enum's zero value and goes
          // to whichever case matches it.
          switch (castedNotification.RewardType)
          {
            case RewardDefinition.RewardType.Loan:
              // The notify flag is the inverse of DoNotNotify, so the default false means notify.
              module.CollectReward(castedNotification.RewardDefinitions, castedNotification.ParentItem, castedNotification.Factor, !castedNotification.DoNotNotify);

              break;
            case RewardDefinition.RewardType.Upfront:
              // Upfront collection takes no notify flag, so DoNotNotify has no effect here.
              module.CollectRewardItem(castedNotification.RewardDefinitions, castedNotification.ParentItem, castedNotification.Factor);

              break;
            default:
              // RewardDefinitions defaults to an empty list and Factor to 1.0f, so an unset
              // notification passes an empty list at factor 1.0f.
              module.BookReward(castedNotification.RewardDefinitions, castedNotification.ParentItem, castedNotification.Factor, !castedNotification.DoNotNotify);

              break;
          }

          if (!castedNotification.Silent)
          {
            module.PlayerProxy.D();
          }
        }
        else
        {
          var castedNotification = notification as PlayerDismissRewardsNotification;
          module.PlayerProxy.B();

          // Unlike the reward path, DoNotNotify is passed as is, not inverted.
          module.DebitRewards(castedNotification.ParentItem, castedNotification.DoNotNotify);

          if (!castedNotification.Silent)
          {
            module.PlayerProxy.D();
          }
        }

        // Sent for both notification types once the branch completes without an exception.
        var notifyProgress = new ProgressPushScoreNotification();
        notifyProgress.Weight = ProgressScoreWeight.Low;

        Controller.SendNotification(notifyProgress);
      }
      catch (Exception ex)
      {
        // Prefixes the inner message and keeps the original as the inner exception.
        throw new PlayerModuleException("Failed to handle player reward notification. " + ex.Message, ex);
      }
      finally
      {
        // Pairs with the B call made in either branch.
        module.PlayerProxy.c();
      }
    }

    #endregion
  }
}
