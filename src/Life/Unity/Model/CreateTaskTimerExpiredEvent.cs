/*
 * Marker event with no data; only its type tells it apart.
 */
using Life.Model;

namespace Life.Unity.Model
{
    public class CreateTaskTimerExpiredEvent : IBehaviourTreeEvent
    {
    }
}
