/*
 * Status of a progress operation; Unknown is 0, so unset values read as Unknown.
 */
namespace Life.Model
{
	public enum ProgressStatus
	{
		Unknown,
		Pending,
		Completed,
		Failed,
		Conflicted
	}
}
