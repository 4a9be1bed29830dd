/*
 * Shows one on/off appliance. OnCreate inflates the layout and wires the on and off buttons to the
 * inherited click handlers. It then binds the view model's busy flag, status text and on state
 * into this activity, and calls GetStatus last. The IsOn setter swaps the switch image, so the
 * picture follows the bound state. Any exception during creation goes to analytics and is not
 * rethrown.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using GalaSoft.MvvmLight.Helpers;
using Homeboy.Shared;

namespace Homeboy.Droid
{
    /// <summary>
    /// Screen of an on/off appliance: on, off and the status.
    /// </summary>
    [Activity(Label = "ApplianceActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ApplianceActivity : DeviceActivity
    {
        private bool isOn = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);

                // The layout has to be inflated before SetBindings, because the bindings write
                // into StatusLabel.
                CreateView();
                SetBindings();
                GetStatus();

                Analytics.Instance.SendPageHit(Strings.ApplianceDeviceScreenLabel);
            }
            catch (Exception e)
            {
                Analytics.Instance.SendException(e.ToString());
            }
        }

        void CreateView()
        {
            SetContentView(Resource.Layout.ApplianceDeviceLayout);
            SetupToolbar();

            TurnOnButton.Click += OnTurnOnButtonClicked;
            TurnOffButton.Click += OnTurnOffButtonClicked;
        }

        void SetBindings()
        {
            Bindings.Add(this.SetBinding(() => ViewModel.IsBusy, () => IsBusy));
            Bindings.Add(this.SetBinding(() => ViewModel.Status, () => StatusLabel.Text));
            Bindings.Add(this.SetBinding(() => ViewModel.IsOn, () => IsOn));
            // The binding only reaches the image through the IsOn setter, and that setter redraws
            // only on a change; with both values false no redraw happens, so the image is drawn
            // here once.
            UpdateImage();
        }

        public bool IsOn
        {
            get { return isOn; }
            set
            {
                // Redraw only on a real change.
                if (isOn != value)
                {
                    isOn = value;
                    UpdateImage();
                }
            }
        }

        public void UpdateImage()
        {
            Image.SetImageResource(isOn ? Resource.Drawable.switch_on : Resource.Drawable.switch_off);
        }
    }
}
