/*
 * Runs the placement of one tile object. A place-on-playfield notification attaches the window
 * element under its parent, activates the offer view component and hands it the item. When that
 * component reports the representation loaded, the camera focuses on the item and edit mode opens.
 * A fire-event notification for the same item then ends the session: a place event sends the
 * playfield place request with the chosen position and rotation, a cancel event removes the
 * representation, and both close edit mode, clear the view component and detach the window.
 */
using Life.Controller;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.View;

namespace CastleLife.View
{
	public sealed class UnityTileObjectPlaceMediator : Life.Unity.Common.Mvc.UnityMediator<UnityTileObjectPlaceMediator>
	{
		readonly Life.Unity.Model.UnityWindowElement windowElement;
		readonly string parentWindowElement;
		Life.Unity.View.UnityTileObjectOfferViewComponent viewComponent;
		/// <summary>
		/// The item of the current session; fire events for any other item are ignored. It is not
		/// cleared when a session ends.
		/// </summary>
		Life.Model.TileObjectItem item;
		public UnityTileObjectPlaceMediator(Life.Unity.Model.UnityWindowElement windowElement, string parentWindowElement) 
		{
			this.windowElement = windowElement;
			this.parentWindowElement = parentWindowElement;
		}
		
		public override void RegisterNotificationInterests()
		{
			this.GetView().RegisterMediator(this, new string[] {
        Common.Mvc.CustomNotificationBase<Life.Unity.View.UnityTileObjectPlaceOnPlayfieldNotification>.ID, 
        Common.Mvc.CustomNotificationBase<Life.Unity.View.UnityTileObjectFireEventNotification>.ID, 
        Common.Mvc.CustomNotificationBase<Life.Model.PlayfieldTileObjectCreatedNotification>.ID
      });
		}
		
		public override void HandleNotification(Common.Mvc.IViewNotification notification)
		{
			if ((Common.Mvc.CustomNotificationBase<Life.Unity.View.UnityTileObjectPlaceOnPlayfieldNotification>.ID == ((Common.Mvc.INotification)notification).GetID()))
			{
				Life.Unity.View.UnityTileObjectPlaceOnPlayfieldNotification n = ((Common.Mvc.INotification)notification) as Life.Unity.View.UnityTileObjectPlaceOnPlayfieldNotification;
				this.Add(n.TileObjectItem);
			}
			else if ((Common.Mvc.CustomNotificationBase<Life.Unity.View.UnityTileObjectFireEventNotification>.ID == ((Common.Mvc.INotification)notification).GetID()))
			{
				Life.Unity.View.UnityTileObjectFireEventNotification n = ((Common.Mvc.INotification)notification) as Life.Unity.View.UnityTileObjectFireEventNotification;
				if ((n.Item == this.item))
				{
					// Events of other types for this item are ignored.
					if (Common.Utility.ObjectHelper.IsOf<Life.Unity.Model.TileObjectPlaceEvent>(n.BehaviourTreeEvent))
					{
						Life.Unity.Model.TileObjectPlaceEvent e = (n.BehaviourTreeEvent as Life.Unity.Model.TileObjectPlaceEvent);
						this.Apply((n.Item as Life.Model.TileObjectItem), e);
					}
					else if (Common.Utility.ObjectHelper.IsOf<Life.Model.CancelEvent>(n.BehaviourTreeEvent))
					{
						this.Cancel((n.Item as Life.Model.TileObjectItem));
					}
				}
			}
		}
		
		public override void OnRegister()
		{
			// The view component is created on each activation. OnRemove only unsubscribes, so a
			// repeated OnRegister without OnRemove leaves the old handler attached.
			this.viewComponent = new Life.Unity.View.UnityTileObjectOfferViewComponent(this);
			this.viewComponent.OnRepresentationLoaded += this.PlaceRepresentationLoaded;
			this.RegisterNotificationInterests();
		}
		
		public override void OnRemove()
		{
			this.viewComponent.OnRepresentationLoaded -= this.PlaceRepresentationLoaded;
		}
		
		void Add(Life.Model.TileObjectItem item)
		{
			this.item = item;
			// The window is attached before the view component is activated and given the item;
			// the component's load later raises OnRepresentationLoaded.
			this.Facade.WindowManager.PriorAppend(this.windowElement, this.parentWindowElement);
			this.viewComponent.SetActiveInternal(true);
			this.viewComponent.SetTileObjectItem(item, true);
		}
		
		void Apply(Life.Model.TileObjectItem item, Life.Unity.Model.TileObjectPlaceEvent eventData)
		{
			// Edit mode is closed before the place request is sent, and the view component is
			// cleared only after that request.
			this.GetView().NotifyObservers(new Life.Unity.View.UnityTileObjectEditItemFinishedNotification() {
        Item = item
      }
      );
			this.GetView().NotifyObservers(new Life.Unity.View.UnityTileObjectEditDisableNotification());
			// SetBehaviour is true, and the playfield, position and rotation come from the place
			// event.
			this.GetController().SendNotification(new Life.Controller.PlayfieldTileObjectPlaceNotification() {
        TileObjectItem = item, 
        PlayfieldItem = eventData.PlayfieldItem, 
        PositionTileX = eventData.PositionTileX, 
        PositionTileZ = eventData.PositionTileZ, 
        Rotation = eventData.Rotation, 
        SetBehaviour = true
      }
      );
			// Passes false here, where Cancel passes true.
			this.viewComponent.SetTileObjectItem(null, false);
			this.viewComponent.SetActiveInternal(false);
			this.Facade.WindowManager.Detach(this.windowElement);
		}
		
		void Cancel(Life.Model.TileObjectItem item)
		{
			this.GetView().NotifyObservers(new Life.Unity.View.UnityTileObjectEditItemFinishedNotification() {
        Item = item
      }
      );
			this.GetView().NotifyObservers(new Life.Unity.View.UnityTileObjectEditDisableNotification());
			// Only Cancel unregisters the representation; the display object it returns is not
			// destroyed here.
			if (this.Facade.RepresentationManager.HasDisplayObject(item))
			{
				this.Facade.RepresentationManager.RemoveRepresentation(item);
			}
			this.viewComponent.SetTileObjectItem(null, true);
			this.viewComponent.SetActiveInternal(false);
			this.Facade.WindowManager.Detach(this.windowElement);
		}
		
		void PlaceRepresentationLoaded(object sender, Life.Unity.View.UnityTileObjectOfferViewComponent.LoadedEventArgs eventArguments)
		{
			// The camera move uses a Duration of 0.3 before edit mode is enabled and given the
			// item.
			this.GetView().NotifyObservers(new Life.Unity.View.UnityCameraFocusTileObjectNotification() {
        TileObjectItem = (eventArguments.Item as Life.Model.TileObjectItem), Duration = 0.3f
      }
      );
			this.GetView().NotifyObservers(new Life.Unity.View.UnityTileObjectEditEnableNotification());
			this.GetView().NotifyObservers(new Life.Unity.View.UnityTileObjectEditSetItemNotification() {
        Item = (eventArguments.Item as Life.Model.TileObjectItem), 
        Options = new Life.Unity.Model.ViewEventAction[] {
          Life.Unity.Model.ViewEventAction.Apply, 
          Life.Unity.Model.ViewEventAction.Rotate, 
          Life.Unity.Model.ViewEventAction.Cancel
        }
      }
      );
		}
	}
}
