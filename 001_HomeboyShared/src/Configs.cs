/*
 * Holds app-wide constant settings: sign-in defaults, a thermostat buffer time, analytics options,
 * and Insteon client, URL, retry, naming and thermostat range values.
 */
namespace Homeboy.Shared
{
	public static class Configs
	{
		public const bool rememberMeDefault = false;
		public const bool keepMeSignedInDefault = false;

		public const int ThermostatTempChangeBufferTime = 2000;

		public static class GoogleAnalytics
		{
			public const string TrackingId = "YOUR_TRACKING_ID";
			public const int DispatchInterval = 30;
			public const bool TrackUncaughtExceptions = true;
			public const bool AllowIFDACollection = true;
		}

		public static class Insteon
		{
			public const string ClientId = "YOUR_CLIENT_ID";
			/// <summary>
			/// Read from the INSTEON_API_URL environment variable, falling back to the cloud
			/// address.
			/// </summary>
			public static readonly string ApiUrl = System.Environment.GetEnvironmentVariable("INSTEON_API_URL") ?? "https://connect.insteon.com/api/v2/";
			public const string PasswordResetUrl = "https://connect.insteon.com/Account/ResetPassword.aspx";

			public const int MaxRetryCount = 5;
			public const int RetryInterval = 500;

			public const string FavoriteRoomName = "Favorites";
			public const string Hub2Name = "HUB2";

			public const float ThermostatFahrenheitMinTemp = 35;  // Celsius 1.66
			public const float ThermostatFahrenheitMaxTemp = 97;  // Celsius 36.11
			/// <summary>
			/// These whole-number bounds differ slightly from the converted Fahrenheit ones, 2
			/// against 1.66 and 38 against 36.11.
			/// </summary>
			public const float ThermostatCelsiusMinTemp = 2;
			public const float ThermostatCelsiusMaxTemp = 38;
		}
	}
}
