namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2.Config
{
    /// <summary>
    /// Class to manage custom headers into end point
    /// </summary>
    public class CustomHeader
    {
        /// <summary>
        /// header name
        /// </summary>
        public  string Name { get; set; }

        /// <summary>
        /// header value
        /// </summary>
        public  string Value { get; set; }
    }
}
