/*
 * Builds the engine's folder inside the user's local application-data folder and creates it on
 * every read, so callers get a directory that exists.
 */
using System;

namespace CertifiedVersionEngine.FileSystem
{
    /// <summary>
    /// The engine's own application-data folder, made when missing.
    /// </summary>
    public static class AppDataDirectory
    {
        public static string Path
        {
            get
            {
                var path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CertifiedVersionEngine");
                System.IO.Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
