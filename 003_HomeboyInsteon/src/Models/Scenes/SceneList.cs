/*
 * Wraps a JSON object whose SceneList array fills Items; SceneService deserializes it.
 */
using Newtonsoft.Json;

namespace Homeboy.Insteon.Models.Scenes
{
	public class SceneList
	{
		[JsonProperty(PropertyName = "SceneList")]
		public SceneItem[] Items { get; set; }
	}
}
