/*
 * Carries one citizen task entity into a behaviour tree run, set once at construction.
 */
using Life.Model;
using Life.Model.Data;

namespace Life.Unity.Model
{
    public class AddTaskEvent : IBehaviourTreeEvent
    {
        public AddTaskEvent(ViewCitizenTaskEntity taskEntity)
        {
            this.TaskEntity = taskEntity;
        }

        public ViewCitizenTaskEntity TaskEntity { get; private set; }
    }
}
