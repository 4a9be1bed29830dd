/*
 * Lists the user's houses from the API and returns only those whose HubType is exactly "HUB2". The
 * comparison is case-sensitive and ordinal, so any other hub type or casing is dropped. If none
 * match, the result is an empty list.
 */
using Homeboy.Insteon.Models.Houses;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Homeboy.Insteon.Services
{
    public class HouseService : BaseService, IHouseService
    {
        private readonly IHttpClientBuilder _httpClientBuilder;

        public HouseService(IHttpClientBuilder httpClient)
        {
            _httpClientBuilder = httpClient;
            _clientId = httpClient.ClientId;
            _apiUrl = httpClient.ApiUrl;
        }

        public HouseService(IHttpClientBuilder httpClientBuilder, string clientId, string apiUrl)
        {
            _clientId = clientId;
            _apiUrl = apiUrl;
            _httpClientBuilder = httpClientBuilder;
        }
        
        public async Task<List<HouseItem>> GetAllHousesAsync()
        {
            List<HouseItem> Hubs = JsonConvert.DeserializeObject<HouseList>(await GetJsonResultAsync(_httpClientBuilder, $"{_apiUrl}houses?properties=all")).Items.ToList();
            // The filter runs after the whole house list has been deserialized into memory.
            return Hubs.Where(x => x.HubType == "HUB2").ToList();
        }
    }
}
