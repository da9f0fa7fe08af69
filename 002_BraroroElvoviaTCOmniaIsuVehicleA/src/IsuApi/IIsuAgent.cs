using Braroro.Elvovia.TC.Libs.DataModels;

namespace Braroro.Elvovia.TC.Omnia.IsuVehicleAdapter.IsuApi
{
    /// <summary>
    /// Reads the vehicles of the ISU tracking API.
    /// </summary>
    public interface IIsuAgent
    {
        /// <summary>The mapped vehicles, or null when the API has none.</summary>
        Vehicle[] GetVehicles();
    }
}
