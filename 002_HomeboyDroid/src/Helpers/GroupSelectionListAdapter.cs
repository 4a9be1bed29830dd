/*
 * Supplies room view models to a spinner. Count, GetView and GetDropDownView all read the same
 * groupItems collection, so swapping it through DataSource or emptying it with Clear changes what
 * the spinner sees. Neither of those calls NotifyDataSetChanged. Both view methods put the room's
 * Name into the text1 view; they differ only in which layout they inflate. GetItem returns the
 * room's ID rather than the model.
 */
using System;
using Android.Views;
using Android.Graphics;
using Android.Widget;
using Android.App;
using System.Collections.ObjectModel;
using Homeboy.Shared.ViewModels;
using Homeboy.Droid.Helpers;

namespace Homeboy.Droid.Helpers
{
    public class GroupSelectionListAdapter : BaseAdapter, ISpinnerAdapter
    {
        readonly Activity context;
        ObservableCollection<RoomViewModel> groupItems = new ObservableCollection<RoomViewModel>();

        public GroupSelectionListAdapter(Activity context) : base()
        {
            this.context = context;
        }

        public ObservableCollection<RoomViewModel> DataSource
        {
            get { return groupItems; }
            set
            {
                // Replaces the reference outright, so later Clear calls empty the caller's
                // collection.
                groupItems = value;
            }
        }

        public override int Count
        {
            get
            {
                return groupItems.Count;
            }
        }
        public override Java.Lang.Object GetItem(int position)
        {
            // Returns the ID, not the view model, so selection handlers get an identifier they
            // must look up.
            return groupItems[position].ID;
        }
        public override long GetItemId(int position)
        {
            return position;
        }
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = groupItems[position];
            var inflater = LayoutInflater.From(context);
            // A recycled convertView is reused as is, and only its text is rewritten.
            var view = convertView ?? inflater.Inflate(Resource.Layout.ListItemSpinner, parent, false);

            var textview = view.FindViewById<TextView>(Android.Resource.Id.Text1);
            // The null check lets a layout without a text1 view render without throwing.
            if (textview != null)
            {
                textview.Text = item.Name;
            }

            return view;
        }
        public override View GetDropDownView(int position, View convertView, ViewGroup parent)
        {
            var item = groupItems[position];
            var inflater = LayoutInflater.From(context);
            var view = convertView ?? inflater.Inflate(Resource.Layout.ListItemSpinnerDropdown, parent, false);

            var textview = view.FindViewById<TextView>(Android.Resource.Id.Text1);
            if (textview != null)
            {
                textview.Text = item.Name;
            }

            return view;
        }
        public void Clear()
        {
            groupItems.Clear();
        }
    }
}
