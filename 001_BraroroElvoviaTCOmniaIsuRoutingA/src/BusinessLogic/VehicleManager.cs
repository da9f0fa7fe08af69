/*
 * Finds vehicles of the configured type near an event and asks a routing REST service for each
 * one's route distance and duration to that event. GetIsusMission reads the vehicles from the
 * agent and looks up the event's coordinate through a stored procedure on the shared SQL
 * connection. GetVehiclesRoute then keeps the vehicles within the search radius by great-circle
 * distance and calls GetVehicleRoute for each one, either sequentially or in parallel as
 * configured. Each step catches and logs its own exceptions, so a failure shrinks or empties the
 * result instead of propagating. The connection field persists across calls and is released by
 * Dispose or the finalizer.
 */
using System.Data.SqlClient;
using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.Abstractions.Rest;
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using Braroro.Elvovia.TC.Libs.DataAccess;
using Braroro.Elvovia.TC.Libs.DataLayer.Vehicles;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.Config;
using Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.DataModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Braroro.Elvovia.TC.Omnia.IsuRoutingAdapter.BusinessLogic
{
    /// <summary>
    /// Holds one SQL connection, opened on first use, replaced when it is no longer open and
    /// released by Dispose.
    /// </summary>
    public class VehicleManager : IVehicleManager, IDisposable
    {
        private readonly IDependencyResolver dependencyResolver;
        private readonly IEndPointHandler endPointHandler;
        private readonly IVehicleAgent vehicleAgent;
        private readonly ICrypter security;
        private readonly IAdapterConfig config;
        private readonly IDatabaseConfig configDb;
        /// <summary>
        /// Set by GetEventCoordinate and kept between calls, so every GetIsusMission call after the
        /// first reuses it while it stays open.
        /// </summary>
        private SqlConnection dbConnection;

        /// <summary>
        /// Every dependency is required; a null argument throws ArgumentNullException here rather
        /// than a null reference later.
        /// </summary>
        public VehicleManager(IDependencyResolver dependencyResolver, IEndPointHandler endPointHandler, 
            IVehicleAgent vehicleAgent, ICrypter security, IAdapterConfig config, IDatabaseConfig configDb)
        {
            this.dependencyResolver = dependencyResolver ?? throw new ArgumentNullException(nameof(dependencyResolver));
            this.endPointHandler = endPointHandler ?? throw new ArgumentNullException(nameof(endPointHandler));
            this.vehicleAgent = vehicleAgent ?? throw new ArgumentNullException(nameof(vehicleAgent));
            this.security = security ?? throw new ArgumentNullException(nameof(security));
            this.config = config ?? throw new ArgumentNullException(nameof(config));
            this.configDb = configDb ?? throw new ArgumentNullException(nameof(configDb));
        }

        /// <summary>
        /// All the work runs synchronously on the calling thread, and the returned task only hands
        /// back the finished list. Any exception in the three steps is logged and leaves the list
        /// empty, so callers see the same result for a failure as for no vehicles in range.
        /// </summary>
        public Task<List<VehicleRoute>> GetIsusMission(int searchRadius, string eventCode)
        {
            var vehiclesRoute = new List<VehicleRoute>();

            try
            {
                var vehicles = vehicleAgent.Select(config.VehicleType);
                var eventCoordinate = GetEventCoordinate(eventCode);
                // If no coordinate was found, eventCoordinate is null and the radius filter inside
                // GetVehiclesRoute throws on it; that exception is caught there and an empty list
                // comes back.
                vehiclesRoute = GetVehiclesRoute(eventCoordinate, vehicles, searchRadius);
            }
            catch (Exception ex) 
            {
                Logger.Warn($"Error on GetIsusMission: {ex.Message}");
            }

            return Task.Factory.StartNew(() => vehiclesRoute);
        }

        /// <summary>
        /// Builds the route path as longitude and latitude of the vehicle, then of the event, with
        /// the comma and semicolon percent-encoded as %2C and %3B. Invariant culture keeps the
        /// decimal separator a dot. For example, a vehicle at lon 9.19, lat 45.46 and an event at
        /// lon 9.2, lat 45.5 give "9.19%2C45.46%3B9.2%2C45.5.json".
        /// </summary>
        private string CreateEndPoint(GeographyPoint vehiclePosition, GeographyPoint eventPosition) 
            => $"{vehiclePosition.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)}%2C{vehiclePosition.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)}%3B{eventPosition.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)}%2C{eventPosition.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)}.json";

        /// <summary>
        /// searchRadius is compared in metres, the unit CalculatePositionsDistance returns, and a
        /// vehicle exactly on the radius is kept.
        /// </summary>
        private bool IsOnSearchRadius(GeographyPoint firstPosition, GeographyPoint secondPosition, int searchRadius)
            => CalculatePositionsDistance(firstPosition, secondPosition) <= searchRadius;

        /// <summary>
        /// Haversine formula distance formula calculates an estimate distance between two points on a great circle of a sphere
        /// </summary>
        private double CalculatePositionsDistance(GeographyPoint firstPosition, GeographyPoint secondPosition)
        {
            // Coordinate differences are converted from degrees to radians before the
            // trigonometry.
            var deltaLatitude = (secondPosition.Latitude - firstPosition.Latitude) * Math.PI / 180.0;
            var deltaLongitude = (secondPosition.Longitude - firstPosition.Longitude) * Math.PI / 180.0;

            var a = Math.Pow(Math.Sin(deltaLatitude / 2), 2)
                    + (Math.Cos(firstPosition.Latitude * Math.PI / 180.0) * Math.Cos(secondPosition.Latitude * Math.PI / 180.0) * Math.Pow(Math.Sin(deltaLongitude / 2), 2));

            // b is the central angle in radians; the atan2 form stays stable for very close
            // points.
            var b = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));

            // Mean Earth radius in metres. For two points 1 degree of latitude apart on one
            // meridian: deltaLatitude is 0.017453 rad, a is about 7.615e-5, b is about 0.017453,
            // and the distance is about 111195 m.
            return 6371000.0 * b;
        }

        private List<VehicleRoute> GetVehiclesRoute(GeographyPoint eventPosition, IEnumerable<Vehicle> vehicles, int searchRadius)
        {
            RouteData vehicleRoute;
            var vehiclesRoute = new List<VehicleRoute>();
            try
            {
                // AsyncRequest selects the parallel branch. In both branches only in-radius
                // vehicles are routed, and vehicles whose route comes back null are left out of
                // the result.
                if (config.MireoRest.AsyncRequest)
                {
                    Parallel.ForEach(
                        vehicles.Where(v => IsOnSearchRadius(eventPosition, v.Position, searchRadius)),
                        vehicle =>
                        {
                            var parallelRoute = GetVehicleRoute(eventPosition, vehicle.Position);
                            Logger.Debug($"Route for vehicle <{vehicle.Description}>(id: <{vehicle.VehicleID}>): Distance <{parallelRoute?.Distance}>, Duration <{parallelRoute?.Duration}> ");
                            if (parallelRoute != null)
                            {
                                // List<T> does not support concurrent Add, so the lock serialises
                                // appends from parallel iterations; the result order then follows
                                // completion order, not input order.
                                lock (vehiclesRoute)
                                {
                                    vehiclesRoute.Add(new VehicleRoute
                                    {
                                        VehicleId = vehicle.VehicleID,
                                        VehicleName = vehicle.Description,
                                        Distance = parallelRoute.Distance,
                                        Duration = parallelRoute.Duration
                                    });
                                }
                            }
                        });
                }
                else
                {
                    foreach (var vehicle in vehicles.Where(v => IsOnSearchRadius(eventPosition, v.Position, searchRadius)))
                    {
                        vehicleRoute = GetVehicleRoute(eventPosition, vehicle.Position);
                        Logger.Debug($"Route for vehicle <{vehicle.Description}>(id: <{vehicle.VehicleID}>): Distance <{vehicleRoute?.Distance}>, Duration <{vehicleRoute?.Duration}> ");
                        if (vehicleRoute != null)
                        {
                            vehiclesRoute.Add(new VehicleRoute
                            {
                                VehicleId = vehicle.VehicleID,
                                VehicleName = vehicle.Description,
                                Distance = vehicleRoute.Distance,
                                Duration = vehicleRoute.Duration
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception here, such as one from the radius filter or one aggregated from
                // Parallel.ForEach, stops routing the remaining vehicles, but routes already added
                // are still returned.
                Logger.Warn($"Error on GetVehiclesRoute: {ex.Message}");
            }

            return vehiclesRoute;
        }

        private RouteData GetVehicleRoute(GeographyPoint eventPosition, GeographyPoint vehiclePosition)
        {
            RouteData result = null;
            try
            {
                // A fresh client is resolved on every call, with the routing REST config passed
                // under the name "config", so parallel iterations do not share one client.
                var restClient = dependencyResolver.Resolve<IRestClient>(new Tuple<string, object>("config", config.MireoRest));
                try
                {
                    // Create endpoint
                    var endPoint = CreateEndPoint(vehiclePosition, eventPosition);
                    var request = endPointHandler.CreateRequest(restClient, endPoint);
                    var response = restClient.SendRequest(request);
                    // Only 200 OK is parsed; any other status is logged with its body and leaves
                    // the result null.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        result = endPointHandler.ParseResponse(response);
                    }
                    else
                    {
                        Logger.Error($"SendRequest <GetIsuRoutes> returns with status code <{response.StatusCode}> and content:\n{response.Content}");
                    }
                }
                catch (Exception ex)
                {
                    // The inner catch logs both coordinates so a failed route can be traced to its
                    // points; the outer catch only covers resolving the client.
                    Logger.Warn($"Exception request: \n\tEvent [Latitude: <{eventPosition?.Latitude}>, Longitude: <{eventPosition?.Longitude}>]\n\tVehicle [Latitude: <{vehiclePosition?.Latitude}>, Longitude: <{vehiclePosition?.Longitude}>]\n\tMessage: \n{ex.Message}");
                }
            }
            catch (Exception ex)
            {
                Logger.Error($"Error on GetVehicleRoute: {ex.Message}");
            }

            // Null means no route, and GetVehiclesRoute skips that vehicle.
            return result;
        }

        private GeographyPoint GetEventCoordinate(string eventCode)
        {
           GeographyPoint result = null;
           try
            {
                // The connection is opened lazily and reused by later calls; one that is not open
                // (its opening failed or it broke) is replaced.
                if (dbConnection?.State != ConnectionState.Open)
                {
                    dbConnection?.Dispose();
                    dbConnection = new SqlConnection(GetMisticConnectionString());
                    dbConnection.Open();
                }
                // The stored procedure takes the single eventCode parameter; only the first row is
                // read, and its first two columns become the point.
                using (var cmd = new SqlCommand("[GetEventCoordinates]", dbConnection))
                {
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.Parameters.Add(new SqlParameter("eventCode", eventCode));
                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            result = new GeographyPoint(reader.GetDouble(0), reader.GetDouble(1));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures to open or query are logged and return null, which the caller cannot
                // distinguish from an unknown event code.
                Logger.Warn($"Error on GetEventCoordinate: {ex.Message}");
            }

            return result;
        }

        /// <summary>
        /// Uses the first configured connection whose DataBase is "Mistic", decrypting its password
        /// through the crypter; yields null when no entry matches.
        /// </summary>
        private string GetMisticConnectionString()
            => configDb.Connections.Where(connection => connection.DataBase == "Mistic")
                .Select(misticConnection => $"Data Source={misticConnection.Server};UID={misticConnection.Username};PWD={security.Decrypt(misticConnection.Password)};Initial Catalog={misticConnection.Name}")
                .FirstOrDefault();

        /// <summary>
        /// Releases the shared connection if one was ever created; nothing happens when
        /// GetIsusMission was never called.
        /// </summary>
        protected virtual void Dispose(bool disposing) 
            => dbConnection?.Dispose();

        public void Dispose()
        {
            // The calling method then calls GC.SuppressFinalize(object) on the object being disposed
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~VehicleManager()
        {
            // Reached only when Dispose was not called, since Dispose suppresses finalization.
            Dispose(false);
        }
    }
}
