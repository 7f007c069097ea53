using System;
using System.Data;
using System.IO;
using System.Linq;
using Torrimex.Obdatra.Data.GlobalData;
using Torrimex.Obdatra.DataCaching;
using Xunit;

// The tests share the data cache and the stand-in settings, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Torrimex.Obdatra.Applications.Entertainment.Tests
{
    /// <summary>
    /// A test's own temporary folders; the data cache is restarted on its music, video and data folders.
    /// </summary>
    public sealed class TempFolders : IDisposable
    {
        public readonly string Root = Path.Combine(Path.GetTempPath(), "EntertainmentTests-" + Guid.NewGuid().ToString("N"));

        public TempFolders()
        {
            DataCache.Instance.MusicLibraryFolder = Folder("MusicLibrary");
            DataCache.Instance.VideoLibraryFolder = Folder("VideoLibrary");
            DataCache.Instance.DataFolder = Folder("Data");
            DataCache.Instance.Reset();
        }

        /// <summary>
        /// Creates the folder under the test's root and returns its path.
        /// </summary>
        public string Folder(string name)
        {
            return Directory.CreateDirectory(Path.Combine(Root, name)).FullName;
        }

        /// <summary>
        /// The cached music library; restarted first: what was saved, read back.
        /// </summary>
        public static MusicLibrary Library(bool restart = false)
        {
            if (restart)
            {
                DataCache.Instance.Reset();
            }
            return (MusicLibrary)DataCache.Instance.GetDataSet(typeof(MusicLibrary));
        }

        /// <summary>
        /// The values of a column, in row order.
        /// </summary>
        public static string[] Column(DataTable table, string column)
        {
            return table.Rows.Cast<DataRow>().Select(row => row[column].ToString()).ToArray();
        }

        /// <summary>
        /// The ID (first column) of the first row matching the filter.
        /// </summary>
        public static int Id(DataTable table, string filter)
        {
            return (int)table.Select(filter)[0][0];
        }

        public void Dispose()
        {
            DataCache.Instance.MusicLibraryFolder = DataCache.Instance.VideoLibraryFolder = DataCache.Instance.DataFolder = string.Empty;
            DataCache.Instance.Reset();
            Directory.Delete(Root, true);
        }
    }
}
