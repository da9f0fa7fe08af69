using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.BusinessLogic;
using Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.DataModels;
using Microsoft.AspNetCore.Mvc;

namespace Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.Controllers
{
    /// <summary>
    /// Routes of the ISU vehicles near an event.
    /// </summary>
    [ApiController]
    [Route("api/[controller]/[action]")]
    public class IsuRoutingController : ControllerBase
    {
        private readonly IVehicleManager vehicleManager;

        public IsuRoutingController(IVehicleManager vehicleManager)
        {
            this.vehicleManager = vehicleManager ?? throw new ArgumentNullException(nameof(vehicleManager));
        }

        /// <summary>
        /// The routes of the vehicles within searchRadius metres of the event.
        /// </summary>
        [HttpGet]
        public Task<List<VehicleRoute>> GetIsusMission(int searchRadius, string eventCode)
            => vehicleManager.GetIsusMission(searchRadius, eventCode);
    }
}
