/*
 * The platform the app runs on, with Unknown as the zero default.
 */
namespace Life.Model
{
	using System;

	[Serializable]
	public enum OperatingSystemDerivat
	{
		Unknown = 0,
		Android = 1,
		KindleOs = 2,
		Ios = 3
	}
}
