/*
 * Wraps a JSON object whose RoomList array fills Items; RoomService deserializes it.
 */
using Newtonsoft.Json;

namespace Homeboy.Insteon.Models.Rooms
{
	public class RoomList
	{
		[JsonProperty(PropertyName = "RoomList")]
		public RoomItem[] Items { get; set; }
	}
}
