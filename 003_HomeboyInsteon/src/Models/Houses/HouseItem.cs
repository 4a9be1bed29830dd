/*
 * Holds one house's settings as settable properties, with a constructor that takes the identifying
 * fields.
 */
namespace Homeboy.Insteon.Models.Houses
{
	public class HouseItem
	{
		#region Properties (reported by Insteon)

		public int HouseID { get; set; }
		public string HouseName { get; set; }
		public int IconID { get; set; }
		public string InsteonHubID { get; set; }
		public string BinVer { get; set; }
		public string PLMVer { get; set; }
		public string FirmwareVer { get; set; }
		public string IP { get; set; }
		public string Port { get; set; }
		public string Gateway { get; set; }
		public string Mask { get; set; }
		public string Mac { get; set; }
		public string City { get; set; }
		public string DHCP { get; set; }
		public string DaylightSavings { get; set; }
		public string HubUsername { get; set; }
		public string HubPassword { get; set; }
		public string HubType { get; set; }

		#endregion




		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="houseID"></param>
		/// <param name="houseName"></param>
		/// <param name="city"></param>
		/// <param name="hubType"></param>
		public HouseItem(int houseID, string houseName, string city, string hubType)
		{
			// Because there is no parameterless constructor, Json.NET builds a HouseItem through
			// this one. It matches houseID, houseName, city and hubType to JSON properties by
			// name, then sets the remaining properties.
			HouseID = houseID;
			HouseName = houseName;
			City = city;
			HubType = hubType;
		}
	}
}
