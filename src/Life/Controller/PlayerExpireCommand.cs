/*
 * Defines two ways to set an item's expiration and the command that applies them. A fixed
 * notification supplies the tick value directly, while a duration notification adds Duration
 * seconds to the tick value read from PlayerProxy.A().a(). Both end in PlayerProxy.A(item, tick),
 * followed by D unless silent and a Normal-weight progress score. Unlike its sibling commands,
 * this one calls B only once an expiration is known, and the started flag makes c run only after
 * B.
 */
using System;

using Common.Mvc;

using Life.Controller.Commands;
using Life.Controller.Module;
using Life.Model;
using Life.Model.Data;

namespace Life.Controller
{
  /// <summary>Player expire duration notification.</summary>
  public sealed class PlayerExpireDurationNotification : Common.Mvc.CustomControllerNotification<PlayerExpireDurationNotification>
  {
    /// <summary>Item constant. Used for setting up.</summary>
    /// <value>The item constant.</value>
    public RootItem Item;

    /// <summary>Duration constant. Used for setting up.</summary>
    /// <value>The duration constant.</value>
    public int Duration;

    /// <summary>Silent constant. Used for suppressing delayed notification.</summary>
    /// <value><c>true</c> if silent constant; otherwise, <c>false</c>.</value>
    public bool Silent = false;
  }

  /// <summary>Player expire fixed notification.</summary>
  public sealed class PlayerExpireFixedNotification : Common.Mvc.CustomControllerNotification<PlayerExpireFixedNotification>
  {
    /// <summary>Item constant. Used for setting up.</summary>
    /// <value>The item constant.</value>
    public RootItem Item;

    /// <summary>Expiration tick constant. Used for setting up.</summary>
    /// <value>The expiration tick constant.</value>
    public long ExpirationTick;

    /// <summary>Silent constant. Used for suppressing delayed notification.</summary>
    /// <value><c>true</c> if silent constant; otherwise, <c>false</c>.</value>
    public bool Silent = false;
  }
}

namespace Life.Controller.Commands
{
  /// <summary>Player expire command.</summary>
  internal sealed class PlayerExpireCommand : SimpleCommand
  {
    # region Members

    /// <summary>Player module.</summary>
    private readonly PlayerModule module;

    #endregion

    /// <summary>Initializes a new instance of the <see cref="Life.Controller.Commands.PlayerExpireCommand"/> class.</summary>
    /// <param name="module">Player module.</param>
    public PlayerExpireCommand(PlayerModule module)
    {
      this.module = module;
    }

    #region Methods

    /// <summary>Executes the specified <paramref name="notification"/>.</summary>
    /// <param name="notification">Notification.</param>
    /// <exception cref="Life.Controller.PlayerModuleException">Thrown if <paramref name="notification"/> is not valid.</exception>
    public override void Execute(IControllerNotification notification)
    {
      // Tracks whether B was reached; c in finally is skipped otherwise, including when B itself
      // throws.
      var started = false;

      try
      {
        // Stays null for an unrecognized ID, which makes the command a no-op with no B, D or
        // progress score.
        long? expirationTick = null;
        RootItem item = null;
        var silent = true;

        if (notification.GetID() == PlayerExpireFixedNotification.ID)
        {
          var castedNotification = notification as PlayerExpireFixedNotification;

          expirationTick = castedNotification.ExpirationTick;
          item = castedNotification.Item;
          silent = castedNotification.Silent;
        }
        else if (notification.GetID() == PlayerExpireDurationNotification.ID)
        {
          var castedNotification = notification as PlayerExpireDurationNotification;
          // Treats the value from PlayerProxy.A().a() as DateTime ticks, so it must lie within
          // DateTime's range or the constructor throws.
          var startingTime = new DateTime(module.PlayerProxy.A().a());

          // Example: Duration 60 adds 60 × 10,000,000 = 600,000,000 ticks; a negative Duration
          // moves the expiration earlier.
          expirationTick = startingTime.AddSeconds(castedNotification.Duration).Ticks;
          item = castedNotification.Item;
          silent = castedNotification.Silent;
        }

        if (expirationTick.HasValue)
        {
          module.PlayerProxy.B();
          // Set right after B succeeds, so the finally block pairs exactly one c with it.
          started = true;

          // The fixed path passes ExpirationTick unchanged, including zero or negative values.
          module.PlayerProxy.A(item, expirationTick.Value);

          if (!silent)
          {
            module.PlayerProxy.D();
          }

          var notifyProgress = new ProgressPushScoreNotification();
          notifyProgress.Weight = ProgressScoreWeight.Normal;

          Controller.SendNotification(notifyProgress);
        }
      }
      catch (Exception ex)
      {
        // Prefixes the inner message and keeps the original as the inner exception.
        throw new PlayerModuleException("Failed to handle player expire notification. " + ex.Message, ex);
      }
      finally
      {
        if (started)
        {
          module.PlayerProxy.c();
        }
      }
    }

    #endregion
  }
}
