namespace Common.Serialization
{
	/// <summary>
	/// Always writes the member even when it holds its default or null.
	/// </summary>
	public enum SerializeMode
	{
		Default,
		Always
	}
}
