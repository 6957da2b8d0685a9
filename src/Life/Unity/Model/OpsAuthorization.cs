// constant holder
namespace Life.Unity.Model
{
    public static class OpsAuthorization
    {
        /// <summary>
        /// Event names, where each value equals its constant's name.
        /// </summary>
        public const string EventAuthorized = "EventAuthorized";
        public const string EventRegistered = "EventRegistered";
    }
}
