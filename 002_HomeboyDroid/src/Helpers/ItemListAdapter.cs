/*
 * Binds a FullyObservableCollection of scene, device and header view models to a RecyclerView as
 * tiles. GetItemViewType sorts each position into header (0) or item (1), and OnCreateViewHolder
 * inflates the matching layout. OnBindViewHolder fills the holder from the model's concrete type,
 * and GetImageResource picks the icon. Setting DataSource subscribes to ItemChanged, so a change
 * to one model redraws only its row. Cleanup and OnDetachedFromRecyclerView remove that
 * subscription. Item rows report taps back through OnClick to ItemClick.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Homeboy.Insteon;
using Homeboy.Insteon.Models.Devices;
using Homeboy.Shared.Helpers;
using Homeboy.Shared.ViewModels;
using System;
using System.ComponentModel;

namespace Homeboy.Droid.Helpers
{
    public class ItemListAdapter<T> : Android.Support.V7.Widget.RecyclerView.Adapter where T : INotifyPropertyChanged
    {
        private string id;
        private string listFragmentName;
        /// <summary>
        /// Left at its default of 0, so header rows use view type 0 and every other row uses 1.
        /// </summary>
        private int viewTypeHeader;
        private int viewTypeItem = 1;
        public ItemListAdapter(string listFragmentName)
        {
            Random rand = new Random();
            // The identifier is a random six-digit number between 100000 and 999999.
            id = rand.Next(100000, 999999).ToString();
            this.listFragmentName = listFragmentName;
        }

        public event EventHandler<IItemViewModel> ItemClick;

        FullyObservableCollection<T> dataSource;



        /// <summary>
        /// Redraws only the row at the reported index rather than the whole list.
        /// </summary>
        private void DataSource_ItemChanged(object sender, T item, int index)
        {
            var vm = item as IItemViewModel;
            NotifyItemChanged(index);
        }

        /// <summary>
        /// Unsubscribes before dropping the reference, so later item changes no longer reach this
        /// adapter.
        /// </summary>
        public void Cleanup()
        {
            if (dataSource != null)
            {
                dataSource.ItemChanged -= DataSource_ItemChanged;
            }
            dataSource = null;
        }

        public FullyObservableCollection<T> DataSource
        {
            get { return dataSource; }
            // Removing the handler before adding it keeps one subscription when the same
            // collection is assigned twice. A null value still triggers a full refresh.
            set {
                this.dataSource = value;
                if (this.dataSource != null)
                {
                    this.dataSource.ItemChanged -= DataSource_ItemChanged;
                    this.dataSource.ItemChanged += DataSource_ItemChanged;
                }
                NotifyDataSetChanged();
            }
        }

        /// <summary>
        /// Unsubscribes but keeps the collection, so the data stays available if the adapter is
        /// attached again.
        /// </summary>
        public override void OnDetachedFromRecyclerView(Android.Support.V7.Widget.RecyclerView recyclerView)
        {
            base.OnDetachedFromRecyclerView(recyclerView);
            if(dataSource != null)
            {
                dataSource.ItemChanged -= DataSource_ItemChanged;
            }
        }

        /// <summary>
        /// Reads DataSource directly, so it requires DataSource to have been set.
        /// </summary>
        public override int ItemCount
        {
            get
            {
                return DataSource.Count;
            }
        }

        void OnClick(int position)
        {
            // The as cast yields null for models that are not IItemViewModel, and handlers then
            // receive null.
            var itemModel = DataSource[position] as IItemViewModel;
            ItemClick?.Invoke(this, itemModel);
        }

        public override Android.Support.V7.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            // Header rows get a holder without a click callback, so only item tiles report taps.
            if (viewType == viewTypeHeader)
            {
                View viewHeader = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ListHeaderTile, parent, false);
                var listViewHeader = new ListHeaderViewHolder(viewHeader);
                return listViewHeader;
            }
            else
            {
                var view = LayoutInflater.From(parent.Context).Inflate(Resource.Layout.ListItemTile, parent, false);
                var listView = new ListItemViewHolder(view, OnClick);
                return listView;
            }
        }

        /// <summary>
        /// Each branch casts the holder to the type that OnCreateViewHolder built for that row's
        /// view type.
        /// </summary>
        public override void OnBindViewHolder(Android.Support.V7.Widget.RecyclerView.ViewHolder holder, int position)
        {
            var itemVM = DataSource[position];
            if(itemVM is SceneViewModel)
            {
                var listViewHolder = holder as ListItemViewHolder;
                var itemModel = itemVM as SceneViewModel;
                listViewHolder.Image.SetImageResource(GetImageResource(DataSource[position]));
                listViewHolder.Text1.Text = itemModel.Name;
                // Scenes show no status, so the second line is cleared to wipe text left over from
                // a recycled row, and a busy spinner left over from a device row is hidden.
                listViewHolder.Text2.Text = "";
                listViewHolder.Text2.Visibility = ViewStates.Visible;
                listViewHolder.Busy.Visibility = ViewStates.Gone;

            }
            else if(itemVM is DeviceViewModel)
            {
                var listViewHolder = holder as ListItemViewHolder;
                var itemModel = itemVM as DeviceViewModel;
                var busy = itemModel.IsBusy;
                listViewHolder.Image.SetImageResource(GetImageResource(DataSource[position]));
                listViewHolder.Text1.Text = itemModel.Name;
                listViewHolder.Text2.Text = itemModel.Status;
                // A fan counts as on when its speed is anything but Off or Unknown. For example, a
                // FanLinc with IsOn false and speed High still gets the darker status colour.
                var isOn = itemModel.IsOn || (itemModel.FanSpeed != DeviceItem.FanSpeed.Off && itemModel.FanSpeed != DeviceItem.FanSpeed.Unknown);
                if (isOn)
                {
                    listViewHolder.Text2.SetTextColor(Color.DarkGray);
                }
                else
                {
                    listViewHolder.Text2.SetTextColor(Color.Gray);
                }
                // The busy spinner takes the status line's place, so exactly one of the two is
                // visible.
                listViewHolder.Text2.Visibility = busy ? ViewStates.Gone : ViewStates.Visible;
                listViewHolder.Busy.Visibility = busy ? ViewStates.Visible : ViewStates.Gone;
            }
            else if(itemVM is ListHeader)
            {
                var listViewHolder = holder as ListHeaderViewHolder;
                var itemModel = itemVM as ListHeader;
                listViewHolder.Text1.Text = itemModel.Text;
                // The divider shows only when the header asks for it. SectionsListAdapter asks for
                // it only on the second section.
                listViewHolder.Divider.Visibility = itemModel.ShowDivider ? ViewStates.Visible : ViewStates.Gone;
            }
        }

        public override int GetItemViewType(int position)
        {
            var item = DataSource[position];
            if(item is ListHeader)
            {
                return viewTypeHeader;
            }
            return viewTypeItem;
        }

        /// <summary>
        /// The icon is chosen from the device's category, subcategory and raw Status rather than
        /// from the view model's IsOn. For example, a Light/FanLinc that is on with speed Off maps
        /// to fan_on1, and one with speed Medium maps to fan_on2. Unknown categories and
        /// non-device, non-scene items fall back to light_off.
        /// </summary>
        public int GetImageResource(object item)
        {
            if (item is DeviceViewModel)
            {
                DeviceViewModel itemModel = (DeviceViewModel)item;

                var devCat = itemModel.DeviceItem.DevCat;
                var subCat = itemModel.DeviceItem.SubCat;
                var isOn = itemModel.DeviceItem.Status.IsOn;

                if (devCat == DeviceItem.DevCats.Light)
                {
                    if (subCat == DeviceItem.SubCats.FanLinc)
                    {
                        var fanSpeed = itemModel.DeviceItem.Status.FanSpeed;
                        if (isOn)
                        {
                            if (fanSpeed.Equals(DeviceItem.FanSpeed.Off) || fanSpeed.Equals(DeviceItem.FanSpeed.Unknown))
                                return Resource.Drawable.fan_on1;
                            else
                                return Resource.Drawable.fan_on2;
                        }
                        else
                        {
                            if (fanSpeed.Equals(DeviceItem.FanSpeed.Off) || fanSpeed.Equals(DeviceItem.FanSpeed.Unknown))
                                return Resource.Drawable.fan_off1;
                            else
                                return Resource.Drawable.fan_off2;
                        }
                    }
                    else
                    {
                        if (isOn)
                            return Resource.Drawable.light_on;
                        else
                            return Resource.Drawable.light_off;
                    }

                }
                else if (devCat == DeviceItem.DevCats.Appliance)
                {
                    if (isOn)
                        return Resource.Drawable.switch_on;
                    else
                        return Resource.Drawable.switch_off;
                }
                else if (devCat == DeviceItem.DevCats.Thermostat)
                {
                    // Any thermostat mode other than Cool, Heat or Program gets the off icon.
                    var mode = itemModel.DeviceItem.Status.ThermostatMode;
                    if (mode.Equals(DeviceItem.ThermostatMode.Cool))
                        return Resource.Drawable.thermo_cool;
                    else if (mode.Equals(DeviceItem.ThermostatMode.Heat))
                        return Resource.Drawable.thermo_heat;
                    else if (mode.Equals(DeviceItem.ThermostatMode.Program))
                        return Resource.Drawable.thermo_program;
                    else
                        return Resource.Drawable.thermo_off;
                }
                else
                {
                    return Resource.Drawable.light_off;
                }
            }
            else if (item is SceneViewModel)
            {
                return Resource.Drawable.scenes;
            }
            else
                return Resource.Drawable.light_off;
        }

        /// <summary>
        /// A header row that sits in the same collection as scenes and devices. Its Name and Text
        /// share one field, so renaming it changes the displayed header text.
        /// </summary>
        public class ListHeader : GalaSoft.MvvmLight.ViewModelBase, IItemViewModel
        {
            private string text;
            private bool showDivider;
            public ListHeader(string text, bool showDivider)
            {
                this.text = text;
                this.showDivider = showDivider;
            }

            public string ID { get { return ""; } }
            public string Name
            {
                get
                {
                    return text;
                }
                set
                {
                    text = value;
                }
            }

            public string Text
            {
                get { return text; }
            }

            public bool ShowDivider
            {
                get { return showDivider; }
            }
        }
    }
}
