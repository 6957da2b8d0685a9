/*
 * Defines single and list debit notifications and the command that collects countable items for
 * them through the player module. A single debit collects Amount from one item id and can report
 * the module's result through an internal callback. A list debit collects the same Amount from
 * each id in turn and discards the individual results. Silent suppresses the D call, a
 * Normal-weight progress score follows either way, and PlayerProxy.B and c bracket the work.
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
  /// <summary>Player debit single notification.</summary>
  public sealed class PlayerDebitSingleNotification : Common.Mvc.CustomControllerNotification<PlayerDebitSingleNotification>
  {
    /// <summary>Amount constant. Used for decrementing the amount.</summary>
    /// <value>The amount constant.</value>
    public long Amount = 1;

    /// <summary>Definition identifier constant. Used for debit.</summary>
    /// <value>The definition identifier constant.</value>
    public uint ItemId;

    /// <summary>Silent constant. Used for suppressing delayed notification.</summary>
    /// <value><c>true</c> if silent constant; otherwise, <c>false</c>.</value>
    public bool Silent = false;

    /// <summary>Callback constant. Used for returning results to the caller.</summary>
    /// <value>The callback constant.</value>
    internal Action<bool> Callback;
  }

  /// <summary>Player debit list notification.</summary>
  public sealed class PlayerDebitListNotification : Common.Mvc.CustomControllerNotification<PlayerDebitListNotification>
  {
    /// <summary>Amount constant. Used for decrementing the amount.</summary>
    /// <value>The amount constant.</value>
    public long Amount = 1;

    /// <summary>Item identifiers constant. Used for debit.</summary>
    /// <value>The item identifiers constant.</value>
    public IEnumerable<uint> ItemIds;

    /// <summary>Silent constant. Used for suppressing delayed notification.</summary>
    /// <value><c>true</c> if silent constant; otherwise, <c>false</c>.</value>
    public bool Silent = false;
  }
}

namespace Life.Controller.Commands
{
  /// <summary>Player debit command.</summary>
  internal sealed class PlayerDebitCommand : SimpleCommand
  {
    # region Members

    /// <summary>Player module.</summary>
    private readonly PlayerModule module;

    #endregion

    /// <summary>Initializes a new instance of the <see cref="Life.Controller.Commands.PlayerDebitCommand"/> class.</summary>
    /// <param name="module">Player module.</param>
    public PlayerDebitCommand(PlayerModule module)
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
        // Called before any cast, so c in finally is always paired with it.
        module.PlayerProxy.B();

        // Every ID other than the single debit is treated as a list debit, so an unrelated
        // notification fails in the cast below and is wrapped.
        if (notification.GetID() == PlayerDebitSingleNotification.ID)
        {
          var castedNotification = notification as PlayerDebitSingleNotification;
          // Amount is a long that defaults to 1.
          var result = module.CollectCountableItem(castedNotification.ItemId, castedNotification.Amount);

          if (!castedNotification.Silent)
          {
            // The callback runs after D, so both happen inside the same B and c bracket.
            module.PlayerProxy.D();
          }

          if (null != castedNotification.Callback)
          {
            // Receives the boolean from CollectCountableItem; the Callback field is internal, so
            // only code in this assembly can set it.
            castedNotification.Callback.Invoke(result);
          }
        }
        else
        {
          var castedNotification = notification as PlayerDebitListNotification;

          // ItemIds is enumerated once. An exception on one id stops the loop after the earlier
          // ids were already passed to the module, and is then rethrown wrapped.
          foreach (var itemId in castedNotification.ItemIds)
          {
            module.CollectCountableItem(itemId, castedNotification.Amount);
          }

          if (!castedNotification.Silent)
          {
            // D runs once for the whole list, not once per item.
            module.PlayerProxy.D();
          }
        }

        var notifyProgress = new ProgressPushScoreNotification();
        notifyProgress.Weight = ProgressScoreWeight.Normal;

        Controller.SendNotification(notifyProgress);
      }
      catch (Exception ex)
      {
        // Prefixes the inner message and keeps the original as the inner exception.
        throw new PlayerModuleException("Failed to handle player debit notification. " + ex.Message, ex);
      }
      finally
      {
        module.PlayerProxy.c();
      }
    }

    #endregion
  }
}
