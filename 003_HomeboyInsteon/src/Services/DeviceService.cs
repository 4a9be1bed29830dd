/*
 * Lists devices over GET and controls or queries them by posting commands, then polling each
 * command's outcome. Most command methods send through a new CommandService built from the same
 * client builder, client id and API root; turning a device on or off posts directly instead. All
 * of them wait for the outcome through the private GetCommandResponseAsync poll. Getters mostly
 * catch every exception and return a sentinel (null, Unknown or -1). Setters throw a plain
 * Exception when polling ends without a succeeded response. The replacement
 * GetCommandResponseAsync hides the base method in name only and adds retries.
 */
using Homeboy.Insteon.Exceptions;
using Homeboy.Insteon.Models.Devices;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Homeboy.Insteon.Services
{
    public class DeviceService : BaseService, IDeviceService
    {
        private IHttpClientBuilder _httpClientBuilder;
        /// <summary>
        /// Counts total polls, the first one included, so a command is read at most 5 times.
        /// </summary>
        private readonly int maxRetryCount = 5; // 5 tries
        private readonly int retryInterval = 500; // 500 milliseconds = 1/2 second

        /// <summary>
        /// Takes the client id and API root from the builder itself, so the builder must already
        /// carry both.
        /// </summary>
        public DeviceService (IHttpClientBuilder httpClient)
        {
            _httpClientBuilder = httpClient;
            _clientId = httpClient.ClientId;
            _apiUrl = httpClient.ApiUrl;
        }

        public DeviceService(IHttpClientBuilder httpClient, string clientId, string apiUrl)
        {
            _clientId = clientId;
            _apiUrl = apiUrl;
            _httpClientBuilder = httpClient;
        }

        /// <summary>
        /// Replacing the builder affects every later call, because each method reads
        /// _httpClientBuilder when it runs.
        /// </summary>
        public IHttpClientBuilder HttpClientBuilder
        {
            get { return _httpClientBuilder; }
            set { _httpClientBuilder = value; }
        }

        public async Task<List<DeviceItem>> GetAllDevicesAsync()
        {
            var devices = JsonConvert.DeserializeObject<DeviceList>(await GetJsonResultAsync(_httpClientBuilder, $"{_apiUrl}devices?properties=all"));

            // Only SupportedItems are returned, sorted by DeviceName with LINQ's ordinal-free
            // default string ordering.
            return devices.SupportedItems.OrderBy(x => x.DeviceName).ToList();
        }

        public async Task<List<DeviceItem>> GetAllDevicesAsync(int houseId)
        {
            var devices = JsonConvert.DeserializeObject<DeviceList>(await GetJsonResultAsync(_httpClientBuilder, $"{_apiUrl}devices?properties=all"));

            // Fetches every device, then keeps those whose HouseID equals houseId; an unmatched id
            // gives an empty list.
            return devices.SupportedItems.Where(x => x.HouseID == houseId).OrderBy(x => x.DeviceName).ToList();
        }

        public async Task<DeviceItem> GetDeviceAsync(int deviceId)
        {
            return JsonConvert.DeserializeObject<DeviceItem>(await GetJsonResultAsync(_httpClientBuilder, $"{_apiUrl}devices/{deviceId}"));
        }

        /// <summary>
        /// Reports the device's level from a get_status command, or null when polling never
        /// succeeds; because every exception is caught, 401 and 404 failures also come back as
        /// null.
        /// </summary>
        public async Task<int?> GetDeviceStatusAsync(int deviceId)
        {
            try
            {
                // deviceId is an int, so plain concatenation yields valid JSON without quoting.
                var commandJson = "{ \"command\": \"get_status\"," +
                    "\"device_id\": " + deviceId + " }";

                var commandService = new CommandService(_httpClientBuilder, _clientId, _apiUrl);
                var commandId = await commandService.SendCommandRequestAsync(deviceId, commandJson);

                var res = await GetCommandResponseAsync(commandId);

                if (res != null)
                    return res.level;

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the requested level, not a level read back from the device, once the command
        /// succeeds.
        /// </summary>
        public async Task<int?> TurnDeviceOnAsync(int deviceId, int onLevel)
        {
            var messagePayload = new { command = "on", level = onLevel, device_id = deviceId };

            var turnOnResult = await TurnDeviceOnOrOffAsync(messagePayload);

            if (turnOnResult == true)
            {
                return onLevel;
            }
            // Reached when polling ran out without a succeeded response.
            throw new Exception("Turn on device -> Response is null.");
        }

        public async Task<int?> TurnDeviceOffAsync(int deviceId)
        {
            var messagePayload = new { command = "off", device_id = deviceId };

            var turnOffResult = await TurnDeviceOnOrOffAsync(messagePayload);

            if (turnOffResult == true)
            {
                // Off is reported as level 0.
                return 0;
            }

            throw new Exception("Turn off device -> Response is null.");
        }

        /// <summary>
        /// Posts directly rather than through CommandService, so no 401 or 404 exception is raised
        /// here and the id is taken whatever status the reply carries. The result is true only when
        /// polling yields a succeeded response.
        /// </summary>
        private async Task<bool> TurnDeviceOnOrOffAsync(object messagePayload)
        {
            var httpClient = _httpClientBuilder.BuildAuthenticatedClient();
            var request = new HttpRequestMessage(HttpMethod.Post, $"{_apiUrl}commands");

            request.Content = new StringContent(JsonConvert.SerializeObject(messagePayload));
            request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/json");

            var turnOffResult = await httpClient.SendAsync(request);
            httpClient.Dispose();

            // A reply body that deserializes to null makes the .id access throw a
            // NullReferenceException.
            var commandId = JsonConvert.DeserializeObject<Message>(await turnOffResult.Content.ReadAsStringAsync()).id;

            var commandResult = await GetCommandResponseAsync(commandId);

            if (commandResult != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reads the fan speed through get_fan_speed and parses the reply's speed string; no reply
        /// or any exception gives FanSpeed.Unknown.
        /// </summary>
        public async Task<DeviceItem.FanSpeed> GetDeviceFanSpeedAsync(int deviceId)
        {
            try
            {
                var commandJson = "{ \"command\": \"get_fan_speed\"," +
                    "\"device_id\": " + deviceId + " }";

                var commandService = new CommandService(_httpClientBuilder, _clientId, _apiUrl);
                var commandId = await commandService.SendCommandRequestAsync(deviceId, commandJson);

                var res = await GetCommandResponseAsync(commandId);

                if (res != null)
                    return DeviceItem.ParseFanSpeed(res.speed);

                return DeviceItem.FanSpeed.Unknown;
            }
            catch (Exception)
            {
                return DeviceItem.FanSpeed.Unknown;
            }
        }

        public async Task<DeviceItem.FanSpeed> SetDeviceFanSpeedAsync(int deviceId, DeviceItem.FanSpeed fanSpeed)
        {
            // The enum is turned back into the API's speed string and quoted as a JSON string
            // value.
            var commandJson = "{ \"command\": \"fan\"," +
                        "\"speed\": " + "\"" + DeviceItem.ParseFanSpeed(fanSpeed) + "\"" +
                    ",\"device_id\": " + deviceId + " }";

            var commandService = new CommandService(_httpClientBuilder, _clientId, _apiUrl);
            var commandId = await commandService.SendCommandRequestAsync(deviceId, commandJson);

            var res = await GetCommandResponseAsync(commandId);

            if(res != null)
                return fanSpeed;

            throw new Exception("Set Fan Speed --> No response.");
        }

        #region Thermostat

        /// <summary>
        /// Thermostat reading assembled from one get_status reply, with mode, fan mode and unit
        /// already converted to enums.
        /// </summary>
        public class ThermostatStatus
        {
            public DeviceItem.ThermostatMode mode;
            public DeviceItem.ThermostatFanMode fanMode;
            public DeviceItem.ThermostatUnit unit;
            public float coolSetPoint;
            public float heatSetPoint;
            public float temp;
            public float humidity;
        }

        public async Task<ThermostatStatus> GetDeviceThermostatStatusAsync(int deviceId)
        {
            try
            {
                var commandJson = "{ \"command\": \"get_status\"," +
                    "\"device_id\": " + deviceId + " }";

                var commandService = new CommandService(_httpClientBuilder, _clientId, _apiUrl);
                var commandId = await commandService.SendCommandRequestAsync(deviceId, commandJson);

                var res = await GetCommandResponseAsync(commandId);

                if (res == null)
                    return null;

                // temp is filled from the reply's ambient field, not its temp field, and humidity
                // arrives as a string that ConvertThermostatHumidity turns into a number.
                var fullStatus = new ThermostatStatus()
                {
                    unit = DeviceItem.ConvertThermostatUnit(res.unit),
                    temp = res.ambient,
                    mode = DeviceItem.ConvertThermostatMode(res.mode),
                    fanMode = DeviceItem.ConvertThermostatFanMode(res.fan),
                    coolSetPoint = res.cool_point,
                    heatSetPoint = res.heat_point,
                    humidity = DeviceItem.ConvertThermostatHumidity(res.humidity)
                };

                return fullStatus;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Any failure, including the null-response throw inside the try, is caught and turned into
        /// -1, so -1 is the only failure signal.
        /// </summary>
        public async Task<float> GetDeviceThermostatTempAsync(int deviceId)
        {
            try
            {
                var commandJson = "{ \"command\": \"temp\"," +
                    "\"device_id\": " + deviceId + " }";

                var commandService = new CommandService(_httpClientBuilder, _clientId, _apiUrl);
                var commandId = await commandService.SendCommandRequestAsync(deviceId, commandJson);

                var res = await GetCommandResponseAsync(commandId);

                if (res != null)
                    return res.temp;


                throw new Exception("Getting thermostat temperature -> Response is null.");
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Returns the humidity reading on success, and -1 on failure.
        /// </summary>
        public async Task<float> GetDeviceThermostatHumidityAsync(int deviceId)
        {
            try
            {
                // The null-response throw below is caught by this method's own catch, which is how
                // a missing reply becomes -1.
                var commandJson = "{ \"command\": \"humidity\"," +
                    "\"device_id\": " + deviceId + " }";

                var commandService = new CommandService(_httpClientBuilder, _clientId, _apiUrl);
                var commandId = await commandService.SendCommandRequestAsync(deviceId, commandJson);

                var res = await GetCommandResponseAsync(commandId);

                if (res == null)
                    throw new Exception("Getting thermostat humidity -> Response is null.");

                return DeviceItem.ConvertThermostatHumidity(res.humidity);
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// amount is widened to float only for formatting; a whole number such as 2 prints as "2",
        /// with no decimal separator for the culture to affect. The result is the temp field of the
        /// command's reply.
        /// </summary>
        public async Task<float> IncreaseDeviceThermostatTempAsync(int deviceId, int amount)
        {
            float amountF = amount;
            var commandJson = "{ \"command\": \"temp_up\"," +
                        "\"temp\": " + "\"" + amountF + "\"" +
                    ",\"device_id\": " + deviceId + " }";

            var commandService = new CommandService(_httpClientBuilder, _clientId, _apiUrl);
            var commandId = await commandService.SendCommandRequestAsync(deviceId, commandJson);

            var res = await GetCommandResponseAsync(commandId);

            if (res == null)
                throw new Exception("Increasing thermostat temperature -> Response is null.");

            return res.temp;
        }

        /// <summary>
        /// Mirrors the increase method with temp_down; the returned temperature comes from the
        /// reply, not from a local calculation.
        /// </summary>
        public async Task<float> DecreaseDeviceThermostatTempAsync(int deviceId, int amount)
        {
            float amountF = amount;
            var commandJson = "{ \"command\": \"temp_down\"," +
                        "\"temp\": " + "\"" + amountF + "\"" +
                    ",\"device_id\": " + deviceId + " }";

            var commandService = new CommandService(_httpClientBuilder, _clientId, _apiUrl);
            var commandId = await commandService.SendCommandRequestAsync(deviceId, commandJson);

            var res = await GetCommandResponseAsync(commandId);

            if (res == null)
                throw new Exception("Decrease thermostat temperature -> Response is null.");

            return res.temp;
        }

        /// <summary>
        /// Cool and heat set points from one setpoints reply, in that constructor order.
        /// </summary>
        public class ThermostatSetPoints
        {
            public float coolpoint;
            public float heatpoint;
            public ThermostatSetPoints(float cool, float heat)
            {
                this.coolpoint = cool;
                this.heatpoint = heat;
            }
        }

        /// <summary>
        /// Returns null both when polling never succeeds and when any exception occurs.
        /// </summary>
        public async Task<ThermostatSetPoints> GetDeviceThermostatSetPointsAsync(int deviceId)
        {
            try
            {
                var commandJson = "{ \"command\": \"setpoints\"," +
                    "\"device_id\": " + deviceId + " }";

                var commandService = new CommandService(_httpClientBuilder, _clientId, _apiUrl);
                var commandId = await commandService.SendCommandRequestAsync(deviceId, commandJson);

                var res = await GetCommandResponseAsync(commandId);

                if (res != null)
                    return new ThermostatSetPoints(res.cool_point, res.heat_point);

                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the requested set point rather than one read back, once the command succeeds.
        /// </summary>
        public async Task<float> SetDeviceThermostatCoolSetPointAsync(int deviceId, float coolSetPoint)
        {
            // The quoted value uses the invariant culture, so 21.5 stays "21.5" under every locale.
            var commandJson = "{ \"command\": \"set_cool_to\"," +
                        "\"temp\": " + "\"" + coolSetPoint.ToString(CultureInfo.InvariantCulture) + "\"" +
                    ",\"device_id\": " + deviceId + " }";

            var commandService = new CommandService(_httpClientBuilder, _clientId, _apiUrl);
            var commandId = await commandService.SendCommandRequestAsync(deviceId, commandJson);

            var res = await GetCommandResponseAsync(commandId);

            if (res != null)
                return coolSetPoint;

            throw new Exception("No response when attempting to set thermostat cool setpoint.");
        }

        public async Task<float> SetDeviceThermostatHeatSetPointAsync(int deviceId, float heatSetPoint)
        {
            // The invariant culture keeps a value such as 68.5 formatted as "68.5" in any locale.
            var commandJson = "{ \"command\": \"set_heat_to\"," +
                        "\"temp\": " + "\"" + heatSetPoint.ToString(CultureInfo.InvariantCulture) + "\"" +
                    ",\"device_id\": " + deviceId + " }";

            var commandService = new CommandService(_httpClientBuilder, _clientId, _apiUrl);
            var commandId = await commandService.SendCommandRequestAsync(deviceId, commandJson);

            var res = await GetCommandResponseAsync(commandId);

            if (res != null)
                return heatSetPoint;

            throw new Exception("No response when attempting to set thermostat heat setpoint.");
        }

        public async Task<DeviceItem.ThermostatMode> GetDeviceThermostatModeAsync(int deviceId)
        {
            try
            {
                var commandJson = "{ \"command\": \"mode\"," +
                    "\"device_id\": " + deviceId + " }";

                var commandService = new CommandService(_httpClientBuilder, _clientId, _apiUrl);
                var commandId = await commandService.SendCommandRequestAsync(deviceId, commandJson);

                var res = await GetCommandResponseAsync(commandId);

                if (res != null)
                    return DeviceItem.ConvertThermostatMode(res.mode);

                return DeviceItem.ThermostatMode.Unknown;
            }
            catch (Exception)
            {
                return DeviceItem.ThermostatMode.Unknown;
            }
        }

        public async Task<DeviceItem.ThermostatMode> SetDeviceThermostatModeAsync(int deviceId, DeviceItem.ThermostatMode mode)
        {
            // The converted mode string becomes the command name itself, not a parameter, so it
            // must match a command the API accepts.
            var modeString = DeviceItem.ConvertThermostatMode(mode);

            var commandJson = "{ \"command\": \"" + modeString + "\"," +
            "\"device_id\": " + deviceId + " }";

            var commandService = new CommandService(_httpClientBuilder, _clientId, _apiUrl);
            var commandId = await commandService.SendCommandRequestAsync(deviceId, commandJson);

            var res = await GetCommandResponseAsync(commandId);

            if (res != null)
                return mode;

            throw new Exception("Set thermostat mode -> Response is null.");
        }

        public async Task<DeviceItem.ThermostatFanMode> GetDeviceThermostatFanModeAsync(int deviceId)
        {
            try
            {
                // Sends "fan" with no speed field to read the thermostat fan mode; the fan-speed
                // setter uses the same command name with a speed added.
                var commandJson = "{ \"command\": \"fan\"," +
                    "\"device_id\": " + deviceId + " }";

                var commandService = new CommandService(_httpClientBuilder, _clientId, _apiUrl);
                var commandId = await commandService.SendCommandRequestAsync(deviceId, commandJson);

                var res = await GetCommandResponseAsync(commandId);

                if (res != null)
                    return DeviceItem.ConvertThermostatFanMode(res.fan);

                return DeviceItem.ThermostatFanMode.Unknown;
            }
            catch (Exception)
            {
                return DeviceItem.ThermostatFanMode.Unknown;
            }
        }

        public async Task<DeviceItem.ThermostatFanMode> SetDeviceThermostatFanModeAsync(int deviceId, DeviceItem.ThermostatFanMode fanMode)
        {
            var modeString = DeviceItem.ConvertThermostatFanMode(fanMode);

            // As with the mode setter, the fan mode string is sent as the command name.
            var commandJson = "{ \"command\": \"" + modeString + "\"," +
            "\"device_id\": " + deviceId + " }";

            var commandService = new CommandService(_httpClientBuilder, _clientId, _apiUrl);
            var commandId = await commandService.SendCommandRequestAsync(deviceId, commandJson);

            var res = await GetCommandResponseAsync(commandId);

            if (res != null)
                return fanMode;

            throw new Exception("Set thermostat fan mode -> Response is null.");
        }

        #endregion Thermostat

        /// <summary>
        /// Polls the command's outcome until a succeeded response arrives or attempts run out.
        /// Trace: the first read is immediate; each null result waits 500 ms and reads again, and
        /// retryCount goes from 1 to 5. That gives at most 5 reads and 4 waits, about 2 seconds of
        /// delay plus request time. Exceptions from the reads are not caught here and pass to the
        /// caller.
        /// </summary>
        private async Task<Response> GetCommandResponseAsync (int commandId)
        {
            var _commandService = new CommandService(_httpClientBuilder, _clientId, _apiUrl);
            int retryCount = 1;
            var response = await _commandService.GetCommandResponseAsync(commandId);

            while(retryCount < maxRetryCount && response == null)
            {
                await Task.Delay(retryInterval);
                retryCount++;
                response = await _commandService.GetCommandResponseAsync(commandId);
            }

            return response;
        }
    }
}
