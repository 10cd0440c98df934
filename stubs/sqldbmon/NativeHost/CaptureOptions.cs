// Part of the stand-in for the monitor's native half: the preferences saved by the Preferences
// dialog (output_settings.smn), read when monitoring starts and applied to what a client sends.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace sqldbmon
{
    /// <summary>
    /// Turns one captured event's field arrays into typed text tokens according to saved
    /// preferences, and can spool that text to a per-process file. The constructor lays whatever
    /// UIPersistence.LoadSettings returns for OutputOptions.FileName over the defaults, so later
    /// lookups by key need no existence check. A setting that bool.TryParse rejects counts as off.
    /// Render first gathers every bind of the event, where a repeated name keeps its last value. It
    /// then builds one token line for each part the preferences keep, may put a timestamp line
    /// first, and joins the lines with newline tokens of type 2. Spool takes Render's tokens and
    /// joins their text.
    /// </summary>
    internal class CaptureOptions
    {
        // The dialog's defaults, kept when the file or a value is missing.
        private readonly Dictionary<string, string> m_Values = new Dictionary<string, string>
        {
            { "chkTimestamp", "True" }, { "chkErrors", "True" }, { "chkCommits", "True" }, { "chkLogons", "True" },
            { "chkBinds", "True" }, { "chkExecutionTime", "True" }, { "chkSpool", "False" }, { "chkSubstituteBinds", "False" },
            { "Formatting", "0" }, { "OracleNumberStyle", "True" }, { "SpoolFolder", "" }
        };

        public CaptureOptions()
        {
            List<KeyValuePair<string, object>> settings = new List<KeyValuePair<string, object>>();
            UIPersistence.LoadSettings(settings, OutputOptions.FileName);
            foreach (KeyValuePair<string, object> setting in settings)
            {
                m_Values[setting.Key] = setting.Value.ToString();
            }
        }

        private bool On(string name)
        {
            bool value;
            return bool.TryParse(m_Values[name], out value) && value;
        }

        /// <summary>
        /// One event's parts as the preferences show them: an optional timestamp line, then the
        /// statement, binds, execution time, error, commit or logon lines the preferences keep.
        /// Empty when nothing is kept.
        /// </summary>
        public List<KeyValuePair<string, int>> Render(List<string[]> events)
        {
            List<List<KeyValuePair<string, int>>> lines = new List<List<KeyValuePair<string, int>>>();
            Dictionary<string, string> binds = new Dictionary<string, string>();
            foreach (string[] fields in events)
            {
                if (fields[0] == "bind")
                {
                    binds[fields[2]] = BindValue(fields[3]);
                }
            }
            foreach (string[] fields in events)
            {
                switch (fields[0])
                {
                    case "data":
                        lines.Add(NativeHost.Tokens(Statement(fields[2], binds)));
                        if (binds.Count > 0 && On("chkBinds"))
                        {
                            List<string> values = new List<string>();
                            foreach (KeyValuePair<string, string> bind in binds)
                            {
                                values.Add(bind.Key + " = " + bind.Value);
                            }
                            lines.Add(Plain("-- binds: " + string.Join(", ", values)));
                        }
                        break;
                    case "elapsed":
                        if (On("chkExecutionTime"))
                        {
                            lines.Add(Plain("-- execution time: " + fields[2] + " ms"));
                        }
                        break;
                    case "error":
                        if (On("chkErrors"))
                        {
                            lines.Add(Plain("-- error: " + fields[2]));
                        }
                        break;
                    case "commit":
                        if (On("chkCommits"))
                        {
                            lines.Add(NativeHost.Tokens(fields[2]));
                        }
                        break;
                    case "logon":
                        if (On("chkLogons"))
                        {
                            lines.Add(Plain("-- logon: " + fields[2] + (fields[3] == "1" ? "" : " (failed)")));
                        }
                        break;
                }
            }
            if (lines.Count > 0 && On("chkTimestamp"))
            {
                lines.Insert(0, Plain("-- " + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)));
            }
            List<KeyValuePair<string, int>> tokens = new List<KeyValuePair<string, int>>();
            for (int i = 0; i < lines.Count; i++)
            {
                if (i > 0)
                {
                    tokens.Add(new KeyValuePair<string, int>(Environment.NewLine, 2));
                }
                tokens.AddRange(lines[i]);
            }
            return tokens;
        }

        private static List<KeyValuePair<string, int>> Plain(string text)
        {
            return new List<KeyValuePair<string, int>> { new KeyValuePair<string, int>(text, 2) };
        }

        /// <summary>
        /// A numeric bind in the chosen number style (Oracle: as captured; Windows: a double's
        /// precision); any other value as a string literal.
        /// </summary>
        private string BindValue(string value)
        {
            decimal number;
            if (Regex.IsMatch(value, @"^-?\d+(\.\d+)?$"))
            {
                return On("OracleNumberStyle") || !decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out number)
                    ? value
                    : double.Parse(value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture);
            }
            return "'" + value.Replace("'", "''") + "'";
        }

        private string Statement(string text, Dictionary<string, string> binds)
        {
            if (On("chkSubstituteBinds") && Regex.IsMatch(text, @"^\s*(INSERT|UPDATE|DELETE|MERGE)\b", RegexOptions.IgnoreCase))
            {
                text = Regex.Replace(text, @":\w+", match => binds.ContainsKey(match.Value) ? binds[match.Value] : match.Value);
            }
            switch (m_Values["Formatting"])
            {
                case "1":
                    return Wrap(text, 80);
                case "2":
                    NativeHost.Log("No SQL formatter is available here; the statement is shown as captured.");
                    return text;
                default:
                    return text;
            }
        }

        /// <summary>
        /// Breaks lines longer than the width at their last space within it.
        /// </summary>
        private static string Wrap(string text, int width)
        {
            StringBuilder wrapped = new StringBuilder();
            while (text.Length > width)
            {
                int space = text.LastIndexOf(' ', width);
                int cut = space > 0 ? space : width;
                wrapped.Append(text.Substring(0, cut)).Append(Environment.NewLine);
                text = text.Substring(cut).TrimStart(' ');
            }
            return wrapped.Append(text).ToString();
        }

        /// <summary>
        /// With spooling on, appends the event's text to spool_<pid>.txt in the folder the
        /// dialog names.
        /// </summary>
        public void Spool(uint pid, List<KeyValuePair<string, int>> tokens)
        {
            if (!On("chkSpool"))
            {
                return;
            }
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, int> token in tokens)
            {
                text.Append(token.Key);
            }
            string folder = m_Values["SpoolFolder"].Length > 0 ? m_Values["SpoolFolder"] : AppDataDir.AppDataFolder();
            File.AppendAllText(Path.Combine(folder, "spool_" + pid + ".txt"), text + Environment.NewLine + Environment.NewLine);
        }
    }
}
