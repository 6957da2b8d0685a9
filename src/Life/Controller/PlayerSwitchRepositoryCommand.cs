/*
 * Defines the notification and command that move an item to a target repository item through the
 * player module. The command calls PlayerProxy.B, then SwitchRepository with the item and target,
 * then D unless Silent, and pushes a BelowLow-weight progress score. c always runs in finally, and
 * any failure becomes a PlayerModuleException.
 */
using System;

using Common.Mvc;

using Life.Controller.Commands;
using Life.Controller.Module;
using Life.Model;
using Life.Model.Data;

namespace Life.Controller
{
  /// <summary>Player switch repository notification.</summary>
  public sealed class PlayerSwitchRepositoryNotification : Common.Mvc.CustomControllerNotification<PlayerSwitchRepositoryNotification>
  {
    /// <summary>Item constant. Used for switching its repository.</summary>
    /// <value>The item constant.</value>
    public RootItem Item;

    /// <summary>Target constant. Used for switching target.</summary>
    /// <value>The target constant.</value>
    public RepositoryItem Target;

    /// <summary>Silent constant. Used for suppressing delayed notification.</summary>
    /// <value><c>true</c> if silent constant; otherwise, <c>false</c>.</value>
    public bool Silent = false;
  }
}

namespace Life.Controller.Commands
{
  /// <summary>Player switch repository command.</summary>
  internal sealed class PlayerSwitchRepositoryCommand : SimpleCommand
  {
    # region Members

    /// <summary>Player module.</summary>
    private readonly PlayerModule module;

    #endregion

    /// <summary>Initializes a new instance of the <see cref="Life.Controller.Commands.PlayerSwitchRepositoryCommand"/> class.</summary>
    /// <param name="module">Player module.</param>
    public PlayerSwitchRepositoryCommand(PlayerModule module)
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
        var castedNotification = notification as PlayerSwitchRepositoryNotification;
        module.PlayerProxy.B();

        // Both Item and Target are passed to the module exactly as the notification carries them.
        module.SwitchRepository(castedNotification.Item, castedNotification.Target);

        if (!castedNotification.Silent)
        {
          module.PlayerProxy.D();
        }

        // Uses the same weight as repository removal and is sent regardless of Silent.
        var notifyProgress = new ProgressPushScoreNotification();
        notifyProgress.Weight = ProgressScoreWeight.BelowLow;

        Controller.SendNotification(notifyProgress);
      }
      catch (Exception ex)
      {
        // Prefixes the inner message and keeps the original as the inner exception.
        throw new PlayerModuleException("Failed to handle player swich repository notification. " + ex.Message, ex);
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
