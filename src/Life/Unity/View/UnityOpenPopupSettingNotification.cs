/*
 * Notification whose only payload is an asset string.
 */
using Common.Mvc;
using Life.Model;

namespace Life.Unity.View
{
	public class UnityOpenPopupSettingNotification : CustomViewNotification<UnityOpenPopupSettingNotification>
	{
		public string Asset;
	}
}
