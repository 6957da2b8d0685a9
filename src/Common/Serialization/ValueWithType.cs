namespace Common.Serialization
{
	using System;
	using Common.Utility;

	/// <summary>
	/// A value together with its runtime type, for members whose declared type is not sealed.
	/// </summary>
	public sealed class ValueWithType
	{
		public ValueWithType()
		{
		}

		public ValueWithType(object value)
		{
			SetValue(value);
		}

		public Type Type { get; private set; }

		public object Value { get; private set; }

		public object GetValue()
		{
			return Value;
		}

		public Type GetObjectType()
		{
			return Type;
		}

		public void SetTypeName(string typeName)
		{
			Type = ReflectionHelper.GetType(typeName);
		}

		public void SetValue(object value)
		{
			Value = value;
			if (value != null)
			{
				Type = value.GetType();
			}
		}
	}
}
