/*
 * Maps enum values to text through StringValueAttribute on their fields and back again, caching
 * found attributes in a static table, and tests flag enums for set bits. GetEnumForStringValue
 * calls GetStringValue for every member of the enum, so both share that cache.
 */
using System;
using System.Reflection;
using System.Linq;
using System.Collections;

namespace Common.Utility
{
	public static class EnumHelper
	{
		/// <summary>
		/// Keys are boxed enum values. Only members that carry the attribute are stored, so members
		/// without it are looked up by reflection on every call.
		/// </summary>
		private static readonly Hashtable stringValues = new Hashtable();

		/// <summary>
		/// Retrieves a string values belonging to a StringValue Attribute in an enumeration.
		/// </summary>
		/// <remarks>
		/// To store values for a enumeration use the StringValue Attribute <see cref="StringValueAttribute"/> for decoration.
		/// </remarks>
		/// <param name="value">An Enum value to retrieve the string value from.</param>
		/// <returns>In case of success the string value or null if the fetch failed.</returns>
		public static string GetStringValue(Enum value)
		{
			string output = null;
			Type type = value.GetType();

			if (stringValues.ContainsKey(value))
			{
				output = (stringValues[value] as StringValueAttribute).Value;
			}
			else
			{
				// Look for our 'StringValueAttribute' in the field's custom attributes
				FieldInfo field = type.GetField(value.ToString());
				// ToString gives a member name only for defined single values; combined flags or
				// undefined numbers find no field and return null.
				if (field == null)
					return output;
				StringValueAttribute[] attribute = field.GetCustomAttributes(
					typeof(StringValueAttribute), false) as StringValueAttribute[];
				if (attribute.Length > 0)
				{
					stringValues.Add(value, attribute[0]);
					output = attribute[0].Value;
				}
			}

			return output;
		}

		public static Enum GetEnumForStringValue(string value, Enum defaultValue)
		{
			// defaultValue also supplies the enum type that is searched.
			System.Type type = defaultValue.GetType();

			foreach (Enum key in Enum.GetValues(type))
			{
				// Linear scan where the first match wins. Members without the attribute yield
				// null, so a null value matches the first such member.
				if (GetStringValue(key) == value)
				{
					defaultValue = key;
					break;
				}
			}

			return defaultValue;
		}

		/// <summary>
		/// Checks if an enum value is part of an array of other enum values.
		/// </summary>
		/// <param name="value">The enum value to look for.</param>
		/// <param name="values">The array of enum values to search in.</param>
		/// <returns>True if enum value was found in array else false.</returns>
		public static bool Is(this Enum value, params Enum[] values)
		{
			// An empty values list returns false.
			return values.Any(a => Is(value, a));
		}
		
		public static bool Is(this Enum value, Enum test)
		{
				if (value == null)
						return false;

				if (test == null)
						throw new ArgumentNullException(@"test must be an enum value.");

				if (test.GetType() != value.GetType())
						throw new ArgumentException(string.Format(@"test must be of type {0}; type was {1}.", test.GetType(), value.GetType()));

				ulong testBits = Convert.ToUInt64(test);
				// True when every bit of test is set in value: value 6 with test 2 gives true, and
				// with test 3 gives false. A test of 0 is always true.
				return ((Convert.ToUInt64(value) & testBits) == testBits);
		}

		[AttributeUsage(AttributeTargets.Field)]
		public sealed class StringValueAttribute : Attribute
		{
			#region Constructors
			public StringValueAttribute(string value)
			{
				Value = value;
			}
			#endregion
			#region Properties
			public string Value { get; private set; }
			#endregion
		}
	}
}
