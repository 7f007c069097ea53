// Stands in for Windows Media Player's optical drives (WMPLib): each drive of the OpticalDrives setting
// is a folder that stands for the disc in it. An audio CD is a folder of audio files, one per track in
// name order; a DVD is a folder holding VIDEO_TS; an empty (or missing) folder is an empty drive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Torrimex.Obdatra.StandIns;

namespace WMPLib
{
    /// <summary>
    /// The optical drives, in drive letter order.
    /// </summary>
    internal sealed class WMPCdromCollection : IWMPCdromCollection
    {
        private readonly List<WMPCdrom> _drives = new List<WMPCdrom>();

        /// <summary>
        /// The drives of the OpticalDrives setting ("D:=folder;E:=folder"), read once, as a player reads
        /// the machine's drives when it starts.
        /// </summary>
        public WMPCdromCollection()
        {
            Dictionary<string, string> drives = StandInSettings.GetDrives("OpticalDrives");
            List<string> letters = new List<string>(drives.Keys);
            letters.Sort(StringComparer.OrdinalIgnoreCase);
            foreach (string letter in letters)
            {
                _drives.Add(new WMPCdrom(_drives.Count, letter.ToUpperInvariant(), drives[letter]));
            }
        }

        /// <summary>
        /// The drives as their own type, for the player's disc watch.
        /// </summary>
        public List<WMPCdrom> Drives
        {
            get { return _drives; }
        }

        public int count
        {
            get { return _drives.Count; }
        }

        public IWMPCdrom Item(int index)
        {
            return _drives[index];
        }

        public IWMPCdrom getByDriveSpecifier(string driveSpecifier)
        {
            string letter = driveSpecifier.Trim().TrimEnd('\\');
            if (!letter.EndsWith(":", StringComparison.Ordinal))
            {
                letter += ":";
            }
            return _drives.Find(drive => string.Equals(drive.driveSpecifier, letter, StringComparison.OrdinalIgnoreCase));
        }
    }

    /// <summary>
    /// One optical drive: the folder that stands for its disc, and the playlist made from that disc.
    /// </summary>
    internal sealed class WMPCdrom : IWMPCdrom
    {
        #region Constants

        /// <summary>
        /// The name of an empty drive's playlist.
        /// </summary>
        private const string NoDiscName = "No Disc in Drive";

        private static readonly string[] _audioExtensions = { ".mp3", ".wma", ".wav", ".flac", ".ogg", ".oga", ".m4a", ".aac", ".aif", ".aiff", ".ape", ".wv", ".mpc", ".opus" };

        #endregion

        #region Fields

        private readonly int _index;
        private readonly string _driveSpecifier;
        private readonly string _folder;
        private string _playlistContent;
        private IWMPPlaylist _playlist;
        private string _watchedContent;

        #endregion

        #region Constructors

        public WMPCdrom(int index, string driveSpecifier, string folder)
        {
            _index = index;
            _driveSpecifier = driveSpecifier;
            _folder = folder;
            _watchedContent = ReadContent();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The drive's number in the collection.
        /// </summary>
        public int Index
        {
            get { return _index; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// True once when the disc folder's content has changed since the last call (a disc put in,
        /// taken out or changed).
        /// </summary>
        public bool CheckDiscChanged()
        {
            string content = ReadContent();
            if (content == _watchedContent)
            {
                return false;
            }
            _watchedContent = content;
            return true;
        }

        /// <summary>
        /// Every file under the disc folder with its size and time: what tells one disc from another.
        /// </summary>
        private string ReadContent()
        {
            StringBuilder content = new StringBuilder();
            if (Directory.Exists(_folder))
            {
                List<string> files = new List<string>(Directory.GetFiles(_folder, "*", SearchOption.AllDirectories));
                files.Sort(StringComparer.Ordinal);
                foreach (string file in files)
                {
                    FileInfo info = new FileInfo(file);
                    content.Append(file).Append('|').Append(info.Length).Append('|').Append(info.LastWriteTimeUtc.Ticks).Append('\n');
                }
                foreach (string directory in Directory.GetDirectories(_folder))
                {
                    content.Append(directory).Append('\n');
                }
            }
            return content.ToString();
        }

        private IWMPPlaylist ReadDisc()
        {
            if (!Directory.Exists(_folder) || Directory.GetFileSystemEntries(_folder).Length == 0)
            {
                return new WMPPlaylist(NoDiscName);
            }

            foreach (string directory in Directory.GetDirectories(_folder))
            {
                if (string.Equals(Path.GetFileName(directory), "VIDEO_TS", StringComparison.OrdinalIgnoreCase))
                {
                    return ReadDvd(directory);
                }
            }
            return ReadAudioCd();
        }

        /// <summary>
        /// A DVD: its top menu (wmpdvd://n/0, which plays until the viewer moves on), then one item per
        /// title set found in VIDEO_TS (wmpdvd://n/1, ...), its length that of its video objects. A
        /// VIDEO_TS with no title sets gives one title with no end.
        /// </summary>
        private IWMPPlaylist ReadDvd(string videoTsFolder)
        {
            WMPPlaylist playlist = new WMPPlaylist(Path.GetFileName(_folder));
            playlist.appendItem(new WMPMedia(DvdURL(0), null, 0, "Menu"));

            SortedDictionary<string, List<string>> titles = new SortedDictionary<string, List<string>>(StringComparer.Ordinal);
            foreach (string file in Directory.GetFiles(videoTsFolder))
            {
                // Title set video objects are VTS_tt_p.VOB, p from 1; part 0 is the title set's menu.
                string fileName = Path.GetFileName(file).ToUpperInvariant();
                if (fileName.Length == 12 && fileName.StartsWith("VTS_", StringComparison.Ordinal) && fileName.EndsWith(".VOB", StringComparison.Ordinal) && fileName[7] != '0')
                {
                    string title = fileName.Substring(0, 6);
                    if (!titles.ContainsKey(title))
                    {
                        titles[title] = new List<string>();
                    }
                    titles[title].Add(file);
                }
            }

            int number = 1;
            foreach (List<string> parts in titles.Values)
            {
                parts.Sort(StringComparer.OrdinalIgnoreCase);
                double duration = 0;
                foreach (string part in parts)
                {
                    duration += MediaFileFacts.Read(part).Duration;
                }
                playlist.appendItem(NewDvdTitle(number, parts[0], duration));
                number++;
            }
            if (number == 1)
            {
                playlist.appendItem(NewDvdTitle(1, null, 0));
            }
            return playlist;
        }

        private WMPMedia NewDvdTitle(int number, string localPath, double duration)
        {
            return new WMPMedia(DvdURL(number), localPath, duration, "Title " + number);
        }

        private string DvdURL(int title)
        {
            return "wmpdvd://" + _index + "/" + title;
        }

        /// <summary>
        /// An audio CD: one track (wmpcd://n/track) per audio file, in name order, with the file's length
        /// and tags; a track with no title tag is named "Track n". The playlist takes the album's name,
        /// or the folder's when no track names one.
        /// </summary>
        private IWMPPlaylist ReadAudioCd()
        {
            List<string> files = new List<string>();
            foreach (string file in Directory.GetFiles(_folder))
            {
                if (Array.IndexOf(_audioExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)
                {
                    files.Add(file);
                }
            }
            files.Sort(StringComparer.OrdinalIgnoreCase);

            List<IWMPMedia> tracks = new List<IWMPMedia>();
            string album = string.Empty;
            foreach (string file in files)
            {
                string trackNumber = (tracks.Count + 1).ToString();
                WMPMedia track = WMPMedia.FromFile("wmpcd://" + _index + "/" + trackNumber, file, "Track " + trackNumber);
                track.setItemInfo("WM/TrackNumber", trackNumber);
                tracks.Add(track);
                if (album.Length == 0)
                {
                    album = track.getItemInfo("WM/AlbumTitle");
                }
            }
            return new WMPPlaylist(album.Length > 0 ? album : Path.GetFileName(_folder), tracks);
        }

        #endregion

        #region IWMPCdrom Members

        public string driveSpecifier
        {
            get { return _driveSpecifier; }
        }

        /// <summary>
        /// The playlist of the disc now in the drive; the same object until the disc changes.
        /// </summary>
        public IWMPPlaylist Playlist
        {
            get
            {
                string content = ReadContent();
                if (_playlist == null || content != _playlistContent)
                {
                    _playlist = ReadDisc();
                    _playlistContent = content;
                }
                return _playlist;
            }
        }

        #endregion
    }
}
