using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors;
using Torrimex.Obdatra.Data.GlobalData;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.LogicalDiskHelpers;
using Torrimex.Obdatra.StandIns;
using Xunit;

// The tests share the data cache and the stand-in settings, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Torrimex.Obdatra.Applications.Entertainment.Tests
{
    /// <summary>
    /// A test on its own temporary folders, removed when it ends.
    /// </summary>
    public abstract class FolderTests : IDisposable
    {
        protected readonly TempFolders _folders = new TempFolders();

        public virtual void Dispose()
        {
            _folders.Dispose();
        }
    }

    /// <summary>
    /// A test's own temporary folders; the data cache is restarted on its music, video and data folders. At the
    /// end the test's optical and removable drives are gone.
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
            ResetDriveMonitor();
        }

        /// <summary>
        /// The drive monitor is one for the process: the handlers of the panes that earlier tests closed are
        /// dropped, and its timer, which ticks only on the thread that started it, is started again on this
        /// test's thread.
        /// </summary>
        public static void ResetDriveMonitor()
        {
            DeviceVolumeMonitorForm monitor = DeviceVolumeMonitorForm.Instance;
            foreach (string name in new[] { "OnOpticalInserted", "OnOpticalRemoved", "OnRemovableInserted", "OnRemovableRemoved" })
            {
                typeof(DeviceVolumeMonitorForm).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(monitor, null);
            }
            Timer timer = (Timer)typeof(DeviceVolumeMonitorForm).GetField("_timer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(monitor);
            timer.Stop();
            timer.Start();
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

        /// <summary>
        /// Writes a silent WAV file (8 kHz, 8 bit, mono) of the given length and returns its path.
        /// </summary>
        public static string Wav(string folder, string name, int seconds)
        {
            string path = Path.Combine(folder, name);
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                int size = 8000 * seconds;
                writer.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
                writer.Write(36 + size);
                writer.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(8000);
                writer.Write(8000);
                writer.Write((short)1);
                writer.Write((short)8);
                writer.Write(System.Text.Encoding.ASCII.GetBytes("data"));
                writer.Write(size);
                writer.Write(Enumerable.Repeat((byte)128, size).ToArray());
            }
            return path;
        }

        /// <summary>
        /// Adds an album of WAV tracks of the given length to the library (\Artist\Album\Track.wav in the library folder).
        /// </summary>
        public static void Album(string artist, string album, string genre, int seconds, params string[] tracks)
        {
            string url = "\\" + artist + "\\" + album + "\\";
            string folder = Directory.CreateDirectory(Path.Combine(DataCache.Instance.MusicLibraryFolder, artist, album)).FullName;
            for (int i = 0; i < tracks.Length; i++)
            {
                Wav(folder, tracks[i] + ".wav", seconds);
                DataCache.Instance.AccessDataCache(new AddCDAlbumToLibrary(album, artist, genre, "Sire", "2001", url,
                    album + "(" + artist + ")", url + "AlbumArtSmall.jpg", url + "AlbumArtLarge.jpg", tracks[i], artist, genre,
                    url + tracks[i] + ".wav", seconds / 60 + ":" + (seconds % 60).ToString("00"), "Ripped", "", i + 1, seconds, false));
            }
        }

        /// <summary>
        /// Adds a playlist of the named tracks, in order.
        /// </summary>
        public static void Playlist(string name, params string[] tracks)
        {
            MusicLibrary library = Library();
            DataCache.Instance.AccessDataCache(new AddPlayListToLibrary());
            int list = library.PlayList[library.PlayList.Count - 1].PlayListID;
            DataCache.Instance.AccessDataCache(new UpdatePlaylist(list, name));
            for (int i = 0; i < tracks.Length; i++)
            {
                DataCache.Instance.AccessDataCache(new AddTrackToPlaylist(list, Id(library.Track, "Name='" + tracks[i] + "'"), i + 1));
            }
        }

        public void Dispose()
        {
            StandInSettings.Set("OpticalDrives", string.Empty);
            StandInSettings.Set("RemovableDrives", string.Empty);
            DataCache.Instance.MusicLibraryFolder = DataCache.Instance.VideoLibraryFolder = DataCache.Instance.DataFolder = string.Empty;
            DataCache.Instance.Reset();
            Directory.Delete(Root, true);
        }
    }
}
