/*
 * Builds the lists a main screen binds to. Each list reads the data service's device, scene and
 * room view models, narrows them to the selected house and sorts them by name. Every getter runs
 * its query again and returns a new collection, so a binding sees current data only after a change
 * notification makes it read again. Room selection lives in the data service: setting
 * SelectedRoomID here stores it there and raises notifications for the name and grouped list that
 * depend on it. When no house is selected, each list getter returns an empty collection instead of
 * querying.
 */
using System.Linq;
using Homeboy.Insteon;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Homeboy.Shared.Services;
using Homeboy.Shared.Helpers;
using System.Collections.ObjectModel;
using Homeboy.Insteon.Models.Houses;

namespace Homeboy.Shared.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the selection state and master lists; this view model keeps no other fields, so
        /// nothing is cached between reads.
        /// </summary>
        private readonly IDataService _dataService;

        public MainViewModel(IDataService dataService)
        {
            _dataService = dataService;
        }

        public FullyObservableCollection<DeviceViewModel> DeviceList
        {
            get
            {
                var houseID = _dataService.SelectedHouseID;
                if (houseID == null)
                {
                    return new FullyObservableCollection<DeviceViewModel>();
                }

                // The LINQ query is deferred and only runs when the collection below enumerates
                // it; items match on string equality of HouseID.
                var deviceList = _dataService.DeviceList
                    .Where(x => x.HouseID == houseID)
                    .OrderBy(x => x.Name);
                var fullyObservableCollection = new FullyObservableCollection<DeviceViewModel>(deviceList);
                return fullyObservableCollection;
            }
        }
        
        public FullyObservableCollection<SceneViewModel> SceneList
        {
            get
            {
                var houseID = _dataService.SelectedHouseID;
                if (houseID == null)
                {
                    return new FullyObservableCollection<SceneViewModel>();
                }

                var sceneList = _dataService.SceneList
                    .Where(x => x.HouseID == houseID)
                    .OrderBy(x => x.Name);
                var fullyObservableCollection = new FullyObservableCollection<SceneViewModel>(sceneList);
                return fullyObservableCollection;
            }
        }

        public ObservableCollectionGroups FavoriteList
        {
            get
            {
                var houseID = _dataService.SelectedHouseID;
                if (houseID == null)
                {
                    return new ObservableCollectionGroups();

                }

                // Favorites keep scenes and devices as two separate groups, with scenes passed
                // first. Each group is filtered by IsFavorite and house and sorted by name.
                var sceneList = _dataService.SceneList
                    .Where(x => x.IsFavorite && x.HouseID == houseID)
                    .OrderBy(x => x.Name);
                var deviceList = _dataService.DeviceList
                    .Where(x => x.IsFavorite && x.HouseID == houseID)
                    .OrderBy(x => x.Name);

                ObservableCollection<SceneViewModel> sceneVMList = new ObservableCollection<SceneViewModel>(sceneList);
                ObservableCollection<DeviceViewModel> deviceVMList = new ObservableCollection<DeviceViewModel>(deviceList);

                return new ObservableCollectionGroups(sceneVMList, deviceVMList);
            }
        }

        public ObservableCollection<RoomViewModel> RoomList
        {
            get
            {
                var houseID = _dataService.SelectedHouseID;
                if (houseID == null)
                {
                    return new ObservableCollection<RoomViewModel>();
                }

                var roomList = _dataService.RoomList.Where(x => x.HouseID == houseID).OrderBy(x => x.Name);
                var model = new ObservableCollection<RoomViewModel>(roomList);
                return model;
            }
        }

        public ObservableCollectionGroups SelectedRoomList
        {
            get
            {
                // The house check comes first, so even a set room ID yields an empty result while
                // no house is selected.
                if (_dataService.SelectedHouseID == null)
                {
                    return new ObservableCollectionGroups();

                }

                var roomID = _dataService.SelectedRoomID;
                if (roomID == null)
                {
                    return new ObservableCollectionGroups();
                }
                
                // data service returns a room view model
                var room = _dataService.GetRoom(roomID);

                // A room with no scene list gets an empty array, so Any is false for every scene
                // and the scene group comes out empty.
                var roomScenes = room.RoomItem.SceneListItems ?? new Insteon.Models.Scenes.SceneItem[] {};
                // The kept scenes are the data service's own instances, matched by ID to the
                // room's items. For example, if the room lists IDs 3 and 7 and the service holds
                // 3, 5 and 7, the result holds 3 and 7, ordered by Name.
                var scenes = _dataService.SceneList
                    .Where(s1 => roomScenes.Any(s2 => s2.ID == s1.ID))
                    .OrderBy(x => x.Name);

                var roomDevices = room.RoomItem.DeviceListItems ?? new Insteon.Models.Devices.DeviceItem[] { };
                var devices = _dataService.DeviceList
                    .Where(d1 => roomDevices.Any(d2 => d2.ID == d1.ID))
                    .OrderBy(x => x.Name);

                var list = new ObservableCollectionGroups(new ObservableCollection<SceneViewModel>(scenes), new ObservableCollection<DeviceViewModel>(devices));

                return list;
            }
        }

        public string SelectedRoomName
        {
            get
            {
                // GetRoom is called even when no room is selected; a null result falls back to the
                // fixed text.
                var room = _dataService.GetRoom(_dataService.SelectedRoomID);
                if (room != null)
                {
                    return room.Name;
                }
                return "No room";
            }
        }

        public string SelectedRoomID
        {
            get
            {
                return _dataService.SelectedRoomID;
            }

            set
            {
                // Notifications fire only on a real change. SelectedRoomName and SelectedRoomList
                // are raised as well because both read this ID, and bindings would otherwise keep
                // showing the previous room.
                if (value != _dataService.SelectedRoomID)
                {
                    _dataService.SelectedRoomID = value;
                    this.RaisePropertyChanged("SelectedRoomID");
                    this.RaisePropertyChanged("SelectedRoomName");
                    this.RaisePropertyChanged("SelectedRoomList");
                }
            }
        }

        public bool HasRooms
        {
            get
            {
                // RoomList builds a new filtered collection on each access, so this check runs the
                // query twice. With no house selected it gets an empty collection and returns
                // false.
                if (this.RoomList != null && this.RoomList.Count > 0)
                {
                    return true;
                }
                return false;
            }
        }
    }
}
