/*
 * Declares one parameterless async call returning a list of HouseItem objects.
 */
using Homeboy.Insteon.Models.Houses;
using Homeboy.Insteon.Services;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Homeboy.Insteon.Services
{
    public interface IHouseService
    {
        Task<List<HouseItem>> GetAllHousesAsync();
    }
}
