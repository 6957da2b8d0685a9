/*
 * Marker event with no data; only its type carries meaning.
 */
using Life.Model;

namespace Life.Unity.Model
{
    public class TileObjectRemoveEvent : IBehaviourTreeEvent
    {
        
    }
}
