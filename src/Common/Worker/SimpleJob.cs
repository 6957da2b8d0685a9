/*
 * Base for jobs: subclasses supply Run, while type, priority and the CanRun flag sit in plain
 * fields that the pool reads between runs.
 */
namespace Common.Worker
{
	public abstract class SimpleJob : IJob
	{
		[System.Diagnostics.DebuggerBrowsableAttribute( System.Diagnostics.DebuggerBrowsableState.Never )]
		JobType _jobType;

		[System.Diagnostics.DebuggerBrowsableAttribute( System.Diagnostics.DebuggerBrowsableState.Never )]
		JobPriority _jobPriority;

		/// <summary>
		/// Starts true; setting it false makes the pool drop the job from the queue or end its
		/// repeat loop.
		/// </summary>
		protected bool canRun = true;

		#region IJob Members

		/// <inheritdoc cref="IJob.JobType" />
		public virtual JobType JobType { get { return _jobType; } internal set { _jobType = value; } }

		/// <inheritdoc cref="IJob.JobPriority" />
		public virtual JobPriority JobPriority { get { return _jobPriority; } set { _jobPriority = value; } }

		/// <inheritdoc cref="IJob.CanRun" />
		public virtual bool CanRun { get { return canRun; } set { canRun = value; } }

		/// <inheritdoc cref="IJob.Run" />
		public abstract void Run();
		#endregion
	}
}
