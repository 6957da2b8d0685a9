/*
 * Carries a citizen task entity into a behaviour tree run; the entity is fixed at construction.
 */
using Life.Model;
using Life.Model.Data;

namespace Life.Unity.Model
{
    public class TaskExpiredEvent : IBehaviourTreeEvent
    {
        public TaskExpiredEvent(ViewCitizenTaskEntity entity)
        {
            this.TaskEntity = entity;
        }
        
        public ViewCitizenTaskEntity TaskEntity { get; private set; }
    }   
}
