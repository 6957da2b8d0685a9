/*
 * Holds the identity and version values that RemoteClient reads each time it builds a request
 * envelope.
 */
namespace Life.Model {
    /// <summary>
    /// <see cref="RemoteClient"/> 설정 개체.
    /// </summary>
    public sealed class RemoteMetaData {
        public string AccountId;
        public string AppHash;
        public string VersionName;
        public int VersionCode;
        public string UniqueDeviceId;
        public string Language;
        public string SessionId;
    }
}
