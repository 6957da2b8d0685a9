/*
 * Wraps an offer item for destruction. The constructor throws ArgumentException when the value
 * from offerItem.e(), cast to EntityDefinitionBase, has a family other than OfferDestruct.
 */
using System;
using Life.Model;
using Life.Model.Data;

namespace Life.Unity.Model
{
    public class ViewDestructEvent : IBehaviourTreeEvent
    {
        public ViewDestructEvent(OfferItem offerItem)
        {
            if (((EntityDefinitionBase)offerItem.e()).Family != Family.OfferDestruct)
            {
                throw new ArgumentException("[ViewDestructEvent] Offer item must be a destructible family");
            }
            
            this.OfferItem = offerItem;
        }

        public OfferItem OfferItem { get; private set; }
    }
}
