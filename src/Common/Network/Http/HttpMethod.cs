namespace Common.Network.Http {
    /// <summary>
    /// The names are written as they are into the request line.
    /// </summary>
    public enum HttpMethod {
        GET,
        POST,
        PUT,
        DELETE,
        HEAD,
        OPTIONS
    }
}
