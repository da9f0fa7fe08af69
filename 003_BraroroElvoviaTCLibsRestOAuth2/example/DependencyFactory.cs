using Braroro.Elvovia.Libs.DependencyInjection;
using Braroro.Elvovia.TC.Libs.Abstractions.Util;

namespace Braroro.Elvovia.TC.Libs.Rest.OAuth2.Example
{
    /// <summary>Dependency Factory for this example</summary>
    /// <seealso cref="DependencyFactoryBase{TDependencyFactory}" />
    public sealed class DependencyFactory : DependencyFactoryBase<DependencyFactory>
    {
        /// <summary>Called when dependency factory is initialized.</summary>
        protected override void OnInitialize()
        {
            this.UseRestOAuth2();
            this.RegisterTypeAsSingleton<ICrypter, Crypter>();
        }
    }
}
