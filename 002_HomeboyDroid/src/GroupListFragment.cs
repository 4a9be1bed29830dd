/*
 * Shows the rooms of the currently selected group in the same layout as the favorites list.
 * MvvmLight bindings keep the adapter's data source equal to the view model's SelectedRoomList. A
 * second binding on SelectedRoomID exists only to refresh the empty-text visibility whenever the
 * selection changes. OnDestroyView detaches both bindings, then cleans up and releases the
 * adapter.
 */
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;

using Homeboy.Shared.ViewModels;
using GalaSoft.MvvmLight.Helpers;
using Homeboy.Droid.Helpers;
using Homeboy.Shared.Helpers;

namespace Homeboy.Droid
{
    public class GroupListFragment : ParentListFragment
    {
		private SectionsListAdapter adapter;
        private Binding listBinding;
		private Binding selectedGroupBinding;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Reuses the favorites layout and its view IDs.
            View view = inflater.Inflate(Resource.Layout.FavoriteListFragment, container, false);
			this.recyclerView = view.FindViewById<RecyclerView>(Resource.Id.FavoriteRecyclerView);
            this.recyclerView.SetLayoutManager(new LinearLayoutManager(this.Activity));

            DefaultItemAnimator dia = new DefaultItemAnimator();
            dia.SupportsChangeAnimations = false;
			this.recyclerView.SetItemAnimator(dia);

			// EmptyText is set before anything calls ResetEmptyText, which dereferences it.
			this.EmptyText = view.FindViewById<TextView>(Resource.Id.EmptyText);
			ResetEmptyText();

			this.adapter = new SectionsListAdapter("Group");
			this.adapter.ItemClick += this.OnItemClick;

			// Binds the view model's selected room list to the adapter's data source, so the list
			// follows the selection.
			this.listBinding = this.SetBinding(() => this.ViewModel.SelectedRoomList, () => this.adapter.ComplexDataSource);
			// The target is this fragment's SelectedRoomID property, whose setter refreshes the
			// empty text.
			this.selectedGroupBinding = this.SetBinding(() => this.ViewModel.SelectedRoomID, () => this.SelectedRoomID);

            this.recyclerView.SetAdapter(this.adapter);

            return view;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            if (this.recyclerView != null)
            {
                this.recyclerView.SetAdapter(null);
            }

			// Detaching stops the bindings from writing into the adapter and this fragment once
			// the view is gone.
			this.listBinding.Detach();
			this.selectedGroupBinding.Detach();

			if (this.adapter != null)
			{
				this.adapter.Cleanup();
				this.adapter.ItemClick -= this.OnItemClick;
				this.adapter = null;
			}
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
        }

		public string SelectedRoomID
		{ 
			get
			{
				// The getter's value is not used for anything; the property only serves as a
				// binding target.
				return "";
			}

			set
			{
				// The incoming value is ignored; an assignment only triggers a recheck of the
				// current room list.
				ResetEmptyText();
			}
		}

		private void ResetEmptyText()
		{
			// Hides the text when the selected room list has items and shows it when the list is
			// empty.
			if (this.ViewModel.SelectedRoomList.HasItems)
			{
				this.EmptyText.Visibility = Android.Views.ViewStates.Gone;
			}
			else
			{
				this.EmptyText.Visibility = Android.Views.ViewStates.Visible;
			}
		}

		private TextView EmptyText { get; set; }
    }
}
