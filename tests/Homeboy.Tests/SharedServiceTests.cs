/*
 * Tests that sign in to the local CloudServer started by TestCloud, load an account into
 * DataService, and check the view models against what the server then reports. Each test gets a
 * fresh server state from account.json. LoadAsync runs SignInAsync before InitializeData, and
 * SignInAsync registers IDeviceService and ISceneService in SimpleIoc. SimpleIocDevices resolves
 * that registered IDeviceService so a test can read device state straight from the server,
 * bypassing the cached values on the items.
 */
using Homeboy.Insteon.Models.Devices;
using Homeboy.Insteon.Services;
using Homeboy.Shared;
using Homeboy.Shared.Exceptions;
using Homeboy.Shared.Helpers;
using Homeboy.Shared.Services;
using Homeboy.Shared.ViewModels;
using Xunit;

namespace Homeboy.Tests
{
    /// <summary>
    /// Data loading and the view models' actions, through the client library and the stand-in.
    /// </summary>
    public class SharedServiceTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so this initializer restarts the
        /// server with the data file's state before every test.
        /// </summary>
        readonly string api = TestCloud.Fresh();

        /// <summary>
        /// The default credentials are for the account that has a Hub2 house; the refusal test
        /// passes the other account.
        /// </summary>
        async Task<DataService> LoadAsync(string email = "ann@example.com", string password = "homeboy1")
        {
            var builder = await TestCloud.SignInAsync(email, password);
            var data = new DataService();
            await data.InitializeData(builder, Configs.Insteon.ClientId, api);
            return data;
        }

        [Fact]
        public async Task InitializeDataMarksFavoritesAndPicksTheDefaults()
        {
            var data = await LoadAsync();

            Assert.Equal("1001", data.SelectedHouseID);
            Assert.Equal("104", data.SelectedRoomID);
            // Favorites are not expected as a room of house 1001; they show up through IsFavorite
            // flags and FavoriteList instead.
            Assert.DoesNotContain(data.RoomList, r => r.Name == "Favorites" && r.HouseID == "1001");
            // The IDs are sorted because the test fixes only which devices are favorites, not
            // their order.
            Assert.Equal(new[] { "11", "14" }, data.DeviceList.Where(d => d.IsFavorite).Select(d => d.ID).OrderBy(i => i));
            Assert.Equal(new[] { "201" }, data.SceneList.Where(s => s.IsFavorite).Select(s => s.ID));
            Assert.Equal("Maple Street", new SettingsViewModel(data).HouseName);

            var main = new MainViewModel(data);
            // Room names are expected in alphabetical order.
            Assert.Equal(new[] { "Basement", "Garage", "Kitchen", "Living Room" }, main.RoomList.Select(r => r.Name));
            Assert.Equal(new[] { "Evening" }, main.FavoriteList.SceneItems.Select(s => s.Name));
            // Setting SelectedRoomID is expected to update both SelectedRoomName and
            // SelectedRoomList.
            main.SelectedRoomID = "102";
            Assert.Equal("Living Room", main.SelectedRoomName);
            Assert.Equal(new[] { "Evening", "Movie Night" }, main.SelectedRoomList.SceneItems.Select(s => s.Name));
            Assert.Equal(new[] { "Living Room Fan", "Porch Light" }, main.SelectedRoomList.DeviceItems.Select(d => d.Name));
        }

        [Fact]
        public async Task InitializeDataRefusesAnAccountWithoutAHub2House()
        {
            await Assert.ThrowsAsync<NoHouseFoundException>(() => LoadAsync("bob@example.com", "homeboy2"));
        }

        [Fact]
        public async Task DeviceViewModelActionsReachTheDevice()
        {
            var data = await LoadAsync();
            var light = data.GetDevice("11");
            await light.TurnOnAsync(70);
            Assert.Equal("70%", light.Status);
            await light.TurnOffAsync();
            Assert.Equal("OFF", light.OnLevelString);

            var fan = data.GetDevice("12");
            await fan.GetStatusAsync();
            // Fan status joins the speed and the level, as in "Low | 40%".
            Assert.Equal("Low | 40%", fan.Status);
            await fan.SetFanSpeedAsync(DeviceItem.FanSpeed.Medium);
            Assert.Equal("Med", fan.FanSpeedString);

            var thermostat = data.GetDevice("14");
            await thermostat.GetStatusAsync();
            Assert.Equal(("72°", 75f, 68f, 45f), (thermostat.Status, thermostat.ThermostatCoolSetPoint, thermostat.ThermostatHeatSetPoint, thermostat.ThermostatHumidity));
            await thermostat.SetThermostatFanModeAsync(DeviceItem.ThermostatFanMode.On);
            Assert.Equal(DeviceItem.ThermostatFanMode.On, thermostat.ThermostatFanMode);

            // In the thermostat's starting mode this call moves the cool point; the Heat steps
            // below show the target depends on the mode.
            await thermostat.SetThermostatSetPointAsync(73);
            // Zeroing the cached value proves the next call reads 73 back from the server rather
            // than keeping the local value.
            thermostat.ThermostatCoolSetPoint = 0;
            await thermostat.GetThermostatSetPointsAsync();
            Assert.Equal(73f, thermostat.ThermostatCoolSetPoint);

            await thermostat.SetThermostatModeAsync(DeviceItem.ThermostatMode.Heat);
            Assert.Equal(DeviceItem.ThermostatMode.Heat, thermostat.ThermostatMode);
            await thermostat.SetThermostatSetPointAsync(66);
            await thermostat.GetThermostatSetPointsAsync();
            // In Heat mode 66 lands on the heat point, and the cool point keeps the 73 set
            // earlier.
            Assert.Equal((66f, 73f), (thermostat.ThermostatHeatSetPoint, thermostat.ThermostatCoolSetPoint));
        }

        [Fact]
        public async Task TemperaturePressesWithinTwoSecondsMergeIntoOneCommand()
        {
            var data = await LoadAsync();
            var thermostat = data.GetDevice("14");
            await thermostat.GetStatusAsync();
            var devices = SimpleIocDevices();

            // The first two presses are not awaited and the third comes 600 ms later, yet the
            // cached cool point rises at once, 75 to 76 to 77 to 78.
            var first = thermostat.IncreaseThermostatTempAsync();
            var second = thermostat.IncreaseThermostatTempAsync();
            await Task.Delay(600);
            var third = thermostat.IncreaseThermostatTempAsync();
            Assert.Equal(78f, thermostat.ThermostatCoolSetPoint);

            await Task.WhenAll(first, second);
            // The first two presses complete while the server still holds 75, so they sent no
            // command of their own; only the third press sends the merged 78.
            Assert.Equal(75f, (await devices.GetDeviceThermostatSetPointsAsync(14)).coolpoint);
            await third;
            Assert.Equal(78f, (await devices.GetDeviceThermostatSetPointsAsync(14)).coolpoint);

            await thermostat.SetThermostatModeAsync(DeviceItem.ThermostatMode.Auto);
            await Task.WhenAll(thermostat.DecreaseThermostatTempAsync(), thermostat.DecreaseThermostatTempAsync());
            var points = await devices.GetDeviceThermostatSetPointsAsync(14);
            // In Auto mode each press moves both points, so two decreases take cool from 78 to 76
            // and heat from 68 to 66.
            Assert.Equal((76f, 66f), (points.coolpoint, points.heatpoint));
            Assert.Equal((76f, 66f), (thermostat.ThermostatCoolSetPoint, thermostat.ThermostatHeatSetPoint));
        }

        [Fact]
        public async Task TemperatureStaysInRangeAndRollsBackWhenTheCommandFails()
        {
            var data = await LoadAsync();
            var thermostat = data.GetDevice("14");
            await thermostat.GetStatusAsync();
            await thermostat.SetThermostatSetPointAsync(97);

            // An increase from 97 leaves the point unchanged.
            await thermostat.IncreaseThermostatTempAsync();
            Assert.Equal(97f, thermostat.ThermostatCoolSetPoint);

            var press = thermostat.DecreaseThermostatTempAsync();
            // The cached point drops to 96 before any command reaches the server.
            Assert.Equal(96f, thermostat.ThermostatCoolSetPoint);
            // Stopping the server makes the pending command fail, and the cached point must return
            // to 97.
            TestCloud.Stop();
            await Assert.ThrowsAnyAsync<Exception>(() => press);
            Assert.Equal(97f, thermostat.ThermostatCoolSetPoint);
        }

        [Fact]
        public async Task SceneOnUpdatesItsDevicesThroughSceneHelper()
        {
            var data = await LoadAsync();
            var scene = data.GetScene("201");
            await scene.TurnOnAsync();
            // The asserts read through data.GetDevice, so they rely on MainViewModel.DeviceList
            // holding the same items that DataService holds.
            new SceneHelper().UpdateSceneDeviceStatuses(scene, new MainViewModel(data).DeviceList, true);

            Assert.Equal((50, 100), (data.GetDevice("11").OnLevel, data.GetDevice("17").OnLevel));
            // The server itself confirms device 11 at the scene's level of 50.
            Assert.Equal(50, await SimpleIocDevices().GetDeviceStatusAsync(11));

            await scene.TurnOffAsync();
            Assert.Equal(0, await SimpleIocDevices().GetDeviceStatusAsync(17));
        }

        /// <summary>
        /// Resolves the IDeviceService that SignInAsync registered.
        /// </summary>
        static IDeviceService SimpleIocDevices() => GalaSoft.MvvmLight.Ioc.SimpleIoc.Default.GetInstance<IDeviceService>();
    }
}
