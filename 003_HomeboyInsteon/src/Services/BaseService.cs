/*
 * Holds the client id and API root shared by the services and provides the GET helper they use to
 * read JSON. The helper sends through a freshly built authenticated client, turns 401 and 404 into
 * exceptions, and returns the raw body for callers to deserialize.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Homeboy.Insteon.Exceptions;

namespace Homeboy.Insteon.Services
{
    public class BaseService
    {
        protected string _clientId;
        protected string _apiUrl;

        protected async Task<string> GetJsonResultAsync (IHttpClientBuilder httpClientBuilder, string url)
        {
            var httpClient = httpClientBuilder.BuildAuthenticatedClient();
            var request = new HttpRequestMessage(HttpMethod.Get, url);

            var response = await httpClient.SendAsync(request);
            httpClient.Dispose();

            if(response.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                throw new NotAuthenticatedException();

            // Statuses other than 401 and 404, including other errors, fall through and their body
            // is returned as if it were a result.
            if (response.StatusCode == System.Net.HttpStatusCode.NotFound)
                throw new NotConnectedException();

            return await response.Content.ReadAsStringAsync();
        }
    }
}
