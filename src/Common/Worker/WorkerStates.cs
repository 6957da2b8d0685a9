namespace Common.Worker
{
	public enum WorkerRunState
	{
		NotStarted,
		Starting,
		Running,
		Suspend,
		Stopping
	}

	public enum WorkerJobState
	{
		Idle,
		Busy
	}

	/// <summary>
	/// Normal runs once; Infinity keeps its worker and runs until CanRun is false; Sequencing
	/// removes the other queued copies of itself when it ends.
	/// </summary>
	public enum JobType
	{
		Normal,
		Infinity,
		Sequencing
	}

	public enum JobPriority
	{
		Normal
	}
}
