/*
 * Event carrying a single Focused flag to a behaviour tree.
 */
using Life.Model;

namespace Life.Unity.Model
{
    public class FocusChangedEvent : IBehaviourTreeEvent
    {
        public bool Focused;
    }
}
