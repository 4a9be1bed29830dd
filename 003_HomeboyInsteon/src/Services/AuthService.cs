/*
 * Obtains OAuth2 tokens by posting JSON to the API's oauth2/token endpoint, either with a username
 * and password or with a refresh token. Each public method builds its request through a private
 * helper, sends it on a new HttpClient, and maps the JSON reply into an AuthResponse. Any reply
 * other than 200 OK gives null rather than an exception, so callers must null-check. The client id
 * and API root come from the constructor and go into every request.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Homeboy.Insteon.Services
{
    public class AuthService : BaseService
    {
        public AuthService(string clientId, string apiUrl)
        {
            _clientId = clientId;
            _apiUrl = apiUrl;
        }

        public async Task<AuthResponse> AuthWithPasswordAsync(string username, string password)
        {
            // A new client is made per call and disposed right after sending; the body can still
            // be read afterwards because SendAsync buffers the response content by default.
            var httpClient = new HttpClient();

            var content = CreateAuthRequestMessage(username, password);

            var response = await httpClient.SendAsync(content);

            httpClient.Dispose();

            // Every status except 200, including other 2xx codes, ends here with null; network
            // failures still surface as exceptions from SendAsync.
            if (response.StatusCode != System.Net.HttpStatusCode.OK)
                return null;

            var result = JsonConvert.DeserializeObject<AccessResponse>(await response.Content.ReadAsStringAsync());

            // The lifetime is passed on exactly as the server's expires_in number; nothing here
            // turns it into an expiry time.
            return new AuthResponse(result.access_token, result.refresh_token, result.token_type, result.expires_in);
        }

        public async Task<AuthResponse> AuthWithRefreshTokenAsync(string refreshToken)
        {
            var httpClient = new HttpClient();

            var content = CreateRefresTokenMessage(refreshToken);

            var response = await httpClient.SendAsync(content);

            httpClient.Dispose();

            if (response.StatusCode != System.Net.HttpStatusCode.OK)
                return null;

            var result = JsonConvert.DeserializeObject<AccessResponse>(await response.Content.ReadAsStringAsync());

            return new AuthResponse(result.access_token, result.refresh_token, result.token_type, result.expires_in);
        }

        /// <summary>
        /// Property names are lower snake case because the serializer writes them as the JSON keys;
        /// grant_type is fixed to "password", so every instance requests a password grant.
        /// </summary>
        protected class AuthorizePasswordRequestMessage
        {
            public string username { get; set; }
            public string password { get; set; }
            public string client_id { get; set; }
            public string grant_type { get { return "password"; } }
        }

        private HttpRequestMessage CreateAuthRequestMessage(string username, string password)
        {
            // The path is appended directly, so _apiUrl must end with a slash or "oauth2" fuses
            // onto its last segment.
            var request = new HttpRequestMessage(HttpMethod.Post, string.Format("{0}oauth2/token", _apiUrl));

            var auth = JsonConvert.SerializeObject(new AuthorizePasswordRequestMessage()
            {
                client_id = _clientId,
                username = username,
                password = password
            });

            request.Content = new StringContent(auth);

            request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            return request;
        }

        private HttpRequestMessage CreateRefresTokenMessage(string refreshToken)
        {
            var request = new HttpRequestMessage(HttpMethod.Post, string.Format("{0}oauth2/token", _apiUrl));

            // The anonymous object serializes to the same snake-case keys as the password message,
            // with grant_type set to "refresh_token".
            var auth = JsonConvert.SerializeObject(new { client_id = _clientId, refresh_token = refreshToken, grant_type = "refresh_token" });

            request.Content = new StringContent(auth);

            request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            return request;
        }
    }

    /// <summary>
    /// Property names match the token reply's JSON keys, so deserialization fills them without
    /// attributes; keys that are missing leave null or 0.
    /// </summary>
    internal class AccessResponse
    {
        public string access_token { get; set; }

        public string refresh_token { get; set; }

        public string token_type { get; set; }

        public int expires_in { get; set; }
    }

    /// <summary>
    /// Public token result holding the values copied from AccessResponse under .NET-style names.
    /// </summary>
    public class AuthResponse
    {
        public AuthResponse(string accessToken, string refreshToken, string tokenType, int expiresIn)
        {
            AccessToken = accessToken;
            RefreshToken = refreshToken;
            TokenType = tokenType;
            ExpiresIn = expiresIn;
        }


        public string AccessToken { get; set; }

        public string RefreshToken { get; set; }

        public string TokenType { get; set; }

        public int ExpiresIn { get; set; }
    }
}
