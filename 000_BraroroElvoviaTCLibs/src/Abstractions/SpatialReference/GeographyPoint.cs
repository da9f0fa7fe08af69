namespace Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference
{
    /// <summary>
    /// A point in degrees (WGS 84).
    /// </summary>
    public class GeographyPoint
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GeographyPoint"/> class.
        /// </summary>
        public GeographyPoint()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GeographyPoint"/> class.
        /// </summary>
        public GeographyPoint(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }
    }
}
