/*
 * Message and tag keys whose values equal their field names; being static readonly rather than
 * const, they are read at run time instead of being copied into calling assemblies.
 */
namespace Common.Serialization
{
	public static class S
	{
		public static readonly string msgInvalidArrayElementType = "msgInvalidArrayElementType";
		public static readonly string msgErrorDeserializationObject = "msgErrorDeserializationObject";
		public static readonly string msgInvalidPrimitiveType = "msgInvalidPrimitiveType";
		public static readonly string msgErrorDeserializationObjectField = "msgErrorDeserializationObjectField";
		public static readonly string msgErrorDeserializationObjectProperty = "msgErrorDeserializationObjectProperty";
		public static readonly string tagResourceLoader = "tagResourceLoader";
		public static readonly string warnAddResourceToJobFailed = "warnAddResourceToJobFailed";
	}
}
