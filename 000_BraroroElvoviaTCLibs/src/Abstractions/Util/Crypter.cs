using System;
using System.Security.Cryptography;
using Microsoft.Extensions.Configuration;

namespace Braroro.Elvovia.TC.Libs.Abstractions.Util
{
    /// <summary>
    /// AES-256-CBC: a value is "&lt;IV in hex&gt;:&lt;cipher text in Base64&gt;", the key is the
    /// hex setting Crypter:Key.
    /// </summary>
    public class Crypter : ICrypter
    {
        private readonly byte[] key;

        /// <summary>
        /// Initializes a new instance of the <see cref="Crypter"/> class.
        /// </summary>
        public Crypter(IConfiguration configuration)
        {
            var hexKey = (configuration ?? throw new ArgumentNullException(nameof(configuration)))["Crypter:Key"];
            key = Convert.FromHexString(hexKey ?? throw new InvalidOperationException("Crypter:Key is not configured"));
        }

        /// <inheritdoc/>
        public string Decrypt(string value)
        {
            var parts = (value ?? throw new ArgumentNullException(nameof(value))).Split(':');
            using (var aes = Aes.Create())
            {
                aes.Key = key;
                return System.Text.Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(parts[1]), Convert.FromHexString(parts[0])));
            }
        }
    }
}
