/*
 * Carries offer definitions, root items and an opaque user argument into a behaviour tree run. All
 * three are fixed at construction, and the enumerable is stored as given.
 */
using System.Collections.Generic;
using Life.Model;

namespace Life.Unity.Model
{
    public class CreateOfferItemsEvent : IBehaviourTreeEvent
    {
        public CreateOfferItemsEvent(IEnumerable<OfferDefinition> offerDefinitions, RootItem[] rootItems, object userArg)
        {
            OfferDefinitions = offerDefinitions;
            RootItems = rootItems;
            UserArg = userArg;
        }

        public IEnumerable<OfferDefinition> OfferDefinitions { get; private set; }

        public RootItem[] RootItems { get; private set; }

        public object UserArg { get; private set; }
    }    
}
