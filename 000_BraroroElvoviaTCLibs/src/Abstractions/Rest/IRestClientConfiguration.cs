namespace Braroro.Elvovia.TC.Libs.Abstractions.Rest
{
    /// <summary>
    /// Settings of a REST client.
    /// </summary>
    public interface IRestClientConfiguration
    {
        /// <summary>The address that the endpoints are relative to.</summary>
        string BaseUrl { get; }
    }
}
