/*
 * Holds a camera identifier as a plain settable property.
 */
namespace Homeboy.Insteon.Models.Devices
{
	public class CameraItem
	{
		public int CameraID { get; set; }
	}
}
