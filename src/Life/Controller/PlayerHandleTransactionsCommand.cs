/*
 * Defines the notification and command that ask the player module to handle the transactions of
 * one group with a given expiration tick. The command brackets the call with PlayerProxy.B and c.
 * It always calls D afterwards, because this notification has no Silent flag. A High-weight
 * progress score is pushed only when the module reports success and SkipProgressScore is false.
 */
using System;

using Common.Mvc;

using Life.Controller.Commands;
using Life.Controller.Module;
using Life.Model;
using Life.Model.Data;

namespace Life.Controller
{
  /// <summary>Player handle transactions notification.</summary>
  public sealed class PlayerHandleTransactionsNotification : Common.Mvc.CustomControllerNotification<PlayerHandleTransactionsNotification>
  {
    /// <summary>Transaction group constant. Used to get transactions of a certain group.</summary>
    /// <value>The transaction group constant.</value>
    public string TransactionGroup;

    /// <summary>Expiration tick constant. Used as expiration date for transactions.</summary>
    /// <value>The expiration tick constant.</value>
    public long ExpirationTick;

    /// <summary>Skip progress score constant. Used for notifying your own progress score.</summary>
    /// <value><c>True</c> if skip progress score constant; otherwise, <c>false</c>.</value>
    public bool SkipProgressScore;
  }
}

namespace Life.Controller.Commands
{
  /// <summary>Player handle transactions command.</summary>
  internal sealed class PlayerHandleTransactionsCommand : SimpleCommand
  {
    # region Members

    /// <summary>Player module.</summary>
    private readonly PlayerModule module;

    #endregion

    /// <summary>Initializes a new instance of the <see cref="Life.Controller.Commands.PlayerHandleTransactionsCommand"/> class.</summary>
    /// <param name="module">Player module.</param>
    public PlayerHandleTransactionsCommand(PlayerModule module)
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
        // A wrong notification type leaves this null; the failure shows up at the module call and
        // is wrapped, and c still runs in finally.
        var castedNotification = notification as PlayerHandleTransactionsNotification;

        module.PlayerProxy.B();

        // The returned success flag and SkipProgressScore alone decide whether a progress score is
        // sent below.
        var success = module.HandleTransactions(castedNotification.TransactionGroup, castedNotification.ExpirationTick);

        // Always called, whatever success is.
        module.PlayerProxy.D();

        if (!castedNotification.SkipProgressScore)
        {
          // Example: success true with SkipProgressScore false sends a High score; if either
          // condition fails, nothing is sent.
          if (success)
          {
            var notifyProgress = new ProgressPushScoreNotification();
            notifyProgress.Weight = ProgressScoreWeight.High;

            Controller.SendNotification(notifyProgress);
          }
        }
      }
      catch (Exception ex)
      {
        // Prefixes the inner message and keeps the original as the inner exception.
        throw new PlayerModuleException("Failed to handle player transaction notification. " + ex.Message, ex);
      }
      finally
      {
        module.PlayerProxy.c();
      }
    }

    #endregion
  }
}
