/*
 * Static front end for logging: each public method checks a per-level flag, replaces a null
 * message with <NULL>, and forwards the text and arguments through a private helper to one shared
 * Logger. The helpers are Conditional on LOGGER, defined at the top of this file, so calls to them
 * here are kept; public methods marked Conditional on DEBUG or VERBOSE are dropped from callers
 * compiled without that symbol. All flags start false, so nothing passes until RegisterAppenders
 * or Active = true sets them. Error, Severe and Fatal with a context name push it for the duration
 * of the call.
 */
#define LOGGER

using System;
using System.Diagnostics;
using System.Text;
using System.Collections;
using Common.Maintain.Logger;

/// <exclude />
public static class Log
{
	const string NullString = "<NULL>";

	private enum LogInitializeState
	{
		None = 0,
		Default = 1,
		Called = 2
	}

	private static LogInitializeState initializeState = LogInitializeState.Default;

	static Logger logger = new Logger();

	/// <summary>
	/// Info and Notice share isTraceEnabled, and Severe is gated by isErrorEnabled.
	/// </summary>
	static bool isVerboseEnabled;
	static bool isDebugEnabled;
	static bool isWarnEnabled;
	static bool isTraceEnabled;
	static bool isErrorEnabled;
	static bool isFatalEnabled;

	
	public static bool Active
	{
		get
		{
			// True if any level except Fatal is enabled.
			return isDebugEnabled || isWarnEnabled || isTraceEnabled || isErrorEnabled || isVerboseEnabled;
		}
		set
		{
			// Turning on sets all six flags through SetActive; turning off clears every flag
			// except isFatalEnabled.
			if (value)
			{
				SetActive();
			}
			else
			{
				isDebugEnabled = value;
				isTraceEnabled = value;
				isWarnEnabled = value;
				isErrorEnabled = value;
				isVerboseEnabled = value;
			}
		}
	}

	/// <summary>
	/// Conditional on LOGGER, which this file defines, so the calls from Active and
	/// RegisterAppenders are always compiled in.
	/// </summary>
	[Conditional(@"LOGGER")]
	static void SetActive()
	{
		isDebugEnabled = true;
		isTraceEnabled = true;
		isWarnEnabled = true;
		isErrorEnabled = true;
		isFatalEnabled = true;
		isVerboseEnabled = true;
	}

	/// <summary>
	/// Adds each appender to the shared Logger, then enables every level. Because this public
	/// method is Conditional on LOGGER, a call is compiled only in source files that define that
	/// symbol; elsewhere the call is dropped and no appender is registered.
	/// </summary>
	[Conditional(@"LOGGER")]
	public static void RegisterAppenders(params IAppender[] appenders)
	{
		foreach (IAppender appender in appenders)
		{
			logger.Add(appender);
		}

		SetActive();

		initializeState = LogInitializeState.Called;
	}

	/// <summary>
	/// オブジェクト配列の中身をダンプします。
	/// </summary>
	/// <param name="args">ダンプ対象引数</param>
	[Conditional(@"DEBUG")]
	public static void Dump(params object[] args)
	{
		DebugDump(args);
	}

	/// <summary>
	/// オブジェクト配列の中身をダンプします。
	/// </summary>
	/// <param name="args">ダンプ対象引数</param>
	[Conditional(@"LOGGER")]
	static void DebugDump(object[] args)
	{
		// Builds one line from the arguments. Null becomes <NULL>; list items, and dictionary
		// key=value pairs, are run together with nothing between them; any other value appears as
		// TypeName:value; and arguments are joined by a comma and a space. For example, (null, 5)
		// gives "<NULL>, Int32:5".
		StringBuilder buf = new StringBuilder();

		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == null)
			{
				buf.Append(NullString);
			}
			else if (args[i] is IList)
			{
				IList list = (IList)args[i];

				foreach (object obj in list)
				{
					buf.AppendFormat(@"{0}", obj);
				}
			}
			else if (args[i] is IDictionary)
			{
				IDictionary dict = (IDictionary)args[i];

				foreach (DictionaryEntry de in dict)
				{
					buf.AppendFormat(@"{0}={1}", de.Key, de.Value);
				}
			}
			else
			{
				buf.AppendFormat(@"{0}:{1}", args[i].GetType().Name, args[i]);
			}

			if (i < args.Length - 1)
			{
				buf.Append(@", ");
			}
		}

		// The StringBuilder itself is the message object and is turned into text when the entry is
		// formatted. Unlike Debug, this path checks no enable flag.
		logger.Log(Level.Debug, buf);
	}

	/// <summary>
	/// ロガーにメッセージとオプションの引数を渡し、出力します。
	/// </summary>
	/// <param name="level">ログのレベル</param>
	/// <param name="message">ログメッセージ</param>
	/// <param name="args">オプション引数</param>
	[DebuggerHidden]
	public static void Pipe(Level level, object message, params object[] args)
	{
		// Pipe checks no enable flag and logs at whatever level it is given; with a null message,
		// the arguments are dropped.
		if (message == null)
		{
			PipeLog(level, NullString);
		}
		else
		{
			PipeLog(level, message.ToString(), args);
		}
	}

	[Conditional(@"LOGGER")]
	static void PipeLog(Level level, string message, params object[] args)
	{
		logger.Log(level, message, args);
	}

	/// <summary>
	/// Verboseレベルのログを出力します。
	/// </summary>
	/// <param name="message">ログメッセージ</param>
	/// <param name="args">オプション引数</param>
	[Conditional(@"VERBOSE")]
	public static void Verbose(object message, params object[] args)
	{
		if (isVerboseEnabled == true)
		{
			if (message == null)
			{
				VerboseLog(NullString);
			}
			else
			{
				VerboseLog(message.ToString(), args);
			}
		}
	}

	[Conditional(@"LOGGER")]
	static void VerboseLog(string message, params object[] args)
	{
		logger.Log(Level.Verbose, message, args);
	}

	/// <summary>
	/// Debugレベルのログを出力します。
	/// </summary>
	/// <param name="message">ログメッセージ</param>
	/// <param name="args">オプション引数</param>
	[DebuggerHidden]
	[Conditional(@"DEBUG")]
	public static void Debug(object message, params object[] args)
	{
		if (isDebugEnabled == true)
		{
			if (message == null)
			{
				DebugLog(NullString);
			}
			else
			{
				DebugLog(message.ToString(), args);
			}
		}
	}

	[Conditional(@"LOGGER")]
	static void DebugLog(string message, params object[] args)
	{
		logger.Log(Level.Debug, message, args);
	}

	/// <summary>
	/// Informationレベルのログを出力します。
	/// </summary>
	/// <param name="message">ログメッセージ</param>
	/// <param name="args">オプション引数</param>
	[DebuggerHidden]
	public static void Info(object message, params object[] args)
	{
		if (isTraceEnabled == true)
		{
			if (message == null)
			{
				InfoLog(NullString);
			}
			else
			{
				InfoLog(message.ToString(), args);
			}
		}
	}

	[Conditional(@"LOGGER")]
	static void InfoLog(string message, params object[] args)
	{
		logger.Log(Level.Info, message, args);
	}

	/// <summary>
	/// Noticeレベルのログを出力します。
	/// </summary>
	/// <param name="message">ログメッセージ</param>
	/// <param name="args">オプション引数</param>
	[DebuggerHidden]
	public static void Notice(object message, params object[] args)
	{
		if (isTraceEnabled == true)
		{
			if (message == null)
			{
				NoticeLog(NullString);
			}
			else
			{
				NoticeLog(message.ToString(), args);
			}
		}
	}

	[Conditional(@"LOGGER")]
	static void NoticeLog(string message, params object[] args)
	{
		logger.Log(Level.Notice, message, args);
	}

	/// <summary>
	/// Warningレベルのログを出力します。
	/// </summary>
	/// <param name="message">ログメッセージ</param>
	/// <param name="args">オプション引数</param>
	[DebuggerHidden]
	[Conditional(@"DEBUG")]
	public static void Warn(object message, params object[] args)
	{
		if (isWarnEnabled == true)
		{
			if (message == null)
			{
				WarnLog(NullString);
			}
			else
			{
				WarnLog(message.ToString(), args);
			}
		}
	}

	[DebuggerHidden]
	[Conditional(@"DEBUG")]
	public static void Warn(Exception exception)
	{
		// A null exception reaches LogEntry with neither message nor exception, so the entry reads
		// <NULL>.
		if (isWarnEnabled == true)
		{
			WarnLogException(exception);
		}
	}

	[Conditional(@"LOGGER")]
	static void WarnLog(string message, params object[] args)
	{
		logger.Log(Level.Warn, message, args);
	}

	[Conditional(@"LOGGER")]
	static void WarnLogException(Exception e)
	{
		logger.Log(Level.Warn, e);
	}

	/// <summary>
	/// Error レベルのログを出力します。
	/// </summary>
	/// <param name="message">ログメッセージ</param>
	/// <param name="args">オプション引数</param>
	[DebuggerHidden]
	public static void Error(string contextName, string message, params object[] args)
	{
		if (isErrorEnabled == true)
		{
			// The using block pops contextName again even if logging throws, and while it is
			// pushed, entries logged from this thread carry it first in Contexts.
			using (logger.CurrentContext.Push(contextName))
			{
				if (message == null)
				{
					ErrorLog(NullString);
				}
				else
				{
					ErrorLog(message.ToString(), args);
				}
			}
		}
	}

	[DebuggerHidden]
	public static void Error(string contextName, Exception exception)
	{
		if (isErrorEnabled == true)
		{
			// The exception text is passed with no arguments, so it is never run through
			// string.Format and any braces in it are kept as they are; a null exception throws
			// NullReferenceException here.
			Error(contextName, exception.ToString());
		}
	}

	[DebuggerHidden]
	public static void Error(Exception exception)
	{
		if (isErrorEnabled == true)
		{
			ErrorLog(exception);
		}
	}

	[Conditional(@"LOGGER")]
	static void ErrorLog(string message, params object[] args)
	{
		logger.Log(Level.Error, message, args);
	}

	[Conditional(@"LOGGER")]
	static void ErrorLog(Exception e)
	{
		logger.Log(Level.Error, e);
	}

	/// <summary>
	/// Severe、または Critical レベルのログを出力します。
	/// </summary>
	/// <param name="message">ログメッセージ</param>
	/// <param name="args">オプション引数</param>
	[DebuggerHidden]
	public static void Severe(string contextName, string message, params object[] args)
	{
		if (isErrorEnabled == true)
		{
			using (logger.CurrentContext.Push(contextName))
			{
				if (message == null)
				{
					SevereLog(NullString);
				}
				else
				{
					SevereLog(message.ToString(), args);
				}
			}
		}
	}

	[Conditional(@"LOGGER")]
	static void SevereLog(string message, params object[] args)
	{
		logger.Log(Level.Severe, message, args);
	}

	[Conditional(@"LOGGER")]
	static void SevereLog(Exception e)
	{
		logger.Log(Level.Severe, e);
	}

	/// <summary>
	/// Alert または Emergency . レベルのログを出力します。
	/// </summary>
	/// <param name="message">ログメッセージ</param>
	/// <param name="args">オプション引数</param>
	[DebuggerHidden]
	public static void Fatal(string contextName, string message, params object[] args)
	{
		if (isFatalEnabled == true)
		{
			using (logger.CurrentContext.Push(contextName))
			{
				if (message == null)
				{
					FatalLog(NullString);
				}
				else
				{
					FatalLog(message.ToString(), args);
				}
			}
		}
	}

	[DebuggerHidden]
	public static void Fatal(string contextName, Exception exception)
	{
		if (isFatalEnabled == true)
		{
			// Same path as Error with a context: the exception text becomes an unformatted message
			// under contextName.
			Fatal(contextName, exception.ToString());
		}
	}

	[DebuggerHidden]
	public static void Fatal(Exception exception)
	{
		if (isFatalEnabled == true)
		{
			FatalLog(exception);
		}
	}

	[Conditional(@"LOGGER")]
	static void FatalLog(string message, params object[] args)
	{
		logger.Log(Level.Fatal, message, args);
	}

	[Conditional(@"LOGGER")]
	static void FatalLog(Exception e)
	{
		logger.Log(Level.Fatal, e);
	}

	/// <summary>
	/// Makes a one-line summary. With no stack trace, it returns just the message. Otherwise it
	/// walks to the innermost exception and returns that exception's message plus, in brackets, the
	/// first stack line not starting with a fixed prefix; if every line starts with that prefix, it
	/// returns that exception's full ToString.
	/// </summary>
	static string MakeReleaseLogMessage(Exception e)
	{
		if (e.StackTrace == null)
		{
			return e.Message;
		}

		// 一番末端の内包する例外から情報を得る。
		Exception x = e;
		char[] separator = new char[] { '\r', '\n' };

		while (x.InnerException != null)
		{
			x = x.InnerException;
		}

		// Splitting on both CR and LF with empty entries removed yields one entry per frame,
		// whichever line ending is used.
		string[] stackTrace = x.StackTrace.Split(separator, StringSplitOptions.RemoveEmptyEntries);

		for (int i = 0; i < stackTrace.Length; i++)
		{
			if (!stackTrace[i].TrimStart().StartsWith(@"at Jumbo2"))
			{
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, @"{0} [{1}]", x.Message, stackTrace[i]);
			}
		}

		return x.ToString();
	}
}
