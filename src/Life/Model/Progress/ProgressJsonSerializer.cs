/*
 * Serializes a list of items to JSON and returns it as a UTF-8 memory stream positioned at its
 * start, using an empty stream when serialization yields null; Dispose does nothing.
 */
namespace Life.Model.Progress {
    using System;
    using System.Collections;
    using System.IO;
    using System.Text;
    using Common.Serialization;

    public sealed class ProgressJsonSerializer : IProgressSerializer, IDisposable {
        private readonly JsonHandler jsonHandler;

        public ProgressJsonSerializer() {
            this.jsonHandler = new JsonHandler(null);
        }

        public Stream A(IList items) {
            return new MemoryStream(Encoding.UTF8.GetBytes(this.jsonHandler.Serialize(items) ?? String.Empty));
        }

        public void Dispose() { }
    }
}
