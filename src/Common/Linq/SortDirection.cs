/*
 * Sort direction that OrderBy and OrderByDescending pass to OrderedSequence.
 */
namespace Common.Linq
{
	internal enum SortDirection
	{
		Ascending,
		Descending
	}
}
