/*
 * Holds the header tile's title text view and divider, looked up once from the inflated header
 * layout so ItemListAdapter can bind them directly.
 */
using Android.Views;
using Android.Widget;

namespace Homeboy.Droid.Helpers
{
    public class ListHeaderViewHolder : Android.Support.V7.Widget.RecyclerView.ViewHolder
    {
        public ListHeaderViewHolder(View view) : base(view)
        {
            Text1 = view.FindViewById<TextView>(Resource.Id.listHeaderText1);
            Divider = view.FindViewById<View>(Resource.Id.divider);
        }

        public TextView Text1 { get; private set; }
        public View Divider { get; private set; }

    }
}
