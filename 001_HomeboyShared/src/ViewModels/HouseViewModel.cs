using Homeboy.Insteon;
using Homeboy.Insteon.Models.Houses;
using GalaSoft.MvvmLight;
using Homeboy.Shared.Services;
using GalaSoft.MvvmLight.Ioc;

namespace Homeboy.Shared.ViewModels
{
    /// <summary>
    /// Wrapper class for the HouseItem model class.
    /// </summary>
    public class HouseViewModel : ViewModelBase
    {
        /// <summary>
        /// Stores an instance of House.
        /// </summary>
        private HouseItem _house;

        /// <summary>
        /// Store whether the house is executing an action.
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// Initializes a new House.
        /// </summary>
        public HouseViewModel()
        {
            // NOP
        }

        /// <summary>
        /// Initializes a new House to the specified item.
        /// </summary>
        public HouseViewModel(HouseItem house)
        {
            // The parameterless constructor leaves _house null, so ID, Name and HouseItem need
            // this constructor.
            _house = house;
        }

        /// <summary>
        /// Gets the House.
        /// </summary>
        public HouseItem HouseItem
        {
            get
            {
                return _house;
            }
        }

        /// <summary>
        /// Gets the ID property.
        /// </summary>
        public string ID
        {
            get
            {
                return _house.HouseID.ToString();
            }
        }

        /// <summary>
        /// Sets and gets the Name property.
        /// </summary>
        public string Name
        {
            get
            {
                return _house.HouseName;
            }

            set
            {
                if (_house.HouseName != value)
                {
                    _house.HouseName = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Sets and gets the IsBusy property.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }

            private set
            {
                if (_isBusy != value)
                {
                    // The notification is raised only on a real change, so setting the same value
                    // twice raises one event.
                    _isBusy = value;
                    RaisePropertyChanged("IsBusy");
                }
            }
        }
    }
}
