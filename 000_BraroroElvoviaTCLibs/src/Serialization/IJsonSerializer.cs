using System;

namespace Braroro.Elvovia.Libs.Serialization
{
    /// <summary>
    /// JSON conversions that report failures instead of throwing.
    /// </summary>
    public interface IJsonSerializer
    {
        /// <summary>Reads a value from JSON text.</summary>
        bool TryDeserialize<T>(string json, out T value, out Exception exception);

        /// <summary>Writes a value as JSON to a file.</summary>
        bool TrySerializeFile(string path, object value, out Exception exception);
    }
}
