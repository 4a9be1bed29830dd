/*
 * Declares async calls that send a message to a device and fetch a Response by command id.
 */
using System.Threading.Tasks;

namespace Homeboy.Insteon.Services
{
    public interface ICommandService
    {
        Task<int> SendCommandRequestAsync(int deviceId, string message);
        Task<Response> GetCommandResponseAsync(int commandId);
    }
}
