/*
 * Serves as the base for the list fragments: it holds their RecyclerView, exposes the hosting
 * MainActivity's view model and turns a clicked item into navigation. A device item opens a detail
 * activity chosen by its device category and subcategory. A scene item opens SceneActivity for a
 * result. Each screen gets the item's ID in an "id" extra.
 */
using Android.OS;
using Android.Content;
using Android.Views;

using Android.Support.V4.App;
using Android.Support.V7.Widget;

using Homeboy.Shared.ViewModels;

namespace Homeboy.Droid
{
    public class ParentListFragment : Android.Support.V4.App.Fragment
    {
        /// <summary>
        /// Assigned by subclasses in OnCreateView; OnDestroyView clears its adapter when it is set.
        /// </summary>
        protected RecyclerView recyclerView;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return base.OnCreateView(inflater, container, savedInstanceState);        
        }

        protected void OnItemClick(object sender, Shared.ViewModels.IItemViewModel item)
        {
            // The as-cast gives null for non-devices, which then fall through to the scene check.
            DeviceViewModel device = item as DeviceViewModel;
            if (device != null)
            {
                string id = device.ID;
                int devCat = device.DeviceItem.DevCat;
                int subCat = device.DeviceItem.SubCat;

                // FanLinc lights get their own screen; every other light subcategory goes to
                // LightActivity.
                if (devCat == Insteon.Models.Devices.DeviceItem.DevCats.Light)
                {
                    if (subCat == Insteon.Models.Devices.DeviceItem.SubCats.FanLinc)
                    {
                        Intent intent = new Intent(this.Activity, typeof(LightFanActivity));
                        intent.PutExtra("id", id);

                        this.StartActivity(intent);
                        return;
                    }
                    else
                    {
                        Intent intent = new Intent(this.Activity, typeof(LightActivity));
                        intent.PutExtra("id", id);

                        this.StartActivity(intent);
                        return;
                    }
                }
                else if (devCat == Insteon.Models.Devices.DeviceItem.DevCats.Appliance)
                {
                    Intent intent = new Intent(this.Activity, typeof(ApplianceActivity));
                    intent.PutExtra("id", id);

                    this.StartActivity(intent);
                    return;
                }
                else if (devCat == Insteon.Models.Devices.DeviceItem.DevCats.Thermostat)
                {
                    Intent intent = new Intent(this.Activity, typeof(ThermostatActivity));
                    intent.PutExtra("id", id);

                    this.StartActivity(intent);
                    return;
                }

                // A category that is not light, appliance or thermostat is reported to analytics,
                // and no screen opens.
                Analytics.Instance.SendException("Device selected, but unable to navigate to screen for unknown device type (" + devCat + ", " + subCat + ".", false);
                return;
            }

            // An item that is neither a device nor a scene is ignored.
            SceneViewModel scene = item as SceneViewModel;
            if (scene != null)
            {
                string id = scene.ID;
                // The hosting activity starts the scene with request code 1, so the result goes to
                // that activity, not to this fragment.
                Intent intent = new Intent(this.Activity, typeof(SceneActivity));
                intent.PutExtra("id", id);

                ((Android.App.Activity)this.Activity).StartActivityForResult(intent, 1);
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            if (this.recyclerView != null)
            {
                this.recyclerView.SetAdapter(null);
            }
        }

        public MainViewModel ViewModel
        {
            get
            {
                // Requires the hosting activity to be a MainActivity; any other host, or no host,
                // makes this throw a null reference.
                return (this.Activity as MainActivity).ViewModel;
            }
        }
    }
}
