/*
 * Holds one scene's settings and the devices it drives, read from a JSON DeviceList property. Each
 * device is a SceneDeviceItem with a device ID and an on-level. ToString flattens the scene and
 * its device entries into one line.
 */
using Newtonsoft.Json;

namespace Homeboy.Insteon.Models.Scenes
{
	public class SceneItem
	{
		#region Properties (reported by Insteon)

		public int SceneID { get; set; }
		public int HouseID { get; set; }
		public string SceneName { get; set; }
		public int IconID { get; set; }
		public bool Favorite { get; set; }
		public bool Visible { get; set; }
		public string StatusDevice { get; set; }
		public bool AutoStatus { get; set; }
		public int DayMask { get; set; }
		public string OnTime { get; set; }
		public string OffTime { get; set; }
		public bool TimerEnabled { get; set; }
		public string CustomOn { get; set; }
		public bool EnableCustomOn { get; set; }
		public string CustomOff { get; set; }
		public bool EnableCustomOff { get; set; }
		public int Group { get; set; }

		#endregion




		/// <summary>
		/// Constructor (Homeboy)
		/// </summary>
		/// <param name="houseID"></param>
		/// <param name="sceneID"></param>
		/// <param name="sceneName"></param>
		/// <param name="isFavorite"></param>
		public SceneItem(int houseID, int sceneID, string sceneName, bool isFavorite)
		{
			// With no parameterless constructor, Json.NET creates SceneItem through this one,
			// matching names to JSON properties; DeviceListItems is left unset here.
			HouseID = houseID;
			SceneID = sceneID;
			SceneName = sceneName;
			Favorite = isFavorite;
		}

		/// <summary>
		/// String form of SceneID; for example, 12 gives "12".
		/// </summary>
		public string ID { get { return SceneID.ToString(); } }
		[JsonProperty(PropertyName = "DeviceList")]
		public SceneDeviceItem[] DeviceListItems { get; set; }

		public override string ToString()
		{
			var toString = "ID: " + SceneID + ", Name: " + SceneName;

			// DeviceListItems is null on an item built through the constructor.
			foreach (var scene in DeviceListItems ?? new SceneDeviceItem[0])
			{
				toString += ", " + scene;
			}

			return toString;
		}

		public class SceneDeviceItem
		{
			public int DeviceGroupDetailID { get; set; }
			public int DeviceID { get; set; }
			public int OnLevel { get; set; }
			public int DeviceRoleMask { get; set; }
			public int RampRate { get; set; }

			/// <summary>
			/// This is the only constructor, so Json.NET fills deviceID and onLevel through it and
			/// sets the other properties afterwards.
			/// </summary>
			public SceneDeviceItem(int deviceID, int onLevel)
			{
				DeviceID = deviceID;
				OnLevel = onLevel;
			}
		}
	}
}
