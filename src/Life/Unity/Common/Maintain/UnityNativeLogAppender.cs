/*
 * Forwards log entries of every level to the platform's native log through the application
 * context, together with their level and timestamp.
 */
using System;
using System.Linq;
using Common.Maintain;
using Common.Maintain.Logger;
using Common.Utility;
using Life.Model;

namespace Life.Unity.Common.Maintain
{
	public sealed class UnityNativeLogAppender : IAppender
	{
		private readonly IApplicationContext applicationContext;

		public UnityNativeLogAppender(IApplicationContext application)
		{
			if (application == null) throw new ArgumentNullException("application");
			applicationContext = application;
		}

		public void Append(LogEntry logEntry)
		{
			var tag = CollectionHelper.Join(logEntry.Contexts, ".");
			// With no contexts the text is the entry alone. For example, contexts Net and Http
			// give "Net.Http, " followed by the entry.
			var content = tag == "" ?
				logEntry.ToString() : (tag + ", " + logEntry);
			applicationContext.DoNativeLog(content, logEntry.Level, logEntry.DateTime);

		}

		public string Name
		{
			get { return GetType().ToString(); }
		}

		public bool IsAppendable(Level level)
		{
			return true;
		}
	}
}
