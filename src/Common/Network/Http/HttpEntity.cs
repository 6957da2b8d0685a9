namespace Common.Network.Http {
    /// <summary>
    /// A request body with the headers that go with it.
    /// </summary>
    public class HttpEntity {
        public HttpEntity(object body, HttpHeaders headers) {
            Body = body;
            Headers = headers ?? new HttpHeaders();
        }

        public object Body { get; private set; }

        public HttpHeaders Headers { get; private set; }
    }
}
