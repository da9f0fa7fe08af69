namespace Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.DataModels
{
    /// <summary>
    /// The route of one vehicle to the event.
    /// </summary>
    public class VehicleRoute
    {
        public int VehicleId { get; set; }

        public string VehicleName { get; set; }

        public double Distance { get; set; }

        public double Duration { get; set; }
    }
}
