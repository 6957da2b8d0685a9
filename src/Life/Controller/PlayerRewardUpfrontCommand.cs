/*
 * Defines the notification and command that turn a parent item's upfront rewards into booked items
 * and then debit them. The command reads rewards from the parent's Manager and keeps those with
 * RewardType 2 whose source is the parent's id. It books them through the module with the Notify
 * flag and sends a PlayerDebitListNotification for their ids. PlayerProxy.B and c bracket the
 * work, and errors are rethrown as PlayerModuleException.
 */
using System;

using Common.Linq;
using Common.Mvc;

using Life.Controller.Commands;
using Life.Controller.Module;
using Life.Model;
using Life.Model.Data;

namespace Life.Controller
{
  /// <summary>Player reward upfront notification.</summary>
  public sealed class PlayerRewardUpfrontNotification : Common.Mvc.CustomControllerNotification<PlayerRewardUpfrontNotification>
  {
    /// <summary>Parent item constant. Used for setting up.</summary>
    /// <value>The parent item constant.</value>
    public RootItem ParentItem;

    /// <summary>Notify constant. Used for triggering tasks and missions for received items.</summary>
    /// <value><c>True</c> if notify constant; otherwise, <c>false</c>.</value>
    public bool Notify = true;
  }
}

namespace Life.Controller.Commands
{
  /// <summary>Player reward upfront command.</summary>
  internal sealed class PlayerRewardUpfrontCommand : SimpleCommand
  {
    # region Members

    /// <summary>Player module.</summary>
    private readonly PlayerModule module;

    #endregion

    /// <summary>Initializes a new instance of the <see cref="Life.Controller.Commands.PlayerRewardUpfrontCommand"/> class.</summary>
    /// <param name="module">Player module.</param>
    public PlayerRewardUpfrontCommand(PlayerModule module)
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
        var n = notification as PlayerRewardUpfrontNotification;
        module.PlayerProxy.B();

        // ParentItem must be an EntityItemBase or the cast throws. ToList fixes the filtered set,
        // so booking and the debit below see the same rewards.
        var rewards = ((Life.Model.Data.EntityItemBase) n.ParentItem).Manager.d().Where(r => 2 == r.RewardType && r.RewardSourceItemId == n.ParentItem.Id).ToList();

        // With no matching rewards nothing is booked or debited, and this command sends no
        // progress score of its own.
        if (0 < rewards.Count)
        {
          module.BookRewardItem(rewards, n.ParentItem, n.Notify);

          var itemIds = rewards.Select(r => r.Id).ToList();

          // Uses the debit defaults, Amount 1 and not silent, for every reward id, and is sent
          // before c runs in finally.
          var debit = new PlayerDebitListNotification();
          debit.ItemIds = itemIds;

          Controller.SendNotification(debit);
        }
      }
      catch (Exception ex)
      {
        throw new PlayerModuleException("Failed to handle player reward upfront notification. " + ex.Message, ex);
      }
      finally
      {
        // Runs on every path, including when the cast or the reward query throws.
        module.PlayerProxy.c();
      }
    }

    #endregion
  }
}
