/*
 * Vehicle adapter settings. Timer starts as a new TimerOptions, unlike the other values, so it is
 * not null when nothing sets it.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Util;

namespace Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.Config
{
    /// <inheritdoc/>
    public class AdapterConfig : IAdapterConfig
    {
        public TimerOptions Timer { get; set; } = new TimerOptions();

        public bool UpdateVehicles { get; set; }

        public int SubSystemID { get; set; }

        public int VehicleType { get; set; }

        public int VehicleStatus { get; set; }
    }
}
