/*
 * For log entries at Severe level or above, sends ProgressBackupSupportNotification through the
 * controller. Only the level decides this, and the entry text is unused.
 */
using Common.Maintain.Logger;
using Common.Mvc;
using Life.Controller;

namespace Life.Unity.Common.Maintain
{
	/// <summary>
	/// 提前保存进度的辅助类 使程序更加平滑的退出.
	/// </summary>
	public sealed class UnitySendProgressAppender : IAppender
	{
		private readonly IMvcHandler mvc;

		public UnitySendProgressAppender(IMvcHandler mvc)
		{
			this.mvc = mvc;
		}

		public void Append(LogEntry logEntry)
		{
			mvc.GetController().SendNotification(new ProgressBackupSupportNotification());
		}

		public bool IsAppendable(Level level)
		{
			return level >= Level.Severe;
		}

		public string Name
		{
			get { return GetType().ToString(); }
		}
	}
}
