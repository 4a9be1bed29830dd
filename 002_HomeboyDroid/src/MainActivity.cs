/*
 * Runs the app's main Android screen. When the user is signed in, it inflates the layout and sets
 * up a toolbar, a room dropdown, a tab pager and a progress bar; otherwise it opens sign-in and
 * finishes itself. The progress bar follows the app-wide device-status updater through two events,
 * subscribed in SetupProgressBar and removed in OnDestroy. Tab and dropdown selections call
 * RefreshDeviceStatus, which either starts a new refresh or moves the devices shown on the current
 * tab forward in the running updater's queue. Menu items start a refresh, open settings or sign
 * out.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using static Android.Resource;
using Android.Widget;
using Android.Content;
using Android.Support.V7.App;
using Android.Support.Design.Widget;
using Android.Support.V7.Widget;
using Android.Views;
using Homeboy.Shared;
using Homeboy.Shared.ViewModels;
using Homeboy.Droid.Helpers;
using Android.Support.V4.View;
using Homeboy.Shared.Services;

namespace Homeboy.Droid
{
    [Activity(Label = "Homeboy", MainLauncher = true, Icon = "@mipmap/ic_homeboy_launcher", ScreenOrientation = ScreenOrientation.Portrait)]
    public class MainActivity : AppCompatActivity, TabLayout.IOnTabSelectedListener, AdapterView.IOnItemSelectedListener
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Only the signed-in branch builds the view and subscribes to updater events.
            // App.Initialize runs after the branch either way.
            if (App.IsSignedIn)
            {
                Analytics.Instance.SendPageHit(Shared.Strings.MainScreenLabel);
                CreateView();
            }
            else
            {
                NavigateToSignIn();
            }

            App.Initialize();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // These mirror the subscriptions in SetupProgressBar. Without them the app-wide
            // service would keep a reference to this destroyed activity and keep calling into it.
            App.DeviceStatusUpdateService.ProcessingStarted -= DeviceStatusUpdateService_ProcessingStarted;
            App.DeviceStatusUpdateService.ProcessingCompleted -= DeviceStatusUpdateService_ProcessingCompleted;
        }

        private void CreateView()
        {
            SetContentView(Resource.Layout.Main);

            // SetContentView must run first. Each setup step reaches its views through the
            // FindViewById properties at the bottom, which find nothing before the layout is
            // inflated.
            SetupToolbar();
            SetupGroupDropdown();
            SetupTabs();
            SetupProgressBar();
        }

        public MainViewModel ViewModel
        {
            get { return App.Locator.Main; }
        }

        private void SetupToolbar()
        {
            SetSupportActionBar(Toolbar);

            Android.Support.V7.App.ActionBar actionBar = SupportActionBar;
            actionBar.SetTitle(Resource.String.app_name);
            actionBar.SetDisplayShowTitleEnabled(true);
        }

        public void SetupGroupDropdown()
        {
            // The spinner starts hidden. OnTabSelected shows it only on tab 3 when rooms exist,
            // and its adapter lists the view model's RoomList.
            GroupSelectionSpinner.Visibility = ViewStates.Gone;
            GroupSelectionSpinner.OnItemSelectedListener = this;
            var adapter = new GroupSelectionListAdapter(this) { DataSource = ViewModel.RoomList };
            GroupSelectionSpinner.Adapter = adapter;
        }

        private void SetupTabs()
        {
            var tabAdapter = new ViewPagerAdapter(SupportFragmentManager);
            var hasFavorites = ViewModel.FavoriteList.HasItems;
            // Opens on tab 0 (favorites) when the favorites list has items; otherwise it opens tab
            // 1. For example, an empty favorites list starts the pager at index 1.
            var tabIndex = hasFavorites ? 0 : 1;

            ViewPager.Adapter = tabAdapter;
            ViewPager.SetCurrentItem(tabIndex, true);

            var tabs = FindViewById<TabLayout>(Resource.Id.tabs);
            tabs.SetupWithViewPager(ViewPager);
            // Added after SetupWithViewPager, so tab changes reach OnTabSelected, which shows or
            // hides the spinner and reprioritizes status updates.
            tabs.AddOnTabSelectedListener(this);
        }

        public void SetupProgressBar()
        {
            // Reading IsProcessing first shows the bar if an update run was already going before
            // this screen opened. The two events keep it in sync after that.
            ShowProgressBar(App.DeviceStatusUpdateService.IsProcessing);
            App.DeviceStatusUpdateService.ProcessingStarted += DeviceStatusUpdateService_ProcessingStarted;
            App.DeviceStatusUpdateService.ProcessingCompleted += DeviceStatusUpdateService_ProcessingCompleted;
        }

        private void ShowProgressBar(bool isShown)
        {
            ProgressBar.Visibility = isShown ? ViewStates.Visible : ViewStates.Gone;
        }

        private void DeviceStatusUpdateService_ProcessingStarted(object sender, EventArgs e)
        {
            ShowProgressBar(true);
        }

        private void DeviceStatusUpdateService_ProcessingCompleted(object sender, EventArgs e)
        {
            ShowProgressBar(false);
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.main_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.RefreshDeviceStatus:
                    RefreshDeviceStatus(true);
                    break;

                case Resource.Id.Settings:
                    NavigateToSettings();
                    break;

                case Resource.Id.SignOut:
                    SignOut();
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// With restart true (from the menu), a full refresh starts. With restart false, the
        /// devices on the tab are only moved forward in the queue, and nothing happens unless the
        /// updater is running. tabPosition overrides the pager's current item because selection
        /// callbacks pass the new position. Tab 0 uses favorite devices. Tab 1 restarts with null
        /// or prioritizes DeviceList. Tab 2 only restarts. Tab 3 uses the selected room's devices.
        /// Any other index does nothing. For example, selecting tab 2 while updating gives restart
        /// false and index 2, so nothing happens.
        /// </summary>
        private void RefreshDeviceStatus(bool restart, int? tabPosition = null)
        {
            bool isStatusUpdaterRunning = App.DeviceStatusUpdateService.IsProcessing;
            if (!restart && !isStatusUpdaterRunning) { return; }

            var index = tabPosition ?? ViewPager.CurrentItem;

            if (index == 0)
            {
                if (restart)
                {
                    App.RefreshAllDeviceStatuses(ViewModel.FavoriteList.DeviceItems.ToList<IUpdatableStatusItem>());
                }
                else if (isStatusUpdaterRunning)
                {
                    App.DeviceStatusUpdateService.PrioritizeQueue(ViewModel.FavoriteList.DeviceItems.ToList<IUpdatableStatusItem>());
                }
            }
            else if (index == 1)
            {
                if (restart)
                {
                    App.RefreshAllDeviceStatuses(null);
                }
                else if (isStatusUpdaterRunning)
                {
                    App.DeviceStatusUpdateService.PrioritizeQueue(ViewModel.DeviceList.ToList<IUpdatableStatusItem>());
                }
            }
            else if (index == 2)
            {
                if (restart)
                {
                    App.RefreshAllDeviceStatuses(null);
                }
            }
            else if (index == 3)
            {
                if (restart)
                {
                    App.RefreshAllDeviceStatuses(ViewModel.SelectedRoomList.DeviceItems.ToList<IUpdatableStatusItem>());
                }
                else if (isStatusUpdaterRunning)
                {
                    App.DeviceStatusUpdateService.PrioritizeQueue(ViewModel.SelectedRoomList.DeviceItems.ToList<IUpdatableStatusItem>());
                }
            }
        }

        private void NavigateToSignIn()
        {
            StartActivity(typeof(SignInActivity));
            // Finish removes this activity from the back stack, so pressing Back on the sign-in
            // screen does not return here.
            Finish();
        }

        private void NavigateToSettings()
        {
            StartActivity(typeof(SettingsActivity));
        }

        private void SignOut()
        {
            // The token and flag are cleared before navigating, so the next launch of this
            // activity takes the sign-in branch in OnCreate. Stopping the updater also halts
            // status requests made with the old session.
            App.RefreshToken = null;
            App.IsSignedIn = false;
            App.DeviceStatusUpdateService.Stop();
            NavigateToSignIn();
        }

        public void OnTabSelected(TabLayout.Tab tab)
        {
            var position = tab.Position;
            var s = tab.Text;

            // On the rooms tab the spinner takes the title's place in the toolbar. Without rooms,
            // the title stays and the spinner stays hidden.
            if (position == 3 && ViewModel.HasRooms)
            {
                SupportActionBar.SetDisplayShowTitleEnabled(false);
                GroupSelectionSpinner.Visibility = ViewStates.Visible;
            }
            else
            {
                SupportActionBar.SetDisplayShowTitleEnabled(true);
                GroupSelectionSpinner.Visibility = ViewStates.Gone;
            }

            // The tab position is passed explicitly, so the refresh follows the tab just selected
            // rather than reading ViewPager.CurrentItem.
            RefreshDeviceStatus(false, position);
        }

        public void OnTabUnselected(TabLayout.Tab tab)
        {            
        }

        public void OnTabReselected(TabLayout.Tab tab)
        {            
        }

        public void OnItemSelected(AdapterView parent, View view, int pos, long id)
        {
            // The spinner item's string form is used as the room ID. The ID is set before the
            // refresh call, which reads the view model's SelectedRoomList for tab 3.
            var roomID = parent.GetItemAtPosition(pos).ToString();
            ViewModel.SelectedRoomID = roomID;
            RefreshDeviceStatus(false, 3);
        }

        public void OnNothingSelected(AdapterView parent)
        {       
        }

        /// <summary>
        /// Each of these properties looks up its view again on every access, with no caching. They
        /// only find their views after SetContentView in CreateView.
        /// </summary>
        public Android.Support.V7.Widget.Toolbar Toolbar
        {
            get { return FindViewById<Android.Support.V7.Widget.Toolbar>(Resource.Id.ToolBar); }
        }

        public Android.Widget.Spinner GroupSelectionSpinner
        {
            get { return FindViewById<Android.Widget.Spinner>(Resource.Id.GroupSelectionSpinner); }
        }

        public Android.Support.V4.View.ViewPager ViewPager
        {
            get { return FindViewById<Android.Support.V4.View.ViewPager>(Resource.Id.viewpager); }
        }

        public ProgressBar ProgressBar
        {
            get { return FindViewById<Android.Widget.ProgressBar>(Resource.Id.ItemRequestProgressBarLayout); }
        }

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{		
			// Only request code 1 with an OK result shows a short message. Any other code or
			// result is ignored.
			if (requestCode == 1 && resultCode == Result.Ok) 
			{
				Toast ("Scene executed successfully.", true);
			}
		}

		/// <summary>
		/// Shows a Snackbar anchored to the main coordinator layout. isQuick true gives the short
		/// duration, and false gives the long one.
		/// </summary>
		protected void Toast(string message, bool isQuick)
		{
			var view = FindViewById (Resource.Id.MainCoordinatorLayout);
			Snackbar.Make (view, message, isQuick ? Snackbar.LengthShort : Snackbar.LengthLong).Show ();
		}
    }
}
