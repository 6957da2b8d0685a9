/*
 * Tracks one task slot per registered citizen plus a task-creation timer, and reports changes
 * through events. Registering creates an empty slot; AddTaskIntern fills it and raises AddTask;
 * AssembleTask sets the task's job and lifetime; OnRemoveTaskDone empties the slot again and
 * raises RemoveTask. Update, called with each frame's delta, counts down the creation timer and
 * the lifetime of each assembled, uncompleted task, raising CreateTaskTimerExpired and
 * TaskExpired.
 */
using System;
using System.Collections.Generic;
using Life.Model;
using Life.Unity.Model;
using Life.Unity.Common.Mvc;


namespace Life.Unity.View
{
    public class UnityCitizenStoryViewComponent
    {
        public class TaskEventArgs : EventArgs
        {
            public ViewCitizenTaskEntity Task { get; private set; }

            public TaskEventArgs(ViewCitizenTaskEntity task)
            {
                this.Task = task;
            }
        }

        public class TaskExpiredEventArgs : EventArgs
        {
            public ViewCitizenTaskEntity Task { get; private set; }

            public TaskExpiredEventArgs(ViewCitizenTaskEntity task)
            {
                this.Task = task;
            }
        }


        /// <summary>
        /// These are private backing events; the public events below only add and remove handlers,
        /// so only this class raises them.
        /// </summary>
        private event EventHandler<EventArgs> OnCreateTaskTimerExpired;
        private event EventHandler<TaskEventArgs> OnAddTask;
        private event EventHandler<TaskEventArgs> OnRemoveTask;
        private event EventHandler<TaskExpiredEventArgs> OnTaskExpired;

        /// <summary>
        /// A null value means the citizen is registered but has no task.
        /// </summary>
        private readonly Dictionary<CharacterItem, ViewCitizenTaskEntity> tasksByCitizen =
            new Dictionary<CharacterItem, ViewCitizenTaskEntity>();

        /// <summary>
        /// A negative value means no countdown is running; Update fires only when the timer crosses
        /// zero from above.
        /// </summary>
        private float createTaskTimer = -1f;

        public UnityCitizenStoryViewComponent(IUnityModuleMediator mediator)
        {
        }

        public event EventHandler<EventArgs> CreateTaskTimerExpired
        {
            add { this.OnCreateTaskTimerExpired += value; }
            remove { this.OnCreateTaskTimerExpired -= value; }
        }

        public event EventHandler<TaskEventArgs> AddTask
        {
            add { this.OnAddTask += value; }
            remove { this.OnAddTask -= value; }
        }

        public event EventHandler<TaskEventArgs> RemoveTask
        {
            add { this.OnRemoveTask += value; }
            remove { this.OnRemoveTask -= value; }
        }

        public event EventHandler<TaskExpiredEventArgs> TaskExpired
        {
            add { this.OnTaskExpired += value; }
            remove { this.OnTaskExpired -= value; }
        }

        internal void RegisterTask(CharacterItem citizenItem)
        {
            // Dictionary.Add throws if the citizen is already registered.
            this.tasksByCitizen.Add(citizenItem, null);
        }

        internal void UnregisterTask(CharacterItem citizenItem)
        {
            // Drops the slot even when it still holds a task, without raising RemoveTask.
            this.tasksByCitizen.Remove(citizenItem);
        }

        internal void StartTaskCreateTimer(float time)
        {
            this.createTaskTimer = time;
        }

        internal void AddTaskIntern(CharacterItem citizenItem)
        {
            var taskEntity = new ViewCitizenTaskEntity(citizenItem);
            // The indexer sets the slot whether or not RegisterTask ran, replacing any existing
            // task.
            this.tasksByCitizen[citizenItem] = taskEntity;
            this.OnAddTask(this, new TaskEventArgs(taskEntity));
        }

        internal void OnRemoveTaskDone(CharacterItem citizenItem)
        {
            // Throws KeyNotFoundException for an unregistered citizen. The slot is cleared but
            // kept, so the citizen stays registered.
            ViewCitizenTaskEntity task = this.tasksByCitizen[citizenItem];
            this.tasksByCitizen[citizenItem] = null;
            this.OnRemoveTask(this, new TaskEventArgs(task));
        }

        internal void AssembleTask(CharacterItem citizenItem, OfferItem job, float lifeTimeMax)
        {
            // Requires AddTaskIntern first, since an empty slot holds null.
            ViewCitizenTaskEntity task = this.tasksByCitizen[citizenItem];
            task.AssembleTask(job, lifeTimeMax);
        }

        internal Dictionary<CharacterItem, ViewCitizenTaskEntity> GetTasksByCitizen()
        {
            return this.tasksByCitizen;
        }

        internal void Update(float deltaTime)
        {
            // Fires once, on the frame the timer goes from positive to zero or below; e.g. timer 0.5
            // with delta 0.7 fires and leaves -0.2.
            if (this.createTaskTimer > 0f && (this.createTaskTimer - deltaTime) <= 0f)
            {
                this.OnCreateTaskTimerExpired(this, null);
            }

            // The timer keeps falling after it fires, so the check above stays false until
            // StartTaskCreateTimer sets a positive value.
            this.createTaskTimer -= deltaTime;

            List<ViewCitizenTaskEntity> taskExpired = null;
            foreach (ViewCitizenTaskEntity task in this.tasksByCitizen.Values)
            {
                // Empty slots, tasks not yet assembled and completed tasks do not age.
                if (task == null || !task.IsAssembled() || task.Completed())
                {
                    continue;
                }

                // Expiry is judged on the lifetime after this frame. Remaining 0.3 with delta 0.5
                // gives -0.2, so the task is reported; remaining 0.5 with delta 0.5 gives 0, so it
                // is not.
                if (task.RemainingLifeTime() - deltaTime < 0f)
                {
                    if (taskExpired == null)
                    {
                        taskExpired = new List<ViewCitizenTaskEntity>();
                    }

                    taskExpired.Add(task);
                }

                task.RemainingLifeTime(task.RemainingLifeTime() - deltaTime);
            }

            // Events are raised after the loop, so handlers can change tasksByCitizen without
            // breaking its enumeration.
            if (taskExpired != null)
            {
                foreach (ViewCitizenTaskEntity task in taskExpired)
                {
                    this.OnTaskExpired(this, new TaskExpiredEventArgs(task));
                }
            }
        }
    }
}
