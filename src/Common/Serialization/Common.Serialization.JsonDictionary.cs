namespace Common.Serialization
{
	using System;

	[Serializable]
	public sealed class JsonDictionary : DecodedDictionary
	{
		public JsonDictionary()
		{
		}

		public JsonDictionary(bool ignoreCase) : base(ignoreCase)
		{
		}

		/// <summary>
		/// Converts through Convert.ChangeType, so the stored value must be IConvertible.
		/// </summary>
		public T Value<T>(string name)
		{
			return (T) Convert.ChangeType(this[name], typeof(T));
		}

		public string Type { get; internal set; }
	}
}
