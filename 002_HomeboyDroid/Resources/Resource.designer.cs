#pragma warning disable 1591
// Written by hand to match the files under Resources/, as the Xamarin.Android build would
// generate it from them.

namespace Homeboy.Droid
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		public partial class Attribute
		{
			public const int alwaysShowMarker = 0x7f010001;
			public const int markerEnabled = 0x7f010000;
		}

		public partial class Drawable
		{
			public const int cool = 0x7f020000;
			public const int fan_off = 0x7f020001;
			public const int fan_off1 = 0x7f020002;
			public const int fan_off2 = 0x7f020003;
			public const int fan_on = 0x7f020004;
			public const int fan_on1 = 0x7f020005;
			public const int fan_on2 = 0x7f020006;
			public const int light_off = 0x7f020007;
			public const int light_on = 0x7f020008;
			public const int mode_auto_on = 0x7f020009;
			public const int mode_cool_on = 0x7f02000a;
			public const int mode_heat_on = 0x7f02000b;
			public const int scenes = 0x7f02000c;
			public const int switch_off = 0x7f02000d;
			public const int switch_on = 0x7f02000e;
			public const int thermo_cool = 0x7f02000f;
			public const int thermo_heat = 0x7f020010;
			public const int thermo_off = 0x7f020011;
			public const int thermo_program = 0x7f020012;
		}

		public partial class Mipmap
		{
			public const int ic_homeboy_launcher = 0x7f030000;
		}

		public partial class Layout
		{
			public const int ApplianceDeviceLayout = 0x7f040000;
			public const int DeviceThermostatCTR12 = 0x7f040001;
			public const int FavoriteListFragment = 0x7f040002;
			public const int LightDeviceLayout = 0x7f040003;
			public const int LightFanDeviceLayout = 0x7f040004;
			public const int ListHeaderTile = 0x7f040005;
			public const int ListItemSpinner = 0x7f040006;
			public const int ListItemSpinnerDropdown = 0x7f040007;
			public const int ListItemTile = 0x7f040008;
			public const int Main = 0x7f040009;
			public const int SceneLayout = 0x7f04000a;
			public const int SettingsView = 0x7f04000b;
			public const int SignInView = 0x7f04000c;
			public const int SpecificDeviceListView = 0x7f04000d;
		}

		public partial class Xml
		{
			public const int Defaults = 0x7f050000;
		}

		public partial class Dimension
		{
			public const int seekbar_circle_radius = 0x7f060000;
			public const int thermostat_mode_button_text_size = 0x7f060001;
		}

		public partial class String
		{
			public const int app_name = 0x7f070000;
			public const int create_account = 0x7f07000a;
			public const int email_hint = 0x7f070001;
			public const int empty_list = 0x7f07000b;
			public const int fan_high = 0x7f070011;
			public const int fan_low = 0x7f07000f;
			public const int fan_medium = 0x7f070010;
			public const int fan_off = 0x7f07000e;
			public const int invalid_email_missing_error = 0x7f070005;
			public const int invalid_password_error = 0x7f070007;
			public const int invalid_password_missing_error = 0x7f070006;
			public const int login_email_error = 0x7f070003;
			public const int login_password_error = 0x7f070004;
			public const int menu_refresh = 0x7f070019;
			public const int menu_settings = 0x7f07001a;
			public const int menu_sign_out = 0x7f07001b;
			public const int menu_update_status = 0x7f07001c;
			public const int password_hint = 0x7f070002;
			public const int preferences_about = 0x7f070027;
			public const int preferences_account = 0x7f070026;
			public const int preferences_connected_home = 0x7f070028;
			public const int preferences_connected_home_tag = 0x7f070021;
			public const int preferences_homeboy_web = 0x7f07002b;
			public const int preferences_homeboy_web_tag = 0x7f070023;
			public const int preferences_login = 0x7f070029;
			public const int preferences_login_tag = 0x7f07001e;
			public const int preferences_privacy = 0x7f07002c;
			public const int preferences_privacy_tag = 0x7f070024;
			public const int preferences_refresh_token_tag = 0x7f070020;
			public const int preferences_remember_tag = 0x7f07001d;
			public const int preferences_support = 0x7f07002d;
			public const int preferences_support_tag = 0x7f070025;
			public const int preferences_user_email_tag = 0x7f07001f;
			public const int preferences_version = 0x7f07002a;
			public const int preferences_version_tag = 0x7f070022;
			public const int remember_me = 0x7f070008;
			public const int sign_in = 0x7f070009;
			public const int thermo_fanmode_auto = 0x7f070016;
			public const int thermo_fanmode_cycle = 0x7f070017;
			public const int thermo_fanmode_on = 0x7f070018;
			public const int thermo_mode_auto = 0x7f070015;
			public const int thermo_mode_cool = 0x7f070013;
			public const int thermo_mode_heat = 0x7f070014;
			public const int thermo_mode_off = 0x7f070012;
			public const int turn_off = 0x7f07000d;
			public const int turn_on = 0x7f07000c;
		}

		public partial class Id
		{
			public const int CreateAccountTextView = 0x7f090031;
			public const int EmailErrorTextView = 0x7f09002c;
			public const int EmailField = 0x7f09002b;
			public const int EmptyText = 0x7f090014;
			public const int FavoriteRecyclerView = 0x7f090013;
			public const int GridRecyclerView = 0x7f090034;
			public const int GroupSelectionSpinner = 0x7f090023;
			public const int ItemRequestProgressBarLayout = 0x7f090025;
			public const int LoginButton = 0x7f090030;
			public const int MainCoordinatorLayout = 0x7f090021;
			public const int NoDeviceListTextView = 0x7f090035;
			public const int PasswordErrorTextView = 0x7f09002e;
			public const int PasswordField = 0x7f09002d;
			public const int RefreshDeviceStatus = 0x7f090037;
			public const int RememberMeCheckBox = 0x7f09002f;
			public const int Settings = 0x7f090038;
			public const int SettingsFrameLayout = 0x7f09002a;
			public const int SignOut = 0x7f090039;
			public const int Slider = 0x7f090015;
			public const int StatusText = 0x7f090004;
			public const int ToolBar = 0x7f090022;
			public const int TurnOffButton = 0x7f090006;
			public const int TurnOnButton = 0x7f090005;
			public const int action_UpdateStatus = 0x7f090036;
			public const int button_TurnOff = 0x7f090028;
			public const int button_TurnOn = 0x7f090027;
			public const int container = 0x7f090000;
			public const int divider = 0x7f09001b;
			public const int imageView_Image = 0x7f090003;
			public const int itemBusy = 0x7f090020;
			public const int itemImage = 0x7f09001d;
			public const int itemText1 = 0x7f09001e;
			public const int itemText2 = 0x7f09001f;
			public const int listHeaderText1 = 0x7f09001c;
			public const int progressBar = 0x7f090033;
			public const int progressBarBack = 0x7f090032;
			public const int progressBar_IsBusy = 0x7f090002;
			public const int tabs = 0x7f090024;
			public const int thermoBtnDecrease = 0x7f09000e;
			public const int thermoBtnIncrease = 0x7f090012;
			public const int thermoFanModeAuto = 0x7f09000b;
			public const int thermoFanModeOn = 0x7f09000c;
			public const int thermoModeAuto = 0x7f09000a;
			public const int thermoModeCool = 0x7f090008;
			public const int thermoModeHeat = 0x7f090009;
			public const int thermoModeOff = 0x7f090007;
			public const int thermoSetPointDivider = 0x7f090010;
			public const int thermoTempControlContainer = 0x7f09000d;
			public const int toggleButton_FanButtonHigh = 0x7f09001a;
			public const int toggleButton_FanButtonLow = 0x7f090018;
			public const int toggleButton_FanButtonMedium = 0x7f090019;
			public const int toggleButton_FanButtonOff = 0x7f090017;
			public const int toggleGroup_FanButtons = 0x7f090016;
			public const int toolbar = 0x7f090001;
			public const int toolbarView = 0x7f090029;
			public const int txtThermoCoolSetPoint = 0x7f090011;
			public const int txtThermoHeatSetPoint = 0x7f09000f;
			public const int viewpager = 0x7f090026;
		}

		public partial class Menu
		{
			public const int device = 0x7f080000;
			public const int main_menu = 0x7f080001;
		}

		public partial class Styleable
		{
			public static int[] CustomSeekBar = new int[] {
					0x7f010000,
					0x7f010001};
			public const int CustomSeekBar_alwaysShowMarker = 1;
			public const int CustomSeekBar_markerEnabled = 0;
		}
	}
}
#pragma warning restore 1591
