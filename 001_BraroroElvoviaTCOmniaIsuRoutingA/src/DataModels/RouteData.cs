namespace Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.DataModels
{
    /// <summary>
    /// Distance (metres) and duration (seconds) of a route.
    /// </summary>
    public class RouteData
    {
        public double Distance { get; set; }

        public double Duration { get; set; }
    }
}
