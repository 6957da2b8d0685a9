namespace Common.Maintain.Logger
{
	/// <summary>
	/// ログのレベル。後のものほど重く、appender は level >= しきい値 で選びます。
	/// </summary>
	public enum Level
	{
		Verbose,
		Debug,
		Info,
		Notice,
		Warn,
		Error,
		Severe,
		Fatal
	}

	public interface IAppender
	{
		string Name { get; }

		bool IsAppendable(Level level);

		void Append(LogEntry logEntry);
	}
}
