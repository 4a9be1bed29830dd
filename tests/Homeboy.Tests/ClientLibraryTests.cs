using Homeboy.Insteon.Exceptions;
using Homeboy.Insteon.Models.Devices;
using Homeboy.Insteon.Services;
using Homeboy.Shared;
using Xunit;

namespace Homeboy.Tests
{
    /// <summary>
    /// The client library's public calls against the cloud stand-in.
    /// </summary>
    public class ClientLibraryTests
    {
        /// <summary>
        /// A field initializer runs for every test, because xUnit builds a new instance for each
        /// one. Each test therefore starts from a fresh cloud, and a device level changed in one
        /// test is not seen by another.
        /// </summary>
        readonly string api = TestCloud.Fresh();

        [Fact]
        public async Task TokensByPasswordAndByRefreshTokenAndRefusals()
        {
            // The client ID is part of sign-in: the last assertion shows the same credentials
            // refused under another ID.
            var auth = new AuthService(Configs.Insteon.ClientId, api);
            var signedIn = await auth.AuthWithPasswordAsync("ann@example.com", "homeboy1");
            Assert.NotNull(signedIn.AccessToken);
            Assert.Equal("Bearer", signedIn.TokenType);

            // A refresh issues a different access token and spends the old refresh token. Using it
            // a second time yields null rather than an exception.
            var refreshed = await auth.AuthWithRefreshTokenAsync(signedIn.RefreshToken);
            Assert.NotNull(refreshed.AccessToken);
            Assert.NotEqual(signedIn.AccessToken, refreshed.AccessToken);
            Assert.Null(await auth.AuthWithRefreshTokenAsync(signedIn.RefreshToken));

            // A wrong password and an unknown client both come back as null, not as a thrown
            // exception.
            Assert.Null(await auth.AuthWithPasswordAsync("ann@example.com", "wrong"));
            Assert.Null(await new AuthService("OTHER_CLIENT", api).AuthWithPasswordAsync("ann@example.com", "homeboy1"));
        }

        [Fact]
        public async Task HousesRoomsDevicesAndScenesOfTheSignedInUser()
        {
            // SignInAsync returns a builder that already holds a token, and every service below
            // shares it.
            var builder = await TestCloud.SignInAsync();

            var houses = await new HouseService(builder).GetAllHousesAsync();
            Assert.Equal(new[] { "Maple Street" }, houses.Select(h => h.HouseName));

            var rooms = new RoomService(builder);
            // Assert.Equal on sequences checks order, so this expects the rooms sorted by name
            // with duplicates kept. One Favorites room is the one house 1002 lists below, and the
            // other is outside that house.
            Assert.Equal(new[] { "Basement", "Cottage", "Favorites", "Favorites", "Garage", "Kitchen", "Living Room" },
                (await rooms.GetAllRoomsAsync()).Select(r => r.RoomName));
            // Passing a house ID narrows rooms, devices and scenes to that house.
            Assert.Equal(new[] { "Cottage", "Favorites" }, (await rooms.GetAllRoomsAsync(1002)).Select(r => r.RoomName));

            var devices = new DeviceService(builder);
            Assert.Equal(new[] { "Cottage Lamp" }, (await devices.GetAllDevicesAsync(1002)).Select(d => d.DeviceName));
            Assert.Equal(new[] { "Basement Thermostat", "Coffee Maker", "Cottage Lamp", "Hallway Thermostat", "Kitchen Light", "Living Room Fan", "Porch Light" },
                (await devices.GetAllDevicesAsync()).Select(d => d.DeviceName));
            // Seven devices in all, one of them in house 1002, leaves six for house 1001.
            Assert.Equal(6, (await devices.GetAllDevicesAsync(1001)).Count);
            var thermostat = await devices.GetDeviceAsync(14);
            // DevCat and SubCat come back as the cloud stores them. ModelRulesTests keeps the 5/11
            // pair as a supported device.
            Assert.Equal(("Hallway Thermostat", 5, 11), (thermostat.DeviceName, thermostat.DevCat, thermostat.SubCat));

            var scenes = new SceneService(builder);
            Assert.Equal(new[] { "Cottage Welcome", "Evening", "Movie Night" }, (await scenes.GetAllScenesAsync()).Select(s => s.SceneName));
            Assert.Equal(new[] { "Evening", "Movie Night" }, (await scenes.GetAllScenesAsync(1001)).Select(s => s.SceneName));
            var evening = await scenes.GetSceneAsync(201);
            // Scene members carry raw levels, 128 and 255 here. The next test shows how these read
            // once the scene is on.
            Assert.Equal(new[] { (11, 128), (17, 255) }, evening.DeviceListItems.Select(d => (d.DeviceID, d.OnLevel)));
        }

        [Fact]
        public async Task SceneOnSetsMemberLevelsAndOffClearsThem()
        {
            var builder = await TestCloud.SignInAsync();
            var scenes = new SceneService(builder);
            var devices = new DeviceService(builder);

            // Turning the scene on sets each member to its scene level, read back as a percentage:
            // 128 reads as 50 and 255 as 100.
            Assert.True(await scenes.TurnSceneOnAsync(201));
            Assert.Equal(50, await devices.GetDeviceStatusAsync(11));
            Assert.Equal(100, await devices.GetDeviceStatusAsync(17));

            // Off drives every member to 0, whatever its stored scene level.
            Assert.True(await scenes.TurnSceneOffAsync(201));
            Assert.Equal(0, await devices.GetDeviceStatusAsync(11));
            Assert.Equal(0, await devices.GetDeviceStatusAsync(17));
        }

        [Fact]
        public async Task LightApplianceAndFanCommands()
        {
            var devices = new DeviceService(await TestCloud.SignInAsync());

            // TurnDeviceOnAsync and TurnDeviceOffAsync return the device's level after the
            // command, and a separate status read agrees with it.
            Assert.Equal(0, await devices.GetDeviceStatusAsync(11));
            Assert.Equal(60, await devices.TurnDeviceOnAsync(11, 60));
            Assert.Equal(60, await devices.GetDeviceStatusAsync(11));
            Assert.Equal(0, await devices.TurnDeviceOffAsync(11));
            Assert.Equal(0, await devices.GetDeviceStatusAsync(11));
            Assert.Equal(100, await devices.TurnDeviceOnAsync(13, 100));
            Assert.Equal(100, await devices.GetDeviceStatusAsync(13));

            // The setter returns the speed that is then read back, and a later get matches it.
            Assert.Equal(DeviceItem.FanSpeed.Low, await devices.GetDeviceFanSpeedAsync(12));
            Assert.Equal(DeviceItem.FanSpeed.High, await devices.SetDeviceFanSpeedAsync(12, DeviceItem.FanSpeed.High));
            Assert.Equal(DeviceItem.FanSpeed.High, await devices.GetDeviceFanSpeedAsync(12));
        }

        [Fact]
        public async Task ThermostatCommands()
        {
            var devices = new DeviceService(await TestCloud.SignInAsync());

            // One status call returns mode, fan mode, unit, temperature, both set points and
            // humidity together. The single getters below must agree with it.
            var status = await devices.GetDeviceThermostatStatusAsync(14);
            Assert.Equal((DeviceItem.ThermostatMode.Cool, DeviceItem.ThermostatFanMode.Auto, DeviceItem.ThermostatUnit.Fahrenheit),
                (status.mode, status.fanMode, status.unit));
            Assert.Equal((72f, 75f, 68f, 45f), (status.temp, status.coolSetPoint, status.heatSetPoint, status.humidity));
            Assert.Equal(72f, await devices.GetDeviceThermostatTempAsync(14));
            Assert.Equal(45f, await devices.GetDeviceThermostatHumidityAsync(14));

            // While in Cool mode, Increase and Decrease move the cool set point relative to its
            // current value: 75 + 2 = 77, then 77 − 1 = 76.
            Assert.Equal(77f, await devices.IncreaseDeviceThermostatTempAsync(14, 2));
            Assert.Equal(76f, await devices.DecreaseDeviceThermostatTempAsync(14, 1));
            // The absolute setters replace those values, and each returns the new set point.
            Assert.Equal(70f, await devices.SetDeviceThermostatCoolSetPointAsync(14, 70));
            Assert.Equal(64f, await devices.SetDeviceThermostatHeatSetPointAsync(14, 64));
            var points = await devices.GetDeviceThermostatSetPointsAsync(14);
            Assert.Equal((70f, 64f), (points.coolpoint, points.heatpoint));

            Assert.Equal(DeviceItem.ThermostatMode.Cool, await devices.GetDeviceThermostatModeAsync(14));
            Assert.Equal(DeviceItem.ThermostatMode.Auto, await devices.SetDeviceThermostatModeAsync(14, DeviceItem.ThermostatMode.Auto));
            Assert.Equal(DeviceItem.ThermostatMode.Auto, await devices.GetDeviceThermostatModeAsync(14));
            // The return value of this set is ignored, so only the follow-up read confirms Off.
            await devices.SetDeviceThermostatModeAsync(14, DeviceItem.ThermostatMode.Off);
            Assert.Equal(DeviceItem.ThermostatMode.Off, await devices.GetDeviceThermostatModeAsync(14));

            Assert.Equal(DeviceItem.ThermostatFanMode.Auto, await devices.GetDeviceThermostatFanModeAsync(14));
            Assert.Equal(DeviceItem.ThermostatFanMode.On, await devices.SetDeviceThermostatFanModeAsync(14, DeviceItem.ThermostatFanMode.On));
            Assert.Equal(DeviceItem.ThermostatFanMode.On, await devices.GetDeviceThermostatFanModeAsync(14));
        }

        [Fact]
        public async Task FailedCommandsAndRefusedRequests()
        {
            var builder = await TestCloud.SignInAsync();
            var devices = new DeviceService(builder);

            // For the unknown device 31, a status read yields null, yet GetDeviceAsync throws
            // NotConnectedException, as does an unknown scene.
            Assert.Null(await devices.GetDeviceStatusAsync(31));
            // ThrowsAsync<Exception> in xUnit matches the exact type, so a fan speed on device 11
            // must fail with a plain Exception, not a subclass.
            await Assert.ThrowsAsync<Exception>(() => devices.SetDeviceFanSpeedAsync(11, DeviceItem.FanSpeed.Low));
            await Assert.ThrowsAsync<NotConnectedException>(() => devices.GetDeviceAsync(31));
            await Assert.ThrowsAsync<NotConnectedException>(() => new SceneService(builder).GetSceneAsync(999));

            // The builder is made from a forged AuthResponse instead of a sign-in, so the cloud
            // refuses its token.
            var stranger = new HttpClientBuilder(Configs.Insteon.ClientId, api, new AuthResponse("forged", "none", "Bearer", 0));
            // Reads with the forged token throw NotAuthenticatedException, but TurnSceneOnAsync
            // reports the same refusal as a plain Exception.
            await Assert.ThrowsAsync<NotAuthenticatedException>(() => new HouseService(stranger).GetAllHousesAsync());
            await Assert.ThrowsAsync<Exception>(() => new SceneService(stranger).TurnSceneOnAsync(201));
            // CommandService takes the client ID and API address besides the builder. It also maps
            // the refusal to NotAuthenticatedException.
            await Assert.ThrowsAsync<NotAuthenticatedException>(() => new CommandService(stranger, Configs.Insteon.ClientId, api).SendCommandRequestAsync(11, "{\"command\":\"get_status\",\"device_id\":11}"));
        }
    }
}
