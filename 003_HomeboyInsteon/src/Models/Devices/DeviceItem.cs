/*
 * Models a device record together with the string and enum translations used to read and format
 * its state. Each DeviceItem owns one DeviceStatus. The status is created in the parameterless
 * constructor and points back at its device, so it can choose a formatting rule from the device's
 * DevCat and SubCat. Status setters record readings and mark the status defined. Value then sends
 * the readings through the static Parse helpers to get a display string. The Convert and
 * ParseFanSpeed pairs map between command strings and enums, and give Unknown, null or an empty
 * string for anything they do not match.
 */
using System;
using System.Text.RegularExpressions;
using Newtonsoft.Json;

namespace Homeboy.Insteon.Models.Devices
{
	public class DeviceItem
	{
		#region Properties (reported by Insteon)

		public int HouseID { get; set; }
		public int DeviceID { get; set; }
		public string DeviceName { get; set; }
		public int IconID { get; set; }
		public int AlertOff { get; set; }
		public int AlertOn { get; set; }
		public bool AlertsEnabled { get; set; }
		public bool AutoStatus { get; set; }
		public bool BeepOnPress { get; set; }
		public bool BlinkOnTraffic { get; set; }
		public int ConfiguredGroups { get; set; }
		public string CustomOff { get; set; }
		public string CustomOn { get; set; }
		public int DayMask { get; set; }
		public int DevCat { get; set; }
		public int DeviceType { get; set; }
		public int DimLevel { get; set; }
		public bool EnableCustomOff { get; set; }
		public bool EnableCustomOn { get; set; }
		public bool Favorite { get; set; }
		public int FirmwareVersion { get; set; }
		public int Group { get; set; }
		public bool Humidity { get; set; }
		public int InsteonEngine { get; set; }
		public string InsteonID { get; set; }
		public int LEDLevel { get; set; }
		public int LinkWithHub { get; set; }
		public bool LocalProgramLock { get; set; }
		public string OffTime { get; set; }
		public string OnTime { get; set; }
		public int OperationFlags { get; set; }
		public int RampRate { get; set; }
		public string SerialNumber { get; set; }
		public int SubCat { get; set; }
		public bool TimerEnabled { get; set; }

		#endregion

		/// <summary>
		/// The device's only DeviceStatus; Status exposes it read-only, and it points back at this
		/// device.
		/// </summary>
		private DeviceStatus status;

		#region Device statuses

		/// <summary>
		/// Category codes compared in IsOn and Value. Because these are static readonly fields
		/// rather than constants, they cannot be switch labels, so Value uses Equals chains.
		/// </summary>
		public static class DevCats
		{
			public static readonly int Light = 1;
			public static readonly int Appliance = 2;
			public static readonly int Thermostat = 5;
		}

		/// <summary>
		/// Checked only when DevCat is Light, where it switches the status string to the
		/// fan-plus-light form.
		/// </summary>
		public static class SubCats
		{
			/// <summary>
			/// Fan linc fan speed feature
			/// </summary>
			public static readonly int FanLinc = 46;
		}

		#endregion

		#region Commands

		/// <summary>
		/// Exact, case-sensitive strings that ParseFanSpeed maps to and from FanSpeed.
		/// </summary>
		public const string FAN_SPEED_OFF = "off";
		public const string FAN_SPEED_LOW = "low";
		public const string FAN_SPEED_MEDIUM = "med";
		public const string FAN_SPEED_HIGH = "high";

		public const string COMMAND_THERMOSTAT_MODE_OFF = "all_off";
		public const string COMMAND_THERMOSTAT_MODE_COOL = "cool";
		public const string COMMAND_THERMOSTAT_MODE_HEAT = "heat";
		public const string COMMAND_THERMOSTAT_MODE_AUTO = "auto";

		public const string COMMAND_THERMOSTAT_FAN_MODE_ON = "fan_on";
		public const string COMMAND_THERMOSTAT_FAN_MODE_AUTO = "fan_auto";

		public const string COMMAND_THERMOSTAT_UNIT_CELCIUS = "c";
		public const string COMMAND_THERMOSTAT_UNIT_FAHRENHEIT = "f";

		/// <summary>
		/// Unknown is the zero value, so a fresh DeviceStatus reports FanSpeed.Unknown; the
		/// thermostat enums also start at Unknown.
		/// </summary>
		public enum FanSpeed
		{
			Unknown,
			Off,
			Low,
			Medium,
			High
		}

		public enum ThermostatUnit
		{
			Unknown,
			Celsius,
			Fahrenheit
		}

		/// <summary>
		/// IsOn relies on this order: every member after Off counts as on, and Unknown does not.
		/// </summary>
		public enum ThermostatMode
		{
			Unknown,
			Off,
			Cool,
			Heat,
			Auto,
			Program
		}

		public enum ThermostatFanMode
		{
			Unknown,
			On,
			Auto
		}

		#endregion




		/// <summary>
		/// Empty constructor for serialization
		/// </summary>
		public DeviceItem()
		{
			// The back-reference lets the status getters read DevCat and SubCat from the owning
			// device.
			this.status = new DeviceStatus(this);
		}

		/// <summary>
		/// Constructor (Homeboy)
		/// </summary>
		/// <param name="houseID"></param>
		/// <param name="deviceID"></param>
		/// <param name="deviceName"></param>
		/// <param name="devCat"></param>
		/// <param name="subCat"></param>
		/// <param name="isFavorite"></param>
		public DeviceItem(int houseID, int deviceID, string deviceName, int devCat, int subCat, bool isFavorite) : this()
		{
			// The this() call runs first, so the status exists before any field is set.
			HouseID = houseID;
			DeviceID = deviceID;
			DeviceName = deviceName;
			DevCat = devCat;
			SubCat = subCat;
			Favorite = isFavorite;
		}

		/// <summary>
		/// Example: DeviceID 42 gives "42".
		/// </summary>
		public string ID { get { return DeviceID.ToString(); } }

		public DeviceStatus Status { get { return status; } }

		/// <summary>
		/// Null gives "-", zero gives "Off", and any other value, negative included, gives "On".
		/// </summary>
		public static string ParseApplianceStatus(int? onLevel)
		{
			if (!onLevel.HasValue)
			{
				return "-";
			}

			if (onLevel == 0)
			{
				return "Off";
			}

			return "On";
		}

		public static string ParseLightStatus(int? onLevel)
		{
			if (!onLevel.HasValue)
			{
				return "-";
			}

			// 99 is treated as full brightness, so 99 shows "100%" while 50 shows "50%".
			switch (onLevel)
			{
				case 0:
					return "Off";
				case 99:
					return "100%";
				default:
					return onLevel + "%";
			}
		}

		/// <summary>
		/// Matching is exact, so "med" gives Medium but "Med" or null gives Unknown.
		/// </summary>
		public static FanSpeed ParseFanSpeed(string fanSpeed)
		{
			switch (fanSpeed)
			{
				case FAN_SPEED_OFF:
					return FanSpeed.Off;
				case FAN_SPEED_LOW:
					return FanSpeed.Low;
				case FAN_SPEED_MEDIUM:
					return FanSpeed.Medium;
				case FAN_SPEED_HIGH:
					return FanSpeed.High;
				default:
					return FanSpeed.Unknown;
			}
		}

		/// <summary>
		/// Reverse of the string overload; Unknown maps to null, so an Unknown speed has no command
		/// string.
		/// </summary>
		public static string ParseFanSpeed(FanSpeed fanSpeed)
		{
			switch (fanSpeed)
			{
				case FanSpeed.Off:
					return FAN_SPEED_OFF;
				case FanSpeed.Low:
					return FAN_SPEED_LOW;
				case FanSpeed.Medium:
					return FAN_SPEED_MEDIUM;
				case FanSpeed.High:
					return FAN_SPEED_HIGH;
				default:
					return null;
			}
		}

		/// <summary>
		/// Returns display labels, not command strings: Medium shows as "Med" where the command is
		/// "med", and null or Unknown shows "-".
		/// </summary>
		public static string FanSpeedToString(FanSpeed? fanSpeed)
		{
			if (!fanSpeed.HasValue)
			{
				return "-";
			}

			switch (fanSpeed)
			{
				case FanSpeed.Unknown:
					return "-";
				case FanSpeed.Off:
					return "Off";
				case FanSpeed.Low:
					return "Low";
				case FanSpeed.Medium:
					return "Med";
				case FanSpeed.High:
					return "High";
				default:
					return "-";
			}
		}

		public static string ParseLightFanStatus(int? onLevel, FanSpeed? fanSpeed)
		{
			string lightStatus = ParseLightStatus(onLevel);
			// Fan first, then light: Medium with level 99 gives "Med | 100%".
			return FanSpeedToString(fanSpeed) + " | " + lightStatus;
		}

		public static string ParseThermostatStatus(float? thermostatTemp)
		{
			if (!thermostatTemp.HasValue)
			{
				return "-";
			}

			// Example: 72 gives "72°".
			return thermostatTemp + "°";
		}

		public static ThermostatMode ConvertThermostatMode(string thermostatMode)
		{
			switch (thermostatMode)
			{
				// The off command is "all_off", so plain "off" gives Unknown.
				case COMMAND_THERMOSTAT_MODE_OFF:
					return ThermostatMode.Off;
				case COMMAND_THERMOSTAT_MODE_COOL:
					return ThermostatMode.Cool;
				case COMMAND_THERMOSTAT_MODE_HEAT:
					return ThermostatMode.Heat;
				case COMMAND_THERMOSTAT_MODE_AUTO:
					return ThermostatMode.Auto;
				default:
					return ThermostatMode.Unknown;
			}
		}

		/// <summary>
		/// Unknown and Program have no command string and give an empty string.
		/// </summary>
		public static string ConvertThermostatMode(ThermostatMode mode)
		{
			switch (mode)
			{
				case ThermostatMode.Off:
					return COMMAND_THERMOSTAT_MODE_OFF;
				case ThermostatMode.Cool:
					return COMMAND_THERMOSTAT_MODE_COOL;
				case ThermostatMode.Heat:
					return COMMAND_THERMOSTAT_MODE_HEAT;
				case ThermostatMode.Auto:
					return COMMAND_THERMOSTAT_MODE_AUTO;
				default:
					return "";
			}
		}

		/// <summary>
		/// Uses the same exact matching as the mode converters: "fan_on" gives On, anything not
		/// listed gives Unknown, and the enum-to-string overload returns an empty string for
		/// Unknown.
		/// </summary>
		public static ThermostatFanMode ConvertThermostatFanMode(string thermostatFanMode)
		{
			switch (thermostatFanMode)
			{
				case COMMAND_THERMOSTAT_FAN_MODE_ON:
					return ThermostatFanMode.On;
				case COMMAND_THERMOSTAT_FAN_MODE_AUTO:
					return ThermostatFanMode.Auto;
				default:
					return ThermostatFanMode.Unknown;
			}
		}

		public static string ConvertThermostatFanMode(ThermostatFanMode mode)
		{
			switch (mode)
			{
				case ThermostatFanMode.On:
					return COMMAND_THERMOSTAT_FAN_MODE_ON;
				case ThermostatFanMode.Auto:
					return COMMAND_THERMOSTAT_FAN_MODE_AUTO;
				default:
					return "";
			}
		}

		public static ThermostatUnit ConvertThermostatUnit(string unit)
		{
			// Only lowercase "c" and "f" match; "C" gives Unknown.
			switch (unit)
			{
				case COMMAND_THERMOSTAT_UNIT_CELCIUS:
					return ThermostatUnit.Celsius;
				case COMMAND_THERMOSTAT_UNIT_FAHRENHEIT:
					return ThermostatUnit.Fahrenheit;
				default:
					return ThermostatUnit.Unknown;
			}
		}

		public static float ConvertThermostatHumidity(string humidity)
		{
			// Every non-digit character is removed before parsing, so "45%" becomes "45" and
			// returns 45. A null input makes Replace throw ArgumentNullException, which the
			// ArgumentException catch turns into 0.
			Regex rgx = new Regex("[^\\d]");
			try
			{
				return Single.Parse(rgx.Replace(humidity, ""));
			}
			catch (ArgumentException)
			{
				return 0;
			}
		}

		#region Debugging

		public override string ToString()
		{
			// Status shows as empty text until one of the setters that mark the status defined has
			// run.
			return "Device: ID=" + DeviceID + ", Name=" + DeviceName + ", DeviceType=" + DeviceType + ", DevCat=" + DevCat + ", SubCat=" + SubCat + ", Status=" + status.Value;
		}

		#endregion

		#region Classes

		/// <summary>
		/// Keeps the last readings for one device and formats them according to the owner's
		/// category.
		/// </summary>
		public class DeviceStatus
		{
			private DeviceItem device;

			public DeviceStatus(DeviceItem device)
			{
				this.device = device;
			}

			/// <summary>
			/// Becomes true when OnLevel, FanSpeed, ThermostatMode, ThermostatFanMode or
			/// ThermostatTemp is set, even to null, and nothing sets it back to false.
			/// </summary>
			private bool isDefined;
			public bool IsDefined { get { return isDefined; } }

			public bool IsOn
			{
				get
				{
					// Thermostats ignore onLevel: Cool, Heat, Auto and Program count as on, while
					// Off and Unknown do not. The mode is read through device.status, which is
					// this same object when the status belongs to that device.
					if (device.DevCat == DevCats.Thermostat)
					{
						if (device.status.thermostatMode > ThermostatMode.Off)
						{
							return true;

						}
						else
						{
							return false;
						}
					}

					// Other devices are on for any non-null, nonzero level.
					if (onLevel != 0 && onLevel != null)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
			}

			private int? onLevel;
			public int? OnLevel { get { return onLevel; } set { onLevel = value; isDefined = true; } }

			private FanSpeed fanSpeed;
			public FanSpeed FanSpeed { get { return fanSpeed; } set { fanSpeed = value; isDefined = true; } }

			private ThermostatUnit thermostatUnit;
			/// <summary>
			/// Unit, humidity and the set points do not mark the status defined, so setting only
			/// those leaves Value empty.
			/// </summary>
			public ThermostatUnit ThermostatUnit { get { return thermostatUnit; } set { thermostatUnit = value; } }

			private ThermostatMode thermostatMode;
			public ThermostatMode ThermostatMode { get { return thermostatMode; } set { thermostatMode = value; isDefined = true; } }

			private ThermostatFanMode thermostatFanMode;
			public ThermostatFanMode ThermostatFanMode { get { return thermostatFanMode; } set { thermostatFanMode = value; isDefined = true; } }

			private float? thermostatTemp;
			public float? ThermostatTemp { get { return thermostatTemp; } set { thermostatTemp = value; isDefined = true; } }

			private float thermostatHumidity;
      public float ThermostatHumidity { get { return thermostatHumidity; } set { thermostatHumidity = value; } }

      private float thermostatCoolSetPointTemp;
      public float ThermostatCoolSetPointTemp { get { return thermostatCoolSetPointTemp; } set { thermostatCoolSetPointTemp = value; } }

      private float thermostatHeatSetPointTemp;
      public float ThermostatHeatSetPointTemp { get { return thermostatHeatSetPointTemp; } set { thermostatHeatSetPointTemp = value; } }

      public string Value
			{
				get
				{
					// Returns empty text, not "-", when no defining setter has run.
					if (!isDefined)
					{
						return "";
					}

					if (device.DevCat.Equals(DevCats.Light))
					{
						// Example: DevCat 1, SubCat 46, OnLevel 50 and FanSpeed Low give "Low |
						// 50%"; the same light with another SubCat gives "50%".
						if (device.SubCat.Equals(SubCats.FanLinc))
						{
							return ParseLightFanStatus(onLevel, fanSpeed);
						}

						return ParseLightStatus(onLevel);
					}

					if (device.DevCat.Equals(DevCats.Appliance))
					{
						return ParseApplianceStatus(onLevel);
					}

					// Thermostats show only the temperature, and categories outside these three
					// give "-".
					if (device.DevCat.Equals(DevCats.Thermostat))
					{
						return ParseThermostatStatus(thermostatTemp);
					}

					return "-";
				}
			}
		}

		#endregion
	}
}
