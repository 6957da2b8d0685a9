/*
 * Three requirement levels; Default is zero, so unset fields read Default.
 */
namespace Common.Serialization
{
	public enum Required
	{
		Default,
		AllowNull,
		Always
	}
}
