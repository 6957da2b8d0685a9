namespace Common.Serialization
{
	/// <summary>
	/// Custom conversions registered with JsonHandler.RegisterCustomType: a value to its text and back.
	/// </summary>
	public delegate string Serialize(object data);

	public delegate object Deserialize(string data);
}
