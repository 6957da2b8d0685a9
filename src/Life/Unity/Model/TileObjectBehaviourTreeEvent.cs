/*
 * Tagged tile object event; its Type and optional Data payload cannot change after construction.
 */
using Life.Model;

namespace Life.Unity.Model
{
    public class TileObjectBehaviourTreeEvent : IBehaviourTreeEvent
    {
        /// <summary>
        /// Omitting the argument leaves Data null.
        /// </summary>
        public TileObjectBehaviourTreeEvent(TileObjectBehaviourTreeEventType eventType)
            : this(eventType, null)
        {
        }

        /// <summary>
        /// Data keeps userArg exactly as given, whatever its type, and may be null.
        /// </summary>
        public TileObjectBehaviourTreeEvent(TileObjectBehaviourTreeEventType eventType, object userArg)
        {
            this.Type = eventType;
            this.Data = userArg;
        }
        
        public TileObjectBehaviourTreeEventType Type { get; private set; }

        public object Data { get; private set; }
    }
}
