using System.Collections.Generic;
using Homeboy.Insteon.Models.Scenes;
using System.Threading.Tasks;

namespace Homeboy.Insteon.Services
{
    /// <summary>
    /// Scenes are listed without a house filter, unlike rooms and devices.
    /// </summary>
    public interface ISceneService
    {
        /// <summary>
        /// Gets all scenes.
        /// </summary>
        Task<List<SceneItem>> GetAllScenesAsync();

        /// <summary>
        /// Gets scene by id.
        /// </summary>
        Task<SceneItem> GetSceneAsync(int id);

        /// <summary>
        /// Turn scene on.
        /// </summary>
        Task<bool> TurnSceneOnAsync(int sceneId);

        /// <summary>
        /// Turn scene off.
        /// </summary>
        Task<bool> TurnSceneOffAsync(int sceneId);
    }
}
