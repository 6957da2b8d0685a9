/*
 * Base for appenders that write to a single file. It validates and holds the file name and
 * parameters, records when the appender was created and when the file was last written, and opens
 * the file for appending with randomized, growing waits between attempts that fail with IO errors.
 * Subclasses supply CloseFile, which Dispose(true) calls, and GetLastModifiedTimeStamp, and they
 * record writes through the protected UpdateFileModifiedDateTime overloads.
 */
using System;
using System.Threading;
using System.IO;
using System.Security.Policy;
using System.Security;

namespace Common.Maintain.Logger
{
	[SecuritySafeCritical]
	public abstract class FileAppenderBase : IDisposable
	{
		readonly Random random = new Random();

		protected abstract void CloseFile();

		public FileAppenderBase(string fileName, FileAppenderParameters parameters)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException(@"fileName");
			}

			if (parameters == null)
			{
				throw new ArgumentNullException(@"parameters");
			}

			Parameters = parameters;
			FileName = fileName;
			CreatedRecently = DateTime.Now;
			// Stays MinValue until a subclass calls UpdateFileModifiedDateTime.
			FileModifiedDateTime = DateTime.MinValue;
		}

		public string FileName
		{
			get;
			private set;
		}

		public DateTime CreatedRecently
		{
			get;
			private set;
		}

		public DateTime FileModifiedDateTime
		{
			get;
			private set;
		}

		public FileAppenderParameters Parameters
		{
			get;
			private set;
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (disposing == true)
			{
				CloseFile();
			}
		}

		protected void UpdateFileModifiedDateTime()
		{
			FileModifiedDateTime = DateTime.Now;
		}

		protected void UpdateFileModifiedDateTime(DateTime date)
		{
			FileModifiedDateTime = date;
		}

		/// <summary>
		/// 対象のファイルを <see cref="FileStream"/> を使って開きます。
		/// <para>すでに別のプロセスによって開かれている場合は指定したプロパティにしたがってもう一度開くことを試みます。</para>
		/// </summary>
		/// <param name="appendMode">追記モードでファイルを開くかどうか。</param>
		/// <returns></returns>
		protected FileStream OpenFileStreamWithRetry(bool appendMode)
		{
			int delay = Parameters.DelayMilliSeconds;

			// Each attempt that fails with an IOException sleeps a random time below the current
			// delay, then doubles the delay. With DelayMilliSeconds 100 and RetryCount 3, the
			// waits fall below 100 and then below 200 ms, and the third failure is rethrown.
			// Retries are disabled or in non-append mode, the first failure is rethrown at once.
			for (int i = 0; i < Parameters.RetryCount; i++)
			{
				try
				{
					try
					{
						return OpenFileStream(appendMode);
					}
					catch (DirectoryNotFoundException)
					{
						if (Parameters.CreateDirectory == false)
						{
							throw;
						}

						// DirectoryNotFoundException is an IOException, so it reaches the outer
						// handler whether it is rethrown above or raised by this second open, and
						// is then retried like any other IO failure.
						Directory.CreateDirectory(Path.GetDirectoryName(FileName));
						return OpenFileStream(appendMode);
					}
				}
				catch (IOException)
				{
					if (Parameters.RetryOpenFile == false || appendMode == false || i + 1 == Parameters.RetryCount)
					{
						throw;
					}

					int wait = random.Next(delay);
					delay *= 2;
					Thread.Sleep(wait);
				}
			}

			throw new InvalidOperationException(@"Something wrong happened in this code.");
		}

		FileStream OpenFileStream(bool appendMode)
		{
			// Both modes open with FileMode.Append and write access; append mode adds
			// FileShare.Write so other writers can hold the file open at the same time.
			FileShare fileShare = FileShare.Read;

			if (appendMode == true)
			{
				fileShare = FileShare.Read | FileShare.Write;
			}

			return new FileStream(FileName, FileMode.Append, FileAccess.Write, fileShare, Parameters.BufferSize);
		}

		public abstract bool GetLastModifiedTimeStamp(out DateTime date, out long fileSize);
	}
}
