/*
 * Exposes a client id and API URL and builds an HttpClient.
 */
using System.Net.Http;

namespace Homeboy.Insteon.Services
{
    public interface IHttpClientBuilder
    {
        string ClientId { get; }
        string ApiUrl { get; }

        HttpClient BuildAuthenticatedClient();
    }
}
