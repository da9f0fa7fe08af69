// Stand-in for the ISU tracking API (an outside service that can't be had here): login with the
// user and password of its settings gives a fresh auth key; the vehicle locations of the data file
// are answered only to a key it handed out.
using System;
using System.Collections.Concurrent;
using System.Text.Json.Nodes;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;

namespace Braroro.Elvovia.TC.StandIns
{
    /// <summary>
    /// ISU tracking API stand-in: GET api.php?cmd=USER_LOGIN,user,password and
    /// api.php?key=..&amp;cmd=OBJECT_GET_LOCATIONS,*.
    /// </summary>
    public class IsuApiStandIn : WebStandIn
    {
        private readonly ConcurrentDictionary<string, string> authKeys = new ConcurrentDictionary<string, string>();
        private int logins;

        public IsuApiStandIn(IConfiguration settings, StandInData data) : base(settings)
        {
            Vehicles = (data ?? throw new ArgumentNullException(nameof(data))).IsuVehicles;
        }

        /// <summary>The vehicle locations served.</summary>
        public JsonArray Vehicles { get; set; }

        /// <summary>The login requests received.</summary>
        public int Logins => logins;

        protected override void Map(WebApplication app) => app.MapGet("/api.php", (string cmd, string key) =>
        {
            var command = (cmd ?? string.Empty).Split(',');
            switch (command[0])
            {
                case "USER_LOGIN":
                    Interlocked.Increment(ref logins);
                    if (command.Length != 3 || command[1] != settings["Username"] || command[2] != settings["Password"])
                    {
                        return Reply(1, "Wrong user or password", null, StatusCodes.Status401Unauthorized);
                    }
                    var authKey = Guid.NewGuid().ToString("N");
                    authKeys[authKey] = command[1];
                    return Reply(0, "OK", new { username = command[1], server = (string)null, authKey });
                case "OBJECT_GET_LOCATIONS":
                    return key != null && authKeys.ContainsKey(key)
                        ? Reply(0, "OK", new { vehicles = Vehicles })
                        : Reply(2, "Invalid key", null, StatusCodes.Status403Forbidden);
                default:
                    return Reply(3, "Unknown command", null, StatusCodes.Status400BadRequest);
            }
        });

        private static IResult Reply(int code, string message, object data, int statusCode = StatusCodes.Status200OK)
            => Results.Json(new { status = new { code, message }, data }, statusCode: statusCode);
    }
}
