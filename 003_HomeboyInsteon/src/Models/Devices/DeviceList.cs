/*
 * Holds the device array read from a JSON DeviceList property and exposes, through SupportedItems,
 * a freshly built subset filtered by a fixed DevCat/SubCat allow-list.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Homeboy.Insteon.Models.Devices
{
	public class DeviceList
	{
		[JsonProperty(PropertyName = "DeviceList")]
		public DeviceItem[] Items { get; set; }

		/// <summary>
		/// An empty code array accepts any SubCat for that DevCat; otherwise the SubCat, as a
		/// string, must be listed. For example, DevCat 5 with SubCat 11 passes, while DevCat 5 with
		/// SubCat 46 and DevCat 3 do not. A null Items throws inside the try and yields an empty
		/// array.
		/// </summary>
		public DeviceItem[] SupportedItems
		{
			get
			{
				var supportedDevices = new List<DeviceItem>();

				try
				{
					foreach (DeviceItem item in Items)
					{
						string devCatKey = item.DevCat.ToString();
						if (supportedDeviceCodes.ContainsKey(devCatKey))
						{
							string subCatKey = item.SubCat.ToString();
							if (supportedDeviceCodes[devCatKey].Length == 0)
							{
								supportedDevices.Add(item);
							}
							else if (Array.IndexOf(supportedDeviceCodes[devCatKey], subCatKey) >= 0)
							{
								supportedDevices.Add(item);
							}
						}
					}
				}
				catch (Exception)
				{
				}

				return supportedDevices.ToArray();
			}
		}

		private readonly Dictionary<string, string[]> supportedDeviceCodes;

		public DeviceList()
		{
			supportedDeviceCodes = new Dictionary<string, string[]>
			{
				{ "1", new string[] { } },
				{ "2", new string[] { } },
				{ "5", new string[] { "11", "19" } }
			};
		}
	}
}
