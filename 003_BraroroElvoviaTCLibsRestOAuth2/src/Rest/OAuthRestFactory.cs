namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2.Rest
{
    /// <summary>
    /// Factory to create request.
    /// </summary>
    public class OAuthRestFactory : IOAuthRestFactory
    {
        /// <inheritdoc/>
        public IOAuthRest CreateRequest()
        {
            return new OAuthRest();
        }
    }
}
