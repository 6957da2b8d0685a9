/*
 * Holds one log call: its level, time, instance name, context names, the managed id of the calling
 * thread, and the raw message, arguments and exception. The text is built only on the first
 * ToString and cached under a lock, so every later call returns that same string whatever provider
 * it passes.
 */
using System;
using System.Collections.Generic;

namespace Common.Maintain.Logger
{
	public sealed class LogEntry
	{
		readonly object syncRoot = new object();
		readonly Level  level;
		readonly DateTime dateTime;
		readonly string instanceName;
		readonly IFormatProvider provider;
		readonly object message;
		readonly object[] args;
		readonly Exception exception;
		readonly ICollection<string> contexts;
		readonly int threadId;

		string formatted;
		string source;

		public LogEntry(Level level, DateTime dateTime, string instanceName, IFormatProvider provider, ICollection<string> contexts, Exception e, object message, params object[] args)
		{
			// The id is read here, so it names whichever thread constructs the entry.
			this.threadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
			this.level    = level;
			this.dateTime = dateTime;
			this.contexts = contexts;
			this.instanceName = instanceName;
			this.provider = provider;
			this.message  = message;
			this.args     = args;
			this.exception = e;
		}

		public string InstanceName
		{
			get { return this.instanceName; }
		}

		public ICollection<string> Contexts
		{
			get { return this.contexts; }
		}

		public Level Level
		{
			get { return this.level; }
		}

		public DateTime DateTime
		{
			get { return this.dateTime; }
		}

		public int ThreadId
		{
			get { return this.threadId; }
		}

		public string Source
		{
			get 
			{
				// Source never returns null; it is set to empty on first read.
				if (this.source == null)
				{
					this.source = string.Empty;
				}

				return this.source;
			}
		}

		public override string ToString()
		{
			return this.ToString(new Common.Formatter.SingleLineFormatProvider());
		}

		public string ToString(IFormatProvider formatProvider)
		{
			lock (syncRoot)
			{
				if (formatted == null)
				{
					try
					{

						// An exception takes precedence over the message. Arguments are formatted
						// with the provider given at construction. Any failure while formatting,
						// such as a placeholder index beyond the arguments, leaves an empty
						// string.
						if (exception != null)
						{
							formatted = exception.ToString();
						}
						else if (message == null)
						{
							formatted = "<NULL>";
						}
						else if (args == null || args.Length == 0)
						{
							formatted = message.ToString();
						}
						else if (provider != null)
						{
							formatted = string.Format(provider, message.ToString(), args);
						}
						else
						{
							formatted = string.Format(message.ToString(), args);
						}
					}
					catch (Exception)
					{
						formatted = string.Empty;
					}
				}

				return formatted;
			}
		}
	}
}
