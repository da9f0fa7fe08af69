using Newtonsoft.Json;

namespace Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.IsuApi.DataModel
{
    /// <summary>
    /// The vehicles of a vehicle locations response.
    /// </summary>
    public class VehiclesData
    {
        [JsonProperty("vehicles")]
        public Vehicle[] Vehicles { get; set; }
    }
}
