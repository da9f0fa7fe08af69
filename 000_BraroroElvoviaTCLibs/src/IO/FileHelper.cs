/*
 * Writes text to a file after turning backslashes into the platform separator and creating the
 * parent folder. Any failure is reported through the out exception instead of being thrown.
 */
using System;
using System.IO;

namespace Braroro.Elvovia.Libs.IO
{
    /// <inheritdoc/>
    public class FileHelper : IFileHelper
    {
        /// <inheritdoc/>
        public bool TryWriteToFile(string content, string path, out Exception exception)
        {
            try
            {
                // On Linux, "logs\a.txt" becomes "logs/a.txt"; on Windows the path is unchanged.
                path = path.Replace('\\', Path.DirectorySeparatorChar);
                var directory = Path.GetDirectoryName(path);
                // A bare file name has no directory part, so no folder is created.
                if (!string.IsNullOrEmpty(directory))
                {
                    Directory.CreateDirectory(directory);
                }
                File.WriteAllText(path, content);
                exception = null;
                return true;
            }
            catch (Exception ex)
            {
                exception = ex;
                return false;
            }
        }
    }
}
