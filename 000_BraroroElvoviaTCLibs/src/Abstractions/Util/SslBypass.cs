using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Braroro.Elvovia.TC.Libs.Abstractions.Util
{
    /// <summary>
    /// Certificate check that accepts any certificate.
    /// </summary>
    public static class SslBypass
    {
        /// <summary>Accepts the server certificate whatever its errors.</summary>
        public static bool RemoteCertificateValidation(HttpRequestMessage request, X509Certificate2 certificate, X509Chain chain, SslPolicyErrors errors) => true;
    }
}
