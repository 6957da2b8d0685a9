/*
 * Defines the notification and command that remove an item from the player's repositories through
 * the player module. The command calls PlayerProxy.B, then RemoveFromRepositories, then D unless
 * Silent is set, and pushes a BelowLow-weight progress score. c always runs in finally, and
 * failures are rethrown as PlayerModuleException.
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
  /// <summary>Player remove from repositories notification.</summary>
  public sealed class PlayerRemoveFromRepositoriesNotification : Common.Mvc.CustomControllerNotification<PlayerRemoveFromRepositoriesNotification>
  {
    /// <summary>Item constant. Used for switching its repository.</summary>
    /// <value>The item constant.</value>
    public RootItem Item;

    /// <summary>Silent constant. Used for suppressing delayed notification.</summary>
    /// <value><c>true</c> if silent constant; otherwise, <c>false</c>.</value>
    public bool Silent = false;
  }
}

namespace Life.Controller.Commands
{
  /// <summary>Player remove from repository command.</summary>
  internal sealed class PlayerRemoveFromRepositoriesCommand : SimpleCommand
  {
    # region Members

    /// <summary>Player module.</summary>
    private readonly PlayerModule module;

    #endregion

    /// <summary>Initializes a new instance of the <see cref="Life.Controller.Commands.PlayerRemoveFromRepositoriesCommand"/> class.</summary>
    /// <param name="module">Player module.</param>
    public PlayerRemoveFromRepositoriesCommand(PlayerModule module)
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
        // The cast comes before B, so a wrong type still reaches B and then fails at the Item
        // access.
        var castedNotification = notification as PlayerRemoveFromRepositoriesNotification;
        module.PlayerProxy.B();

        module.RemoveFromRepositories(castedNotification.Item);

        if (!castedNotification.Silent)
        {
          module.PlayerProxy.D();
        }

        // Sent even for silent removals; Silent only controls D.
        var notifyProgress = new ProgressPushScoreNotification();
        notifyProgress.Weight = ProgressScoreWeight.BelowLow;

        Controller.SendNotification(notifyProgress);
      }
      catch (Exception ex)
      {
        // Prefixes the inner message and keeps the original as the inner exception.
        throw new PlayerModuleException("Failed to handle player remove from repositories notification. " + ex.Message, ex);
      }
      finally
      {
        // Pairs with the B call above on every path.
        module.PlayerProxy.c();
      }
    }

    #endregion
  }
}
