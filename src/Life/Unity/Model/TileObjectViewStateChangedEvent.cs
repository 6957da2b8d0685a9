/*
 * Event carrying a tile object's new view state.
 */
using Life.Model;

namespace Life.Unity.Model
{
    public class TileObjectViewStateChangedEvent : IBehaviourTreeEvent
    {
        public TileObjectViewState State;
    }
}
