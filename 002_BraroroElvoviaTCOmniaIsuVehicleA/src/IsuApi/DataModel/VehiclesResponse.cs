namespace Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.IsuApi.DataModel
{
    /// <summary>
    /// Vehicle locations data model
    /// </summary>
    public class VehiclesResponse
    {
        public Status Status { get; set; }

        public VehiclesData Data { get; set; }
    }
}
