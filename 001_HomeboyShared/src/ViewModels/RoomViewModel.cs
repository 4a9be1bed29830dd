/*
 * Wraps a RoomItem for data binding, exposing its room and house ids as strings, its name and a
 * busy flag. Name reads and writes the wrapped model directly, so a rename changes the shared
 * RoomItem. Both settable properties raise change notification only when the new value differs.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Homeboy.Insteon.Services;
using Homeboy.Shared.Services;
using System.Runtime.CompilerServices;
using Homeboy.Insteon.Models.Rooms;

namespace Homeboy.Shared.ViewModels
{
    public class RoomViewModel : ViewModelBase
    {
        private RoomItem _room;
        private bool _isBusy = false;

        /// <summary>
        /// Leaves the room unset, so ID, Name and HouseID can only be read after the RoomItem
        /// constructor has been used instead.
        /// </summary>
        public RoomViewModel() : base()
        { }

        public RoomViewModel(RoomItem room) : base()
        {
            _room = room;
        }

        public RoomItem RoomItem { get { return _room; } }
		public string ID { get { return _room.RoomID.ToString(); } }

        public string Name
        {
            get { return _room.RoomName; }
            set
            {
                if (_room.RoomName != value)
                {
                    _room.RoomName = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

		public string HouseID { get { return _room.HouseID.ToString(); } }

        public bool IsBusy
        {
            get { return _isBusy; }
            private set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    RaisePropertyChanged("IsBusy");
                }
            }
        }
    }
}
