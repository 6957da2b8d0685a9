/*
 * Buffers Animator parameter changes and Play calls as queued tasks, so they are not lost while
 * the component is inactive. Each public setter enqueues a task. If the component is active and
 * enabled, the queue is drained at once; otherwise it waits until OnEnable drains it. Tasks run in
 * the order they were queued, so the last value queued for a parameter wins. After every drain, a
 * coroutine waits for the end of the frame and then marks all child UIWidgets as changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Life.Unity.Utility;

/// <summary>
/// This class is for internal use only.
/// </summary>
public partial class LifeViewMonoBehaviour
{
    public abstract class AnimatorTaskQueueBase : MonoBehaviour
    {
        // - menber variable -----------------------------------------------------
        private Animator animator;
        /// <summary>
        /// First-in, first-out list of pending tasks. It holds entries only while the component is
        /// inactive or disabled, because calls made while active drain it immediately.
        /// </summary>
        private Queue<TaskBase> tasks = new Queue<TaskBase>();
        private UIWidget[] uiWidgets;


        // - private methods -----------------------------------------------------
        private Animator Animator_
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed Animator as null, so a
                // destroyed one is looked up again.
                if (null == this.animator)
                {
                    this.animator = this.FindComponent<Animator>(true);
                }

                return this.animator;
            }
        }


        private UIWidget[] UIWidgets_
        {
            get
            {
                if (null == this.uiWidgets)
                {
                    // Collected once on first use and then cached, so widgets added later are not
                    // included.
                    this.uiWidgets
                        = this.FindComponentsRecursively<UIWidget>(true);
                }


                return this.uiWidgets;
            }
        }


        /// <summary>
        /// Applies everything queued while the object was inactive. The widget refresh is started
        /// even when the queue is empty.
        /// </summary>
        private void OnEnable() { this.ProcessTasks_(); }

        private void ProcessTasks_()
        {
            while (0 < this.tasks.Count)
            {
                var task = this.tasks.Dequeue();
                task.Process();
            }

            // Only reached from OnEnable or when isActiveAndEnabled is true, which are the cases
            // where starting a coroutine is allowed.
            StartCoroutine(this.WaitDrawFrameBeforeMarkWidgetsAsChanged_());
        }

        private IEnumerator WaitDrawFrameBeforeMarkWidgetsAsChanged_()
        {
            // Widgets are marked only after the frame in which the tasks ran has been rendered.
            yield return new WaitForEndOfFrame();
            foreach (var widget in this.UIWidgets_)
            {
                widget.MarkAsChanged();
            }
        }


        // - public methods ------------------------------------------------------
        public void SetAnimatorIntParameter(string name, int value)
        {
            // The Animator is resolved here, when the call is made, and kept in the task for
            // later.
            this.tasks.Enqueue(
                new TaskSetInteger(this.Animator_, name, value));

            // When the component is inactive, the task stays queued. Example:
            // SetAnimatorBoolParameter("Open", true) followed by ("Open", false) while disabled
            // leaves both calls waiting. OnEnable then applies them in order, which leaves the
            // parameter false.
            if (this.isActiveAndEnabled)
            {
                this.ProcessTasks_();
            }
        }


        /// <summary>
        /// Follows the same enqueue-then-drain pattern as the integer setter, but for float
        /// parameters.
        /// </summary>
        public void SetFloat(string name, float value)
        {
            this.tasks.Enqueue(
                new TaskSetFloat(this.Animator_, name, value));

            if (this.isActiveAndEnabled)
            {
                this.ProcessTasks_();
            }
        }


        public void SetAnimatorBoolParameter(string name, bool value)
        {
            this.tasks.Enqueue(
                new TaskSetBool(this.Animator_, name, value));

            if (this.isActiveAndEnabled)
            {
                this.ProcessTasks_();
            }
        }

        /// <summary>
        /// Queues Animator.Play with the given state name. Like the setters, it runs at once when
        /// the component is active.
        /// </summary>
        public void QueueAnimationTask(string name)
        {
            this.tasks.Enqueue(
                new TaskPlay(this.Animator_, name));

            if (this.isActiveAndEnabled)
            {
                this.ProcessTasks_();
            }
        }


        /// <summary>
        /// enqueueされたタスクをクリアする
        /// </summary>
        public void ClearAllAnimationQueueTasks()
        {
            // Pending tasks are discarded without being applied. Since active calls drain the
            // queue at once, this only affects work queued while inactive.
            this.tasks.Clear();
        }


        // - inner classes -------------------------------------------------------
        private abstract class TaskBase
        {
            // - menber variable -------------------------------------------------
            protected Animator animator;


            // - constructor -----------------------------------------------------
            public TaskBase(Animator animator)
            {
                // Each task keeps its own Animator reference, captured when the task was queued.
                this.animator = animator;
            }

            // - public methods --------------------------------------------------
            public abstract void Process();
        }


        /// <summary>
        /// Holds one SetInteger call, with the name and value stored at enqueue time.
        /// </summary>
        private class TaskSetInteger : TaskBase
        {
            // - menber variable -------------------------------------------------
            private string name;
            private int value;


            // - constructor -----------------------------------------------------
            public TaskSetInteger(Animator animator,
                                  string name,
                                  int value)
                : base(animator)
            {
                this.name = name;
                this.value = value;
            }


            // - public methods --------------------------------------------------
            public override void Process()
            {
                this.animator.SetInteger(this.name, this.value);
            }
        }


        /// <summary>
        /// Holds one SetFloat call to replay when the queue drains.
        /// </summary>
        private class TaskSetFloat : TaskBase
        {
            // - menber variable -------------------------------------------------
            private string name;
            private float value;


            // - constructor -----------------------------------------------------
            public TaskSetFloat(Animator animator,
                                 string name,
                                 float value)
                : base(animator)
            {
                this.name = name;
                this.value = value;
            }


            // - public methods --------------------------------------------------
            public override void Process()
            {
                this.animator.SetFloat(this.name, this.value);
            }
        }


        /// <summary>
        /// Holds one SetBool call to replay when the queue drains.
        /// </summary>
        private class TaskSetBool : TaskBase
        {
            // - menber variable -------------------------------------------------
            private string name;
            private bool value;


            // - constructor -----------------------------------------------------
            public TaskSetBool(Animator animator,
                                 string name,
                                 bool value)
                : base(animator)
            {
                this.name = name;
                this.value = value;
            }


            // - public methods --------------------------------------------------
            public override void Process()
            {
                this.animator.SetBool(this.name, this.value);
            }
        }


        /// <summary>
        /// Holds one Animator.Play call, identified by state name.
        /// </summary>
        private class TaskPlay : TaskBase
        {
            // - menber variable -------------------------------------------------
            private string name;


            // - constructor -----------------------------------------------------
            public TaskPlay(Animator animator,
                            string name)
                : base(animator)
            {
                this.name = name;
            }


            // - public methods --------------------------------------------------
            public override void Process()
            {
                this.animator.Play(this.name);
            }
        }
    }
}
