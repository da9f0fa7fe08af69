// Stand-in for the Mireo routing service (an outside service that can't be had here): answers
// {lon},{lat};{lon},{lat}.json with one route whose distance is the great-circle distance times a
// road factor and whose duration comes from a fixed speed.
using System;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace Braroro.Elvovia.TC.StandIns
{
    /// <summary>
    /// Mireo routing stand-in: GET route/v1/driving/{coordinates}.
    /// </summary>
    public class MireoStandIn : WebStandIn
    {
        public MireoStandIn(IConfiguration settings) : base(settings)
        {
        }

        /// <summary>Distance (metres) and duration (seconds) of the route between two points.</summary>
        public (double Distance, double Duration) Route(double fromLongitude, double fromLatitude, double toLongitude, double toLatitude)
        {
            var deltaLatitude = (toLatitude - fromLatitude) * Math.PI / 180;
            var deltaLongitude = (toLongitude - fromLongitude) * Math.PI / 180;
            var a = Math.Pow(Math.Sin(deltaLatitude / 2), 2)
                + Math.Cos(fromLatitude * Math.PI / 180) * Math.Cos(toLatitude * Math.PI / 180) * Math.Pow(Math.Sin(deltaLongitude / 2), 2);
            var distance = 6371000 * 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a)) * settings.GetValue<double>("RoadFactor");
            return (distance, distance / settings.GetValue<double>("MetresPerSecond"));
        }

        protected override void Map(WebApplication app) => app.MapGet("/route/v1/driving/{coordinates}", (string coordinates) =>
        {
            var points = coordinates.EndsWith(".json") ? coordinates[..^5].Split(';') : Array.Empty<string>();
            var values = points.SelectMany(p => p.Split(',')).Select(v => double.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out var d) ? d : double.NaN).ToArray();
            if (points.Length != 2 || values.Length != 4 || values.Any(double.IsNaN))
            {
                return Results.BadRequest(new { code = "InvalidQuery", message = $"Coordinates can't be read: {coordinates}" });
            }

            var (distance, duration) = Route(values[0], values[1], values[2], values[3]);
            return Results.Json(new { code = "Ok", routes = new[] { new { distance, duration } } });
        });
    }
}
