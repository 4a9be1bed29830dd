/*
 * Creates HttpClient instances that carry the API key and the access token as default headers. It
 * also exposes the client ID and base API URL that the services read.
 */
using System;
using System.Net.Http;

namespace Homeboy.Insteon.Services
{
	public class HttpClientBuilder : IHttpClientBuilder
	{
		#region Properties

		private readonly string _clientId;
		public string ClientId { get { return _clientId; } }

		private readonly string _apiUrl;
		public string ApiUrl { get { return _apiUrl; } } 

		private AuthResponse _authResponse;

		#endregion




		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="clientId"></param>
		/// <param name="apiUrl"></param>
		/// <param name="authResponse"></param>
		public HttpClientBuilder(string clientId, string apiUrl, AuthResponse authResponse)
		{
			_clientId = clientId;
			_apiUrl = apiUrl;
			_authResponse = authResponse;
		}

		/// <summary>
		/// Each call returns a new client, which the caller owns and should dispose. With TokenType
		/// "Bearer", the Authorization header reads "Bearer &lt;token&gt;", and Authentication
		/// reads "APIKEY &lt;clientId&gt;".
		/// </summary>
		public HttpClient BuildAuthenticatedClient()
		{
			var client = new HttpClient();
			client.DefaultRequestHeaders.Add("Authentication", String.Format("APIKEY {0}", _clientId));
			client.DefaultRequestHeaders.Add("Authorization", String.Format("{0} {1}", _authResponse.TokenType, _authResponse.AccessToken));
			return client;
		}
	}
}
