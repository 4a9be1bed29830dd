/*
 * Scene-tab counterpart of the device list: shows scenes in a vertical RecyclerView, reusing the
 * device list layout and its empty-list label. The adapter is built in OnCreateView and torn down
 * in OnDestroyView in the same order as the device tab, so a recreated view always gets a fresh
 * adapter.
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
    public class SceneListFragment : ParentListFragment
    {
        private ItemListAdapter<SceneViewModel> adapter;
        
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
            animation.SupportsChangeAnimations = false;
            recyclerView.SetItemAnimator(animation);

            var noDevicesLabel = view.FindViewById<TextView>(Resource.Id.NoDeviceListTextView);

            // Emptiness is read from ViewModel.SceneList once, when the view is created, and this
            // class never changes the label afterwards.
            if (ViewModel.SceneList.HasItems)
            {
                noDevicesLabel.Visibility = ViewStates.Gone;
            }
            else
            {
                noDevicesLabel.Visibility = ViewStates.Visible;
            }

            adapter = new ItemListAdapter<SceneViewModel>("Scene");
            adapter.ItemClick    += OnItemClick;
            // The data source comes from the host activity's view model, so the host must be a
            // MainActivity. With any other host the cast yields null and this line throws.
            adapter.DataSource   = (Activity as MainActivity).ViewModel.SceneList;
            recyclerView.SetAdapter(adapter);


            return view;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            if (recyclerView != null)
            {
                recyclerView.SetAdapter(null);
            }

            // Cleanup runs after the RecyclerView has let go of the adapter and before the click
            // handler is removed.
            adapter.Cleanup();

            adapter.ItemClick -= OnItemClick;
            adapter = null;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
