/*
 * Defines three charge notifications that share one command. Debit collects charges by definition,
 * scaled by Count and Share. Bailment collects loans tied to a linked item, and refund books loans
 * back using Count and Share. The command picks the module method by notification ID, calls D
 * unless the chosen notification is silent, and pushes a Normal-weight progress score.
 * PlayerProxy.B runs before dispatch, c always runs in finally, and failures are rethrown as
 * PlayerModuleException.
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
  /// <summary>Player charges debit notification.</summary>
  public sealed class PlayerChargesDebitNotification : Common.Mvc.CustomControllerNotification<PlayerChargesDebitNotification>
  {
    /// <summary>Share constant. Used for adjusting the cost.</summary>
    /// <value>The share constant.</value>
    public float Share = 1.0f;

    /// <summary>Count constant. Used for multiplying the cost.</summary>
    /// <value>The count constant.</value>
    public ushort Count = 1;

    /// <summary>Charge definitions constant. Used for charging.</summary>
    /// <value>The charge definitions constant.</value>
    public ICollection<ChargeDefinition> ChargeDefinitions;

    /// <summary>Silent constant. Used for suppressing delayed notification.</summary>
    /// <value><c>true</c> if silent file; otherwise, <c>false</c>.</value>
    public bool Silent = false;
  }

  /// <summary>Player charges bailment notification.</summary>
  public sealed class PlayerChargesBailmentNotification : Common.Mvc.CustomControllerNotification<PlayerChargesBailmentNotification>
  {
    /// <summary>Share constant. Used for adjusting the cost.</summary>
    /// <value>The share constant.</value>
    public float Share = 1.0f;

    /// <summary>Charge definitions constant. Used for charging.</summary>
    /// <value>The charge definitions constant.</value>
    public ICollection<ChargeDefinition> ChargeDefinitions;

    /// <summary>Linked item constant. Used for mapping item.</summary>
    /// <value>The linked item constant.</value>
    public RootItem LinkedItem;

    /// <summary>Silent constant. Used for suppressing delayed notification.</summary>
    /// <value><c>true</c> if silent file; otherwise, <c>false</c>.</value>
    public bool Silent = false;
  }

  /// <summary>Player charges refund notification.</summary>
  public sealed class PlayerChargesRefundNotification : Common.Mvc.CustomControllerNotification<PlayerChargesRefundNotification>
  {
    /// <summary>Share constant. Used for adjusting the cost.</summary>
    /// <value>The share constant.</value>
    public float Share = 1.0f;

    /// <summary>Count constant. Used for multiplying the cost.</summary>
    /// <value>The count constant.</value>
    public ushort Count = 1;

    /// <summary>Charge definitions constant. Used for charging.</summary>
    /// <value>The charge definitions constant.</value>
    public ICollection<ChargeDefinition> ChargeDefinitions;

    /// <summary>Silent constant. Used for suppressing delayed notification.</summary>
    /// <value><c>true</c> if silent file; otherwise, <c>false</c>.</value>
    public bool Silent = false;
  }
}

namespace Life.Controller.Commands
{
  /// <summary>Player charge command.</summary>
  internal sealed class PlayerChargeCommand : SimpleCommand
  {
    # region Members

    /// <summary>Player module.</summary>
    private readonly PlayerModule module;

    #endregion

    /// <summary>Initializes a new instance of the <see cref="Life.Controller.Commands.PlayerChargeCommand"/> class.</summary>
    /// <param name="module">Player module.</param>
    public PlayerChargeCommand(PlayerModule module)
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
        module.PlayerProxy.B();
        // Starts as true, so an unrecognized notification ID triggers neither a module call nor D,
        // though the progress score is still pushed.
        var silent = true;

        // Dispatch is by ID rather than by type, and each branch casts to the notification that
        // matches its ID.
        if (notification.GetID() == PlayerChargesDebitNotification.ID)
        {
          var castedNotification = notification as PlayerChargesDebitNotification;

          // Count and Share default to 1 and 1.0f, so an unset notification charges the
          // definitions once; Count is a ushort, which caps it at 65535.
          module.CollectChargesByDefinition(castedNotification.ChargeDefinitions, castedNotification.Count, castedNotification.Share);

          silent = castedNotification.Silent;
        }
        else if (notification.GetID() == PlayerChargesBailmentNotification.ID)
        {
          var castedNotification = notification as PlayerChargesBailmentNotification;

          // Bailment has no Count; the linked item is passed through to CollectLoans together with
          // the share.
          module.CollectLoans(castedNotification.ChargeDefinitions, castedNotification.Share, castedNotification.LinkedItem);

          silent = castedNotification.Silent;
        }
        else if (notification.GetID() == PlayerChargesRefundNotification.ID)
        {
          var castedNotification = notification as PlayerChargesRefundNotification;

          // Refund takes the same arguments as debit but books loans instead of collecting
          // charges.
          module.BookLoans(castedNotification.ChargeDefinitions, castedNotification.Count, castedNotification.Share);

          silent = castedNotification.Silent;
        }

        // D is called at most once, after the selected charge work.
        if (!silent)
        {
          module.PlayerProxy.D();
        }

        var notifyProgress = new ProgressPushScoreNotification();
        notifyProgress.Weight = ProgressScoreWeight.Normal;

        // Sent for recognized and unrecognized IDs alike, once the branch finishes without an
        // exception.
        Controller.SendNotification(notifyProgress);
      }
      catch (Exception ex)
      {
        // Prefixes the inner message and keeps the original as the inner exception.
        throw new PlayerModuleException("Failed to handle player charge notification. " + ex.Message, ex);
      }
      finally
      {
        // Runs after both success and failure, pairing with the B call above.
        module.PlayerProxy.c();
      }
    }

    #endregion
  }
}
