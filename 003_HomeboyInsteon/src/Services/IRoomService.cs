using Homeboy.Insteon.Models.Rooms;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Homeboy.Insteon.Services
{
    /// <summary>
    /// Rooms are only listed per house, so a house id is always needed.
    /// </summary>
    public interface IRoomService
    {
        /// <summary>
        /// Gets all rooms for a house.
        /// </summary>
        Task<List<RoomItem>> GetAllRoomsAsync(int houseIdFilter);
    }
}
