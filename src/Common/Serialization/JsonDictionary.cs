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
		/// Converts through Convert.ChangeType, so the stored value must be IConvertible. A missing
		/// name gives default(T).
		/// </summary>
		public T Value<T>(string name)
		{
			object value;
			return TryGetValue(name, out value) ? (T) Convert.ChangeType(value, typeof(T)) : default(T);
		}

		public string Type { get; internal set; }
	}
}
