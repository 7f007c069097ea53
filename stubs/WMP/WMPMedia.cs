// Stands in for Windows Media Player's media items, playlists and lists (WMPLib): in-memory objects
// for a player with no sound or picture output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Torrimex.Obdatra.StandIns;

namespace WMPLib
{
    /// <summary>
    /// A media item: its URL, its attributes, the local file behind it (none for a stream or a disc
    /// menu) and its length.
    /// </summary>
    internal sealed class WMPMedia : IWMPMedia2
    {
        #region Fields

        private readonly string _sourceURL;
        private readonly string _localPath;
        private readonly double _duration;
        private readonly Dictionary<string, string> _attributes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        private IWMPErrorItem _error;

        #endregion

        #region Constructors

        /// <summary>
        /// An item for a URL, backed by a local file (null for none) of the given length.
        /// </summary>
        public WMPMedia(string sourceURL, string localPath, double duration, string name)
        {
            _sourceURL = sourceURL;
            _localPath = localPath;
            _duration = duration;
            _attributes["SourceURL"] = sourceURL;
            _attributes["Title"] = name;
        }

        #endregion

        #region Methods

        /// <summary>
        /// The item for a URL. A local file (a path, mapped when it starts with a drive letter of a drive
        /// setting) gives its length, tags and media type; a URL with a scheme (a stream, a camera) has
        /// no file and no end.
        /// </summary>
        public static WMPMedia FromURL(string url)
        {
            if (url.IndexOf("://", StringComparison.Ordinal) > 0)
            {
                return new WMPMedia(url, null, 0, url);
            }

            string localPath = StandInSettings.MapPath(url);
            string name = Path.GetFileNameWithoutExtension(localPath);
            if (!File.Exists(localPath))
            {
                // Opening it will fail with a media error; until then it is known by name only.
                return new WMPMedia(url, localPath, 0, name);
            }
            return FromFile(url, localPath, name);
        }

        /// <summary>
        /// The item for an existing local file, with its length and its tags as attributes (album,
        /// album artist, genre, publisher, year, track number, title, media type). A file with no title
        /// tag gets the name given.
        /// </summary>
        public static WMPMedia FromFile(string url, string localPath, string name)
        {
            MediaFileFacts facts = MediaFileFacts.Read(localPath);
            WMPMedia media = new WMPMedia(url, localPath, facts.Duration, facts.Title.Length > 0 ? facts.Title : name);
            media.setItemInfo("WM/AlbumTitle", facts.Album);
            media.setItemInfo("WM/AlbumArtist", facts.AlbumArtist);
            media.setItemInfo("WM/Genre", facts.Genre);
            media.setItemInfo("WM/Publisher", facts.Publisher);
            media.setItemInfo("ReleaseDate", facts.Year > 0 ? facts.Year.ToString(CultureInfo.InvariantCulture) : string.Empty);
            media.setItemInfo("WM/TrackNumber", facts.Track > 0 ? facts.Track.ToString(CultureInfo.InvariantCulture) : string.Empty);
            media.setItemInfo("MediaType", facts.HasVideo ? "video" : "audio");
            return media;
        }

        /// <summary>
        /// The local file behind the item; null for a stream or a disc menu.
        /// </summary>
        public string LocalPath
        {
            get { return _localPath; }
        }

        /// <summary>
        /// Records the error met opening the item.
        /// </summary>
        public void SetError(string description)
        {
            _error = new WMPErrorItem(description);
        }

        #endregion

        #region IWMPMedia2 Members

        public string sourceURL
        {
            get { return _sourceURL; }
        }

        public string name
        {
            get { return getItemInfo("Title"); }
        }

        public double duration
        {
            get { return _duration; }
        }

        public string durationString
        {
            get
            {
                TimeSpan length = TimeSpan.FromSeconds(Math.Round(_duration));
                return length.TotalHours >= 1
                    ? string.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", (int)length.TotalHours, length.Minutes, length.Seconds)
                    : string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}", length.Minutes, length.Seconds);
            }
        }

        public string getItemInfo(string attribute)
        {
            if (string.Equals(attribute, "AlbumID", StringComparison.OrdinalIgnoreCase))
            {
                // An album is known by its artist and title together, as they stand now.
                string album = getItemInfo("WM/AlbumTitle");
                return album.Length > 0 ? getItemInfo("WM/AlbumArtist") + " - " + album : string.Empty;
            }
            string value;
            return _attributes.TryGetValue(attribute, out value) ? value : string.Empty;
        }

        public void setItemInfo(string attribute, string value)
        {
            _attributes[attribute] = value;
        }

        public IWMPErrorItem Error
        {
            get { return _error; }
        }

        #endregion
    }

    /// <summary>
    /// The error met opening a media item.
    /// </summary>
    internal sealed class WMPErrorItem : IWMPErrorItem
    {
        private readonly string _errorDescription;

        public WMPErrorItem(string errorDescription)
        {
            _errorDescription = errorDescription;
        }

        public string errorDescription
        {
            get { return _errorDescription; }
        }
    }

    /// <summary>
    /// A named, ordered list of media items.
    /// </summary>
    internal sealed class WMPPlaylist : IWMPPlaylist
    {
        #region Fields

        private readonly string _name;
        private readonly List<IWMPMedia> _items;

        #endregion

        #region Constructors

        public WMPPlaylist(string name)
            : this(name, new List<IWMPMedia>())
        {
        }

        public WMPPlaylist(string name, List<IWMPMedia> items)
        {
            _name = name;
            _items = items;
        }

        #endregion

        #region IWMPPlaylist Members

        public string name
        {
            get { return _name; }
        }

        public int count
        {
            get { return _items.Count; }
        }

        public IWMPMedia this[int index]
        {
            get { return _items[index]; }
        }

        public void appendItem(IWMPMedia item)
        {
            _items.Add(item);
        }

        public void insertItem(int index, IWMPMedia item)
        {
            _items.Insert(index, item);
        }

        public void clear()
        {
            _items.Clear();
        }

        #endregion
    }

    /// <summary>
    /// A read-only list: of playlists (WMPPlaylistArray) or of strings (WMPStringCollection).
    /// </summary>
    internal class WMPList<T>
    {
        private readonly List<T> _items;

        public WMPList(List<T> items)
        {
            _items = items;
        }

        public int count
        {
            get { return _items.Count; }
        }

        public T Item(int index)
        {
            return _items[index];
        }
    }

    internal sealed class WMPPlaylistArray : WMPList<IWMPPlaylist>, IWMPPlaylistArray
    {
        public WMPPlaylistArray(List<IWMPPlaylist> playlists)
            : base(playlists)
        {
        }
    }

    internal sealed class WMPStringCollection : WMPList<string>, IWMPStringCollection
    {
        public WMPStringCollection(List<string> strings)
            : base(strings)
        {
        }
    }
}
