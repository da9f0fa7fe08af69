/*
 * Mireo routing settings. MireoEndPointHandler sends Geometries, Language and Overview as given,
 * and sends the two flags as lowercase true or false query values.
 */
namespace Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.Config
{
    /// <inheritdoc/>
    public class MireoEndPointConfig : IMireoEndPointConfig
    {
        public string BaseUrl { get; set; }

        public bool AsyncRequest { get; set; }

        public string Geometries { get; set; }

        public string Language { get; set; }

        public bool Alternatives { get; set; }

        public bool Steps { get; set; }

        public string Overview { get; set; }
    }
}
