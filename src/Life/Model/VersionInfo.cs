/*
 * Serializable record of a version's name, code, hash and working name.
 */
using System;

namespace Life.Model
{
	[Serializable]
	public sealed class VersionInfo
	{
		public string Name;

		public int Code;

		public string Hash;

		public string WorkingName;
	}
}
