/*
 * Flattens a grouped collection into one list for the base adapter: a "Scenes" header followed by
 * its scenes, then a "Devices" header followed by its devices. Each group is included only when
 * its flag reports items.
 */
using Homeboy.Shared.Helpers;
using Homeboy.Shared.ViewModels;
using static Homeboy.Droid.Helpers.ItemListAdapter<Homeboy.Shared.ViewModels.IItemViewModel>;

namespace Homeboy.Droid.Helpers
{
    public class SectionsListAdapter : ItemListAdapter<IItemViewModel>
    {
        public SectionsListAdapter(string listFragmentName) : base(listFragmentName)
        {

        }

        ObservableCollectionGroups dataSource;
        public ObservableCollectionGroups ComplexDataSource
        {
            set
            {
                // Assigning rebuilds the flat list and hands it to the base DataSource, which
                // refreshes the whole list.
                this.dataSource = value;
                FullyObservableCollection < IItemViewModel > observableCollection= new FullyObservableCollection<IItemViewModel>();
                var hasScenes = dataSource.HasScenes;
                if (hasScenes)
                {
                    observableCollection.Add(new ListHeader("Scenes", false));
                    foreach (var item in dataSource.SceneItems)
                    {
                        observableCollection.Add(item);
                    }
                }
                
                if (value.HasDevices)
                {
                    // The devices header shows a divider only when a scenes section sits above it.
                    observableCollection.Add(new ListHeader("Devices", hasScenes));
                    foreach (var item in dataSource.DeviceItems)
                    {
                        observableCollection.Add(item);
                    }
                }
                
                base.DataSource = observableCollection;
            }
            get { return dataSource; }
        }
    }
}
