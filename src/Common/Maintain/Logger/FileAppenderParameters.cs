/*
 * Mutable settings read by FileAppenderBase: buffer size, whether to create a missing directory,
 * and whether and how often to retry opening the file, starting from DelayMilliSeconds.
 */
namespace Common.Maintain.Logger
{
	public sealed class FileAppenderParameters
	{
		public FileAppenderParameters()	{}
		public int BufferSize
		{
			get;
			set;
		}

		public bool AutoFlush
		{
			get;
			set;
		}

		public bool RetryOpenFile
		{
			get;
			set;
		}

		public bool CreateDirectory
		{
			get;
			set;
		}

		public int DelayMilliSeconds
		{
			get;
			set;
		}

		public int RetryCount
		{
			get;
			set;
		}

		public bool Synchronized
		{
			get;
			set;
		}
	}
}
