namespace Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.Config
{
    /// <summary>
    /// Endpoints of the ISU tracking API.
    /// </summary>
    public interface IIsuRestConfig
    {
        /// <summary>The login endpoint, with the credentials.</summary>
        string EndPointLogin { get; }

        /// <summary>The vehicle locations endpoint; {0} is the auth key.</summary>
        string EndPointVehicles { get; }
    }
}
