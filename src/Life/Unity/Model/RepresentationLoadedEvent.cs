/*
 * Carries the RootItem whose definition the multi-place and limit checks read.
 */
using Life.Model;

namespace Life.Unity.Model
{
    public sealed class RepresentationLoadedEvent : IBehaviourTreeEvent
    {
        public RootItem Item;
    }    
}
