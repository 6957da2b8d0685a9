/*
 * Demand view states, with Undefined as 0 and the rest numbered 1 through 6 in declaration order.
 */
namespace Life.Model
{
	public enum DemandViewState
	{
		Undefined=0,
		Waiting,
		Running,
		Complete,
		Executed,
		Expired,
		Canceled
	}
}
