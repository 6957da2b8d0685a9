/*
 * Keeps a debug playfield component in step with the current playfield. The playfield is read from
 * PlayfieldProxy when the mediator registers and read again when the active playfield changes.
 * Enabling tile object editing hands the cached playfield to the component again, and disabling
 * editing finishes the edit.
 */
namespace CastleLife.View
{
    using CastleLife.Model;
	using Common.Mvc;
	using Life.Model;
	using Life.Controller;
    using Life.Unity.Model;
    using Life.Unity.Common.Mvc;
    using Life.Unity.View;


  ////////////////////////////////////////////////////////////////////////////////
  public sealed class UnityDebugPlayfieldZoneMediator : UnityMediator<UnityDebugPlayfieldZoneMediator>
  {
    ////////////////////////////////////////////////////////////////////////////////
    public UnityDebugPlayfieldZoneMediator(
        UnityDebugPlayfieldComponent viewComponent)
    {
        this.playfieldViewComponent = viewComponent;
    }

    [CustomProperty]
    public PlayfieldItem Playfield
    {
        get;
        private set;
    }

    ////////////////////////////////////////////////////////////////////////////////
    public override void OnRegister(
      )
    {
        // Read before registering, so Playfield is set before any notification is handled.
        this.Playfield = this.GetProxy<PlayfieldProxy>().Playfield;

        GetView().RegisterMediator(
        this,
        PlayfieldActiveChangedNotification.ID,
        UnityTileObjectEditEnableNotification.ID,
        UnityTileObjectEditDisableNotification.ID);
    }
    


    ////////////////////////////////////////////////////////////////////////////////
    public override void HandleNotification(
      IViewNotification notification)
    {
        // Notifications are matched by their type, not by ID.
        if (notification is PlayfieldActiveChangedNotification)
        {
            this.Playfield = this.GetProxy<PlayfieldProxy>().Playfield;
            this.playfieldViewComponent.SetPlayfield(Playfield);
        }
        else if (notification is UnityTileObjectEditEnableNotification )
        {

            // Reuses the cached playfield without reading the proxy again; only
            // PlayfieldActiveChangedNotification refreshes it.
            this.playfieldViewComponent.SetPlayfield(Playfield);
        }
        else if (notification is UnityTileObjectEditDisableNotification)
        {
            this.playfieldViewComponent.FinishEdit();
        }
    }
    
		
    ////////////////////////////////////////////////////////////////////////////////
    public override void Initialize(
      )
    {
        // Adds nothing to the base initialization.
        base.Initialize();
    }
    private UnityDebugPlayfieldComponent playfieldViewComponent = null;
    
  }

}
