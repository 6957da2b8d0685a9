using Life.Model;

namespace Life.Unity.Model
{
    /// <summary>
    /// Generic tile object event distinguished by EventType, with an optional argument.
    /// </summary>
    public class TileObjectBehaviourTreeEvent : IBehaviourTreeEvent
    {
        /// <summary>
        /// Omitting the argument leaves UserArg null.
        /// </summary>
        public TileObjectBehaviourTreeEvent(TileObjectBehaviourTreeEventType eventType)
            : this(eventType, null)
        {
        }

        public TileObjectBehaviourTreeEvent(TileObjectBehaviourTreeEventType eventType, object userArg)
        {
            this.EventType = eventType;
            this.UserArg = userArg;
        }
        
        public TileObjectBehaviourTreeEventType EventType { get; private set; }

        public object UserArg { get; private set; }
    }
}
