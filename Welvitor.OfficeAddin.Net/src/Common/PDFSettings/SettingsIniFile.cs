/*
 * Settings storage in an INI file under the user's application data: <ApplicationData>/Welvitor/<name>.
 * The file has one [Settings] section with one Name=Value line per setting. Reading takes the lines of that
 * section (and any before the first section); comments (';' or '#'), other sections and lines without '=' are
 * ignored. Writing replaces the whole file. A missing file holds no values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Welvitor.OfficeAddin.Net.Common.LogUtils;

namespace Welvitor.OfficeAddin.Net.Common.PDFSettings
{
    /// <summary>
    /// INI file storage of one settings object.
    /// </summary>
    public class SettingsIniFile : ISettingsStorage
    {
        #region Private members
        private const string SectionName = "Settings";
        /// <summary>
        /// Serializes file access between the settings objects of this process.
        /// </summary>
        private static readonly object sync = new object();
        #endregion

        #region Constructor
        /// <summary>
        /// Storage in the file of that name in the add-in's folder of the user's application data.
        /// </summary>
        /// <param name="shortIniName">file name without folder, e.g. "WelvitorWordAddin.ini"</param>
        public SettingsIniFile(string shortIniName)
        {
            FilePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Welvitor"), shortIniName);
        }
        #endregion

        #region Public members
        /// <summary>
        /// Full path of the INI file.
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// Reads the Name=Value lines of the [Settings] section; empty when the file does not exist.
        /// </summary>
        public IDictionary<string, string> Read()
        {
            using (new StackTracer("SettingsIniFile.Read", FilePath))
            {
                var values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                lock (sync)
                {
                    if (!File.Exists(FilePath))
                        return values;

                    bool inSection = true;
                    foreach (string rawLine in File.ReadAllLines(FilePath))
                    {
                        string line = rawLine.Trim();
                        if (line.Length == 0 || line[0] == ';' || line[0] == '#')
                            continue;
                        if (line[0] == '[' && line[line.Length - 1] == ']')
                        {
                            inSection = string.Equals(line.Substring(1, line.Length - 2).Trim(), SectionName, StringComparison.OrdinalIgnoreCase);
                            continue;
                        }
                        int equals = line.IndexOf('=');
                        if (inSection && equals > 0)
                            values[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                    }
                }
                return values;
            }
        }

        /// <summary>
        /// Writes the file anew: the [Settings] header and one Name=Value line per value. Creates the folder.
        /// </summary>
        public void Write(IDictionary<string, string> values)
        {
            using (new StackTracer("SettingsIniFile.Write", FilePath))
            {
                var text = new StringBuilder();
                text.Append('[').Append(SectionName).Append(']').AppendLine();
                foreach (var pair in values)
                    text.Append(pair.Key).Append('=').Append((pair.Value ?? string.Empty).Replace("\r", " ").Replace("\n", " ")).AppendLine();

                lock (sync)
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                    File.WriteAllText(FilePath, text.ToString(), new UTF8Encoding(false));
                }
            }
        }
        #endregion
    }
}
