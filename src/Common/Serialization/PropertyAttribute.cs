namespace Common.Serialization
{
	using System;

	/// <summary>
	/// Binds a field or property to an entry of the serialized data. PropertyName replaces the
	/// member name; Ignore leaves the member out in both directions.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
	public sealed class PropertyAttribute : Attribute
	{
		public PropertyAttribute()
		{
		}

		public PropertyAttribute(string propertyName)
		{
			PropertyName = propertyName;
		}

		public string PropertyName { get; set; }

		public Required Required { get; set; }

		public SerializeMode Serialize { get; set; }

		public bool Ignore { get; set; }
	}
}
