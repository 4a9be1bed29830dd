/*
 * Declares async device operations keyed by device id: listing a house's devices, fetching one,
 * switching devices on and off, and reading or setting fan speed and thermostat state. The
 * thermostat status and set-point types are nested in the DeviceService class, so this contract
 * depends on that class.
 */
using Homeboy.Insteon.Models.Devices;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Homeboy.Insteon.Services
{
    public interface IDeviceService
    {
        Task<List<DeviceItem>> GetAllDevicesAsync(int houseId);
        Task<DeviceItem> GetDeviceAsync(int deviceId);
        /// <summary>
        /// Nullable int results let implementations return no value, and the contract does not say
        /// what null means.
        /// </summary>
        Task<int?> TurnDeviceOnAsync(int deviceId, int onLevel);
        Task<int?> TurnDeviceOffAsync(int deviceId);
        Task<int?> GetDeviceStatusAsync(int deviceId);
        Task<DeviceItem.FanSpeed> GetDeviceFanSpeedAsync(int deviceId);
        /// <summary>
        /// Setters return a value of the type they take, as do the thermostat mode, fan-mode and
        /// set-point setters.
        /// </summary>
        Task<DeviceItem.FanSpeed> SetDeviceFanSpeedAsync(int deviceId, DeviceItem.FanSpeed fanSpeed);
        Task<DeviceService.ThermostatStatus> GetDeviceThermostatStatusAsync(int deviceId);
        Task<float> GetDeviceThermostatTempAsync(int deviceId);
        Task<float> GetDeviceThermostatHumidityAsync(int deviceId);
        Task<float> IncreaseDeviceThermostatTempAsync(int deviceId, int amount);
        Task<float> DecreaseDeviceThermostatTempAsync(int deviceId, int amount);
        Task<DeviceService.ThermostatSetPoints> GetDeviceThermostatSetPointsAsync(int deviceId);
        Task<DeviceItem.ThermostatMode> GetDeviceThermostatModeAsync(int deviceId);
        Task<DeviceItem.ThermostatMode> SetDeviceThermostatModeAsync(int deviceId, DeviceItem.ThermostatMode mode);
        Task<DeviceItem.ThermostatFanMode> GetDeviceThermostatFanModeAsync(int deviceId);
        Task<DeviceItem.ThermostatFanMode> SetDeviceThermostatFanModeAsync(int deviceId, DeviceItem.ThermostatFanMode fanMode);
        Task<float> SetDeviceThermostatCoolSetPointAsync(int deviceId, float coolSetPoint);
        Task<float> SetDeviceThermostatHeatSetPointAsync(int deviceId, float heatSetPoint);
    }
}
