namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2.Config
{
    /// <summary>
    /// Class to manage custom body into end point
    /// </summary>
    public class CustomBody
    {
        /// <summary>
        /// body name
        /// </summary>
        public  string Name { get; set; }
        /// <summary>
        /// body value
        /// </summary>
        public  string Value { get; set; }
    }
}
