/*
 * Runs a thermostat device screen by inflating the layout, wiring button clicks, binding
 * view-model properties to activity properties, then requesting status. Values flow from the view
 * model into property setters that update set point text, checked buttons, the mode image and the
 * visibility of the temperature controls. Taps flow the other way into the view model's async
 * commands. Failures are reported through OnNoResponse and analytics rather than escaping the
 * async void handlers. Handlers attached in CreateView are detached in OnDestroy.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using GalaSoft.MvvmLight.Helpers;
using Homeboy.Shared.ViewModels;
using Homeboy.Insteon.Models.Devices;
using System.Threading.Tasks;
using static GalaSoft.MvvmLight.Helpers.Binding;
using ToggleButton = Android.Support.V7.Widget.ToggleButton;

namespace Homeboy.Droid
{
	[Activity(Label = "ThermostatActivity", ScreenOrientation = ScreenOrientation.Portrait)]
	public class ThermostatActivity : DeviceActivity
	{
		float thermostatCoolSetPoint;
		float thermostatHeatSetPoint;
		DeviceItem.ThermostatUnit thermostatUnit;
		DeviceItem.ThermostatMode thermostatMode;
		DeviceItem.ThermostatFanMode thermostatFanMode;

		protected override void OnCreate(Bundle savedInstanceState)
		{
			// Any exception during setup is sent to analytics and not rethrown, so a failure
			// partway through stops the remaining steps without closing the activity.
			try
			{
				base.OnCreate(savedInstanceState);

				// The layout must be set before SetBindings, because the bound setters look up
				// views in it when a binding pushes a value.
				CreateView();

				SetBindings();

				GetStatus();

				Analytics.Instance.SendPageHit(Shared.Strings.ThermostatDeviceScreenLabel);
			}
			catch (Exception ex)
			{
				Analytics.Instance.SendException(ex.ToString(), false);
			}
		}

		void CreateView()
		{
			SetContentView(Resource.Layout.DeviceThermostatCTR12);
			SetupToolbar();

			// All four mode buttons share one handler, which tells them apart by comparing the
			// sender with each button.
			ButtonModeOff.Click += ButtonMode_Click;
			ButtonModeCool.Click += ButtonMode_Click;
			ButtonModeHeat.Click += ButtonMode_Click;
			ButtonModeAuto.Click += ButtonMode_Click;

			ButtonFanModeAuto.Click += ButtonFanMode_Click;
			ButtonFanModeOn.Click += ButtonFanMode_Click;

			ButtonTempIncrease.Click += ButtonTempIncrease_Click;
			ButtonTempDecrease.Click += ButtonTempDecrease_Click;
		}

		protected override void OnDestroy()
		{
			base.OnDestroy();

			// The same method-group delegates are removed here, which detaches exactly the
			// handlers added in CreateView.
			ButtonModeOff.Click -= ButtonMode_Click;
			ButtonModeCool.Click -= ButtonMode_Click;
			ButtonModeHeat.Click -= ButtonMode_Click;
			ButtonModeAuto.Click -= ButtonMode_Click;

			ButtonFanModeAuto.Click -= ButtonFanMode_Click;
			ButtonFanModeOn.Click -= ButtonFanMode_Click;

			ButtonTempIncrease.Click -= ButtonTempIncrease_Click;
			ButtonTempDecrease.Click -= ButtonTempDecrease_Click;
		}

		/// <summary>
		/// This is async void because it is an event handler. The awaited helpers catch their own
		/// exceptions, so nothing is thrown back to the event source. A sender matching no button
		/// does nothing.
		/// </summary>
		async void ButtonMode_Click(object sender, EventArgs args)
		{
			if (sender == ButtonModeOff)
				await SetThermostatMode(DeviceItem.ThermostatMode.Off);
			else if (sender == ButtonModeCool)
				await SetThermostatMode(DeviceItem.ThermostatMode.Cool);
			else if (sender == ButtonModeHeat)
				await SetThermostatMode(DeviceItem.ThermostatMode.Heat);
			else if (sender == ButtonModeAuto)
				await SetThermostatMode(DeviceItem.ThermostatMode.Auto);
		}

		async void ButtonFanMode_Click(object sender, EventArgs e)
		{
			if (sender == ButtonFanModeOn)
				await SetThermostatFanMode(DeviceItem.ThermostatFanMode.On);
			else if (sender == ButtonFanModeAuto)
				await SetThermostatFanMode(DeviceItem.ThermostatFanMode.Auto);
		}

		async void ButtonTempIncrease_Click(object sender, EventArgs args)
		{
			await IncreaseThermostatTemp();
		}

		async void ButtonTempDecrease_Click(object sender, EventArgs args)
		{
			await DecreaseThermostatTemp();
		}

		void SetBindings()
		{
			// Each binding copies a view-model property into an activity property whose setter
			// updates the views. The binding objects are stored in Bindings so they stay
			// referenced.
			Bindings.Add(this.SetBinding(() => ViewModel.IsBusy, () => IsBusy));
			Bindings.Add(this.SetBinding(() => ViewModel.Status, () => StatusLabel.Text));

			Bindings.Add(this.SetBinding(() => ViewModel.ThermostatMode, () => ThermostatMode));
			Bindings.Add(this.SetBinding(() => ViewModel.ThermostatFanMode, () => ThermostatFanMode));
			Bindings.Add(this.SetBinding(() => ViewModel.ThermostatCoolSetPoint, () => ThermostatCoolSetPoint));
			Bindings.Add(this.SetBinding(() => ViewModel.ThermostatHeatSetPoint, () => ThermostatHeatSetPoint));
		}

		/// <summary>
		/// Setting the cool set point also rewrites its text view. For example, 72.5 shows as 72.5°
		/// and 72 shows as 72°.
		/// </summary>
		public float ThermostatCoolSetPoint
		{
			get { return thermostatCoolSetPoint; }
			set
			{
				thermostatCoolSetPoint = value;
				TextViewCoolSetPoint.Text = $"{thermostatCoolSetPoint}°";
			}
		}

		public float ThermostatHeatSetPoint
		{
			get { return thermostatHeatSetPoint; }
			set
			{
				thermostatHeatSetPoint = value;
				TextViewHeatSetPoint.Text = $"{thermostatHeatSetPoint}°";
			}
		}

		/// <summary>
		/// Unlike the other properties here, setting this changes no view, and SetBindings does not
		/// bind it.
		/// </summary>
		public DeviceItem.ThermostatUnit ThermostatUnit
		{
			get { return thermostatUnit; }
			set { thermostatUnit = value; }
		}

		public DeviceItem.ThermostatMode ThermostatMode
		{
			get { return thermostatMode; }
			set
			{
				thermostatMode = value;
				// Off and Unknown check the Off button, hide the temperature controls and label
				// the fan button as auto. Cool and Heat each show only their own set point, with
				// no divider. Auto shows both set points with the divider between them. In Cool,
				// Heat and Auto the fan button reads as cycle. Any other value stores the mode but
				// changes no view. Unlike the fan mode setter, this one reapplies the views even
				// when the mode is unchanged.
				switch (thermostatMode)
				{
					case DeviceItem.ThermostatMode.Off:
					case DeviceItem.ThermostatMode.Unknown:
						ButtonModeOff.Checked = true;
						Image.SetImageResource(Resource.Drawable.cool);
						ButtonFanModeAuto.Text = GetString(Resource.String.thermo_fanmode_auto);
						TempControlContainer.Visibility = ViewStates.Invisible;
						break;
					case DeviceItem.ThermostatMode.Cool:
						ButtonModeCool.Checked = true;
						Image.SetImageResource(Resource.Drawable.mode_cool_on);
						ButtonFanModeAuto.Text = GetString(Resource.String.thermo_fanmode_cycle);
						TextViewSetPointDivider.Visibility = ViewStates.Gone;
						TextViewCoolSetPoint.Visibility = ViewStates.Visible;
						TextViewHeatSetPoint.Visibility = ViewStates.Gone;
						TempControlContainer.Visibility = ViewStates.Visible;
						break;
					case DeviceItem.ThermostatMode.Heat:
						ButtonModeHeat.Checked = true;
						Image.SetImageResource(Resource.Drawable.mode_heat_on);
						ButtonFanModeAuto.Text = GetString(Resource.String.thermo_fanmode_cycle);
						TextViewSetPointDivider.Visibility = ViewStates.Gone;
						TextViewCoolSetPoint.Visibility = ViewStates.Gone;
						TextViewHeatSetPoint.Visibility = ViewStates.Visible;
						TempControlContainer.Visibility = ViewStates.Visible;
						break;
					case DeviceItem.ThermostatMode.Auto:
						ButtonModeAuto.Checked = true;
						Image.SetImageResource(Resource.Drawable.mode_auto_on);
						ButtonFanModeAuto.Text = GetString(Resource.String.thermo_fanmode_cycle);
						TextViewSetPointDivider.Visibility = ViewStates.Visible;
						TextViewCoolSetPoint.Visibility = ViewStates.Visible;
						TextViewHeatSetPoint.Visibility = ViewStates.Visible;
						TempControlContainer.Visibility = ViewStates.Visible;
						break;
				}
			}
		}

		public DeviceItem.ThermostatFanMode ThermostatFanMode
		{
			get { return thermostatFanMode; }
			set
			{
				// The change check skips repeated values. Because the field starts at the enum's
				// zero value, a first value equal to that zero value checks no button.
				if (thermostatFanMode != value)
				{
					thermostatFanMode = value;
					// Fan modes other than On and Auto are stored without checking a button.
					switch (thermostatFanMode)
					{
						case DeviceItem.ThermostatFanMode.On:
							ButtonFanModeOn.Checked = true;
							break;
						case DeviceItem.ThermostatFanMode.Auto:
							ButtonFanModeAuto.Checked = true;
							break;
					}
				}
			}
		}

		/// <summary>
		/// Exceptions from the view model call are caught here and reported through OnNoResponse
		/// and analytics, so the async void click handlers never see them.
		/// </summary>
		protected async Task SetThermostatMode(DeviceItem.ThermostatMode mode)
		{
			try
			{
				await ViewModel.SetThermostatModeAsync(mode);
			}
			catch (Exception ex)
			{
				OnNoResponse();
				Analytics.Instance.SendException(ex.ToString(), false);
			}
		}

		protected async Task SetThermostatFanMode(DeviceItem.ThermostatFanMode fanMode)
		{
			try
			{
				await ViewModel.SetThermostatFanModeAsync(fanMode);
			}
			catch (Exception ex)
			{
				OnNoResponse();
				Analytics.Instance.SendException(ex.ToString(), false);
			}
		}

		/// <summary>
		/// No argument is passed, so the step size and which set point changes are left to the view
		/// model. This method only forwards the tap and handles failure.
		/// </summary>
		protected async Task IncreaseThermostatTemp()
		{
			try
			{
				await ViewModel.IncreaseThermostatTempAsync();
			}
			catch (Exception ex)
			{
				OnNoResponse();
				Analytics.Instance.SendException(ex.ToString(), false);
			}
		}

		protected async Task DecreaseThermostatTemp()
		{
			try
			{
				await ViewModel.DecreaseThermostatTempAsync();
			}
			catch (Exception ex)
			{
				OnNoResponse();
				Analytics.Instance.SendException(ex.ToString(), false);
			}
		}


		/// <summary>
		/// These properties call FindViewById on every access instead of caching, so they return
		/// views only after SetContentView in CreateView has run.
		/// </summary>
		public ToggleButton ButtonModeOff { get { return FindViewById<ToggleButton>(Resource.Id.thermoModeOff); } }
		public ToggleButton ButtonModeCool { get { return FindViewById<ToggleButton>(Resource.Id.thermoModeCool); } }
		public ToggleButton ButtonModeHeat { get { return FindViewById<ToggleButton>(Resource.Id.thermoModeHeat); } }
		public ToggleButton ButtonModeAuto { get { return FindViewById<ToggleButton>(Resource.Id.thermoModeAuto); } }

		public ToggleButton ButtonFanModeAuto { get { return FindViewById<ToggleButton>(Resource.Id.thermoFanModeAuto); } }
		public ToggleButton ButtonFanModeOn { get { return FindViewById<ToggleButton>(Resource.Id.thermoFanModeOn); } }

		/// <summary>
		/// The temperature buttons are ImageViews, and their Click events still fire on taps.
		/// </summary>
		public ImageView ButtonTempIncrease { get { return FindViewById<ImageView>(Resource.Id.thermoBtnIncrease); } }
		public ImageView ButtonTempDecrease { get { return FindViewById<ImageView>(Resource.Id.thermoBtnDecrease); } }

		public TextView TextViewCoolSetPoint { get { return FindViewById<TextView>(Resource.Id.txtThermoCoolSetPoint); } }
		public TextView TextViewHeatSetPoint { get { return FindViewById<TextView>(Resource.Id.txtThermoHeatSetPoint); } }
		public TextView TextViewSetPointDivider { get { return FindViewById<TextView>(Resource.Id.thermoSetPointDivider); } }

		/// <summary>
		/// The ThermostatMode setter shows or hides this container as a whole.
		/// </summary>
		public View TempControlContainer { get { return FindViewById<View>(Resource.Id.thermoTempControlContainer); } }
	}
}
