using Homeboy.Shared.Services;
using System;
using System.Threading.Tasks;
using Homeboy.Insteon.Models.Devices;
using GalaSoft.MvvmLight;
using Homeboy.Insteon.Services;
using GalaSoft.MvvmLight.Ioc;
using Homeboy.Insteon.Models.Houses;
using Homeboy.Insteon.Models.Rooms;
using Homeboy.Insteon.Models.Scenes;
using Homeboy.Shared.Helpers;

namespace Homeboy.Shared.ViewModels
{
    /// <summary>
    /// Wrapper class for the DeviceItem model class.
    /// </summary>
    public class DeviceViewModel : ViewModelBase, IItemViewModel, IUpdatableStatusItem
    {
        /// <summary>
        /// Stores an instance of Device.
        /// </summary>
        private readonly DeviceItem _device;

        /// <summary>
        /// Store whether the device is executing an action.
        /// </summary>
        private bool _isBusy;

        /// <summary>
        /// Stores the number of pending thermostat temperature adjustments.
        /// </summary>
        private int TemperatureChangeAttempts;

        /// <summary>
        /// Stores the accumulated thermostat temperature change.
        /// </summary>
        private int TemperatureChangeDelta;

        /// <summary>
        /// Stores the heat set point before the adjustments began.
        /// </summary>
        private float OriginalHeatSetPoint;

        /// <summary>
        /// Stores the cool set point before the adjustments began.
        /// </summary>
        private float OriginalCoolSetPoint;

        /// <summary>
        /// Gets the Device service.
        /// </summary>
        private IDeviceService DeviceService { get { return SimpleIoc.Default.GetInstance<IDeviceService>(); } }
        
        /// <summary>
        /// Initializes a new Device.
        /// </summary>
        public DeviceViewModel()
        {
            // NOP
        }

        /// <summary>
        /// Initializes a new Device to the specified item.
        /// </summary>
        public DeviceViewModel(DeviceItem device)
        {
            // The parameterless constructor leaves _device null, so every member that reads the
            // device needs this constructor.
            _device = device;
        }

        /// <summary>
        /// Gets the Device.
        /// </summary>
        public DeviceItem DeviceItem
        {
            get
            {
                return _device;
            }
        }

        /// <summary>
        /// Gets the ID property.
        /// </summary>
        public string ID
        {
            get
            {
                // ID and HouseID are the model's numeric identifiers turned into text, which is
                // how MainViewModel compares them.
                return _device.DeviceID.ToString();
            }
        }

        /// <summary>
        /// Sets and gets the Name property.
        /// </summary>
        public string Name
        {
            get
            {
                return _device.DeviceName;
            }

            set
            {
                if (_device.DeviceName != value)
                {
                    _device.DeviceName = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets the HouseID property.
        /// </summary>
        public string HouseID
        {
            get
            {
                return _device.HouseID.ToString();
            }
        }

        /// <summary>
        /// Sets and gets the IsBusy property.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return _isBusy;
            }

            private set
            {
                if (_isBusy != value)
                {
                    _isBusy = value;
                    RaisePropertyChanged("IsBusy");
                }
            }
        }

        /// <summary>
        /// Sets and gets the IsFavorite property.
        /// </summary>
        public bool IsFavorite
        {
            get
            {
                return _device.Favorite;
            }

            set
            {
                if (_device.Favorite != value)
                {
                    _device.Favorite = value;
                    RaisePropertyChanged("IsFavorite");
                }
            }
        }

        /// <summary>
        /// Gets the IsOn property.
        /// </summary>
        public bool IsOn
        {
            get
            {
                return _device.Status.IsOn;
            }
        }

        /// <summary>
        /// Sets and gets the OnLevel property.
        /// </summary>
        public int? OnLevel
        {
            get
            {
                // A missing level reads as 0 here, so callers of OnLevel never see null.
                if (_device.Status.OnLevel == null)
                {
                    return 0;
                }
                return _device.Status.OnLevel.Value;
            }

            set
            {
                // The write also goes through when the status is not yet defined, so the first
                // reading raises notifications even if it equals the default.
                if (_device.Status.OnLevel != value || !_device.Status.IsDefined)
                {
                    _device.Status.OnLevel = value;
                    RaisePropertyChanged("OnLevel");
                    // OnLevelString, Status and IsOn are all worked out from the level, so they
                    // must be raised together with it.
                    RaisePropertyChanged("OnLevelString");
                    RaisePropertyChanged("Status");
                    RaisePropertyChanged("IsOn");
                }
            }
        }

        /// <summary>
        /// Gets the OnLevelString property.
        /// </summary>
        public string OnLevelString
        {
            get
            {
                // The label is upper-cased for display, for example "50%" or "OFF"; it is empty
                // while the status is undefined.
                return ParseLightStatus(OnLevel).ToUpper();
            }
        }

        /// <summary>
        /// Sets and gets the FanSpeed property.
        /// </summary>
        public DeviceItem.FanSpeed FanSpeed
        {
            get
            {
                return _device.Status.FanSpeed;
            }

            set
            {
                if (_device.Status.FanSpeed != value)
                {
                    _device.Status.FanSpeed = value;
                    RaisePropertyChanged("FanSpeed");
                    RaisePropertyChanged("FanSpeedString");
                    RaisePropertyChanged("Status");
                }
            }
        }

        /// <summary>
        /// Sets and gets the ThermostatTemp property.
        /// </summary>
        public float? ThermostatTemp
        {
            get
            {
                // A missing temperature also reads as 0.
                if (_device.Status.ThermostatTemp == null)
                {
                    return 0;
                }
                return _device.Status.ThermostatTemp.Value;
            }

            set
            {
                if (_device.Status.ThermostatTemp != value || !_device.Status.IsDefined)
                {
                    _device.Status.ThermostatTemp = value;
                    RaisePropertyChanged("ThermostatTemp");
                    RaisePropertyChanged("Status");
                }
            }
        }

        /// <summary>
        /// Sets and gets the ThermostatHumidity property.
        /// </summary>
        public float ThermostatHumidity
        {
            get
            {
                return _device.Status.ThermostatHumidity;
            }

            set
            {
                if (_device.Status.ThermostatHumidity != value)
                {
                    _device.Status.ThermostatHumidity = value;
                    RaisePropertyChanged("ThermostatHumidity");
                }
            }
        }

        /// <summary>
        /// Sets and gets the ThermostatUnit property.
        /// </summary>
        public DeviceItem.ThermostatUnit ThermostatUnit
        {
            get
            {
                return _device.Status.ThermostatUnit;
            }

            set
            {
                if (_device.Status.ThermostatUnit != value)
                {
                    _device.Status.ThermostatUnit = value;
                    RaisePropertyChanged("ThermostatUnit");
                }
            }
        }

        /// <summary>
        /// Sets and gets the ThermostatCoolSetPoint property.
        /// </summary>
        public float ThermostatCoolSetPoint
        {
            get
            {
                return _device.Status.ThermostatCoolSetPointTemp;
            }

            set
            {
                if (_device.Status.ThermostatCoolSetPointTemp != value)
                {
                    _device.Status.ThermostatCoolSetPointTemp = value;
                    RaisePropertyChanged("ThermostatCoolSetPoint");
                }
            }
        }

        /// <summary>
        /// Sets and gets the ThermostatHeatSetPoint property.
        /// </summary>
        public float ThermostatHeatSetPoint
        {
            get
            {
                return _device.Status.ThermostatHeatSetPointTemp;
            }

            set
            {
                if (_device.Status.ThermostatHeatSetPointTemp != value)
                {
                    _device.Status.ThermostatHeatSetPointTemp = value;
                    RaisePropertyChanged("ThermostatHeatSetPoint");
                }
            }
        }

        /// <summary>
        /// Sets and gets the ThermostatMode property.
        /// </summary>
        public DeviceItem.ThermostatMode ThermostatMode
        {
            get
            {
                return _device.Status.ThermostatMode;
            }

            set
            {
                if (_device.Status.ThermostatMode != value)
                {
                    _device.Status.ThermostatMode = value;
                    RaisePropertyChanged("ThermostatMode");
                    RaisePropertyChanged("Status");
                }
            }
        }

        /// <summary>
        /// Sets and gets the ThermostatFanMode property.
        /// </summary>
        public DeviceItem.ThermostatFanMode ThermostatFanMode
        {
            get
            {
                return _device.Status.ThermostatFanMode;
            }

            set
            {
                if (_device.Status.ThermostatFanMode != value)
                {
                    _device.Status.ThermostatFanMode = value;
                    RaisePropertyChanged("ThermostatFanMode");
                }
            }
        }

        /// <summary>
        /// Gets the Status property.
        /// </summary>
        public string Status
        {
            get
            {
                return _device.Status.Value;
            }
        }

        public string FanSpeedString
        {
            get
            {
                // This reads the device's status directly rather than through the FanSpeed
                // property, which gives the same value.
                return ParseFanStatus(DeviceItem.Status.FanSpeed);
            }
        }


        /// <summary>
        /// Gets the device status.
        /// </summary>
        public async Task GetStatusAsync()
        {
            try
            {
                IsBusy = true;
                // Categories 1 and 2 are the light kinds that ParseLightStatus knows about: 1 is a
                // dimmer and 2 a relay. Category 5 is a thermostat, and any other category is left
                // unread.
                switch (_device.DevCat)
                {
                    case 1:
                    case 2:
                        this.OnLevel = await DeviceService.GetDeviceStatusAsync(_device.DeviceID);
                        
                        // get the fan speed status for fan devices
                        if (_device.DevCat == 1 && _device.SubCat == 46)
                        {
                            this.FanSpeed = await DeviceService.GetDeviceFanSpeedAsync(_device.DeviceID);
                        }
                        break;
                    case 5: // thermostats
                        DeviceService.ThermostatStatus status = await DeviceService.GetDeviceThermostatStatusAsync(_device.DeviceID);
                        // With no reply, only the temperature is cleared. Mode, unit and set
                        // points keep their last values.
                        if (status == null) 
                        {
                            this.ThermostatTemp = null;
                            break;
                        }
                        // The unit is set first, so the set points that follow are read against
                        // the right unit.
                        this.ThermostatUnit = status.unit;
                        this.ThermostatTemp = status.temp;
                        this.ThermostatMode = status.mode;
                        this.ThermostatFanMode = status.fanMode;
                        this.ThermostatCoolSetPoint = status.coolSetPoint;
                        this.ThermostatHeatSetPoint = status.heatSetPoint;
                        this.ThermostatHumidity = status.humidity;
                        break;
                    default:
                        break;
                }

            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The finally block clears the busy flag on success and on failure alike.
                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Turns the device on and updates the OnLevel property.
        /// </summary>
        public async Task TurnOnAsync(int onLevel)
        {
            try
            {
                IsBusy = true;
                OnLevel = await DeviceService.TurnDeviceOnAsync(_device.DeviceID, onLevel);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Turns the device off and updates the OnLevel property.
        /// </summary>
        public async Task TurnOffAsync()
        {
            try
            {
                IsBusy = true;
                OnLevel = await DeviceService.TurnDeviceOffAsync(_device.DeviceID);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sets the device fan speed and updates the FanSpeed property.
        /// </summary>
        public async Task SetFanSpeedAsync(DeviceItem.FanSpeed fanSpeed)
        {
            try
            {
                IsBusy = true;
                FanSpeed = await DeviceService.SetDeviceFanSpeedAsync(_device.DeviceID, fanSpeed);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Sets the device thermostat mode and updates the ThermostatMode property.
        /// </summary>
        public async Task SetThermostatModeAsync(DeviceItem.ThermostatMode mode)
        {
            try
            {
                IsBusy = true;
                // After the mode is set, the status is read again, so set points that depend on
                // the new mode are refreshed.
                ThermostatMode = await DeviceService.SetDeviceThermostatModeAsync(_device.DeviceID, mode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                IsBusy = false;
                // refresh the thermostat state so that it reads the correct state post set
                await this.GetStatusAsync();
            }
        }

        /// <summary>
        /// Sets the device thermostat fan mode and updates the ThermostatFanMode property.
        /// </summary>
        public async Task SetThermostatFanModeAsync(DeviceItem.ThermostatFanMode fanMode)
        {
            try
            {
                IsBusy = true;
                ThermostatFanMode = await DeviceService.SetDeviceThermostatFanModeAsync(_device.DeviceID, fanMode);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Set points are allowed between 2 and 38 in Celsius and between 35 and 97 in Fahrenheit,
        /// both ends included. Any other unit fails every check, so nothing moves.
        /// </summary>
        private bool IsValidSetPoint(DeviceItem.ThermostatUnit unit, float setpoint)
        {
            if (unit == DeviceItem.ThermostatUnit.Celsius)
            {
                if (setpoint > 38)
                {
                    return false;
                }
                if (setpoint < 2)
                {
                    return false;
                }
            }
            else if (unit == DeviceItem.ThermostatUnit.Fahrenheit)
            {
                if (setpoint > 97)
                {
                    return false;
                }
                if (setpoint < 35)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each press waits 2 seconds. Only the press that is last in flight when its wait ends
        /// talks to the thermostat.
        /// </summary>
        private async Task AdjustThermostatTempAsync(int amount)
        {
            try
            {
                this.IsBusy = true;

                /***
                 * One of the issues with working with the thermostat is that it will take a while to pick up each command and adjust the actual temp
                 * If we just increase/decrease the setpoints and set the thermostat then if the user presses an up/down arrow a bunch of times then the interface can get into a 
                 * state where the setpoint becomes out of sync with the thermostat.
                 * In order to prevent this we set a 2 second break. During that 2 seconds if another attempt is made to adjust the thermostat, then we add it to the remainder of 
                 * the delta. After 2 seconds we only have to send one change request to the thermostat, and hence the setpoint will end up reflecting the true thermostat status.
                 **/

                 // run this code to obtain our initial state
                if (this.TemperatureChangeAttempts == 0)
                {
                    this.OriginalHeatSetPoint = this.ThermostatHeatSetPoint;
                    this.OriginalCoolSetPoint = this.ThermostatCoolSetPoint;
                }

                // The count is raised on every press; the delta only when AUTO takes the change.
                this.TemperatureChangeAttempts++;

                // The screen value moves at once, so the user sees the new target before anything
                // is sent.
                switch (this.ThermostatMode)
                {
                    case DeviceItem.ThermostatMode.Heat:
                        if (IsValidSetPoint(this.ThermostatUnit, this.ThermostatHeatSetPoint + amount))
                        {
                            this.ThermostatHeatSetPoint += amount;
                        }
                        break;
                    case DeviceItem.ThermostatMode.Cool:
                        if (IsValidSetPoint(this.ThermostatUnit, this.ThermostatCoolSetPoint + amount))
                        {
                            this.ThermostatCoolSetPoint += amount;
                        }
                        break;
                    case DeviceItem.ThermostatMode.Auto:
                        // In AUTO mode, heat and cool move together and only if both stay in
                        // range, which keeps the gap between them.
                        if ((IsValidSetPoint(this.ThermostatUnit, this.ThermostatHeatSetPoint + amount)) && (IsValidSetPoint(this.ThermostatUnit, this.ThermostatCoolSetPoint + amount)))
                        {
                            this.ThermostatHeatSetPoint += amount;
                            this.ThermostatCoolSetPoint += amount;
                            this.TemperatureChangeDelta += amount;
                        }
                        break;
                }

                // For example, three presses at 0, 0.5 and 1 s make the count 3. The first two
                // wake with counts 3 and 2 and send nothing. The third wakes at 3 s with a count
                // of 1 and sends one request for the whole burst.
                await Task.Delay(2000);

                if (this.TemperatureChangeAttempts == 1)
                {
                    switch (this.ThermostatMode)
                    {
                        // HEAT and COOL send the absolute set point that was built up on screen.
                        case DeviceItem.ThermostatMode.Heat:
                            await this.DeviceService.SetDeviceThermostatHeatSetPointAsync(_device.DeviceID, this.ThermostatHeatSetPoint);
                            break;
                        case DeviceItem.ThermostatMode.Cool:
                            await this.DeviceService.SetDeviceThermostatCoolSetPointAsync(_device.DeviceID, this.ThermostatCoolSetPoint);
                            break;
                        case DeviceItem.ThermostatMode.Auto:
                            // AUTO sends the summed delta instead, for example +3 after three up
                            // presses. A net delta of 0 sends nothing.
                            if (this.TemperatureChangeDelta > 0)
                            {
                                await this.DeviceService.IncreaseDeviceThermostatTempAsync(_device.DeviceID, this.TemperatureChangeDelta);
                            } 
                            else if (this.TemperatureChangeDelta < 0)
                            {
                                // The delta is negated here, so the decrease call always gets a
                                // positive amount.
                                int delta = this.TemperatureChangeDelta * -1;
                                await this.DeviceService.DecreaseDeviceThermostatTempAsync(_device.DeviceID, delta);
                            }

                            // update our status, since in auto mode it won't affect our current setpoints
                            await this.GetStatusAsync();
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure, the set points go back to their values from before the burst.
                this.ThermostatHeatSetPoint = this.OriginalHeatSetPoint;
                this.ThermostatCoolSetPoint = this.OriginalCoolSetPoint;
                throw ex;
            }
            finally
            {
                // Every press decrements the count once, including presses that waited and sent
                // nothing.
                this.TemperatureChangeAttempts--;
                if (this.TemperatureChangeAttempts == 0)
                {
                    // The delta is cleared only when the burst has fully drained, so a press that
                    // is still waiting keeps its share.
                    this.TemperatureChangeDelta = 0;
                }
                this.IsBusy = false;
            }
        }

        public async Task IncreaseThermostatTempAsync()
        {
            await this.AdjustThermostatTempAsync(1);
        }

        public async Task DecreaseThermostatTempAsync()
        {
            await this.AdjustThermostatTempAsync(-1);
        }

        public async Task GetThermostatSetPointsAsync()
        {
            try
            {
                IsBusy = true;
                // Failures here are swallowed, so the set points keep their last values.
                DeviceService.ThermostatSetPoints setpoints = await this.DeviceService.GetDeviceThermostatSetPointsAsync(_device.DeviceID);
                // Modes other than COOL and HEAT leave both set points unchanged.
                if (this.ThermostatMode == DeviceItem.ThermostatMode.Cool)
                {
                    this.ThermostatCoolSetPoint = setpoints.coolpoint;
                }
                if (this.ThermostatMode == DeviceItem.ThermostatMode.Heat)
                {
                    this.ThermostatHeatSetPoint = setpoints.heatpoint;
                }
            }
            catch (Exception ex)
            {
                return;
            }
            finally
            {
                IsBusy = false;
            }
        }

        public async Task SetThermostatSetPointAsync(float setPoint)
        {
            try
            {
                IsBusy = true;
                if (this.ThermostatMode == DeviceItem.ThermostatMode.Cool)
                {
                    float cs = await this.DeviceService.SetDeviceThermostatCoolSetPointAsync(_device.DeviceID, setPoint);
                    // A reply of -1 leaves the shown set point as it is; any other reply is taken
                    // as the thermostat's new value.
                    if (!cs.Equals(-1))
                    {
                        this.ThermostatCoolSetPoint = cs;
                    }
                }
                else if (this.ThermostatMode == DeviceItem.ThermostatMode.Heat)
                {
                    float hs = await this.DeviceService.SetDeviceThermostatHeatSetPointAsync(_device.DeviceID, setPoint);
                    if (!hs.Equals(-1))
                    {
                        this.ThermostatHeatSetPoint = hs;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are swallowed, so the set point on screen stays as it was.
                return; // nop
            }
            finally
            {
                IsBusy = false;
            }
        }

        /// <summary>
        /// Gets the status string based on the onLevel parameter.
        /// </summary>
        private string ParseLightStatus(int? onLevel)
        {
            // An empty label is returned until the status is defined, so no stale "Off" is shown.
            if (!DeviceItem.Status.IsDefined) 
            {
                return "";
            }

            switch (DeviceItem.DevCat)
            {
                // dimmers
                case 1:
                    if (onLevel == null)
                    {
                        return "-";
                    }
                    switch (onLevel)
                    {
                        case 0: 
                            return "Off";
                        // A level of 99 is shown as "100%". Every other nonzero level is shown as
                        // it is.
                        case 99:
                            return "100%";
                        default: 
                            return onLevel + "%";
                    }
                // relays/on-off
                case 2:
                    if (onLevel == null)
                    {
                        return "-";
                    }
                    switch (onLevel)
                    {
                        case 0:
                            return "Off";
                        // A relay reports only on or off, so any nonzero level reads "On".
                        default:
                            return "On";
                    }
                default:
                    return "";
            }
        }


        private string ParseFanStatus(DeviceItem.FanSpeed? fanSpeed)
        {
            // The fan label is also empty until the status is defined. Any speed that is not
            // matched reads as unknown.
            if (!this._device.Status.IsDefined)
            {
                return "";
            }

            switch (fanSpeed)
            {
                case DeviceItem.FanSpeed.Low:
                    return Strings.FanSpeedStatusLow;
                case DeviceItem.FanSpeed.Medium:
                    return Strings.FanSpeedStatusMedium;
                case DeviceItem.FanSpeed.High:
                    return Strings.FanSpeedStatusHigh;
                case DeviceItem.FanSpeed.Off:
                    return Strings.FanSpeedStatusOff;
                default:
                    return Strings.StatusUnknown;
            }
        }
    }
}
