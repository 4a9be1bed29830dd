/*
 * Shows one device's detail screen and sends it commands. OnCreate reads the device ID from the
 * launching intent, gets the data service from the MvvmLight SimpleIoc default container, loads
 * the device view model and uses its name as the title. The menu's update-status item queues the
 * device with App.DeviceStatusUpdateService. The on and off buttons and the slider release call
 * the view model's async turn-on and turn-off methods. Any failure in these calls goes to
 * OnNoResponse and to Analytics instead of being rethrown. The click and seek-bar handlers are not
 * attached within this class.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.OS;
using Android.Widget;

using Homeboy.Shared.ViewModels;
using Homeboy.Shared.Services;
using Android.Views;
using Homeboy.Droid.Widget;

namespace Homeboy.Droid
{
    public class DeviceActivity : ItemActivity
    {

        /// <summary>
        /// Assigned only in OnCreate; every other member dereferences it, so each depends on
        /// OnCreate having succeeded.
        /// </summary>
        public DeviceViewModel ViewModel { get; set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            try
            {
                // Reads the same "id" extra that ParentListFragment puts on the intent; a missing
                // extra gives null, which is rejected just below.
                this.ItemID = this.Intent.GetStringExtra("id");
                if (this.ItemID == null)
                {
                    throw new ArgumentException("Device ID is null.");
                }

                // Resolved from the SimpleIoc default container, so an IDataService must be
                // registered there before this activity starts.
                this.DataService = GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<IDataService>();
                if (this.DataService == null)
                {
                    throw new ArgumentException("Data Service is null.");
                }

                // A null result means no device matched the ID.
                this.ViewModel = this.DataService.GetDevice(this.ItemID);
                if (this.ViewModel == null)
                {
                    throw new ArgumentException("Device View Model could not be found.");
                }

                this.Title = this.ViewModel.Name;
            }
            catch (Exception ex)
            {
                // Every failure above is rethrown, so a bad ID or missing service stops creation
                // rather than leaving ViewModel unset.
                throw ex;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        public void GetStatus()
        {
            try
            {
                // Queues the device with the shared update service rather than querying it here;
                // an exception while queuing is treated like an unresponsive device.
                App.DeviceStatusUpdateService.AddItem(this.ViewModel, true);
            }
            catch (Exception ex)
            {
                this.OnNoResponse();
                Analytics.Instance.SendException(ex.ToString(), false);
            }
        }

		public override bool OnCreateOptionsMenu(IMenu menu)
		{
			this.MenuInflater.Inflate(Resource.Menu.device, menu);
			return base.OnCreateOptionsMenu(menu);
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			int id = item.ItemId;
			// Only the update-status item is acted on, but every item, this one included, still
			// goes on to the base handler.
			if (id == Resource.Id.action_UpdateStatus)
			{
				this.GetStatus();
			}

			return base.OnOptionsItemSelected(item);
		}

        protected void OnStatusChanged()
        {
            // Example: OnLevel 40 gives "Turned on to 40% brightness."; 0 and 100 get their own
            // fixed messages.
            int? level = this.ViewModel.OnLevel;
            if (level == 0)
            {
                this.Toast("Turned off.", true);
            }
            else if (level == 100)
            {
                this.Toast("Turned on.", true);
            }
            else
            {
                this.Toast("Turned on to " + level + "% brightness.", true);
            }
        }

        protected TextView StatusLabel
        {
            get
            {
                // Looked up on every access with no caching, so it returns null until a content
                // view containing this ID is set.
                return this.FindViewById<TextView>(Resource.Id.StatusText);
            }
        }

        protected Button TurnOffButton
        {
            get
            {
                return this.FindViewById<Button>(Resource.Id.TurnOffButton);
            }
        }

        protected Button TurnOnButton
        {
            get
            {
                return this.FindViewById<Button>(Resource.Id.TurnOnButton);
            }
        }

        public CustomSeekBar Slider
        {
            get
            {
                return this.FindViewById<CustomSeekBar>(Resource.Id.Slider);
            }
        }

        protected void OnTurnOffButtonClicked(object source, EventArgs args)
        {
            // The task is not awaited; TurnOff catches and reports its own exceptions.
            Task t = this.TurnOff();
        }

        protected void OnTurnOnButtonClicked(object source, EventArgs args)
        {
            // Full brightness, through the same path the slider uses.
            Task t = this.TurnOn(100);
        }

        protected void OnStopTrackingTouch(object sender, SeekBar.StopTrackingTouchEventArgs args)
        {
            // The slider's progress is used directly as the on level; releasing it at 60 calls
            // TurnOn(60).
            int value = args.SeekBar.Progress;
            Task t = this.TurnOn(value);
        }

        protected async Task TurnOn(int onLevel)
        {
            try
            {
                // Exceptions are reported and not rethrown, so callers that discard the task see
                // no failure.
                await this.ViewModel.TurnOnAsync(onLevel);
            }
            catch (Exception ex)
            {
                this.OnNoResponse();
                Analytics.Instance.SendException(ex.ToString(), false);
            }
        }

        protected async Task TurnOff()
        {
            try
            {
                await this.ViewModel.TurnOffAsync();
            }
            catch (Exception ex)
            {
                this.OnNoResponse();
                Analytics.Instance.SendException(ex.ToString(), false);
            }
        }
    }
}
