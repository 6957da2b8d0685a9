/*
 * Purchased is zero, so a default value of this type reads as Purchased.
 */
using System;

namespace Life.Model
{
	[Serializable]
	public enum PaymentPurchaseState
	{
		Purchased=0,
		Canceled=1,
		Refunded=2
	}
}
