namespace Common.Worker
{
    #region

    #endregion

    /// <summary>
    /// Sequence job class.
    /// A job that runs after other jobs and any others sequence jobs will wait.
    /// </summary>
    public abstract class SequenceJob : SimpleJob
    {
        /// <summary>
        /// Gets the job type.
        /// </summary>
        /// <value>Job Type</value>
        public override JobType JobType
        {
            get { return JobType.Sequencing; }
        }
    }
}
