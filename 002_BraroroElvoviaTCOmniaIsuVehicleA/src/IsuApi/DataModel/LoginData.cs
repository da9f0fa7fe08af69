/*
 * JSON shape of the data object in a login reply. AuthKey is the value IsuAgent puts into the
 * vehicles endpoint format for the second request.
 */
using Newtonsoft.Json;

namespace Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.IsuApi.DataModel
{
    public class LoginData
    {
        [JsonProperty("username")]
        public string Username { get; set; }

        [JsonProperty("server")]
        public object Server { get; set; }

        [JsonProperty("authKey")]
        public string AuthKey { get; set; }

        public override string ToString() => $"{nameof(Username)}:{Username}, {nameof(Server)}:{Server}, {nameof(AuthKey)}:{AuthKey}";
    }
}
