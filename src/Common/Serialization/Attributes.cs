namespace Common.Serialization
{
	using System;

	/// <summary>
	/// Marks a type that EncryptedJsonHandler writes as plain JSON.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
	public sealed class UnencryptedAttribute : Attribute
	{
	}
}

/// <summary>
/// Markers read by no code: a view property set from outside, and a file kept as written.
/// </summary>
public sealed class CustomPropertyAttribute : System.Attribute
{
}

public sealed class NotConvertedAttribute : System.Attribute
{
}
