using System.Collections.Generic;
using System.IO;

namespace sqldbmon
{
    /// <summary>
    /// Keeps settings as "key=value" lines in files of the application data folder. Values are
    /// written with ToString and read back as strings, so readers parse them.
    /// </summary>
    public static class UIPersistence
    {
        private static string m_LayoutFileName = "sqlmon_layout.smn";

        public static void SaveSettings(List<KeyValuePair<string, object>> settings)
        {
            SaveSettings(settings, m_LayoutFileName);
        }

        public static void SaveSettings(List<KeyValuePair<string, object>> settings, string fileName)
        {
            using (StreamWriter writer = OpenPersistenceStreamForWriting(fileName))
            {
                foreach (KeyValuePair<string, object> setting in settings)
                {
                    writer.WriteLine("{0}={1}", setting.Key, setting.Value);
                }
            }
        }

        public static void LoadSettings(List<KeyValuePair<string, object>> settings)
        {
            LoadSettings(settings, m_LayoutFileName);
        }

        /// <summary>
        /// Appends the stored pairs to the list in file order; a missing file adds nothing and a
        /// line without '=' is skipped.
        /// </summary>
        public static void LoadSettings(List<KeyValuePair<string, object>> settings, string fileName)
        {
            StreamReader reader = OpenPersistenceStreamForReading(fileName);
            if (reader == null)
            {
                return;
            }
            using (reader)
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int separator = line.IndexOf('=');
                    if (separator > 0)
                    {
                        settings.Add(new KeyValuePair<string, object>(line.Substring(0, separator), line.Substring(separator + 1)));
                    }
                }
            }
        }

        /// <summary>
        /// Null when the file does not exist.
        /// </summary>
        public static StreamReader OpenPersistenceStreamForReading(string fileName)
        {
            string path = Path.Combine(AppDataDir.AppDataFolder(), fileName);
            return File.Exists(path) ? new StreamReader(path) : null;
        }

        /// <summary>
        /// Creates the file, or truncates an existing one.
        /// </summary>
        public static StreamWriter OpenPersistenceStreamForWriting(string fileName)
        {
            return new StreamWriter(Path.Combine(AppDataDir.AppDataFolder(), fileName), false);
        }
    }
}
