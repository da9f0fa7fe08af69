using Braroro.Elvovia.TC.Libs.Abstractions.Util;

namespace Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.Config
{
    /// <summary>
    /// Settings of the adapter: polling timer and the values given to every vehicle.
    /// </summary>
    public interface IAdapterConfig
    {
        TimerOptions Timer { get; }

        /// <summary>When false, vehicles are fetched and saved to files but not written to the database.</summary>
        bool UpdateVehicles { get; }

        int SubSystemID { get; }

        int VehicleType { get; }

        int VehicleStatus { get; }
    }
}
