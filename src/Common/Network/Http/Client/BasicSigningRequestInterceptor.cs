/*
 * Adds HTTP Basic authentication: the constructor encodes "username:password" as UTF-8 and then
 * Base64, once, and Request writes that same Authorization value onto each request it is given.
 */
using System;
using System.Globalization;
using System.Text;

namespace Common.Network.Http.Client {
    public class BasicSigningRequestInterceptor : IClientHttpRequestBeforeInterceptor {
        private string authorizationHeaderValue;

        public BasicSigningRequestInterceptor(string username, string password) {
            var credentials = string.Format(CultureInfo.InvariantCulture, "{0}:{1}", username, password);
            credentials = Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));

            this.authorizationHeaderValue = "Basic " + credentials;
        }

        public void Request(IClientHttpRequest request) {
            request.Headers[HttpHeaders.AUTHORIZATION] = this.authorizationHeaderValue;
        }
    }
}
