/*
 * Parses an HTTP reply from a stream entirely inside the constructor: the status line, the headers
 * up to the first empty line, then the whole body into memory. Chunked transfer encoding is
 * reassembled, and the body is decompressed with GZipStream when Content-Encoding contains the
 * gzip setting. Without chunking it reads Content-Length bytes, or up to the end of the stream.
 * The buffered body is exposed read-only through BodyStream and released by Dispose, which the
 * finalizer also calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Ionic.Zlib;

namespace Common.Network.Http.Client {
    public class SocketHttpResponse : IClientHttpResponse {
        private MemoryStream bodyStream;
        private readonly HttpHeaders headers = new HttpHeaders();
        /// <summary>
        /// Defaults that are reported when the status line has fewer than two parts; the headers
        /// then stay empty and BodyStream stays null.
        /// </summary>
        private int statusCode = (int)HttpStatusCode.BadRequest;
        private string statusMessage = "Bad Request";

        public SocketHttpResponse(Stream networkStream) {
            ReadResponsePipe(networkStream);
        }

        ~SocketHttpResponse() {
            Dispose();
        }

        /// <summary>
        /// Only this explicit interface Dispose suppresses finalization; both paths dispose the
        /// body buffer.
        /// </summary>
        void IDisposable.Dispose() {
            Dispose();
            GC.SuppressFinalize(this);
        }

        public void Dispose() {
            if(this.bodyStream != null) bodyStream.Dispose();
        }

        #region Implementation of IHttpInputMessage
        public HttpHeaders Headers {
            get { return headers; }
        }

        public Stream BodyStream {
            get { return bodyStream; }
        }
        #endregion

        #region Implementation of IClientHttpResponse
        public HttpStatusCode StatusCode {
            get { return (HttpStatusCode)statusCode; }
        }

        public string StatusMessage {
            get { return statusMessage; }
        }
        #endregion

        public void ReadResponsePipe(Stream networkStream) {
            string requestLine = GetLine(networkStream);
            var rawMessage = requestLine.Split(new[] { ' ' }, 3);
            // Splitting into at most three parts keeps the spaces in the reason: "HTTP/1.1 404 Not
            // Found" gives 404 and "Not Found", and "HTTP/1.1 200" gives 200 with an empty
            // message. A failed TryParse writes 0 into statusCode before returning.
            if(rawMessage.Length < 2 || !Int32.TryParse(rawMessage[1], out statusCode)) return;

            statusMessage = String.Join(" ", rawMessage, 2, rawMessage.Length - 2);

            ReadHeaders(networkStream, headers);

            using(var memStream = new MemoryStream()) {
                if(headers[HttpHeaders.TRANSFER_ENCODING] == HttpHeaders.CHUNKED) {
                    while(true) {
                        // Each size line is hexadecimal, so "1A" reads 26 bytes; the two reads
                        // after the data drop the CR LF that ends each chunk, and the loop ends at
                        // the "0" size line.
                        var lengthLine = GetLine(networkStream);
                        if(lengthLine == "0") break;

                        var lengthInt = Int32.Parse(lengthLine, NumberStyles.AllowHexSpecifier);
                        for(int i = 0; i < lengthInt; i++) {
                            byte @byte = (byte)networkStream.ReadByte();
                            memStream.WriteByte(@byte);
                        }
                        networkStream.ReadByte();
                        networkStream.ReadByte();
                    }

                    bodyStream = new MemoryStream(DecodeBodyContent(memStream, headers), false);
                    return;
                }

                // A length of -1 reads until the stream ends and 0 reads nothing; the length check
                // below applies only when a positive length was given.
                long length = headers.ContentLength;
                int i2;
                while((length == -1 || memStream.Length < length) && (i2 = networkStream.ReadByte()) != -1) {
                    memStream.WriteByte((byte)i2);
                }
                if(length > 0 && memStream.Length != length) {
                    throw new InvalidOperationException("Content was not the same length as the supplied header.");
                }

                bodyStream = new MemoryStream(DecodeBodyContent(memStream, headers), false);
            }
        }

        private static void ReadHeaders(Stream stream, HttpHeaders headers) {
            while(true) {
                var line = GetHeader(stream);
                if(line == null) break;

                if(line.Length < 2) throw new InvalidOperationException("Invalid header specification.");

                headers.Add(line[0], line[1]);
            }
        }

        /// <summary>
        /// Reads up to LF and drops it; Trim then removes the CR and any surrounding whitespace.
        /// Reaching the end of the stream throws.
        /// </summary>
        private static string GetLine(Stream stream) {
            var bytes = new List<byte>();
            while(true) {
                int b = stream.ReadByte();
                if(b == -1) throw new InvalidOperationException("Unexpected end of stream");
                if((byte)b == 0x0A) break;
                bytes.Add((byte)b);
            }
            return Encoding.ASCII.GetString(bytes.ToArray()).Trim();
        }

        /// <summary>
        /// An empty line, which ends the header block, or a line without a colon returns null and
        /// stops header reading. The split is at the first colon, so "X-Time: 10:30" gives the name
        /// "X-Time" and the value "10:30".
        /// </summary>
        private static string[] GetHeader(Stream stream) {
            var line = GetLine(stream);
            if(String.IsNullOrEmpty(line)) return null;

            var indexOfSeparator = line.IndexOf(':');
            if(indexOfSeparator == -1) return null;

            var parts = new string[2];
            parts[0] = line.Substring(0, indexOfSeparator).Trim();
            parts[1] = line.Substring(indexOfSeparator + 1).Trim();
            return parts;
        }

        private byte[] DecodeBodyContent(MemoryStream memStream, HttpHeaders headers) {
            var encodingType = headers[HttpHeaders.CONTENT_ENCODING];
            // Contains matches the setting anywhere in the header value, so a list of several
            // encodings that includes it also triggers decompression.
            if(!String.IsNullOrEmpty(encodingType) && encodingType.Contains(ProtocolSettings.CONTENT_ENCODING_GZIP)) {
                // DecompressBodyContent
                return DecompressBodyContent(memStream);
            }

            return memStream.ToArray();
        }

        private static byte[] DecompressBodyContent(Stream stream) {
            MemoryStream result = new MemoryStream();
            // The buffer was just written, so its position is at the end and must be rewound
            // before decompressing; leaveOpen true leaves disposal of the source to the caller's
            // using.
            stream.Seek(0, SeekOrigin.Begin);
            stream.Flush();
            using(var decompressor = new GZipStream(stream, CompressionMode.Decompress, true)) {
                var buffer = new byte[1024];
                int len = 0;
                while((len = decompressor.Read(buffer, 0, buffer.Length)) > 0) {
                    result.Write(buffer, 0, len);
                }
            }
            return result.ToArray();
        }
    }
}
