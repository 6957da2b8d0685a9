/*
 * Only Unknown and NoRequirements have explicit values; the later members count up from 2 to 10,
 * so inserting one renumbers the rest.
 */
namespace Life.Model
{
	using System;

	[Serializable]
	public enum OfferState
	{
		Unknown=0,
		NoRequirements=1,
		NoOfferedRequirements,
		NoChargeBalance,
		NoRepositorySpace,
		LimitExceeded,
		RequiresPayment,
		OK,
		Booked,
		Purchased,
		Pending,
	}
}
