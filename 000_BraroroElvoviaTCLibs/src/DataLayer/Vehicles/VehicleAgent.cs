/*
 * Reads and writes vehicles through two stored procedures on the connection whose DataBase role is
 * "TC". Each call opens its own connection through Open, which builds the connection string from
 * the first matching entry and decrypts its password with the crypter. The connection is disposed
 * when the call ends. Select maps each result row by column position into a Vehicle and tags it
 * with the requested type. Update sends every field as a parameter.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using Braroro.Elvovia.TC.Libs.Abstractions.SpatialReference;
using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using Braroro.Elvovia.TC.Libs.DataAccess;
using Braroro.Elvovia.TC.Libs.DataModels;

namespace Braroro.Elvovia.TC.Libs.DataLayer.Vehicles
{
    /// <summary>
    /// <see cref="IVehicleAgent"/> over the stored procedures of the "TC" connection.
    /// </summary>
    public class VehicleAgent : IVehicleAgent
    {
        private readonly IDatabaseConfig configDb;
        private readonly ICrypter security;

        /// <summary>
        /// Initializes a new instance of the <see cref="VehicleAgent"/> class.
        /// </summary>
        public VehicleAgent(IDatabaseConfig configDb, ICrypter security)
        {
            this.configDb = configDb ?? throw new ArgumentNullException(nameof(configDb));
            this.security = security ?? throw new ArgumentNullException(nameof(security));
        }

        /// <inheritdoc/>
        public IEnumerable<Vehicle> Select(int vehicleType)
        {
            // Rows are collected into a list while the reader is open, so the result can still be
            // enumerated after the connection closes.
            var vehicles = new List<Vehicle>();
            using (var connection = Open())
            using (var cmd = new SqlCommand("[SelectVehicles]", connection) { CommandType = CommandType.StoredProcedure })
            {
                cmd.Parameters.Add(new SqlParameter("vehicleType", vehicleType));
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Columns are read by position: 0 is the id, 1 is the nullable
                        // description, 2 is the latitude and 3 is the longitude. A NULL in column
                        // 0, 2 or 3 makes its Get call throw.
                        vehicles.Add(new Vehicle
                        {
                            VehicleID = reader.GetInt32(0),
                            Description = reader.IsDBNull(1) ? null : reader.GetString(1),
                            Position = new GeographyPoint(reader.GetDouble(2), reader.GetDouble(3)),
                            Type = vehicleType
                        });
                    }
                }
            }

            return vehicles;
        }

        /// <inheritdoc/>
        public void Update(Vehicle vehicle)
        {
            using (var connection = Open())
            using (var cmd = new SqlCommand("[UpdateVehicle]", connection) { CommandType = CommandType.StoredProcedure })
            {
                // Null strings are passed as DBNull.Value so the procedure receives SQL NULL for
                // them.
                cmd.Parameters.Add(new SqlParameter("externalCode", (object)vehicle.ExternalCode ?? DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("plateNumber", (object)vehicle.PlateNumber ?? DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("description", (object)vehicle.Description ?? DBNull.Value));
                cmd.Parameters.Add(new SqlParameter("heading", vehicle.Heading));
                // Position must be set; if it is null, this line throws before the command runs.
                cmd.Parameters.Add(new SqlParameter("latitude", vehicle.Position.Latitude));
                cmd.Parameters.Add(new SqlParameter("longitude", vehicle.Position.Longitude));
                cmd.Parameters.Add(new SqlParameter("lastUpdateTime", vehicle.LastUpdateTime));
                cmd.Parameters.Add(new SqlParameter("statusTime", vehicle.StatusTime));
                cmd.Parameters.Add(new SqlParameter("subSystemID", vehicle.SubSystemID));
                cmd.Parameters.Add(new SqlParameter("type", vehicle.Type));
                cmd.Parameters.Add(new SqlParameter("status", vehicle.Status));
                cmd.ExecuteNonQuery();
            }
        }

        private SqlConnection Open()
        {
            // Takes the first entry with the role "TC" and decrypts its password on every open.
            // With no such entry, FirstOrDefault gives null, the connection string stays empty,
            // and Open fails.
            var connection = new SqlConnection(configDb.Connections.Where(c => c.DataBase == "TC")
                .Select(c => $"Data Source={c.Server};UID={c.Username};PWD={security.Decrypt(c.Password)};Initial Catalog={c.Name}")
                .FirstOrDefault());
            // The connection is returned already open, and the caller owns it and disposes it.
            connection.Open();
            return connection;
        }
    }
}
