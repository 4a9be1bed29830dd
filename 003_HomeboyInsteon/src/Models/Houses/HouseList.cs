/*
 * Wraps a JSON object whose HouseList array fills Items.
 */
using Newtonsoft.Json;

namespace Homeboy.Insteon.Models.Houses
{
	public class HouseList
	{
		[JsonProperty(PropertyName = "HouseList")]
		public HouseItem[] Items { get; set; }
	}
}
