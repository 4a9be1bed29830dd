/*
 * Declares the app's data store: observable lists of houses, rooms, devices and scenes, lookups of
 * each by id, and the selected house and room ids. The data is filled either by InitializeTestData
 * or by the async InitializeData, which takes an HTTP client builder, a client string and an API
 * URL.
 */
using Homeboy.Insteon.Services;
using Homeboy.Shared.ViewModels;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Homeboy.Shared.Services
{
	public interface IDataService
	{
		ObservableCollection<HouseViewModel> HouseList { get; }
		ObservableCollection<RoomViewModel> RoomList { get; }
		ObservableCollection<DeviceViewModel> DeviceList { get; }
		ObservableCollection<SceneViewModel> SceneList { get; }
		HouseViewModel GetHouse();
		HouseViewModel GetHouse(string id);
		RoomViewModel GetRoom(string id);
		DeviceViewModel GetDevice(string id);
		SceneViewModel GetScene(string id);
		bool HasCompatibleHouse { get; }
		string SelectedHouseID { get; set; }
		string SelectedRoomID { get; set; }
		void InitializeTestData();
		Task InitializeData(IHttpClientBuilder httpClient, string client, string apiUrl);
	}
}
