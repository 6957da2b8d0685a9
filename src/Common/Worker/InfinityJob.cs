namespace Common.Worker
{
	#region

	#endregion

	/// <summary>
	/// InfinityJob Job.
	/// </summary>
	public abstract class InfinityJob : SimpleJob
	{
		/// <summary>Gets the job type.</summary>
		/// <value> Job Type. </value>
		public override JobType JobType
		{
			get { return JobType.Infinity; }
		}
	}
}
