/*
 * Reads scenes from the API and switches them on or off. Reads go through the inherited
 * GetJsonResultAsync and Json.NET, sorting by SceneName and optionally filtering by HouseID.
 * Switching builds an anonymous command object, which the private helper posts as JSON to the
 * commands endpoint using a freshly built authenticated client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Homeboy.Insteon.Models.Scenes;
using Newtonsoft.Json;

namespace Homeboy.Insteon.Services
{
	public class SceneService : BaseService, ISceneService
	{
		#region Fields

		protected IHttpClientBuilder _httpClientBuilder;

		#endregion




		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="httpClient"></param>
		public SceneService(IHttpClientBuilder httpClient)
		{
			// Takes ClientId and ApiUrl from the builder; the three-argument constructor takes
			// them separately.
			_httpClientBuilder = httpClient;
			_clientId = httpClient.ClientId;
			_apiUrl = httpClient.ApiUrl;
		}

		/// <summary>
		/// Seamless constructor
		/// </summary>
		/// <param name="httpClientBuilder"></param>
		/// <param name="clientId"></param>
		/// <param name="apiUrl"></param>
		public SceneService(IHttpClientBuilder httpClientBuilder, string clientId, string apiUrl)
		{
			_clientId = clientId;
			_apiUrl = apiUrl;
			_httpClientBuilder = httpClientBuilder;
		}

		public async Task<List<SceneItem>> GetAllScenesAsync()
		{
			var response = await GetJsonResultAsync(_httpClientBuilder, String.Format("{0}scenes/?properties=all", _apiUrl));
			var sceneList = JsonConvert.DeserializeObject<SceneList>(response);
			return sceneList.Items.OrderBy(x => x.SceneName).ToList();
		}

		public async Task<List<SceneItem>> GetAllScenesAsync(int houseIdFilter)
		{
			var response = await GetJsonResultAsync(_httpClientBuilder, String.Format("{0}scenes/?properties=all", _apiUrl));
			var sceneList = JsonConvert.DeserializeObject<SceneList>(response);
			// Filtering happens after every scene has been fetched, so the request is the same as
			// in the unfiltered overload.
			return sceneList.Items.Where(x => x.HouseID == houseIdFilter).OrderBy(x => x.SceneName).ToList();
		}

		public async Task<SceneItem> GetSceneAsync(int id)
		{
			// Unlike the list calls, this URL has no properties=all query; with id 7 it ends in
			// "scenes/7".
			var response = await GetJsonResultAsync(_httpClientBuilder, String.Format("{0}scenes/{1}", _apiUrl, id));
			var sceneItem = JsonConvert.DeserializeObject<SceneItem>(response);
			return sceneItem;
		}

		public async Task<bool> TurnSceneOnAsync(int sceneId)
		{
			// Serializes as {"command":"on","onLevel":100,"id":<sceneId>}, keeping the member
			// names as written.
			var message = new
			{
				command = "on",
				onLevel = 100,
				id = sceneId

			};

			// The helper returns false when the service answers with an error status.
			var success = await TurnSceneeOnOrOffAsync(message);

			// A non-success status becomes an Exception, so a completed task always yields true.
			if (!success)
			{
				throw new Exception("Turn Scene on --> No response.");
			}

			return true;
		}

		public async Task<bool> TurnSceneOffAsync(int sceneId)
		{
			// The off payload carries no onLevel, only command and id.
			var message = new
			{
				command = "off",
				id = sceneId

			};

			var success = await TurnSceneeOnOrOffAsync(message);

			if (!success)
			{
				throw new Exception("Turn Scene off --> No response.");
			}

			return true;
		}

		/// <summary>
		/// Posts the payload as JSON to the commands endpoint and reports whether the service
		/// answered with a success status code; the body is not read.
		/// </summary>
		private async Task<bool> TurnSceneeOnOrOffAsync(dynamic messagePayload)
		{
			var client = _httpClientBuilder.BuildAuthenticatedClient();

			var request = new HttpRequestMessage(HttpMethod.Post, String.Format("{0}commands", _apiUrl));

			// StringContent defaults to text/plain, so the next line replaces the content type
			// with application/json.
			request.Content = new StringContent(JsonConvert.SerializeObject(messagePayload));
			request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

			var response = await client.SendAsync(request);

			// Only the status code is read after this point, so the client is disposed before
			// returning.
			client.Dispose();

			return response.IsSuccessStatusCode;
		}
	}
}
