namespace Common.Worker
{
    using System;

    /// <summary>
    /// Action job class.
    /// </summary>
    public sealed class ActionJob : SimpleJob
    {
        /// <summary>
        /// The action.
        /// </summary>
        private readonly Action action;

        /// <summary>Initializes a new instance of the <see cref="ActionJob"/> class.</summary>
        /// <param name="action">The action.</param>
        public ActionJob(Action action)
        {
            this.action = action;
        }

        /// <summary>Gets the job type.</summary>
        /// <value> Job Type. </value>
        public override JobType JobType
        {
            get { return JobType.Normal; }
        }

        /// <summary>Executes the singed job.</summary>
        public override void Run()
        {
            // A disabled job, or one built with a null action, does nothing when executed.
            if (this.CanRun && this.action != null)
            {
                this.action();
            }
        }
    }
}
