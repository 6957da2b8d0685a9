/*
 * Shorthand extension methods that send objects and JSON strings through one JsonHandler.
 */
namespace Common.Serialization
{
    using Common.Serialization.Json;

    public static class Extensions
    {
        /// <summary>
        /// Created once with a null argument and shared by all three methods.
        /// </summary>
        private static readonly JsonHandler jsonHandler = new JsonHandler(null);

        public static string ToJson(this object obj)
        {
            return jsonHandler.Serialize(obj);
        }

        public static JsonDictionary ToJsonDictionary(this string json)
        {
            return jsonHandler.DecodeDictionary(json, null);
        }

        public static T ToObject<T>(this string json)
        {
            return jsonHandler.Deserialize<T>(json, null);
        }
    }
}
