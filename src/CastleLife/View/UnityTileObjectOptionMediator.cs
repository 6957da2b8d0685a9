/*
 * Answers requests to open a tile object's options. A destruct request leads, through an offer and
 * a confirmation prompt, to a destruct event fired at the item; an inventory request opens a
 * simple prompt. HandleNotification reads the open notification's Action and ignores any other
 * action.
 */
using Life.Model;
using Life.Unity.Model;
using Life.Unity.View;

using UnityEngine;

namespace CastleLife.View
{
	public sealed class UnityTileObjectOptionMediator : Life.Unity.Common.Mvc.UnityMediator<UnityTileObjectOptionMediator>
	{
		public UnityTileObjectOptionMediator() 
		{
		}
		
		public override void RegisterNotificationInterests()
		{
			this.GetView().RegisterMediator(this, new string[] {
        Common.Mvc.CustomNotificationBase<Life.Unity.View.UnityTileObjectOptionOpenNotification>.ID
      });
		}
		
		public override void HandleNotification(Common.Mvc.IViewNotification notification)
		{
			if ((Common.Mvc.CustomNotificationBase<Life.Unity.View.UnityTileObjectOptionOpenNotification>.ID == ((Common.Mvc.INotification)notification).GetID()))
			{
				Life.Unity.View.UnityTileObjectOptionOpenNotification n = ((Common.Mvc.INotification)notification) as Life.Unity.View.UnityTileObjectOptionOpenNotification;
				switch (n.Action) {
					case Life.Unity.Model.ViewEventAction.Destruct:
						{
							this.OpenOfferDestruct(n.Item);
							break;
						}
					case Life.Unity.Model.ViewEventAction.Inventory:
						{
							this.OpenInventory(n.Item);
							break;
						}
				}
			}
		}
		
		public override void OnRegister()
		{
			this.RegisterNotificationInterests();
		}
		
		public override void OnRemove()
		{
		}
		
		void OpenOfferDestruct(Life.Model.TileObjectItem item)
		{
			// Picks the one offer, among those owning the item's definition, that is in the
			// destruct family and whose c() contains that definition; if none is found, nothing
			// happens.
			Life.Model.OfferDefinition offer = Common.Linq.Enumerable.SingleOrDefault<Life.Model.OfferDefinition>(item.Definition.OwningOfferDefinitions, ((Life.Model.OfferDefinition def) => 
      def.Family == Life.Model.Family.OfferDestruct && def.c().Contains(item.Definition)
    ));
			if ((null != offer))
			{
				// The offer is created through the controller, and the rest runs in its callback
				// once the offer item's state is known.
				this.GetController().SendNotification(new Life.Controller.OfferCreateSingleNotification() {
          Definition = offer, 
          Callback = delegate(Life.Model.OfferItem offerItem) {
            // With state OK the destruct prompt opens; any other state opens the
            // charge-deficiencies prompt for the same offer item instead.
            if ((offerItem.State == Life.Model.OfferState.OK))
            {
              Life.Unity.View.UnityPromptDestructingViewComponent prompt = new Life.Unity.View.UnityPromptDestructingViewComponent(this, this.Facade, za.bhw.Tp(), za.bhw.TQ(), item, offerItem, delegate (object sender, Life.Unity.Model.ViewEventArguments eventArguments) {
                // Only the Apply action fires the destruct event; other actions on the prompt do
                // nothing here.
                if ((eventArguments.Action == Life.Unity.Model.ViewEventAction.Apply))
                {
                  this.GetView().NotifyObservers(new Life.Unity.View.UnityTileObjectFireEventNotification() {
                    Item = item, BehaviourTreeEvent = new Life.Unity.Model.ViewDestructEvent(offerItem)
                  });
                }
              });
              // The description placeholder is filled with the localized name of the item's
              // definition, looked up by its stringId.
              Life.Model.I18nPlaceholders description = new Life.Model.I18nPlaceholders(new Life.Model.I18nPlaceholders[0]);
              description.Set(za.bhw.gF(), this.Facade.I18n.GetValue(((Life.Model.RootDefinition)item.Definition).stringId));
              prompt.AddPlaceholders(description);
              // The offer definition goes along as prompt data.
              this.GetView().NotifyObservers(new Life.Unity.View.UnityOpenPromptNotification(prompt, this, new object[] {
              offer}
              )
              );
            }
            else
            {
              this.GetView().NotifyObservers(new Life.Unity.View.UnityOpenPromptNotification(new Life.Unity.View.UnityPromptChargeDeficienciesViewComponent(this, this.Facade, za.bhw.HQ(), za.bhw.Hq(), offerItem, null)
              , this, new object[] {
              offer}
              )
              );
            }
          }
        }
      );
			}
		}
		
		void OpenInventory(Life.Model.TileObjectItem item)
		{
			this.GetView().NotifyObservers(new Life.Unity.View.UnityOpenPromptNotification(new Life.Unity.View.UnityPromptSimpleViewComponent(this, this.Facade, za.bhw.il(), za.bhw.iM(), null, null), this, null));
		}
	}
}
