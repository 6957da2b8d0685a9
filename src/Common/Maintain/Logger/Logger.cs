/*
 * Sends each log call to the registered appenders. A public overload builds a LogEntry stamped
 * with the current time and the calling thread's context names, and that entry goes to every
 * appender whose IsAppendable accepts the level. Context stacks are kept per managed thread id and
 * created on first access, so a Push on CurrentContext affects only entries logged from that
 * thread. Appenders are added under the same lock that guards dispatch, so registration never
 * overlaps a log call.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Common.Linq;

namespace Common.Maintain.Logger
{
    public sealed class Logger
    {
        public const string NullString = @"<NULL>";

        readonly List<IAppender> appenders = new List<IAppender>(2);
        /// <summary>
        /// Keyed by managed thread id; entries are added on first access and never removed.
        /// </summary>
        readonly Dictionary<int, ContextStack> contexts = new Dictionary<int, ContextStack>();
        readonly string instanceName = string.Empty;

        public Logger() { }

        /// <summary>
        /// ログのレベルを指定して最も基本的なログを出力します。
        /// 出力すべきでない場合は何も起こりません。
        /// </summary>
        /// <param name="level">ログのレベル</param>
        /// <param name="message">メッセージ</param>
        public void Log(Level level, object message)
        {
            // instanceName is only ever the empty string here, so every entry carries an empty
            // instance name.
            Log(instanceName, level, message, null, null);
        }

        /// <summary>
        /// ログのレベルを指定して最も基本的なログを出力します。
        /// 出力すべきでない場合は何も起こりません。
        /// </summary>
        /// <param name="level">ログのレベル</param>
        /// <param name="exception">例外</param>
        public void Log(Level level, Exception exception)
        {
            Log(instanceName, level, null, null, exception);
        }

        /// <summary>
        /// ログのレベルを指定して最も基本的なログを出力します。
        /// 出力すべきでない場合は何も起こりません。
        /// </summary>
        /// <param name="level">ログのレベル</param>
        /// <param name="message">メッセージ</param>
        /// <param name="exception">例外</param>
        public void Log(Level level, object message, Exception exception)
        {
            Log(instanceName, level, null, null, exception);
        }

        /// <summary>
        /// ログのレベルとログメッセージを指定してログを出力します。
        /// 出力すべきでない場合は何も起こりません。
        /// </summary>
        /// <param name="level">ログのレベル</param>
        /// <param name="message">メッセージ</param>
        /// <param name="args">引数</param>
        public void Log(Level level, string message, params object[] args)
        {
            Log(instanceName, level, message, null, null, args);
        }

        /// <summary>
        /// ログのレベルとテンプレート、テンプレートフォーマットを指定してログを出力します。
        /// 出力すべきでない場合は何も起こりません。
        /// </summary>
        /// <param name="level">ログのレベル</param>
        /// <param name="provider">フォーマット時に利用するテンプレートフォーマット</param>
        /// <param name="message">メッセージ</param>
        /// <param name="args">引数</param>
        public void Log(Level level, IFormatProvider provider,
            string message, params object[] args)
        {
            Log(instanceName, level, message, provider, null, args);
        }

        private void Log(string instanceName, Level level,
            object message, IFormatProvider provider, Exception exception,
            params object[] args)
        {
            // GetContents copies the names into a new array, so later pushes and pops leave this
            // entry unchanged; with an empty stack, the shared default collection is used.
            LogEntry entry = new LogEntry(
                level, DateTime.Now, instanceName, provider, CurrentContext.GetContents(), exception, message, args);

            // The appenders lock is held for the whole dispatch, so log calls from different
            // threads run one at a time, and each appender is also locked individually around
            // Append.
            lock (appenders)
            {
                foreach (var appender in appenders)
                {
                    if (appender.IsAppendable(level) == true)
                    {
                        lock (appender)
                        {
                            appender.Append(entry);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always true; filtering happens per appender and through the enable flags of the static
        /// Log class.
        /// </summary>
        public bool IsAppendable(Level level)
        {
            return true;
        }

        public ContextStack CurrentContext
        {
            get
            {
                int currentId = System.Threading.Thread.CurrentThread.ManagedThreadId;
                ContextStack pipe;

                lock (this.contexts)
                {
                    if (!this.contexts.TryGetValue(currentId, out pipe))
                    {
                        pipe = new ContextStack();
                        this.contexts.Add(currentId, pipe);
                    }
                }

                return pipe;
            }
        }

        /// <summary>
        /// Returns the same appender so the caller can keep or chain it.
        /// </summary>
        public IAppender Add(IAppender appender)
        {
            lock (this.appenders)
            {
                this.appenders.Add(appender);
            }

            return appender;
        }
    }
}
