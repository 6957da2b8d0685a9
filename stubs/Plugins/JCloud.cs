// Stands in for the JCloud iCloud plugin (namespace Prinolin): iCloud is unavailable, every operation finishes at once with an error.
namespace Prinolin
{
    public enum JCloudDocumentError { InvalidPlatform }

    public class JCloudDocumentOperation
    {
        public bool finished = true;
        public JCloudDocumentError? error = JCloudDocumentError.InvalidPlatform;
        public object result;
    }

    public static class JCloudDocument
    {
        public static JCloudDocumentOperation FileWriteAllBytes(string path, byte[] bytes) { return new JCloudDocumentOperation(); }
        public static JCloudDocumentOperation FileReadAllBytes(string path) { return new JCloudDocumentOperation(); }
    }
}
