using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Common.Network.Http {
    /// <summary>
    /// Header names compare without case; enumeration gives the names in the order they were added.
    /// A missing header reads as null.
    /// </summary>
    public class HttpHeaders : IEnumerable<string> {
        public const string AUTHORIZATION = "Authorization";
        public const string CONTENT_ENCODING = "Content-Encoding";
        public const string CONTENT_LENGTH = "Content-Length";
        public const string CONTENT_TYPE = "Content-Type";
        public const string TRANSFER_ENCODING = "Transfer-Encoding";
        public const string CHUNKED = "chunked";

        private readonly List<string> names = new List<string>();
        private readonly Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string this[string name] {
            get { return Get(name); }
            set { Set(name, value); }
        }

        public string Get(string name) {
            string value;
            return values.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>
        /// A repeated header joins its values with a comma.
        /// </summary>
        public void Add(string name, string value) {
            string current = Get(name);
            Set(name, current == null ? value : current + "," + value);
        }

        public void Set(string name, string value) {
            if(!values.ContainsKey(name)) names.Add(name);
            values[name] = value;
        }

        /// <summary>
        /// -1 when the header is absent or not a number.
        /// </summary>
        public long ContentLength {
            get {
                long length;
                return long.TryParse(Get(CONTENT_LENGTH), NumberStyles.Integer, CultureInfo.InvariantCulture, out length) ? length : -1L;
            }
            set { Set(CONTENT_LENGTH, value.ToString(CultureInfo.InvariantCulture)); }
        }

        public IEnumerator<string> GetEnumerator() {
            return names.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }
    }
}
