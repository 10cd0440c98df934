using System;
using System.IO;

namespace sqldbmon
{
    /// <summary>
    /// The program's folder under the user's local application data, where its settings (.smn),
    /// log and support bundles are kept.
    /// </summary>
    public static class AppDataDir
    {
        /// <summary>
        /// The folder is made when missing.
        /// </summary>
        public static string AppDataFolder()
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "sqldbmon");
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
