namespace CastleLife.View
{
	using Common.Mvc;
	using Life.Unity.Common.Mvc;

	/// <summary>
	/// Event notification for showing the review prompt.
	/// </summary>
	public sealed class UnityShowReviewNotification : CustomViewNotification<UnityShowReviewNotification>
	{
	}
}
