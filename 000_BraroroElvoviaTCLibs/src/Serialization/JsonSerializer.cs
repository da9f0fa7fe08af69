/*
 * Implements the non-throwing JSON contract with Newtonsoft.Json. Reading catches any exception
 * and returns it with a false result. File writing formats the value as indented JSON and leaves
 * both the write and its failure report to the injected file helper.
 */
using System;
using Braroro.Elvovia.Libs.IO;
using Newtonsoft.Json;

namespace Braroro.Elvovia.Libs.Serialization
{
    /// <summary>
    /// Newtonsoft.Json serializer.
    /// </summary>
    public class JsonSerializer : IJsonSerializer
    {
        private readonly IFileHelper fileHelper;

        /// <summary>
        /// Initializes a new instance of the <see cref="JsonSerializer"/> class.
        /// </summary>
        public JsonSerializer(IFileHelper fileHelper)
        {
            // A missing helper fails here, when the object is built, rather than at the first file
            // write.
            this.fileHelper = fileHelper ?? throw new ArgumentNullException(nameof(fileHelper));
        }

        /// <inheritdoc/>
        public bool TryDeserialize<T>(string json, out T value, out Exception exception)
        {
            try
            {
                value = JsonConvert.DeserializeObject<T>(json);
                exception = null;
                return true;
            }
            catch (Exception ex)
            {
                // On failure the value is the type's default, so callers must check the result
                // before using it.
                value = default;
                exception = ex;
                return false;
            }
        }

        /// <inheritdoc/>
        public bool TrySerializeFile(string path, object value, out Exception exception)
            => fileHelper.TryWriteToFile(JsonConvert.SerializeObject(value, Formatting.Indented), path, out exception);
    }
}
