/*
 * Where progress comes from: Local is 0, Remote is 1 and Cloud is 2.
 */
namespace Life.Model
{
	public enum ProgressSource
	{
		Local,
		Remote,
		Cloud
	}
}
