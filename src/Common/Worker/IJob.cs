namespace Common.Worker
{
	/// <summary>
	/// A unit of work a pool hands to one of its workers. A job runs while CanRun is true; an
	/// Infinity job runs again until it turns false.
	/// </summary>
	public interface IJob
	{
		JobType JobType { get; }

		JobPriority JobPriority { get; set; }

		bool CanRun { get; set; }

		void Run();
	}
}
