using System.Collections.Generic;
using Braroro.Elvovia.TC.Libs.DataModels;

namespace Braroro.Elvovia.TC.Libs.DataLayer.Vehicles
{
    /// <summary>
    /// Reads and writes vehicles of the TC database.
    /// </summary>
    public interface IVehicleAgent
    {
        /// <summary>The vehicles of one type, with id, description and position.</summary>
        IEnumerable<Vehicle> Select(int vehicleType);

        /// <summary>Inserts the vehicle when its external code and subsystem are new, else updates it.</summary>
        void Update(Vehicle vehicle);
    }
}
