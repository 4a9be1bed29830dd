/*
 * Shows the main view model's favorites in a RecyclerView, using a SectionsListAdapter labelled
 * "Favorite" whose item clicks go to the inherited OnItemClick navigation. OnDestroyView detaches
 * the adapter, cleans it up and removes the click handler.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using Homeboy.Shared.ViewModels;
using Homeboy.Droid.Helpers;

namespace Homeboy.Droid
{
    public class FavoriteListFragment : ParentListFragment
    {
		private SectionsListAdapter adapter;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View view = inflater.Inflate(Resource.Layout.FavoriteListFragment, container, false);
			this.recyclerView = view.FindViewById<RecyclerView>(Resource.Id.FavoriteRecyclerView);
            this.recyclerView.SetLayoutManager(new LinearLayoutManager(this.Activity));

            DefaultItemAnimator dia = new DefaultItemAnimator();
            // Turning off change animations makes updated rows redraw in place instead of
            // cross-fading.
            dia.SupportsChangeAnimations = false;
			this.recyclerView.SetItemAnimator(dia);

			TextView emptyText = view.FindViewById<TextView>(Resource.Id.EmptyText);
			// Evaluated once, when the view is created; nothing in this class updates the empty
			// text afterwards.
			if (this.ViewModel.FavoriteList.HasItems)
			{
				emptyText.Visibility = Android.Views.ViewStates.Gone;
			}
			else
			{
				emptyText.Visibility = Android.Views.ViewStates.Visible;
			}

			this.adapter = new SectionsListAdapter("Favorite");
			this.adapter.ItemClick += this.OnItemClick;

			// Assigned directly rather than bound, unlike GroupListFragment.
			this.adapter.ComplexDataSource = this.ViewModel.FavoriteList;

			this.recyclerView.SetAdapter(this.adapter);

            return view;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            if (this.recyclerView != null)
            {
                // Removes the adapter from the list before the adapter is cleaned up.
                this.recyclerView.SetAdapter(null);
            }

			// Relies on OnCreateView having created the adapter; there is no null check here.
			this.adapter.Cleanup();
            this.adapter.ItemClick -= this.OnItemClick;
			this.adapter = null;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }
    }
}
