namespace Life.Controller.Module
{
	using Common;
	using Common.Tree;
	using Common.Worker;
	using Life.Controller;
	using Life.Model;

	/// <summary>
	/// 桔諒器昀逹行嶷崙。
	/// </summary>
	internal sealed class BehaviourTickJob : SequenceJob
	{
		/// <summary>
		/// 喘昀逹行器。
		/// </summary>
		public readonly BehaviourBatchExecuter BehaviourTreeExecuter;

		/// <summary>
		/// 垂攪請寄類宍。
		/// </summary>
		public readonly BehaviourModule.PoolType PoolType;

		/// <summary>
		/// 初始化一個桔諒器昀逹行嶷崙。
		/// </summary>
		/// <param name="c">昀逹行器。</param>
		/// <param name="d">垂攪請寄類宍。</param>
		public BehaviourTickJob(BehaviourBatchExecuter c, BehaviourModule.PoolType d)
		{
			this.BehaviourTreeExecuter = c;
			this.PoolType = d;
		}

		/// <summary>
		/// 任務。
		/// </summary>
		public override void Run()
		{
			// Every pool tick drains the queued events and then runs one plain update.
			this.BehaviourTreeExecuter.BatchExecute();
		}
	}
}
