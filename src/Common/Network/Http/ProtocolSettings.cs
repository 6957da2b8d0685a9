namespace Common.Network.Http {
    public static class ProtocolSettings {
        public const string CONTENT_ENCODING_GZIP = "gzip";
    }
}
