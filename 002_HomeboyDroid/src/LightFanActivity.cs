/*
 * Displays and controls a combined light and fan device. It inflates the layout, wires the on,
 * off, slider and fan buttons, binds view-model properties to the view and requests the device
 * status. All four fan toggles share one handler that maps the sender to a speed and sends it
 * asynchronously. View-model changes flow back through IsOn and MyFanSpeed, which redraw the
 * device picture and check the matching fan toggle. Setup failures and failed fan commands are
 * reported to Analytics, and failed commands also show a "No response." snackbar.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using GalaSoft.MvvmLight.Helpers;
using Homeboy.Insteon.Models.Devices;
using Homeboy.Shared;
using Homeboy.Shared.ViewModels;
using Homeboy.Droid.Widget;
using DeviceItem = Homeboy.Insteon.Models.Devices.DeviceItem;
using ToggleButton = Android.Support.V7.Widget.ToggleButton;

namespace Homeboy.Droid
{
    [Activity(Label = "LightFanActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class LightFanActivity : DeviceActivity
    {
        private bool isOn = false;
        private DeviceItem.FanSpeed fanSpeed;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Order matters here: CreateView sets the layout and wires events before SetBindings
            // reads StatusLabel and Slider from it. Any exception is only sent to Analytics, and
            // the activity is not closed.
            try
            {
                base.OnCreate(savedInstanceState);

                CreateView();
                SetBindings();
                GetStatus();

                Analytics.Instance.SendPageHit(Strings.LightFanDeviceScreenLabel);
            }
            catch(Exception e)
            {
                Analytics.Instance.SendException(e.ToString());
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
        }

        void CreateView()
        {
            SetContentView(Resource.Layout.LightFanDeviceLayout);
            SetupToolbar();

            TurnOnButton.Click += OnTurnOnButtonClicked;
            TurnOffButton.Click += OnTurnOffButtonClicked;
            Slider.StopTrackingTouch += OnStopTrackingTouch;

            FanButtonOff.Click += FanButton_Click;
            FanButtonLow.Click += FanButton_Click;
            FanButtonMedium.Click += FanButton_Click;
            FanButtonHigh.Click += FanButton_Click;
        }

        void FanButton_Click(object sender, EventArgs e)
        {
            // The sender is compared by reference with fresh FindViewById lookups, and a sender
            // that matches none of the four sends nothing. The returned task is discarded because
            // SetFanSpeed catches its own failures.
            if (sender == FanButtonOff)
            {
                var t = SetFanSpeed(DeviceItem.FanSpeed.Off);
            }
            else if (sender == FanButtonLow)
            {
                var t = SetFanSpeed(DeviceItem.FanSpeed.Low);
            }
            else if (sender == FanButtonMedium)
            {
                var t = SetFanSpeed(DeviceItem.FanSpeed.Medium);
            }
            else if (sender == FanButtonHigh)
            {
                var t = SetFanSpeed(DeviceItem.FanSpeed.High);
            }
        }

        void SetBindings()
        {
            // These bindings flow from the view model to the view, and the base class's OnDestroy
            // detaches them.
            Bindings.Add(this.SetBinding(() => ViewModel.IsBusy, () => IsBusy));
            Bindings.Add(this.SetBinding(() => ViewModel.Status, () => StatusLabel.Text));
            Bindings.Add(this.SetBinding(() => ViewModel.IsOn, () => IsOn));
            // With OneWayToSource, moving the slider writes ViewModel.OnLevel, but view-model
            // changes never move the slider. That is why the next line sets the slider's starting
            // position once.
            Bindings.Add(this.SetBinding(() => ViewModel.OnLevel, () => Slider.Progress, BindingMode.OneWayToSource));
            Bindings.Add(this.SetBinding(() => ViewModel.FanSpeed, () => MyFanSpeed));
            Slider.Progress = ViewModel.OnLevel.Value;
        }

        public bool IsOn
        {
            get { return isOn; }
            set
            {
                // The image is redrawn only when the value changes, so repeated equal values from
                // the binding do no extra work.
                if (isOn != value)
                {
                    isOn = value;
                    UpdateImage();
                }
            }
        }

        public DeviceItem.FanSpeed MyFanSpeed
        {
            get { return fanSpeed; }
            set
            {
                // Besides redrawing the image, the setter checks the matching fan toggle. Because
                // fanSpeed starts at the enum's default value, a first speed equal to that default
                // changes neither the image nor the buttons.
                if (fanSpeed != value)
                {
                    fanSpeed = value;
                    UpdateImage();

                    if (fanSpeed == DeviceItem.FanSpeed.Off)
                        FanButtonOff.Checked = true;
                    else if (fanSpeed == DeviceItem.FanSpeed.Low)
                        FanButtonLow.Checked = true;
                    else if (fanSpeed == DeviceItem.FanSpeed.Medium)
                        FanButtonMedium.Checked = true;
                    else if (fanSpeed == DeviceItem.FanSpeed.High)
                        FanButtonHigh.Checked = true;
                }
            }
        }

        public void UpdateImage()
        {
            // There are four cases. Any fan speed other than Off shows a fan picture, Off shows a
            // light picture, and isOn picks the on or off variant. For example, isOn true with Low
            // gives fan_on, and isOn false with Off gives light_off.
            if (isOn)
            {
                if (!fanSpeed.Equals(DeviceItem.FanSpeed.Off))
                    Image.SetImageResource(Resource.Drawable.fan_on);
                else
                    Image.SetImageResource(Resource.Drawable.light_on);
            }
            else
            {
                if (!fanSpeed.Equals(DeviceItem.FanSpeed.Off))
                    Image.SetImageResource(Resource.Drawable.fan_off);
                else
                    Image.SetImageResource(Resource.Drawable.light_off);
            }
        }

        public ToggleButton FanButtonOff
        {
            get { return FindViewById<ToggleButton>(Resource.Id.toggleButton_FanButtonOff); }
        }

        public ToggleButton FanButtonLow
        {
            get { return FindViewById<ToggleButton>(Resource.Id.toggleButton_FanButtonLow); }
        }

        public ToggleButton FanButtonMedium
        {
            get { return FindViewById<ToggleButton>(Resource.Id.toggleButton_FanButtonMedium); }
        }

        public ToggleButton FanButtonHigh
        {
            get { return FindViewById<ToggleButton>(Resource.Id.toggleButton_FanButtonHigh); }
        }

        public ToggleGroup FanButtonGroup
        {
            get { return FindViewById<ToggleGroup>(Resource.Id.toggleGroup_FanButtons); }
        }

        /// <summary>
        /// The parameter shadows the fanSpeed field, which changes only when the view model's
        /// FanSpeed comes back through the binding. On failure the user sees a short "No response."
        /// snackbar and the exception goes to Analytics.
        /// </summary>
        protected async Task SetFanSpeed(DeviceItem.FanSpeed fanSpeed)
        {
            try
            {
                await ViewModel.SetFanSpeedAsync(fanSpeed);
            }
            catch (Exception e)
            {
                OnNoResponse();
                Analytics.Instance.SendException(e.ToString());
            }
        }

        private void OnFanStatusChanged()
        {
            Toast("Fan set to " + fanSpeed.ToString().ToLower() + ".", true);
        }
    }
}
