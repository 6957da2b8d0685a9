/*
 * For entries at Error level or above, passes the contexts joined with dots, the entry text and
 * its timestamp to Callback subscribers. With no subscribers, entries are dropped.
 */
using System;
using System.Linq;
using Common.Maintain.Logger;

// ReSharper disable once CheckNamespace
namespace Life.Unity.Common.Maintain
{
	/// <summary>
	/// 给开源代码切出一个自己的log appender.
	/// </summary>
	public sealed class UnityRemoteAppender : IAppender
	{
		public event Action<string, string, DateTime> Callback;

		public UnityRemoteAppender(Action<string, string, DateTime> callback = null)
		{
			// Adding a null delegate leaves the event empty, so the parameterless form starts with
			// no subscriber.
			Callback += callback;
		}

		public void Append(LogEntry logEntry)
		{
			if (Callback != null)
			{
				var tag = string.Join(".", logEntry.Contexts.ToArray());
				var content = logEntry.ToString();
				Callback(tag, content, logEntry.DateTime);
			}
		}

		public bool IsAppendable(Level level)
		{
			return level >= Level.Error;
		}

		public string Name
		{
			get { return GetType().ToString(); }
		}
	}
}
