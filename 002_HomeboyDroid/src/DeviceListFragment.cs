/*
 * Shows the main view model's device list as a vertical RecyclerView tab, with a label that takes
 * its place when the list has no items. OnCreateView builds a fresh ItemListAdapter bound to
 * DeviceList and routes its clicks to OnItemClick. OnDestroyView undoes that wiring, so the
 * adapter is rebuilt the next time the view is created.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Messaging;
using Android.Support.V7.Widget;
using Android.Util;
using Homeboy.Droid.Helpers;
using Homeboy.Insteon.Services;
using Homeboy.Shared;
using Homeboy.Shared.Services;
using Homeboy.Shared.ViewModels;
using FB = Android.Support.V4;

namespace Homeboy.Droid
{
    public class DeviceListFragment : ParentListFragment
    {
        private ItemListAdapter<DeviceViewModel> adapter;
        
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.SpecificDeviceListView, container, false);

            recyclerView = view.FindViewById<RecyclerView>(Resource.Id.GridRecyclerView);
            recyclerView.SetLayoutManager(new LinearLayoutManager(this.Activity));

            var animation = new DefaultItemAnimator();
            // Change animations are turned off so an item whose status updates in place is redrawn
            // without a cross-fade.
            animation.SupportsChangeAnimations = false;
            recyclerView.SetItemAnimator(animation);

            var noDevicesLabel = view.FindViewById<TextView>(Resource.Id.NoDeviceListTextView);

            // The label's visibility is chosen only here, from the list's contents at the moment
            // the view is built.
            if (ViewModel.DeviceList.HasItems)
            {
                noDevicesLabel.Visibility = ViewStates.Gone;
            }
            else
            {
                noDevicesLabel.Visibility = ViewStates.Visible;
            }

            adapter = new ItemListAdapter<DeviceViewModel>("Device");
            adapter.ItemClick    += OnItemClick;
            adapter.DataSource   = ViewModel.DeviceList;
            recyclerView.SetAdapter(adapter);

            return view;
        }
        
        public override void OnDestroyView()
        {
            base.OnDestroyView();

            if (recyclerView != null)
            {
                // Detaching first lets the RecyclerView release its item views before the adapter
                // is cleaned up.
                recyclerView.SetAdapter(null);
            }

            adapter.Cleanup();

            // Unsubscribing drops the adapter's delegate to this fragment's handler; the next
            // OnCreateView creates a new adapter.
            adapter.ItemClick -= OnItemClick;
            adapter = null;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
