// Stand-in support: the settings that the platform stand-ins read, from the running program's appSettings
// (example/App.config). A test sets a value with Set. Paths are made local here: drive letters ("D:") mapped to
// folders, backslashes turned into the local separator.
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
            string value;
            if (_values.TryGetValue(key, out value))
            {
                return value;
            }
            return ConfigurationManager.AppSettings[key] ?? defaultValue;
        }

        public static void Set(string key, string value)
        {
            _values[key] = value;
        }

        /// <summary>
        /// A folder setting as a full path (relative to the program's folder).
        /// </summary>
        public static string GetFolder(string key)
        {
            string folder = Get(key);
            return folder.Length == 0 ? string.Empty : FullPath(folder);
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
                drives[letter.EndsWith(":") ? letter : letter + ":"] = FullPath(entry.Substring(split + 1).Trim());
            }
            return drives;
        }

        /// <summary>
        /// A path as this machine names it: one that starts with a drive letter of one of the drive settings
        /// is mapped to the folder that stands for that drive, and backslashes become the local separator.
        /// </summary>
        public static string MapPath(string path)
        {
            path = path.Replace('\\', Path.DirectorySeparatorChar);
            if (path.Length < 2 || path[1] != ':')
            {
                return path;
            }
            foreach (string key in new string[] { "OpticalDrives", "RemovableDrives", "FixedDrives" })
            {
                string folder;
                if (GetDrives(key).TryGetValue(path.Substring(0, 2), out folder))
                {
                    string rest = path.Substring(2).TrimStart(Path.DirectorySeparatorChar);
                    return rest.Length == 0 ? folder : Path.Combine(folder, rest);
                }
            }
            return path;
        }

        /// <summary>
        /// A folder as a full path (relative to the program's folder).
        /// </summary>
        private static string FullPath(string folder)
        {
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, folder));
        }
    }
}
