using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Braroro.Elvovia.TC.StandIns
{
    /// <summary>
    /// What the stand-ins serve, seeded from the data file and held in memory.
    /// </summary>
    public class StandInData
    {
        public List<StandInEvent> Events { get; set; } = new List<StandInEvent>();

        public List<StandInVehicle> Vehicles { get; set; } = new List<StandInVehicle>();

        /// <summary>The vehicle locations of the ISU tracking API, as it sends them.</summary>
        public JsonArray IsuVehicles { get; set; } = new JsonArray();

        /// <summary>Reads the data file.</summary>
        public static StandInData Load(string path)
            => JsonSerializer.Deserialize<StandInData>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
    }

    /// <summary>An event of the Mistic database.</summary>
    public class StandInEvent
    {
        public string Code { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }

    /// <summary>A vehicle of the TC database.</summary>
    public class StandInVehicle
    {
        public int VehicleID { get; set; }

        public string ExternalCode { get; set; }

        public string PlateNumber { get; set; }

        public string Description { get; set; }

        public int Heading { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public DateTime StatusTime { get; set; }

        public int SubSystemID { get; set; }

        public int Type { get; set; }

        public int Status { get; set; }
    }
}
