/*
 * Exposes the current house's name from the injected data service for binding.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Homeboy.Insteon.Services;
using Homeboy.Shared.Services;

namespace Homeboy.Shared.ViewModels
{
    public class SettingsViewModel : ViewModelBase
    {
        private IDataService _dataService;

        public SettingsViewModel(IDataService dataService)
        {
            _dataService = dataService;
        }

		public string HouseName {
			// The object cast makes this a plain reference check; with no house the name is an
			// empty string.
			get { return (object)_dataService.GetHouse() != null ? _dataService.GetHouse().Name : ""; }
		}
	}
}
