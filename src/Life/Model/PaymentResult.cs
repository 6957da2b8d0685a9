/*
 * Payment outcomes use HTTP-like codes; Cancel is 300 even though it is declared last.
 */
using System;

namespace Life.Model
{
	[Serializable]
	public enum PaymentResult
	{
		Undefined=0,
		Success=200,
		Busy=401,
		NotAvailable=404,
		Failure=500,
		Cancel=300
	}
}
