using System;
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;

namespace Braroro.Elvovia.TC.Libs.DataModels
{
    /// <summary>
    /// A vehicle of the TC database.
    /// </summary>
    public class Vehicle
    {
        public int VehicleID { get; set; }

        public string Description { get; set; }

        public GeographyPoint Position { get; set; }

        /// <summary>The id of the vehicle in its subsystem.</summary>
        public string ExternalCode { get; set; }

        public string PlateNumber { get; set; }

        public int Heading { get; set; }

        public DateTime LastUpdateTime { get; set; }

        public DateTime StatusTime { get; set; }

        public int SubSystemID { get; set; }

        public int Type { get; set; }

        public int Status { get; set; }
    }
}
