/*
 * Defines the booking notification and the command that handles it. The command books Amount
 * countable items of DefinitionId through the player module, optionally applies an expiration tick
 * to each booked item, and hands the items back to the caller. PlayerProxy.B is called before the
 * work and PlayerProxy.c always runs in finally, with D called only when the notification is not
 * silent. Every successful run ends with a Normal-weight progress score, and any failure is
 * rethrown as a PlayerModuleException.
 */
using System;
using System.Collections.Generic;

using Common.Collection;
using Common.Mvc;

using Life.Controller.Commands;
using Life.Controller.Module;
using Life.Model;
using Life.Model.Data;

namespace Life.Controller
{
  /// <summary>Player book notification.</summary>
  public sealed class PlayerBookNotification : Common.Mvc.CustomControllerNotification<PlayerBookNotification>
  {
    /// <summary>Amount constant. Used for increasing the amount of a book.</summary>
    /// <value>The amount constant.</value>
    public long Amount = 1;

    /// <summary>Definition identifier constant. Used for book.</summary>
    /// <value>The definition identifier constant.</value>
    public uint DefinitionId;

    /// <summary>Silent constant. Used for suppressing delayed notification.</summary>
    /// <value><c>true</c> if silent constant; otherwise, <c>false</c>.</value>
    public bool Silent = false;

    /// <summary>Callback constant. Used for returning results to the caller.</summary>
    /// <value>The callback constant.</value>
    public Action<IList<RootItem>> Callback;

    /// <summary>Expiration tick constant. Used for the book's expiration.</summary>
    /// <value>The expiration tick constant.</value>
    public long ExpirationTick;
  }
}

namespace Life.Controller.Commands
{
  /// <summary>Player book command.</summary>
  internal sealed class PlayerBookCommand : SimpleCommand
  {
    # region Members

    /// <summary>Player module.</summary>
    private readonly PlayerModule module;

    #endregion

    /// <summary>Initializes a new instance of the <see cref="Life.Controller.Commands.PlayerBookCommand"/> class.</summary>
    /// <param name="module">Player module.</param>
    public PlayerBookCommand(PlayerModule module)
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
        // Called before the cast, so the matching c in finally also runs when the notification has
        // the wrong type.
        module.PlayerProxy.B();

        // Any other notification type gives null here and fails on the next line, surfacing as a
        // PlayerModuleException.
        var castedNotification = notification as PlayerBookNotification;
        var items = module.BookCountableItem(castedNotification.DefinitionId, castedNotification.Amount);
        // An ExpirationTick of zero or less, including the default, leaves the booked items
        // without this expiration step.
        if (0 < castedNotification.ExpirationTick) items.ForEach(item => module.PlayerProxy.A(item, castedNotification.ExpirationTick));

        if (!castedNotification.Silent)
        {
          module.PlayerProxy.D();
        }

        if (null != castedNotification.Callback)
        {
          // The caller gets a read-only wrapper over the booked items; an exception thrown by the
          // callback is wrapped below as well.
          castedNotification.Callback.Invoke(new ReadOnlyList<RootItem>(items));
        }

        var notifyProgress = new ProgressPushScoreNotification();
        notifyProgress.Weight = ProgressScoreWeight.Normal;

        Controller.SendNotification(notifyProgress);
      }
      catch (Exception ex)
      {
        // Example message: "Failed to handle player booking notification. " followed by the inner
        // message, with the original kept as the inner exception.
        throw new PlayerModuleException("Failed to handle player booking notification. " + ex.Message, ex);
      }
      finally
      {
        module.PlayerProxy.c();
      }
    }

    #endregion
  }
}
