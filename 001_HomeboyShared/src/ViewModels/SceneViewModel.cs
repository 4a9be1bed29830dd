using Homeboy.Insteon.Models.Scenes;
using Homeboy.Insteon.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Homeboy.Insteon.Models.Devices;
using System;
using System.Threading.Tasks;

namespace Homeboy.Shared.ViewModels
{
    /// <summary>
    /// Wrapper class for the SceneItem model class.
    /// </summary>
    public class SceneViewModel : ViewModelBase, IItemViewModel
    {
        /// <summary>
        /// Stores an instance of Scene.
        /// </summary>
        private readonly SceneItem _scene;

        /// <summary>
        /// Store whether the scene is executing an action.
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// Gets the Scene service.
        /// </summary>
        private ISceneService SceneService { get { return SimpleIoc.Default.GetInstance<ISceneService>(); } }

        /// <summary>
        /// Initializes a new Scene.
        /// </summary>
        public SceneViewModel()
        {
            // NOP
        }

        /// <summary>
        /// Initializes a new Scene to the specified item.
        /// </summary>
        public SceneViewModel(SceneItem scene)
        {
            // The parameterless constructor leaves _scene null, so every member that reads the
            // scene needs this constructor.
            _scene = scene;
        }

        /// <summary>
        /// Gets the Scene.
        /// </summary>
        public SceneItem SceneItem
        {
            get
            {
                return _scene;
            }
        }

        ///<summary>
        /// Gets the ID property.
        /// </summary>
        public string ID
        {
            get
            {
                return _scene.SceneID.ToString();
            }
        }

        /// <summary>
        /// Sets and gets the Name property.
        /// </summary>
        public string Name
        { 
            get
            {
                return _scene.SceneName;
            }

            set
            {
                if (_scene.SceneName != value)
                {
                    _scene.SceneName = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets the HouseID property.
        /// </summary>
        public string HouseID
        {
            get
            {
                // The house ID is turned into text so it can be compared with the selected house
                // ID.
                return _scene.HouseID.ToString();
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
                    _isBusy = value;
                    RaisePropertyChanged("IsBusy");
                }
            }
        }

        /// <summary>
        /// Sets and gets the IsFavorite property.
        /// </summary>
        public bool IsFavorite
        {
            get
            {
                return _scene.Favorite;
            }

            set
            {
                if (_scene.Favorite != value)
                {
                    _scene.Favorite = value;
                    RaisePropertyChanged("IsFavorite");
                }
            }
        }
        /// <summary>
        /// Turns the scene on.
        /// </summary>
        public async Task TurnOnAsync()
        {
            try
            {
                // The busy flag is set before the call and cleared in finally, so it is cleared
                // even when the call throws.
                IsBusy = true;
                // Running a scene changes no local state here. Devices in the scene keep showing
                // their old status until they are read again.
                await SceneService.TurnSceneOnAsync(_scene.SceneID);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Turns the scene off.
        /// </summary>
        public async Task TurnOffAsync()
        {
            try
            {
                IsBusy = true;
                // Turning a scene off likewise leaves each device's shown status unchanged.
                await SceneService.TurnSceneOffAsync(_scene.SceneID);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
