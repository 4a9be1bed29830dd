/*
 * Holds up to two named groups of item view models, scenes first and then devices, as a collection
 * of collections for sectioned lists. The constructor creates a group only from a non-null,
 * non-empty list and subscribes only to the device group's ItemChanged. OnDeviceItemChanged turns
 * that group's flat index into a section and row and raises this class's ItemChanged. SceneItems
 * and DeviceItems rebuild typed copies of the groups on every read.
 */
using System.Collections.ObjectModel;
using Homeboy.Insteon.Models.Devices;
using Homeboy.Insteon.Models.Scenes;
using Homeboy.Shared.ViewModels;

namespace Homeboy.Shared.Helpers
{
    public class ObservableCollectionGroups : ObservableCollection<NamedObservableCollection<IItemViewModel>>
    {
        private NamedObservableCollection<IItemViewModel> sceneGroup;
        private NamedObservableCollection<IItemViewModel> deviceGroup;

        private readonly string sceneGroupName = "Scenes";
        private readonly string deviceGroupName = "Devices";

        public delegate void ItemChangedEventHandler(object sender, IItemViewModel item, int section, int row);

        public event ItemChangedEventHandler ItemChanged;

        public ObservableCollection<SceneViewModel> SceneItems
        {
            get
            {
                // A new collection is built on each read, so adding to or removing from the result
                // leaves the group unchanged.
                var sceneViews = new ObservableCollection<SceneViewModel>();

                if (sceneGroup != null)
                {
                    foreach (SceneViewModel item in sceneGroup)
                    {
                        sceneViews.Add(item);
                    }
                }// if
                return sceneViews;
            }
        }

        public ObservableCollection<DeviceViewModel> DeviceItems
        {
            get
            {
                var deviceViews = new ObservableCollection<DeviceViewModel>();

                if (deviceGroup != null)
                {
                    foreach (DeviceViewModel item in deviceGroup)
                    {
                        deviceViews.Add( item );
                    };
                }// if
                return deviceViews;
            }
        }

        public ObservableCollectionGroups() : base() {}

        public ObservableCollectionGroups( ObservableCollection<SceneViewModel> sceneList, ObservableCollection<DeviceViewModel> deviceList )
        {
            if (sceneList != null && sceneList.Count != 0)
            {
                // The group copies the list's items, so later changes to sceneList are not
                // reflected here.
                sceneGroup = new NamedObservableCollection<IItemViewModel>( sceneGroupName, sceneList );
                this.Add( sceneGroup );
            }
            if (deviceList != null && deviceList.Count != 0)
            {
                deviceGroup = new NamedObservableCollection<IItemViewModel>( deviceGroupName, deviceList );
                deviceGroup.ItemChanged += OnDeviceItemChanged;
                this.Add( deviceGroup );
            }
        }

        public bool HasItems
        {
            get
            {
                if( !HasScenes && !HasDevices )
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// True only if a non-empty scene list was given at construction, because the group is
        /// assigned nowhere else.
        /// </summary>
        public bool HasScenes
        {
            get { return (sceneGroup != null); }
        }

        public bool HasDevices
        {
            get { return (deviceGroup != null); }
        }

        private void OnDeviceItemChanged( object sender, IItemViewModel item, int index )
        {
            if( ItemChanged != null )
            {
                // When scenes exist they are section 0, so devices become section 1. For example,
                // device row 2 is reported as (1, 2) with scenes and as (0, 2) without them.
                ItemChanged(this, item, HasScenes == true ? 1 : 0, index);
            }
        }
    }
}
