using Braroro.Elvovia.TC.Libs.Abstractions.Util;
using Braroro.Elvovia.TC.Libs.Rest.OAuth2.Config;
using Braroro.Elvovia.TC.Libs.Rest.OAuth2.Rest;
using System;

namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2
{
    /// <summary>
    /// The class is used to get instances of IOAuth.
    /// </summary>
    public class OAuthFactory : IOAuthFactory
    {

        private readonly ICrypter crypter;
        private readonly IOAuthRestFactory restFactory;

        /// <summary>
        /// The constructor requires 2 parameters
        /// </summary>
        /// <param name="crypter">crypter instance</param>
        /// <param name="restFactory">Factory to create requests</param>
        public OAuthFactory(ICrypter crypter, IOAuthRestFactory restFactory)
        {
            this.crypter = crypter ?? throw new ArgumentNullException(nameof(crypter));
            this.restFactory = restFactory ?? throw new ArgumentNullException(nameof(restFactory));
        }

        /// <inheritdoc/>
        public IOAuth GetOAuth(IOAuthConfig oAuthConfig)
        {
            return new OAuth(oAuthConfig, restFactory, crypter);
        }
    }
}
