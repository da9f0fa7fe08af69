/*
 * Newtonsoft.Json model of one ISU vehicle location, with each JsonProperty tying a property to
 * the API's camelCase key. Because the properties are strings, the coordinates, angle and
 * timestamp must be parsed wherever the vehicle is mapped. A key missing from the reply leaves its
 * property null.
 */
using Newtonsoft.Json;

namespace Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.IsuApi.DataModel
{
    /// <summary>
    /// One vehicle location; every value arrives as a string.
    /// </summary>
    public class Vehicle
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("plateNumber")]
        public string PlateNumber { get; set; }

        [JsonProperty("vehicleDetails")]
        public string VehicleDetails { get; set; }

        [JsonProperty("angle")]
        public string Angle { get; set; }

        [JsonProperty("longitude")]
        public string Longitude { get; set; }

        [JsonProperty("latitude")]
        public string Latitude { get; set; }

        /// <summary>Unix seconds.</summary>
        [JsonProperty("lastUpdateTimestamp")]
        public string LastUpdateTimestamp { get; set; }
    }
}
