/*
 * Pairs an OfferItem with an inner event; both can be set after construction.
 */
using Life.Model;

namespace Life.Unity.Model
{
    public class ExecuteOfferEvent : IBehaviourTreeEvent
    {
        public ExecuteOfferEvent()
        {
        }

        public OfferItem OfferItem { get; set; }

        public IBehaviourTreeEvent InnerEvent { get; set; }
    }
}
