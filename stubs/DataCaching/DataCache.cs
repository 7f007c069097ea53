// Stand-in for the platform's data cache (Torrimex.Obdatra.DataCaching.DataCache): keeps one instance of each
// typed DataSet, runs cache accessors on it and saves it. Local sets are kept as XML in the DataFolder setting;
// the music library (GlobalData.MusicLibrary) is the media server's library, kept in MusicLibrary.xml in the
// MusicLibraryFolder setting, with its Video table in VideoLibrary.xml in the VideoLibraryFolder setting.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using Torrimex.Obdatra.StandIns;

namespace Torrimex.Obdatra.DataCaching
{
    /// <summary>
    /// The shared data cache: one instance per DataSet type, loaded from its file when first asked for.
    /// </summary>
    public class DataCache
    {
        #region Fields

        private const string MusicLibraryTypeName = "Torrimex.Obdatra.Data.GlobalData.MusicLibrary";
        private const string VideoTableName = "Video";

        private static readonly DataCache _instance = new DataCache();

        private readonly Dictionary<string, DataSet> _dataSets = new Dictionary<string, DataSet>();

        #endregion

        #region Construction

        private DataCache()
        {
        }

        #endregion

        #region Properties

        /// <summary>
        /// The one data cache.
        /// </summary>
        public static DataCache Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Folder of MusicLibrary.xml (setting MusicLibraryFolder).
        /// </summary>
        public string MusicLibraryFolder
        {
            get
            {
                return StandInSettings.GetFolder("MusicLibraryFolder");
            }
            set
            {
                StandInSettings.Set("MusicLibraryFolder", value);
            }
        }

        /// <summary>
        /// Folder of VideoLibrary.xml (setting VideoLibraryFolder).
        /// </summary>
        public string VideoLibraryFolder
        {
            get
            {
                return StandInSettings.GetFolder("VideoLibraryFolder");
            }
            set
            {
                StandInSettings.Set("VideoLibraryFolder", value);
            }
        }

        /// <summary>
        /// Folder of the local data sets' XML files (setting DataFolder).
        /// </summary>
        public string DataFolder
        {
            get
            {
                return StandInSettings.GetFolder("DataFolder");
            }
            set
            {
                StandInSettings.Set("DataFolder", value);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The cached instance of this DataSet type, created and loaded from its file on first use.
        /// Callers lock it while they read it.
        /// </summary>
        public DataSet GetDataSet(Type dataSetType)
        {
            DataSet dataSet;
            if (!_dataSets.TryGetValue(dataSetType.FullName, out dataSet))
            {
                dataSet = (DataSet)Activator.CreateInstance(dataSetType);
                Load(dataSet);
                _dataSets.Add(dataSetType.FullName, dataSet);
            }
            return dataSet;
        }

        /// <summary>
        /// Runs the accessor on the data set it names, with the set locked, then saves the set when it changed.
        /// </summary>
        /// <returns>What the accessor returned.</returns>
        public object AccessDataCache(BaseCacheAccessor accessor)
        {
            DataSet dataSet = GetDataSet(FindDataSetType(accessor._RequiredDataSetName));
            lock (dataSet)
            {
                object result = accessor.AccessCache(dataSet);
                bool changed = dataSet.HasChanges();
                dataSet.AcceptChanges();
                if (changed)
                {
                    Save(dataSet);
                }
                return result;
            }
        }

        /// <summary>
        /// Drops every cached data set, as a restart of the cache does: the next GetDataSet or
        /// AccessDataCache loads each set afresh from its file.
        /// </summary>
        public void Reset()
        {
            _dataSets.Clear();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// The DataSet type with this full name, from the assemblies loaded in the program.
        /// </summary>
        private static Type FindDataSetType(string fullName)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type type = assembly.GetType(fullName);
                if (type != null && typeof(DataSet).IsAssignableFrom(type))
                {
                    return type;
                }
            }
            throw new ArgumentException("No data set type named \"" + fullName + "\" is loaded.");
        }

        private static bool IsMusicLibrary(DataSet dataSet)
        {
            return dataSet.GetType().FullName == MusicLibraryTypeName;
        }

        private void Load(DataSet dataSet)
        {
            if (IsMusicLibrary(dataSet))
            {
                ReadFile(dataSet, MusicLibraryFolder, "MusicLibrary.xml");
                // The Video table's rows are those of VideoLibrary.xml.
                dataSet.Tables[VideoTableName].Clear();
                ReadFile(dataSet, VideoLibraryFolder, "VideoLibrary.xml");
            }
            else
            {
                ReadFile(dataSet, DataFolder, dataSet.GetType().Name + ".xml");
            }
            // Loaded rows count as unchanged, so accessors can delete rows while enumerating a table.
            dataSet.AcceptChanges();
        }

        private void Save(DataSet dataSet)
        {
            if (IsMusicLibrary(dataSet))
            {
                DataSet music = dataSet.Copy();
                music.Tables[VideoTableName].Clear();
                WriteFile(music, MusicLibraryFolder, "MusicLibrary.xml");

                DataSet video = dataSet.Clone();
                video.Merge(dataSet.Tables[VideoTableName]);
                WriteFile(video, VideoLibraryFolder, "VideoLibrary.xml");
            }
            else
            {
                WriteFile(dataSet, DataFolder, dataSet.GetType().Name + ".xml");
            }
        }

        /// <summary>
        /// Reads the file into the data set when the folder is set and the file exists.
        /// </summary>
        private static void ReadFile(DataSet dataSet, string folder, string fileName)
        {
            if (folder.Length == 0)
            {
                return;
            }
            string file = Path.Combine(folder, fileName);
            if (File.Exists(file))
            {
                dataSet.ReadXml(file);
            }
        }

        /// <summary>
        /// Writes the data set's rows as XML to the file when the folder is set.
        /// </summary>
        private static void WriteFile(DataSet dataSet, string folder, string fileName)
        {
            if (folder.Length == 0)
            {
                return;
            }
            Directory.CreateDirectory(folder);
            dataSet.WriteXml(Path.Combine(folder, fileName));
        }

        #endregion
    }
}
