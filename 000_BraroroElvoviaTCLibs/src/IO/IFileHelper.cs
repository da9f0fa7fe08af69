using System;

namespace Braroro.Elvovia.Libs.IO
{
    /// <summary>
    /// File operations that report failures instead of throwing.
    /// </summary>
    public interface IFileHelper
    {
        /// <summary>
        /// Writes the content to the path, creating its folder; either separator may be used.
        /// </summary>
        bool TryWriteToFile(string content, string path, out Exception exception);
    }
}
