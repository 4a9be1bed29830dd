/*
 * Fetches all rooms from the rooms endpoint and deserializes them into RoomItem objects. It
 * returns them sorted by RoomName, optionally limited to one house. Requests go through the
 * inherited GetJsonResultAsync with the injected client builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Homeboy.Insteon.Models.Rooms;
using Newtonsoft.Json;
using System.Net.Http;
using System.Threading.Tasks;

namespace Homeboy.Insteon.Services
{
	public class RoomService : BaseService, IRoomService
	{
		#region Fields

		protected IHttpClientBuilder _httpClientBuilder;

		#endregion




		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="httpClient"></param>
		public RoomService(IHttpClientBuilder httpClient)
		{
			// Copies ClientId and ApiUrl from the builder into the inherited fields; the second
			// constructor lets them differ from the builder's own values.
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
		public RoomService(IHttpClientBuilder httpClientBuilder, string clientId, string apiUrl)
		{
			_clientId = clientId;
			_apiUrl = apiUrl;
			_httpClientBuilder = httpClientBuilder;
		}

		public async Task<List<RoomItem>> GetAllRoomsAsync()
		{
			// The URL is formed by plain concatenation, so ApiUrl must end with a slash to yield
			// ".../rooms?properties=all".
			var response = await GetJsonResultAsync(_httpClientBuilder, String.Format("{0}rooms?properties=all", _apiUrl));
			var roomList = JsonConvert.DeserializeObject<RoomList>(response);
			return roomList.Items.OrderBy(x => x.RoomName).ToList();
		}

		public async Task<List<RoomItem>> GetAllRoomsAsync(int houseIdFilter)
		{
			var response = await GetJsonResultAsync(_httpClientBuilder, String.Format("{0}rooms?properties=all", _apiUrl));
			var roomList = JsonConvert.DeserializeObject<RoomList>(response);
			// Every room is downloaded and then filtered locally by HouseID; a house with no rooms
			// gives an empty list.
			return roomList.Items.Where(x => x.HouseID == houseIdFilter).OrderBy(x => x.RoomName).ToList();
		}
	}
}
