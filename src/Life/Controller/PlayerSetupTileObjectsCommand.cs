/*
 * Defines a notification without data and the command that asks the player module to set up tile
 * objects. It calls none of PlayerProxy's B, D or c and pushes no progress score; any failure is
 * rethrown as a PlayerModuleException carrying the inner message.
 */
using System;

using Common.Mvc;

using Life.Controller.Commands;
using Life.Controller.Module;

namespace Life.Controller
{
  /// <summary>Player setup tile objects notification.</summary>
  public sealed class PlayerSetupTileObjectsNotification : Common.Mvc.CustomControllerNotification<PlayerSetupTileObjectsNotification>
  {
  }
}

namespace Life.Controller.Commands
{
  /// <summary>Player setup tile objects command.</summary>
  internal sealed class PlayerSetupTileObjectsCommand : SimpleCommand
  {
    # region Members

    /// <summary>Player module.</summary>
    private readonly PlayerModule module;

    #endregion

    /// <summary>Initializes a new instance of the <see cref="Life.Controller.Commands.PlayerSetupTileObjectsCommand"/> class.</summary>
    /// <param name="module">Player module.</param>
    public PlayerSetupTileObjectsCommand(PlayerModule module)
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
        // The notification has no fields, so it is never cast.
        module.SetupTileObjects();
      }
      catch (Exception ex)
      {
        // Prefixes the inner message and keeps the original as the inner exception.
        throw new PlayerModuleException("Failed to handle player setup tile objects notification. " + ex.Message, ex);
      }
    }

    #endregion
  }
}
