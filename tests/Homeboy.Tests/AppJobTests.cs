using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Homeboy.Tests
{
    /// <summary>
    /// The app's jobs, through its own activities on the phone stand-in and the cloud stand-in.
    /// Each new Phone is a new launch; the data folder (shared preferences) carries over.
    /// </summary>
    public class AppJobTests : IDisposable
    {
        readonly string data = Path.Combine(Path.GetTempPath(), "homeboy-test-" + Guid.NewGuid().ToString("N"));
        string screen;
        readonly System.Text.StringBuilder transcript = new System.Text.StringBuilder();

        public AppJobTests() => TestCloud.Fresh();

        public void Dispose() => Directory.Delete(data, true);

        Phone.Phone Launch()
        {
            var phone = new Phone.Phone(data);
            transcript.AppendLine(screen = phone.Screen);
            return phone;
        }

        string Do(Phone.Phone phone, params string[] lines)
        {
            foreach (var line in lines) transcript.AppendLine(screen = phone.Command(line));
            return screen;
        }

        Phone.Phone SignedIn(string email = "ann@example.com", string password = "homeboy1")
        {
            var phone = Launch();
            Do(phone, "type EmailField " + email, "type PasswordField " + password, "tap LoginButton");
            return phone;
        }

        /// <summary>Stops the cloud and holds each connection to its port unanswered until disposed.</summary>
        sealed class SilentCloud : IDisposable
        {
            readonly TcpListener listener = new TcpListener(IPAddress.Loopback, new Uri(TestCloud.ApiUrl).Port);
            readonly List<Socket> held = new List<Socket>();

            public SilentCloud()
            {
                TestCloud.Stop();
                listener.Start();
                _ = Task.Run(async () =>
                {
                    try { while (true) held.Add(await listener.AcceptSocketAsync()); }
                    catch (Exception) { }
                });
            }

            public void Dispose()
            {
                listener.Stop();
                foreach (var socket in held.ToArray()) socket.Close();
            }
        }

        [Fact]
        public void LaunchSignedOutOpensSignInAndAPasswordOpensTheMainScreen()
        {
            var phone = Launch();
            Assert.StartsWith("== SignInActivity: Sign In", screen);
            Assert.Contains("Button #LoginButton \"Sign In\"", screen);

            Do(phone, "type EmailField ann@example.com", "type PasswordField homeboy1", "done PasswordField");
            Assert.StartsWith("== MainActivity: Homeboy", screen);
        }

        [Fact]
        public void SignInErrorPathsShowTheCodesMessages()
        {
            var phone = Launch();
            Do(phone, "tap LoginButton");
            Assert.Contains("EditText #EmailField (field red)", screen);
            Assert.DoesNotContain("#progressBarBack", screen);
            Assert.Contains("#EmailErrorTextView \"Please enter your email address.\" (red)", screen);

            Do(phone, "type EmailField ann@example.com", "tap LoginButton");
            Assert.Contains("#PasswordErrorTextView \"Please enter your password.\" (red)", screen);

            Do(phone, "type PasswordField wrong", "tap LoginButton");
            Assert.Contains("#PasswordErrorTextView \"The email or password is incorrect.\" (red)", screen);

            Do(phone, "type EmailField bob@example.com", "type PasswordField homeboy2", "tap LoginButton");
            Assert.Contains("dialog: No Hub Found: No compatible hub (Hub 2) was found on your account. [OK]", screen);
            Do(phone, "ok");
            Assert.DoesNotContain("dialog:", screen);

            Do(phone, "type EmailField cal@example.com", "type PasswordField homeboy3", "tap LoginButton");
            Assert.Contains("dialog: Error: Something went wrong. Please try again.", screen);

            TestCloud.Stop();
            Do(phone, "ok", "tap LoginButton");
            Assert.Contains("dialog: No Connection:", screen);
            Assert.StartsWith("== SignInActivity", screen);

            using (new SilentCloud())
            {
                Do(phone, "ok", "tap LoginButton");
                Assert.Contains("    View #progressBarBack\n    ProgressBar #progressBar", screen);
            }
            Do(phone, "wait 1");
            Assert.Contains("dialog: No Connection:", screen);
            Assert.DoesNotContain("#progressBar", screen);
        }

        [Fact]
        public void RememberMeFillsTheSavedEmailOnTheNextLaunch()
        {
            Do(SignedIn(), "menu SignOut");
            Launch();
            Assert.Contains("EditText #EmailField \"ann@example.com\"", screen);
            Assert.Contains("#RememberMeCheckBox \"Remember me\" [x]", screen);

            var phone = Launch();
            Do(phone, "tap RememberMeCheckBox");
            Launch();
            Assert.Contains("#RememberMeCheckBox \"Remember me\" [ ]", screen);
            Assert.Contains("EditText #EmailField\n", screen);
        }

        [Fact]
        public void KeepMeSignedInUsesTheSavedTokenAndAlertsWhenItIsRefused()
        {
            SignedIn();
            Launch();
            Assert.StartsWith("== MainActivity: Homeboy", screen);

            TestCloud.Fresh();
            var phone = Launch();
            Assert.Contains("dialog: Sign In Error: Could not automatically sign you in.", screen);
            Do(phone, "ok");
            Assert.StartsWith("== SignInActivity", screen);
        }

        [Fact]
        public void MainScreenListsFavoritesDevicesScenesAndTheChosenRoom()
        {
            var phone = SignedIn();
            Assert.Contains("TabLayout #tabs: [Favorites] | Devices | Scenes | Groups", screen);
            Assert.Contains("row 0: LinearLayout\n            TextView #listHeaderText1 \"Scenes\"", screen);
            Assert.Contains("TextView #itemText1 \"Evening\"", screen);
            Assert.Contains("TextView #listHeaderText1 \"Devices\"", screen);
            Assert.Contains("TextView #itemText1 \"Hallway Thermostat\"\n            TextView #itemText2 \"72°\"", screen);
            Assert.DoesNotContain("#EmptyText", screen);

            Do(phone, "tab 1");
            Assert.Contains("TextView #itemText1 \"Living Room Fan\"\n            TextView #itemText2 \"Low | 40%\"", screen);
            Assert.Contains("TextView #itemText1 \"Porch Light\"\n            TextView #itemText2 \"100%\"", screen);
            Assert.DoesNotContain("Garage Door Sensor", screen);

            Do(phone, "tab 2");
            Assert.Contains("#itemText1 \"Movie Night\"", screen);

            Do(phone, "tab 3");
            Assert.StartsWith("== MainActivity: \n", screen);
            Assert.Contains("Spinner #GroupSelectionSpinner: Basement", screen);
            Assert.Contains("#itemText1 \"Basement Thermostat\"", screen);
            Do(phone, "pick 1");
            Assert.Contains("Spinner #GroupSelectionSpinner: Garage", screen);
            Assert.Contains("TextView #EmptyText \"Nothing here yet.\"", screen);

            Do(phone, "tab 0");
            Assert.DoesNotContain("#GroupSelectionSpinner", screen);
        }

        [Fact]
        public void RefreshFromTheMenuShowsTheProgressAndStartsWithTheVisibleTab()
        {
            var phone = SignedIn();
            Do(phone, "tab 3", "pick 3");
            Assert.Contains("Spinner #GroupSelectionSpinner: Living Room", screen);

            using (new SilentCloud())
            {
                Do(phone, "menu RefreshDeviceStatus");
                Assert.Contains("ProgressBar #ItemRequestProgressBarLayout", screen);
                Assert.Contains("TextView #itemText1 \"Living Room Fan\"\n            ProgressBar #itemBusy", screen);
                Assert.Contains("TextView #itemText1 \"Porch Light\"\n            TextView #itemText2", screen);
            }
            Do(phone, "wait 2");
            Assert.DoesNotContain("ProgressBar", screen);
        }

        [Fact]
        public void LightScreenTurnsOnOffAndToALevel()
        {
            var phone = SignedIn();
            Do(phone, "tab 1", "row 3");
            Assert.StartsWith("== LightActivity: Kitchen Light", screen);
            Assert.Contains("TextView #StatusText \"Off\"", screen);
            Assert.Contains("<light_off>", screen);

            Do(phone, "tap TurnOnButton");
            Assert.Contains("TextView #StatusText \"100%\"", screen);
            Assert.Contains("<light_on>", screen);
            Do(phone, "slide Slider 40");
            Assert.Contains("TextView #StatusText \"40%\"", screen);
            Do(phone, "tap TurnOffButton");
            Assert.Contains("TextView #StatusText \"Off\"", screen);

            var devices = new Homeboy.Insteon.Services.DeviceService(TestCloud.SignInAsync().GetAwaiter().GetResult());
            devices.TurnDeviceOnAsync(11, 65).GetAwaiter().GetResult();
            Do(phone, "menu action_UpdateStatus");
            Assert.Contains("TextView #StatusText \"65%\"", screen);
        }

        [Fact]
        public void ApplianceScreenTurnsOnAndOff()
        {
            var phone = SignedIn();
            Do(phone, "tab 1", "row 1");
            Assert.StartsWith("== ApplianceActivity: Coffee Maker", screen);
            Assert.Contains("TextView #StatusText \"Off\"", screen);
            Do(phone, "tap TurnOnButton");
            Assert.Contains("TextView #StatusText \"On\"", screen);
            Assert.Contains("<switch_on>", screen);
            Do(phone, "tap TurnOffButton");
            Assert.Contains("TextView #StatusText \"Off\"", screen);
            Assert.Contains("<switch_off>", screen);
        }

        [Fact]
        public void LightAndFanScreenSetsTheLightAndEachFanSpeed()
        {
            var phone = SignedIn();
            Do(phone, "tab 1", "row 4");
            Assert.StartsWith("== LightFanActivity: Living Room Fan", screen);
            Assert.Contains("TextView #StatusText \"Low | 40%\"", screen);
            Assert.Contains("#toggleButton_FanButtonLow \"Low\" [x]", screen);

            Do(phone, "tap TurnOffButton");
            Assert.Contains("TextView #StatusText \"Low | Off\"", screen);
            Do(phone, "slide Slider 70");
            Assert.Contains("TextView #StatusText \"Low | 70%\"", screen);
            Do(phone, "tap TurnOnButton");
            Assert.Contains("TextView #StatusText \"Low | 100%\"", screen);

            foreach (var (button, label) in new[] { ("High", "High"), ("Medium", "Med"), ("Off", "Off"), ("Low", "Low") })
            {
                Do(phone, "tap toggleButton_FanButton" + button);
                Assert.Contains($"TextView #StatusText \"{label} | 100%\"", screen);
                Assert.Contains($"#toggleButton_FanButton{button} \"{label}\" [x]", screen);
                Assert.Single(screen.Split('\n'), l => l.Contains("toggleButton_FanButton") && l.EndsWith("[x]"));
            }
        }

        [Fact]
        public void ThermostatScreenSetsModesFanModesAndMergedTemperaturePresses()
        {
            var phone = SignedIn();
            Do(phone, "tab 1", "row 2");
            Assert.StartsWith("== ThermostatActivity: Hallway Thermostat", screen);
            Assert.Contains("#thermoModeCool \"Cool\" [x]", screen);
            Assert.Contains("TextView #txtThermoCoolSetPoint \"75°\"", screen);
            Assert.DoesNotContain("#txtThermoHeatSetPoint", screen);

            Do(phone, "tap thermoBtnIncrease", "tap thermoBtnIncrease", "wait 3", "back", "row 2");
            Assert.Contains("TextView #txtThermoCoolSetPoint \"77°\"", screen);
            Do(phone, "tap thermoBtnDecrease", "wait 3");
            Assert.Contains("TextView #txtThermoCoolSetPoint \"76°\"", screen);

            Do(phone, "tap thermoModeHeat");
            Assert.Contains("#thermoModeHeat \"Heat\" [x]", screen);
            Assert.Contains("TextView #txtThermoHeatSetPoint \"68°\"", screen);
            Assert.DoesNotContain("#txtThermoCoolSetPoint", screen);

            Do(phone, "tap thermoModeAuto");
            Assert.Contains("TextView #txtThermoHeatSetPoint \"68°\"\n      TextView #thermoSetPointDivider \"|\"\n      TextView #txtThermoCoolSetPoint \"76°\"", screen);

            Do(phone, "tap thermoFanModeOn");
            Assert.Contains("#thermoFanModeOn \"On\" [x]", screen);
            Do(phone, "tap thermoFanModeAuto");
            Assert.Contains("#thermoFanModeAuto \"Cycle\" [x]", screen);

            Do(phone, "tap thermoModeOff");
            Assert.Contains("#thermoModeOff \"Off\" [x]", screen);
            Assert.DoesNotContain("#thermoTempControlContainer", screen);
            Assert.Contains("#thermoFanModeAuto \"Auto\" [x]", screen);
        }

        [Fact]
        public void SceneOnAndOffReportBackAndUpdateTheSceneDevices()
        {
            var phone = SignedIn();
            Do(phone, "row 1");
            Assert.StartsWith("== SceneActivity: Evening", screen);

            Do(phone, "tap button_TurnOn");
            Assert.StartsWith("== MainActivity", screen);
            Assert.Contains("snackbar: Scene executed successfully.", screen);
            Assert.Contains("TextView #itemText1 \"Kitchen Light\"\n            TextView #itemText2 \"50%\"", screen);

            Do(phone, "tab 1");
            Assert.Contains("TextView #itemText1 \"Porch Light\"\n            TextView #itemText2 \"100%\"", screen);
            Do(phone, "tab 2", "row 0", "tap button_TurnOff");
            Assert.Contains("snackbar: Scene executed successfully.", screen);
            Do(phone, "tab 1");
            Assert.Contains("TextView #itemText1 \"Kitchen Light\"\n            TextView #itemText2 \"Off\"", screen);
            Assert.Contains("TextView #itemText1 \"Porch Light\"\n            TextView #itemText2 \"Off\"", screen);
        }

        [Fact]
        public void SettingsShowTheHouseAndVersionOpenTheLinksAndKeepTheSignInChoice()
        {
            var phone = SignedIn();
            Do(phone, "menu Settings");
            Assert.StartsWith("== SettingsActivity: Settings", screen);
            Assert.Contains("TextView \"Connected home\"\n          TextView \"Maple Street\"", screen);
            Assert.Contains("TextView \"Version\"\n          TextView \"1.0 (1)\"", screen);
            Assert.Contains("TextView \"Keep me signed in\"\n          CheckBox [x]", screen);

            Do(phone, "pref homeboy_web");
            Assert.Contains("log: opened https://example.com/", screen);
            Do(phone, "pref privacy");
            Assert.Contains("log: opened https://example.com/privacy", screen);
            Do(phone, "pref support");
            Assert.Contains("log: opened https://example.com/support", screen);

            Do(phone, "pref keep_me_signed_in");
            Assert.Contains("TextView \"Keep me signed in\"\n          CheckBox [ ]", screen);
            Launch();
            Assert.StartsWith("== SignInActivity", screen);
            Assert.DoesNotContain("dialog:", screen);
        }

        [Fact]
        public void SignOutClearsTheTokenAndShowsSignIn()
        {
            var phone = SignedIn();
            Do(phone, "menu SignOut");
            Assert.StartsWith("== SignInActivity", screen);
            Assert.DoesNotContain("refresh_token", File.ReadAllText(Path.Combine(data, "shared_prefs.json")));

            Launch();
            Assert.StartsWith("== SignInActivity", screen);
        }

        [Fact]
        public void AnalyticsHitsReachTheLogOnlyInARelease()
        {
            var phone = SignedIn("ann@example.com", "wrong");
            Do(phone, "type PasswordField homeboy1", "tap LoginButton", "tab 1", "row 3");
            string log = transcript.ToString();
#if DEBUG
            Assert.DoesNotContain("log: analytics", log);
#else
            Assert.Contains("log: analytics UA-XXXXXXXX-X: type=screenview screen=Sign In", log);
            Assert.Contains("type=exception description=The email or password you entered is incorrect. fatal=False", log);
            Assert.Contains("type=screenview screen=Main", log);
            Assert.Contains("type=screenview screen=Light Device", log);
#endif
        }
    }
}
