/*
 * Caches a list row's image, two text views and progress bar, found once by resource id, so an
 * adapter can fill them on each bind.
 */
using System;
using Android.Views;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Content;

namespace Homeboy.Droid.Helpers
{
	public class ListItemViewHolder : RecyclerView.ViewHolder
	{
		public ListItemViewHolder(View view, Action<int> listener) : base(view)
		{
			Image = view.FindViewById<ImageView>(Resource.Id.itemImage);
			Text1 = view.FindViewById<TextView>(Resource.Id.itemText1);
			Text2 = view.FindViewById<TextView>(Resource.Id.itemText2);
			Busy = view.FindViewById<ProgressBar>(Resource.Id.itemBusy);

			// AdapterPosition is read when the tap happens, not when the holder is built, so the
			// callback gets the row's current position after the holder is reused.
			view.Click += (sender, e) => listener(base.AdapterPosition);
		}

		public ImageView Image { get; private set; }
		public TextView Text1 { get; private set; }
		public TextView Text2 { get; private set; }
		public ProgressBar Busy { get; private set; }
	}
}
