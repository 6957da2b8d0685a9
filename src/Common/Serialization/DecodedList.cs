/*
 * A list of decoded values, which ObjectDeserializer turns into arrays, lists or collections.
 */
namespace Common.Serialization
{
	using System.Collections.Generic;

	public class DecodedList : List<object>
	{
	}
}
