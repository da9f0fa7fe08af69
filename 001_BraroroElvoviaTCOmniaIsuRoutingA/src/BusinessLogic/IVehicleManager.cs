/*
 * Contract for asynchronously fetching a list of vehicle routes from a search radius and an event
 * code.
 */
using Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.DataModels;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.BusinessLogic
{
    public interface IVehicleManager
    {
        Task<List<VehicleRoute>> GetIsusMission(int searchRadius, string eventCode);
    }
}
