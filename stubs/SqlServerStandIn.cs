// Stand-in for SQL Server (the real TC and Mistic databases can't be had here): a plain TDS
// responder on 127.0.0.1 that takes PRELOGIN without encryption, checks LOGIN7 against the user
// and password of its settings and answers the RPC calls of the stored procedures that the
// services call, over the events and vehicles held in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Configuration;

namespace Braroro.Elvovia.TC.StandIns
{
    /// <summary>
    /// SQL Server stand-in: [GetEventCoordinates], [SelectVehicles] and [UpdateVehicle].
    /// </summary>
    public class SqlServerStandIn
    {
        private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        private readonly IConfiguration settings;
        private readonly StandInData data;
        private TcpListener listener;

        public SqlServerStandIn(IConfiguration settings, StandInData data)
        {
            this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
            this.data = data ?? throw new ArgumentNullException(nameof(data));
        }

        /// <summary>The vehicles of the TC database.</summary>
        public List<StandInVehicle> Vehicles => data.Vehicles;

        /// <summary>Starts listening on the port (0: any free one); returns the port.</summary>
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            _ = AcceptAsync();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        /// <summary>Stops listening.</summary>
        public void Stop() => listener.Stop();

        private async Task AcceptAsync()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = await listener.AcceptTcpClientAsync();
                }
                catch (Exception)
                {
                    return;
                }
                _ = Task.Run(() => Serve(client));
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                try
                {
                    while (true)
                    {
                        var payload = ReadMessage(stream, out var type);
                        // A message of any type other than the three handled here gets only a bare
                        // done reply and nothing is run, where SQL Server would execute a batch or
                        // act on the message.
                        Send(stream, type switch
                        {
                            0x12 => new byte[] { 0x01, 0x00, 0x06, 0x00, 0x01, 0xFF, 0x02 },
                            0x10 => Login(payload),
                            0x03 => Rpc(payload),
                            _ => Tokens(w => Done(w, 0xFD, 0, 0, 0))
                        });
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is EndOfStreamException)
                {
                    // The client closed the connection.
                }
            }
        }

        /// <summary>Reads the packets of one message; the last one has status bit 0x01.</summary>
        private static byte[] ReadMessage(Stream stream, out byte type)
        {
            var message = new MemoryStream();
            var header = new byte[8];
            do
            {
                stream.ReadExactly(header);
                var body = new byte[((header[2] << 8) | header[3]) - 8];
                stream.ReadExactly(body);
                message.Write(body);
            }
            while ((header[1] & 0x01) == 0);

            type = header[0];
            return message.ToArray();
        }

        private static void Send(Stream stream, byte[] payload)
        {
            var offset = 0;
            do
            {
                // Replies are split at a fixed 4096-byte packet (an 8-byte header plus 4088 bytes
                // of payload). This ignores the packet size the client asks for at login, which
                // SQL Server honours.
                var size = Math.Min(4088, payload.Length - offset);
                var last = offset + size == payload.Length;
                stream.Write(new byte[] { 0x04, (byte)(last ? 1 : 0), (byte)((size + 8) >> 8), (byte)(size + 8), 0, 0, 1, 0 });
                stream.Write(payload, offset, size);
                offset += size;
            }
            while (offset < payload.Length);
        }

        private byte[] Login(byte[] payload)
        {
            string Field(int at, bool obfuscated)
            {
                var bytes = payload.Skip(BitConverter.ToUInt16(payload, at)).Take(BitConverter.ToUInt16(payload, at + 2) * 2)
                    .Select(b => obfuscated ? (byte)(((b ^ 0xA5) << 4 | (b ^ 0xA5) >> 4) & 0xFF) : b).ToArray();
                return Encoding.Unicode.GetString(bytes);
            }

            var user = Field(40, false);
            // Only the single user and password from the settings can log in, and the database and
            // other login fields are ignored. SQL Server checks its own logins and switches to the
            // requested database.
            if (user != settings["Username"] || Field(44, true) != settings["Password"])
            {
                return Tokens(w => Error(w, 18456, 14, $"Login failed for user '{user}'.", 0xFD));
            }

            return Tokens(w =>
            {
                w.Write(new byte[] { 0xE3, 0x08, 0x00, 0x07, 0x05 });
                w.Write(Collation);
                w.Write((byte)0x00);
                var name = Encoding.Unicode.GetBytes("StandIn");
                w.Write((byte)0xAD);
                w.Write((ushort)(10 + name.Length));
                w.Write(new byte[] { 0x01, 0x74, 0x00, 0x00, 0x04, (byte)(name.Length / 2) });
                w.Write(name);
                w.Write(new byte[] { 0x10, 0x00, 0x00, 0x00 });
                Done(w, 0xFD, 0, 0, 0);
            });
        }

        private byte[] Rpc(byte[] payload)
        {
            var reader = new BinaryReader(new MemoryStream(payload));
            reader.ReadBytes(reader.ReadInt32() - 4);
            var procedure = Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadUInt16() * 2));
            reader.ReadUInt16();
            var parameters = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            try
            {
                while (reader.BaseStream.Position < reader.BaseStream.Length)
                {
                    var name = Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadByte() * 2)).TrimStart('@');
                    reader.ReadByte();
                    parameters[name] = ReadValue(reader);
                }

                return Execute(procedure.Trim('[', ']'), parameters);
            }
            catch (Exception ex) when (ex is KeyNotFoundException || ex is NotSupportedException || ex is InvalidCastException)
            {
                return Tokens(w => Error(w, 50000, 16, $"{procedure}: {ex.Message}", 0xFE));
            }
        }

        private static object ReadValue(BinaryReader reader)
        {
            var type = reader.ReadByte();
            if (type == 0xE7)
            {
                reader.ReadBytes(7);
                var length = reader.ReadUInt16();
                return length == 0xFFFF ? null : Encoding.Unicode.GetString(reader.ReadBytes(length));
            }

            reader.ReadByte();
            var bytes = reader.ReadBytes(reader.ReadByte());
            if (bytes.Length == 0)
            {
                return null;
            }
            // Only these few parameter types are read. Any other type throws
            // NotSupportedException, which Rpc turns into an error reply, whereas SQL Server
            // accepts the other types too.
            switch (type)
            {
                case 0x26: return bytes.Length == 4 ? BitConverter.ToInt32(bytes) : BitConverter.ToInt64(bytes);
                case 0x6D: return bytes.Length == 8 ? BitConverter.ToDouble(bytes) : BitConverter.ToSingle(bytes);
                case 0x6F: return new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(bytes)).AddMilliseconds(BitConverter.ToUInt32(bytes, 4) * 10 / 3.0);
                case 0x68: return bytes[0] != 0;
                default: throw new NotSupportedException($"parameter type 0x{type:X2}");
            }
        }

        private byte[] Execute(string procedure, Dictionary<string, object> parameters)
        {
            lock (data)
            {
                // Only these three names are known, matched exactly after the brackets are
                // trimmed, so a schema-qualified name is not found here. SQL Server would instead
                // look the procedure up in the database.
                switch (procedure)
                {
                    case "GetEventCoordinates":
                        var rows = data.Events.Where(e => e.Code == (string)parameters["eventCode"])
                            .Select(e => new object[] { e.Latitude, e.Longitude });
                        return Rows(new[] { "Latitude", "Longitude" }, new[] { typeof(double), typeof(double) }, rows.ToList());
                    case "SelectVehicles":
                        rows = data.Vehicles.Where(v => v.Type == Convert.ToInt32(parameters["vehicleType"]))
                            .Select(v => new object[] { v.VehicleID, v.Description, v.Latitude, v.Longitude });
                        return Rows(new[] { "VehicleID", "Description", "Latitude", "Longitude" }, new[] { typeof(int), typeof(string), typeof(double), typeof(double) }, rows.ToList());
                    case "UpdateVehicle":
                        Update(parameters);
                        return Tokens(w => ProcedureDone(w, 1));
                    default:
                        return Tokens(w => Error(w, 2812, 16, $"Could not find stored procedure '{procedure}'.", 0xFE));
                }
            }
        }

        /// <summary>Inserts the vehicle when its external code and subsystem are new, else updates it.</summary>
        private void Update(Dictionary<string, object> parameters)
        {
            var externalCode = (string)parameters["externalCode"];
            var subSystemId = Convert.ToInt32(parameters["subSystemID"]);
            var vehicle = data.Vehicles.FirstOrDefault(v => v.ExternalCode == externalCode && v.SubSystemID == subSystemId);
            if (vehicle == null)
            {
                vehicle = new StandInVehicle { VehicleID = data.Vehicles.Select(v => v.VehicleID).DefaultIfEmpty().Max() + 1, ExternalCode = externalCode, SubSystemID = subSystemId };
                data.Vehicles.Add(vehicle);
            }
            vehicle.PlateNumber = (string)parameters["plateNumber"];
            vehicle.Description = (string)parameters["description"];
            vehicle.Heading = Convert.ToInt32(parameters["heading"]);
            vehicle.Latitude = (double)parameters["latitude"];
            vehicle.Longitude = (double)parameters["longitude"];
            vehicle.LastUpdateTime = (DateTime)parameters["lastUpdateTime"];
            vehicle.StatusTime = (DateTime)parameters["statusTime"];
            vehicle.Type = Convert.ToInt32(parameters["type"]);
            vehicle.Status = Convert.ToInt32(parameters["status"]);
        }

        /// <summary>The reply of a procedure that returns rows.</summary>
        private static byte[] Rows(string[] names, Type[] types, List<object[]> rows) => Tokens(w =>
        {
            w.Write((byte)0x81);
            w.Write((ushort)names.Length);
            for (var i = 0; i < names.Length; i++)
            {
                w.Write(0u);
                w.Write((ushort)0x0001);
                w.Write(types[i] == typeof(double) ? new byte[] { 0x6D, 0x08 } : types[i] == typeof(int) ? new byte[] { 0x26, 0x04 } : new byte[] { 0xE7, 0x40, 0x1F });
                if (types[i] == typeof(string))
                {
                    w.Write(Collation);
                }
                WriteBVarchar(w, names[i]);
            }
            foreach (var row in rows)
            {
                w.Write((byte)0xD1);
                foreach (var value in row)
                {
                    switch (value)
                    {
                        case double number: w.Write((byte)8); w.Write(number); break;
                        case int number: w.Write((byte)4); w.Write(number); break;
                        case string text: w.Write((ushort)(text.Length * 2)); w.Write(Encoding.Unicode.GetBytes(text)); break;
                        default: w.Write((ushort)0xFFFF); break;
                    }
                }
            }
            ProcedureDone(w, rows.Count);
        });

        /// <summary>The end of a procedure's reply, with the count of its rows.</summary>
        private static void ProcedureDone(BinaryWriter w, long rows)
        {
            Done(w, 0xFF, 0x0011, 0x00C1, rows);
            w.Write(new byte[] { 0x79, 0, 0, 0, 0 });
            Done(w, 0xFE, 0, 0x00E0, 0);
        }

        private static byte[] Tokens(Action<BinaryWriter> write)
        {
            var stream = new MemoryStream();
            using (var writer = new BinaryWriter(stream))
            {
                write(writer);
            }
            return stream.ToArray();
        }

        private static void Done(BinaryWriter w, byte token, ushort status, ushort command, long rows)
        {
            w.Write(token);
            w.Write(status);
            w.Write(command);
            w.Write(rows);
        }

        private static void Error(BinaryWriter w, int number, byte severity, string message, byte doneToken)
        {
            var body = Tokens(e =>
            {
                e.Write(number);
                e.Write((byte)1);
                e.Write(severity);
                e.Write((ushort)message.Length);
                e.Write(Encoding.Unicode.GetBytes(message));
                WriteBVarchar(e, "StandIn");
                WriteBVarchar(e, string.Empty);
                e.Write(1);
            });
            w.Write((byte)0xAA);
            w.Write((ushort)body.Length);
            w.Write(body);
            Done(w, doneToken, 0x0002, 0, 0);
        }

        private static void WriteBVarchar(BinaryWriter w, string text)
        {
            w.Write((byte)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }
    }
}
