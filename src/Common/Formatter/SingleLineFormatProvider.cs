namespace Common.Formatter
{
	using System;

	/// <summary>
	/// The default provider of LogEntry.ToString; it supplies no formatter of its own, so the
	/// culture's formats apply.
	/// </summary>
	public sealed class SingleLineFormatProvider : IFormatProvider
	{
		public object GetFormat(Type formatType)
		{
			return null;
		}
	}
}
