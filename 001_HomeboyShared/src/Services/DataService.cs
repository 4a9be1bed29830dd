/*
 * Keeps in-memory observable lists of house, room, device and scene view models, along with the
 * selected house and room IDs. InitializeData clears everything and loads each kind in turn from
 * its service. It then picks the first house whose hub type is "HUB2" and uses that house's
 * "Favorites" room to flag favorite devices and scenes, before dropping that room from the room
 * list. The lookup methods search these lists by ID. InitializeTestData fills only sample houses
 * and devices.
 */
using Homeboy.Insteon.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Homeboy.Insteon.Models.Devices;
using Homeboy.Insteon.Models.Houses;
using Homeboy.Insteon.Models.Rooms;
using Homeboy.Insteon.Models.Scenes;
using Homeboy.Shared.ViewModels;
using Homeboy.Shared.Exceptions;

namespace Homeboy.Shared.Services
{
    public class DataService : IDataService
    {
        /// <summary>
        /// A null value means no house has been chosen, so GetHouse() falls back to the first
        /// "HUB2" house.
        /// </summary>
        string _selectedHouseId;
        string _selectedRoomId;
        /// <summary>
        /// The four collections are created once in the constructor and only cleared afterwards, so
        /// anyone holding or observing these instances sees later reloads through collection change
        /// notifications.
        /// </summary>
        ObservableCollection<HouseViewModel> _houseList;
        ObservableCollection<RoomViewModel> _roomList;
        ObservableCollection<DeviceViewModel> _deviceList;
        ObservableCollection<SceneViewModel> _sceneList;

        public DataService()
        {
            _houseList = new ObservableCollection<HouseViewModel>();
            _roomList = new ObservableCollection<RoomViewModel>();
            _deviceList = new ObservableCollection<DeviceViewModel>();
            _sceneList = new ObservableCollection<SceneViewModel>();
        }

        #region Public Properties

        public ObservableCollection<HouseViewModel> HouseList
        {
            get { return _houseList; }
            private set
            {
                _houseList = value;
            }
        }

        public ObservableCollection<DeviceViewModel> DeviceList
        {
            get { return _deviceList; }
            private set
            {
                _deviceList = value;
            }
        }

        public ObservableCollection<SceneViewModel> SceneList
        {
            get { return _sceneList; }
            private set
            {
                _sceneList = value;
            }
        }

        public ObservableCollection<RoomViewModel> RoomList
        {
            get { return _roomList; }
            private set
            {
                _roomList = value;
            }
        }

        /// <summary>
        /// The setter accepts any string without checking it; an ID that matches no house makes
        /// GetHouse() return null.
        /// </summary>
        public string SelectedHouseID
        {
            get
            {
                return _selectedHouseId;
            }
            set
            {
                _selectedHouseId = value;
            }
        }

        /// <summary>
        /// Returns whether any house is listed as compatible with the application.
        /// </summary>
        public bool HasCompatibleHouse
        {
            get
            {
                // The string comparison is case-sensitive, so "hub2" does not count, and an empty
                // list gives false.
                return _houseList.FirstOrDefault(x => x.HouseItem.HubType == "HUB2") != null;
            }
        }

        #endregion

        #region Houses

        /// <summary>
        /// Return the selected house, or the first house that is supported by the application.
        /// </summary>
        public HouseViewModel GetHouse()
        {
            // With the test data (houses 1 "HUB1", 2 "HUB2", 3 "HUB1") and no selection, this
            // returns house 2.
            if (_selectedHouseId == null)
            {
                return _houseList.FirstOrDefault(x => x.HouseItem.HubType == "HUB2");
            }

            // Once an ID is selected, its hub type is not checked, so a non-"HUB2" house can be
            // returned here.
            return GetHouse(_selectedHouseId);
        }

        public HouseViewModel GetHouse(string houseID)
        {
            // SingleOrDefault returns null when nothing matches but throws
            // InvalidOperationException if two houses share the ID; the same holds for the device,
            // scene and room lookups below.
            return _houseList.SingleOrDefault(house => house.ID == houseID);
        }
        #endregion

        #region Devices
        public DeviceViewModel GetDevice(string deviceID)
        {
            return _deviceList.SingleOrDefault(device => device.ID == deviceID);
        }
        #endregion

        #region Scenes
        public SceneViewModel GetScene(string sceneID)
        {
            return _sceneList.SingleOrDefault(scene => scene.ID == sceneID);
        }
        #endregion

        #region Rooms
        public string SelectedRoomID
        {
            get
            {
                return _selectedRoomId;
            }
            set
            {
                _selectedRoomId = value;
            }
        }

        public RoomViewModel GetRoom(string roomID)
        {
            return _roomList.SingleOrDefault(room => room.ID == roomID);
        }

        /// <summary>
        /// Returns the 'favorite' room for the currently selected house.
        /// </summary>
        public RoomViewModel GetFavoriteRoom()
        {
            // This depends on _selectedHouseId, so it must run after a house is selected. The name
            // match is exact and case-sensitive, a room with a null Name causes a
            // NullReferenceException, and two matching rooms throw.
            return _roomList.SingleOrDefault(room => (room.HouseID == _selectedHouseId && room.Name.Equals("Favorites")));
        }

        #endregion

        public async Task InitializeData(Homeboy.Insteon.Services.IHttpClientBuilder httpClient, string clientID, string apiUrl)
        {
            // Clearing the selection first makes the GetHouse() call below use the "HUB2" fallback
            // rather than a house selected before the reload.
            Cleanup();

            // The fetches are awaited one after another. If one throws, the lists stay partly
            // filled and both selections stay null.
            foreach(var house in await new HouseService(httpClient, clientID, apiUrl).GetAllHousesAsync())
            {
                _houseList.Add(new HouseViewModel(house));
            }

            foreach (var room in await new RoomService(httpClient, clientID, apiUrl).GetAllRoomsAsync())
            {
                _roomList.Add(new RoomViewModel(room));
            }

            foreach (var device in await new DeviceService(httpClient, clientID, apiUrl).GetAllDevicesAsync())
            {
                _deviceList.Add(new DeviceViewModel(device));
            }

            foreach (var scene in await new SceneService(httpClient, clientID, apiUrl).GetAllScenesAsync())
            {
                _sceneList.Add(new SceneViewModel(scene));
            }

            //Set the default house to be the first one compatible with this application.
            HouseViewModel selectedHouse = GetHouse();
            // This is thrown only after all four lists have been loaded, so they remain populated
            // while no house is selected.
            if (selectedHouse == null)
            {
                throw new NoHouseFoundException();
            }
            // This assignment must come before GetFavoriteRoom(), which filters rooms by the
            // selected house.
            _selectedHouseId = selectedHouse.ID;

            //Find the room representing 'favorites' and gather 'favorite' devices and scenes
            RoomViewModel favoriteRoom = GetFavoriteRoom();
            // When this throws, favorites are not assigned, the favorites room stays in _roomList
            // and no room is selected.
            if(favoriteRoom == null)
            {
                throw new Exception("No 'Favorite' room found when attempting to mark items as favorites. Aborting assignment of favorite items.");
            }

            // Every device gets IsFavorite reassigned, not just the matches. For example, if the
            // favorites room lists IDs A and B, device A becomes true and device C becomes false.
            // The nested loop costs devices × favorites comparisons.
            DeviceItem[] favoriteItems = favoriteRoom.RoomItem.DeviceListItems;
            foreach (DeviceViewModel item in _deviceList)
            {
                bool foundMatch = false;
                foreach (DeviceItem favoriteItem in favoriteItems)
                {
                    if (item.ID.Equals(favoriteItem.ID))
                    {
                        foundMatch = true;
                        break;
                    }
                }

                item.IsFavorite = foundMatch;
            }

            // Scenes are flagged the same way, by matching their IDs against the favorites room's
            // scene list.
            SceneItem[] favoriteScenes = favoriteRoom.RoomItem.SceneListItems;
            foreach (SceneViewModel scene in _sceneList)
            {
                bool foundMatch = false;
                foreach (SceneItem favoriteScene in favoriteScenes)
                {
                    if (scene.ID.Equals(favoriteScene.ID))
                    {
                        foundMatch = true;
                        break;
                    }
                }

                scene.IsFavorite = foundMatch;
            }

            //Remove the favorite room since it is used only for finding favorites and isn't a 'true' room
            _roomList.Remove(favoriteRoom);

            //Set the default room to be the first that has a matching houseid
            RoomViewModel selectedRoom = _roomList.FirstOrDefault(x => x.HouseID == _selectedHouseId);
            // If the selected house has no rooms other than the favorites room, _selectedRoomId
            // stays null.
            if (selectedRoom != null)
            {
                _selectedRoomId = selectedRoom.ID;
            }
        }

        /// <summary>
        /// Fills the lists with sample data for testing.
        /// </summary>
        public void InitializeTestData()
        {
            // Cleanup also clears any rooms and scenes left from a real load, so test mode ends
            // with both lists empty.
            Cleanup();

            // Only the second house uses "HUB2", so GetHouse() below selects it as the default.
            _houseList.Add(new HouseViewModel(new HouseItem(1, "House 1 is a really long house name I can't believe it!", "Toronto", "HUB1")));
            _houseList.Add(new HouseViewModel(new HouseItem(2, "House2IsALotOfWordsAllStuckTogetherToTestWrapping", "ClevelandIsALotOfWordsAllStuckTogetherToTestWrapping", "HUB2")));
            _houseList.Add(new HouseViewModel(new HouseItem(3, "House 3", "Washinton", "HUB1")));

            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 1, "Device 1 is a really long device name I can't believe it!", 1, 0, false)));
            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 2, "Device2IsALotOfWordsAllStuckTogetherToTestWrapping", 2, 0, false)));
            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 3, "Device 3", 2, 0, true)));
            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 4, "Device 4", 1, 46, true)));

            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 5, "Device 5", 1, 0, true)));
            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 6, "Device 6", 1, 0, true)));
            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 7, "Device 7", 2, 0, true)));
            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 8, "Device 8", 1, 0, true)));
            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 9, "Device 9", 1, 0, true)));
            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 10, "Device 10", 1, 0, true)));
            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 11, "Device 11", 2, 0, true)));
            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 12, "Device 12", 1, 46, true)));
            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 13, "Device 13", 2, 0, true)));
            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 14, "Device 14", 1, 0, true)));
            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 15, "Device 15", 4, 0, true)));
            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 16, "Device 16", 3, 0, true)));
            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 17, "Device 17", 1, 0, true)));
            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 18, "Device 18", 2, 0, false)));
            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 19, "Device 19", 1, 0, false)));
            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 20, "Device 20", 1, 0, false)));

            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 19, "Device 21", 5, 11, false)));
            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 20, "Device 22", 5, 19, false)));
            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 19, "Device 21", 5, 20, false)));
            _deviceList.Add(new DeviceViewModel(new DeviceItem(2, 20, "Device 22", 5, 0, false)));

            // The test data includes a "HUB2" house, so this check passes unless that entry is
            // changed.
            HouseViewModel selectedHouse = GetHouse();
            if(selectedHouse == null)
            {
                throw new Exception("Unable to set default house. No compatible house available.");
            }

            _selectedHouseId = selectedHouse.ID;

            // No rooms are added in test mode, so this returns null and _selectedRoomId stays
            // null.
            RoomViewModel selectedRoom = _roomList.FirstOrDefault(x => x.HouseID == _selectedHouseId);
            if (selectedRoom != null)
            {
                _selectedRoomId = selectedRoom.ID;
            }

        }

        /// <summary>
        /// The lists are cleared in place instead of being replaced, which keeps the instances
        /// exposed by the public properties valid. Both selections are reset, so GetHouse() falls
        /// back to the first "HUB2" house after a reload.
        /// </summary>
        private void Cleanup()
        {
            _selectedHouseId = null;
            _selectedRoomId = null;

            if (_houseList != null)
            {
                _houseList.Clear();
            }

            if (_roomList != null)
            {
                _roomList.Clear();
            }

            if (_deviceList != null)
            {
                _deviceList.Clear();
            }

            if (_sceneList != null)
            {
                _sceneList.Clear();
            }
        }
    }
}
