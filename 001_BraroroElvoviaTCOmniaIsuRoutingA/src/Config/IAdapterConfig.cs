/*
 * Adapter settings; only the Mireo endpoint settings can be set, while the timer options, timeout,
 * HTTPS flag and vehicle type are read-only.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Util;

namespace Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.Config
{
    public interface IAdapterConfig
    {
        TimerOptions TimerSettings { get; }
        MireoEndPointConfig MireoRest { get; set; }

        int Timeout { get; }

        bool BypassHttps { get; }

        int VehicleType { get; }
    }
}
