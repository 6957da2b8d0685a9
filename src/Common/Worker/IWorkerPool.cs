namespace Common.Worker
{
	public interface IWorkerPool
	{
		string Name { get; }

		bool Enqueue( IJob job );

		/// <summary>
		/// Hands queued jobs to free workers.
		/// </summary>
		void Coordinate();

		/// <summary>
		/// Runs the job of the worker given as parameter.
		/// </summary>
		void WorkThread( object parameter );
	}
}
