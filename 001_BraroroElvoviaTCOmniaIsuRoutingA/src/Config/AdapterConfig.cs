/*
 * Routing adapter settings. MireoRest starts as an empty object rather than null, so
 * MireoEndPointHandler reads default query options when nothing sets it.
 */
using Braroro.Elvovia.TC.Libs.Abstractions.Util;

namespace Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.Config
{
    /// <inheritdoc/>
    public class AdapterConfig : IAdapterConfig
    {
        public TimerOptions TimerSettings { get; set; }

        public MireoEndPointConfig MireoRest { get; set; } = new MireoEndPointConfig();

        public int Timeout { get; set; }

        public bool BypassHttps { get; set; }

        public int VehicleType { get; set; }
    }
}
