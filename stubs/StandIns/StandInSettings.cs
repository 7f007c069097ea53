// Stand-in support: the settings that the platform stand-ins read, from the running program's appSettings
// (example/App.config). A test sets a value with Set. Drive letters ("D:") are mapped to folders here.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;

namespace Torrimex.Obdatra.StandIns
{
    /// <summary>
    /// The stand-ins' settings: appSettings values, overridable by a test.
    /// </summary>
    public static class StandInSettings
    {
        private static readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        /// <summary>
        /// The value set for this key, else the appSettings value, else the default.
        /// </summary>
        public static string Get(string key, string defaultValue = "")
        {
            lock (_values)
            {
                string value;
                if (_values.TryGetValue(key, out value))
                {
                    return value;
                }
            }
            string configured = ConfigurationManager.AppSettings[key];
            return configured ?? defaultValue;
        }

        public static void Set(string key, string value)
        {
            lock (_values)
            {
                _values[key] = value;
            }
        }

        /// <summary>
        /// A folder setting as a full path (relative to the program's folder).
        /// </summary>
        public static string GetFolder(string key)
        {
            string folder = Get(key);
            if (folder.Length == 0)
            {
                return string.Empty;
            }
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder));
        }

        /// <summary>
        /// A drive list setting, "D:=folder;E:=folder", as drive letter ("D:") to full folder path.
        /// </summary>
        public static Dictionary<string, string> GetDrives(string key)
        {
            Dictionary<string, string> drives = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string entry in Get(key).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int split = entry.IndexOf('=');
                if (split < 1)
                {
                    continue;
                }
                string letter = entry.Substring(0, split).Trim().TrimEnd('\\');
                string folder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, entry.Substring(split + 1).Trim()));
                drives[letter.EndsWith(":") ? letter : letter + ":"] = folder;
            }
            return drives;
        }

        /// <summary>
        /// Maps a path that starts with a drive letter of one of the drive settings to the folder that stands for it.
        /// Other paths are returned as they are.
        /// </summary>
        public static string MapPath(string path)
        {
            if (string.IsNullOrEmpty(path) || path.Length < 2 || path[1] != ':')
            {
                return path;
            }
            string letter = path.Substring(0, 2);
            foreach (string key in new string[] { "OpticalDrives", "RemovableDrives", "FixedDrives" })
            {
                string folder;
                if (GetDrives(key).TryGetValue(letter, out folder))
                {
                    string rest = path.Substring(2).Replace('\\', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar);
                    return rest.Length == 0 ? folder : Path.Combine(folder, rest);
                }
            }
            return path;
        }
    }
}
