using Homeboy.Insteon.Services;
using GalaSoft.MvvmLight.Ioc;
using Homeboy.Shared.Services;

namespace Homeboy.Shared.ViewModels
{
    /// <summary>
    /// This class contains references to all the view models in the
    /// application and provide an entry point for the bindings.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// Initializes a new instance of the ViewModelLocator class.
        /// </summary>
        public ViewModelLocator()
        {

            // Both view models are registered with the shared container, so Main and Settings hand
            // back one shared instance of each.
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<SettingsViewModel>();
        }

        public MainViewModel Main
        {
            get
            {
                return SimpleIoc.Default.GetInstance<MainViewModel>();
            }
        }

        public SettingsViewModel Settings
        {
            get
            {
                return SimpleIoc.Default.GetInstance<SettingsViewModel>();
            }
        }


        public static void Cleanup()
        {
            // Unregistering drops those instances and registering again keeps the types, so the
            // next read after Cleanup creates new ones.
            SimpleIoc.Default.Unregister<MainViewModel>();
            SimpleIoc.Default.Unregister<SettingsViewModel>();
            SimpleIoc.Default.Register<MainViewModel>();
            SimpleIoc.Default.Register<SettingsViewModel>();
        }
    }
}
