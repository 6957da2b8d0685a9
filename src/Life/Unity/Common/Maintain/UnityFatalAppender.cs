/*
 * For log entries at Fatal level or above, sends UnityViewShutdownInvokeNotification through the
 * MVC controller. The content of the entry is not used.
 */
using Common.Maintain.Logger;
using Common.Mvc;
using Life.Unity.Controller.Module;

namespace Life.Unity.Common.Maintain
{
	public class UnityFatalAppender : IAppender
	{
		private readonly IMvcHandler mvc;

		public UnityFatalAppender(IMvcHandler mvc)
		{
			this.mvc = mvc;
		}

		public void Append(LogEntry logEntry)
		{
			mvc.GetController().SendNotification(new UnityViewShutdownInvokeNotification());
		}

		public string Name
		{
			get { return GetType().ToString(); }
		}

		public bool IsAppendable(Level level)
		{
			return level >= Level.Fatal;
		}		
	}
}
