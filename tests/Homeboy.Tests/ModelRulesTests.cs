/*
 * Checks the model and helper rules that run without the cloud. These cover DeviceItem's status
 * text and wire-value conversions, DeviceList filtering by category, the grouping collection that
 * lists scenes and devices, SceneHelper's member updates, and DataService test data feeding
 * MainViewModel. Devices come from the Device helper, so within a case only ID and category vary.
 * Several tests change shared view models step by step, so each assertion depends on the steps
 * above it.
 */
using System.Collections.ObjectModel;
using Homeboy.Insteon.Models.Devices;
using Homeboy.Insteon.Models.Houses;
using Homeboy.Insteon.Models.Scenes;
using Homeboy.Shared.Helpers;
using Homeboy.Shared.Services;
using Homeboy.Shared.ViewModels;
using Newtonsoft.Json;
using Xunit;

namespace Homeboy.Tests
{
    /// <summary>
    /// Rules of the client models and the shared helpers that need no server.
    /// </summary>
    public class ModelRulesTests
    {
        /// <summary>
        /// Builds a device in house 2 named after its ID. Category and subcategory are what the
        /// status-text rules below branch on.
        /// </summary>
        static DeviceItem Device(int id, int devCat, int subCat = 0, int house = 2) =>
            new DeviceItem(house, id, "Device " + id, devCat, subCat, false);

        [Fact]
        public void StatusTextFollowsTheCategory()
        {
            var light = Device(1, 1);
            // Before any level is set, the text is empty rather than Off.
            Assert.Equal("", light.Status.Value);
            light.Status.OnLevel = 50;
            Assert.Equal("50%", light.Status.Value);
            // A level of 99 is expected to read as 100%, so the text is not always the raw number.
            light.Status.OnLevel = 99;
            Assert.Equal("100%", light.Status.Value);
            light.Status.OnLevel = 0;
            Assert.Equal("Off", light.Status.Value);

            // Category 1 with subcategory 46 shows the speed, then the level, joined by a bar.
            var fan = Device(2, 1, 46);
            fan.Status.OnLevel = 40;
            fan.Status.FanSpeed = DeviceItem.FanSpeed.Low;
            Assert.Equal("Low | 40%", fan.Status.Value);

            // For category 2, any nonzero level reads as On rather than as a percentage.
            var appliance = Device(3, 2);
            appliance.Status.OnLevel = 30;
            Assert.Equal("On", appliance.Status.Value);
            Assert.True(appliance.Status.IsOn);

            // A thermostat shows its temperature with one decimal. IsOn follows the mode: false
            // before a mode is set, true once Heat is chosen.
            var thermostat = Device(4, 5, 11);
            thermostat.Status.ThermostatTemp = 72.5f;
            Assert.Equal("72.5°", thermostat.Status.Value);
            Assert.False(thermostat.Status.IsOn);
            thermostat.Status.ThermostatMode = DeviceItem.ThermostatMode.Heat;
            Assert.True(thermostat.Status.IsOn);

            // An unlisted category falls back to a dash, whatever its level.
            var other = Device(5, 7);
            other.Status.OnLevel = 1;
            Assert.Equal("-", other.Status.Value);
        }

        [Fact]
        public void WireValuesParseAndConvertBothWays()
        {
            foreach (DeviceItem.FanSpeed speed in new[] { DeviceItem.FanSpeed.Off, DeviceItem.FanSpeed.Low, DeviceItem.FanSpeed.Medium, DeviceItem.FanSpeed.High })
            {
                // ParseFanSpeed converts in both directions, and the round trip must return the
                // same speed for each known value.
                Assert.Equal(speed, DeviceItem.ParseFanSpeed(DeviceItem.ParseFanSpeed(speed)));
            }
            // Unknown has no wire value and maps to null, while an unrecognised wire string maps
            // to Unknown instead of throwing.
            Assert.Null(DeviceItem.ParseFanSpeed(DeviceItem.FanSpeed.Unknown));
            Assert.Equal(DeviceItem.FanSpeed.Unknown, DeviceItem.ParseFanSpeed("fast"));

            foreach (DeviceItem.ThermostatMode mode in new[] { DeviceItem.ThermostatMode.Off, DeviceItem.ThermostatMode.Cool, DeviceItem.ThermostatMode.Heat, DeviceItem.ThermostatMode.Auto })
            {
                Assert.Equal(mode, DeviceItem.ConvertThermostatMode(DeviceItem.ConvertThermostatMode(mode)));
            }
            // Off goes over the wire as all_off, and Unknown converts to an empty string.
            Assert.Equal("all_off", DeviceItem.ConvertThermostatMode(DeviceItem.ThermostatMode.Off));
            Assert.Equal("", DeviceItem.ConvertThermostatMode(DeviceItem.ThermostatMode.Unknown));

            Assert.Equal(DeviceItem.ThermostatFanMode.On, DeviceItem.ConvertThermostatFanMode(DeviceItem.ConvertThermostatFanMode(DeviceItem.ThermostatFanMode.On)));
            Assert.Equal(DeviceItem.ThermostatFanMode.Auto, DeviceItem.ConvertThermostatFanMode(DeviceItem.ConvertThermostatFanMode(DeviceItem.ThermostatFanMode.Auto)));
            Assert.Equal(DeviceItem.ThermostatUnit.Fahrenheit, DeviceItem.ConvertThermostatUnit("f"));
            Assert.Equal(DeviceItem.ThermostatUnit.Celsius, DeviceItem.ConvertThermostatUnit("c"));
            // The percent sign is dropped, and null gives 0.
            Assert.Equal(45f, DeviceItem.ConvertThermostatHumidity("45%"));
            Assert.Equal(0f, DeviceItem.ConvertThermostatHumidity(null));
        }

        [Fact]
        public void DeviceListKeepsOnlySupportedCategories()
        {
            // Five devices go in and devices 1, 2 and 3 come out. The 5/20 entry is dropped
            // although 5/11 is kept, so the subcategory decides too, not only the category.
            var list = JsonConvert.DeserializeObject<DeviceList>(
                "{\"DeviceList\":[{\"DeviceID\":1,\"DevCat\":1,\"SubCat\":46},{\"DeviceID\":2,\"DevCat\":2,\"SubCat\":9}," +
                "{\"DeviceID\":3,\"DevCat\":5,\"SubCat\":11},{\"DeviceID\":4,\"DevCat\":5,\"SubCat\":20},{\"DeviceID\":5,\"DevCat\":7,\"SubCat\":0}]}");
            Assert.Equal(new[] { 1, 2, 3 }, list.SupportedItems.Select(d => d.DeviceID));
            // A list with nothing deserialized into it yields an empty sequence, which
            // Assert.Empty requires to be non-null.
            Assert.Empty(new DeviceList().SupportedItems);
        }

        [Fact]
        public void GroupsLeaveOutEmptySectionsAndReportTheDeviceSection()
        {
            var scenes = new ObservableCollection<SceneViewModel> { new SceneViewModel(new SceneItem(2, 1, "Scene", true)) };
            var devices = new ObservableCollection<DeviceViewModel> { new DeviceViewModel(Device(1, 1)), new DeviceViewModel(Device(2, 2)) };

            // With both collections filled, scenes form section 0 and devices section 1.
            var both = new ObservableCollectionGroups(scenes, devices);
            Assert.Equal(2, both.Count);
            Assert.Equal("Scenes", both[0].Name);
            Assert.Equal("Devices", both[1].Name);
            var changes = new List<(int section, int row)>();
            both.ItemChanged += (s, item, section, row) => changes.Add((section, row));
            // Renaming the second device raises ItemChanged with its section and row, (1, 1), so a
            // list can redraw just that cell.
            devices[1].Name = "Renamed";
            Assert.Equal(new[] { (1, 1) }, changes);

            // With no scenes, the Scenes section is left out entirely, so devices become section 0
            // and the same kind of change reports (0, 0).
            var devicesOnly = new ObservableCollectionGroups(new ObservableCollection<SceneViewModel>(), devices);
            Assert.False(devicesOnly.HasScenes);
            Assert.Single(devicesOnly);
            var onlyChanges = new List<(int section, int row)>();
            devicesOnly.ItemChanged += (s, item, section, row) => onlyChanges.Add((section, row));
            devices[0].Name = "Renamed too";
            Assert.Equal(new[] { (0, 0) }, onlyChanges);

            // Null collections are accepted and simply give no items.
            Assert.False(new ObservableCollectionGroups(null, null).HasItems);
        }

        [Fact]
        public void SceneHelperScalesMemberLevelsToPercent()
        {
            Assert.Equal("ID: 1, Name: Scene", new SceneItem(2, 1, "Scene", false).ToString());
            var scene = new SceneItem(2, 1, "Scene", false)
            {
                DeviceListItems = new[] { new SceneItem.SceneDeviceItem(1, 255), new SceneItem.SceneDeviceItem(2, 128) }
            };
            var devices = new ObservableCollection<DeviceViewModel>
            {
                new DeviceViewModel(Device(1, 1)), new DeviceViewModel(Device(2, 1)), new DeviceViewModel(Device(3, 1))
            };
            var helper = new SceneHelper();

            // With the scene on, each member's 0–255 level is turned into a percent: 255 gives 100
            // and 128 gives 50. Device 3 is not a member, so it reads 0 and its status stays
            // undefined.
            helper.UpdateSceneDeviceStatuses(new SceneViewModel(scene), devices, true);
            Assert.Equal(new int?[] { 100, 50, 0 }, devices.Select(d => d.OnLevel));
            Assert.False(devices[2].DeviceItem.Status.IsDefined);

            // Off sets the members back to 0.
            helper.UpdateSceneDeviceStatuses(new SceneViewModel(scene), devices, false);
            Assert.Equal(new int?[] { 0, 0, 0 }, devices.Select(d => d.OnLevel));
            Assert.Throws<ArgumentException>(() => helper.UpdateSceneDeviceStatuses(null, devices, true));
        }

        [Fact]
        public void TestDataSelectsTheFirstHub2HouseAndMainListsFollowTheHouse()
        {
            var data = new DataService();
            // The built-in test data selects house 2 and reports a compatible house.
            data.InitializeTestData();
            Assert.Equal("2", data.SelectedHouseID);
            Assert.True(data.HasCompatibleHouse);

            var main = new MainViewModel(data);
            // The main view model shows the 24 devices of the selected house, sorted by name. Its
            // favorites hold devices only, each one marked as a favorite.
            Assert.Equal(24, main.DeviceList.Count);
            Assert.Equal(main.DeviceList.Select(d => d.Name).OrderBy(n => n), main.DeviceList.Select(d => d.Name));
            Assert.True(main.FavoriteList.HasDevices);
            Assert.False(main.FavoriteList.HasScenes);
            Assert.All(main.FavoriteList.DeviceItems, d => Assert.True(d.IsFavorite));

            // The view model follows SelectedHouseID without being rebuilt. House 1 leaves the
            // device and favorite lists empty, and null also clears the scenes and rooms.
            data.SelectedHouseID = "1";
            Assert.Empty(main.DeviceList);
            Assert.False(main.FavoriteList.HasItems);
            data.SelectedHouseID = null;
            Assert.Empty(main.SceneList);
            Assert.Empty(main.RoomList);
            Assert.False(main.HasRooms);
        }
    }
}
