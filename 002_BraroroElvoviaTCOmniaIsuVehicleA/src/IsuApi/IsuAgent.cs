/*
 * Fetches current vehicle positions from the ISU REST API in two calls: a login request whose
 * reply carries an auth key, then a vehicles request whose URL is built by placing that key into
 * the configured endpoint format. Each raw reply is written to a file under Data before it is
 * deserialized, and the mapped result is saved as well. Transport and deserialize failures, and a
 * login reply without data, become a ValidationException; an empty vehicle list returns null
 * instead.
 */
using System;
using System.Linq;
using Braroro.Elvovia.Libs.IO;
using Braroro.Elvovia.Libs.Serialization;
using Braroro.Elvovia.TC.Libs.Abstractions;
using Braroro.Elvovia.TC.Libs.Abstractions.Logging;
using Braroro.Elvovia.TC.Libs.Abstractions.Mapping;
using Braroro.Elvovia.TC.Libs.Abstractions.Rest;
using Braroro.Elvovia.TC.Libs.DataModels;
using Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.Config;
using Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.IsuApi.DataModel;
using Vehicle = Braroro.Elvovia.TC.Libs.DataModels.Vehicle;

namespace Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.IsuApi
{
    internal class IsuAgent : IIsuAgent
    {
        #region Private Members

        private readonly IRestClient restClient;
        private readonly IMapperResolver mapper;
        private readonly IJsonSerializer serializer;
        private readonly IFileHelper fileHelper;
        private readonly IIsuRestConfig config;

        #endregion

        #region Ctor

        public IsuAgent(IRestClient restClient, IMapperResolver mapper, IJsonSerializer serializer, IFileHelper fileHelper, IIsuRestConfig config)
        {
            // The constructor rejects any null dependency, so GetVehicles can use every field
            // without checks.
            this.restClient = restClient ?? throw new ArgumentNullException(nameof(restClient));
            this.mapper = mapper ?? throw new ArgumentNullException(nameof(mapper));
            this.serializer = serializer ?? throw new ArgumentNullException(nameof(serializer));
            this.fileHelper = fileHelper ?? throw new ArgumentNullException(nameof(fileHelper));
            this.config = config ?? throw new ArgumentNullException(nameof(config));
        }

        #endregion

        /// <summary>
        /// Need first to Login and from login response need to add authentication key to payload
        /// Example payload: 
        /// api.php?api=user&ver=1.0&key=xxxxxxxxxxxxxx&cmd=OBJECT_GET_LOCATIONS,*
        /// </summary>
        /// <returns></returns>
        public Vehicle[] GetVehicles()
        {
            // Login
            if (!restClient.TryReadAsString(config.EndPointLogin, out var response, out var ex))
            {
                // Carries the client's error ex as the inner exception; nothing is written to file
                // before this point.
                throw ValidationException.GetNew("Error on Rest Api Login", ex);
            }

            // Save login to file
            fileHelper.TryWriteToFile(response, @"Data\LoginResponse.json", out var _);

            if (!serializer.TryDeserialize<LoginResponse>(response, out var loginResponse, out ex))
            {
                // The raw JSON goes into the message, so an unreadable reply can be seen in the
                // log.
                throw ValidationException.GetNew(@"Error while Deserialize Json for Login. Json: " + response, ex);
            }

            // A refused login replies without a data object, so there is no auth key to read below.
            if (loginResponse.Data == null)
            {
                throw ValidationException.GetNew(@"Error on Rest Api Login. Json: " + response, null);
            }

            // Reached only when Data is present, because Status.Code is never checked. The next
            // URL comes from string.Format(config.EndPointVehicles, AuthKey), so the endpoint must
            // contain a {0} placeholder; a format without one sends the request with no key.
            Logger.Debug($"Login successfully: {loginResponse.Status}");

            // Get Vehicles locations
            if (!restClient.TryReadAsString(string.Format(config.EndPointVehicles, loginResponse.Data.AuthKey), out response, out ex))
            {
                // The login reply has already been saved, so only Data\LoginResponse.json reflects
                // this attempt.
                throw ValidationException.GetNew("Error on Rest Api get vehicles", ex);
            }

            // Save vehicles to file
            fileHelper.TryWriteToFile(response, @"Data\VehiclesResponse.json", out var _);

            if (!serializer.TryDeserialize<VehiclesResponse>(response, out var vehiclesResponse, out ex))
            {
                // As for login, the raw reply is kept in the message for diagnosis.
                throw ValidationException.GetNew(@"Error while Deserialize Json for vehicles. Json: " + response, ex);
            }

            // Data?. makes a reply with no data object behave like an empty list instead of
            // throwing. Both cases return null, which CoreService logs as no vehicles.
            if (vehiclesResponse.Data?.Vehicles == null || !vehiclesResponse.Data.Vehicles.Any())
            {
                Logger.Debug("No vehicles was found on Rest Api response");
                return null;
            }

            Logger.Debug($"Successfully found  {vehiclesResponse.Data.Vehicles.Count()} vehicles");

            // MapperConfig parses the string angle, coordinates and Unix timestamp, so a malformed
            // value makes this call throw instead of deserialization. Subsystem, type and status
            // come from the adapter config, not from the reply.
            var vehicles = mapper.Map<Vehicle[]>(vehiclesResponse.Data.Vehicles);

            // Save vehicles to file
            serializer.TrySerializeFile(@"Data\Vehicles.json", vehicles, out var _);
            
            // The array saved to Data\Vehicles.json is the same one returned to CoreService.
            return vehicles;
        }
    }
}
