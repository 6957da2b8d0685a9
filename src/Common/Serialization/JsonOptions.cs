/*
 * Holds the boolean switches JsonHandler reads when serializing and deserializing. Each switch has
 * a getter method and a same-named setter method. Every switch starts false, and JsonHandler
 * inverts the DoNot* ones. As a result, the defaults turn escaped Unicode and UTC dates on and
 * leave default values, null values, read-only skipping and case-insensitive names off.
 */
namespace Common.Serialization
{
	public sealed class JsonOptions
	{
		/// <summary>
		/// JsonHandler negates this into IgnorePropertiesWithoutAttribute when deserializing.
		/// </summary>
		private bool includePropertiesWithoutAttribute;
		private bool includeDefaultValuesOnSerialize;
		private bool includeNullValuesOnSerialize;
		private bool doNotUseUTCDateTime;
		private bool doNotUseEscapedUnicodeOnSerialize;
		private bool skipReadOnlyPropertiesOnSerialize;
		private bool ignoreCaseOnDeserialize;

		public bool Include()
		{
			return includePropertiesWithoutAttribute;
		}

		public void Include(bool val)
		{
			includePropertiesWithoutAttribute = val;
		}

		public bool IncludeDefaultValues()
		{
			return includeDefaultValuesOnSerialize;
		}

		public void IncludeDefaultValues(bool val)
		{
			includeDefaultValuesOnSerialize = val;
		}

		public bool SkipReadOnlyProperties()
		{
			return skipReadOnlyPropertiesOnSerialize;
		}

		public void SkipReadOnlyProperties(bool val)
		{
			skipReadOnlyPropertiesOnSerialize = val;
		}

		public bool IncludeNullValues()
		{
			return includeNullValuesOnSerialize;
		}

		public void IncludeNullValues(bool val)
		{
			includeNullValuesOnSerialize = val;
		}

		public bool DoNotUseUTCDateTime()
		{
			return doNotUseUTCDateTime;
		}

		public void DoNotUseUTCDateTime(bool val)
		{
			doNotUseUTCDateTime = val;
		}

		public bool IgnoreCase()
		{
			return ignoreCaseOnDeserialize;
		}

		/// <summary>
		/// Unlike the other setters, this one returns the instance so it can be chained, as in new
		/// JsonOptions().IgnoreCase(true).
		/// </summary>
		public JsonOptions IgnoreCase(bool val)
		{
			ignoreCaseOnDeserialize = val;
			return this;
		}

		public bool DoNotUseEscapedUnicode()
		{
			return doNotUseEscapedUnicodeOnSerialize;
		}

		public void DoNotUseEscapedUnicode(bool val)
		{
			doNotUseEscapedUnicodeOnSerialize = val;
		}
	}
}
