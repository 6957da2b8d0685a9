/*
 * Holds a decoded object's named values; the ignoreCase constructor passes OrdinalIgnoreCase to
 * SafeDictionary.
 */
namespace Common.Serialization
{
	using System;
	using Common.Collection;

	public class DecodedDictionary : SafeDictionary<string, object>
	{
		public DecodedDictionary()
		{
		}

		public DecodedDictionary(bool ignoreCase) : base(ignoreCase ? StringComparer.OrdinalIgnoreCase : null)
		{
		}
	}
}
