namespace Braroro.Elvovia.TC.Libs.Abstractions.Util
{
    /// <summary>
    /// Decrypts secrets kept encrypted in the settings.
    /// </summary>
    public interface ICrypter
    {
        /// <summary>Returns the plain text of an encrypted value.</summary>
        string Decrypt(string value);
    }
}
