/*
 * Top-level login reply that IsuAgent deserializes; ToString brackets each nested object so that
 * Status and Data stay apart when logged.
 */
namespace Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.IsuApi.DataModel
{
    /// <summary>
    /// Login data model
    /// </summary>
    public class LoginResponse
    {
        public Status Status { get; set; }

        public LoginData Data { get; set; }

        public override string ToString() => $"{nameof(Status)}:[{Status}], {nameof(Data)}:[{Data}]";
    }
}
