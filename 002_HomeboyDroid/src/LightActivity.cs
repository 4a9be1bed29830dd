/*
 * Shows one dimmable light. OnCreate inflates the light layout, wires the on and off buttons to
 * the inherited click handlers and the end of a slider drag to OnStopTrackingTouch. It binds the
 * busy flag, status text and on state from the view model, then calls GetStatus. The level flows
 * the other way, from the slider's Progress into ViewModel.OnLevel. The IsOn setter swaps the
 * light image on a change, and any exception during creation goes to analytics.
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
    /// Screen of a dimmable light: on, off, a level slider and the status.
    /// </summary>
    [Activity(Label = "LightActivity", ScreenOrientation = ScreenOrientation.Portrait)]
    public class LightActivity : DeviceActivity
    {
        private bool isOn = false;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            try
            {
                base.OnCreate(savedInstanceState);

                CreateView();
                SetBindings();
                GetStatus();

                Analytics.Instance.SendPageHit(Strings.LightDeviceScreenLabel);
            }
            catch (Exception e)
            {
                Analytics.Instance.SendException(e.ToString());
            }
        }

        void CreateView()
        {
            SetContentView(Resource.Layout.LightDeviceLayout);
            SetupToolbar();

            TurnOnButton.Click += OnTurnOnButtonClicked;
            TurnOffButton.Click += OnTurnOffButtonClicked;
            Slider.StopTrackingTouch += OnStopTrackingTouch;
        }

        void SetBindings()
        {
            Bindings.Add(this.SetBinding(() => ViewModel.IsBusy, () => IsBusy));
            Bindings.Add(this.SetBinding(() => ViewModel.Status, () => StatusLabel.Text));
            Bindings.Add(this.SetBinding(() => ViewModel.IsOn, () => IsOn));
            // OneWayToSource copies Slider.Progress into ViewModel.OnLevel only; a later change to
            // OnLevel does not move the slider through this binding.
            Bindings.Add(this.SetBinding(() => ViewModel.OnLevel, () => Slider.Progress, BindingMode.OneWayToSource));
            // The slider is seeded once here from the view model, because the binding above never
            // writes to it.
            Slider.Progress = ViewModel.OnLevel.Value;
            // Draws the first image, since a false-to-false binding update never reaches the IsOn
            // setter's redraw.
            UpdateImage();
        }

        public bool IsOn
        {
            get { return isOn; }
            set
            {
                if (isOn != value)
                {
                    isOn = value;
                    UpdateImage();
                }
            }
        }

        public void UpdateImage()
        {
            Image.SetImageResource(isOn ? Resource.Drawable.light_on : Resource.Drawable.light_off);
        }
    }
}
