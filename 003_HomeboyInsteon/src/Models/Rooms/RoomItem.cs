/*
 * Holds one room's settings plus the device, scene and camera arrays read from JSON properties
 * named DeviceList, SceneList and CameraList.
 */
using Homeboy.Insteon.Models.Devices;
using Homeboy.Insteon.Models.Scenes;
using Newtonsoft.Json;

namespace Homeboy.Insteon.Models.Rooms
{
	public class RoomItem
	{
		#region Properties (reported by Insteon)

		public int RoomID { get; set; }
		public int HouseID { get; set; }
		public string RoomName { get; set; }
		public int IconID { get; set; }
		public bool Favorite { get; set; }
		public bool Visible { get; set; }
		public int DefaultCamera { get; set; }

		#endregion




		/// <summary>
		/// Constructor (Homeboy)
		/// </summary>
		/// <param name="houseID"></param>
		/// <param name="roomID"></param>
		/// <param name="roomName"></param>
		/// <param name="isFavorite"></param>
		public RoomItem(int houseID, int roomID, string roomName, bool isFavorite)
		{
			// Json.NET builds RoomItems through this constructor, since there is no parameterless
			// one, matching parameter names to JSON properties. The arrays stay null unless the
			// JSON supplies them.
			HouseID = houseID;
			RoomID = roomID;
			RoomName = roomName;
			Favorite = isFavorite;
		}

		[JsonProperty(PropertyName = "DeviceList")]
		public DeviceItem[] DeviceListItems { get; set; }

		[JsonProperty(PropertyName = "SceneList")]
		public SceneItem[] SceneListItems { get; set; }

		[JsonProperty(PropertyName = "CameraList")]
		public CameraItem[] CameraListItems { get; set; }
	}
}
