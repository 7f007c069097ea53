// Stands in for Windows Media Player's media library (WMPLib): the library of added files with their
// tags as attributes, and the named playlists, kept in memory. The player holds one of each for the life
// of the program, shared by every player, as the machine's one library is.
using System;
using System.Collections.Generic;
using System.IO;

namespace WMPLib
{
    /// <summary>
    /// The library of media files added to it.
    /// </summary>
    internal sealed class WMPMediaCollection : IWMPMediaCollection
    {
        #region Fields

        private readonly List<IWMPMedia> _items = new List<IWMPMedia>();

        #endregion

        #region Methods

        private IWMPPlaylist Select(string name, Predicate<IWMPMedia> match)
        {
            return new WMPPlaylist(name, _items.FindAll(match));
        }

        #endregion

        #region IWMPMediaCollection Members

        /// <summary>
        /// Adds the file with its tags (album, album artist, genre, publisher, year, track number, title,
        /// media type) as attributes. A file already in the library is not added again; its item is
        /// returned.
        /// </summary>
        public IWMPMedia add(string url)
        {
            IWMPMedia media = _items.Find(item => string.Equals(item.sourceURL, url, StringComparison.OrdinalIgnoreCase));
            if (media == null)
            {
                media = WMPMedia.FromURL(url);
                _items.Add(media);
            }
            return media;
        }

        public IWMPPlaylist getAll()
        {
            return Select("All Media", item => true);
        }

        public IWMPPlaylist getByAlbum(string album)
        {
            return getByAttribute("WM/AlbumTitle", album);
        }

        public IWMPPlaylist getByAttribute(string attribute, string value)
        {
            return Select(value, item => string.Equals(item.getItemInfo(attribute), value, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The distinct values, in the order first met in the library.
        /// </summary>
        public IWMPStringCollection getAttributeStringCollection(string attribute, string mediaType)
        {
            List<string> values = new List<string>();
            foreach (IWMPMedia item in _items)
            {
                if (string.Equals(item.getItemInfo("MediaType"), mediaType, StringComparison.OrdinalIgnoreCase))
                {
                    string value = item.getItemInfo(attribute);
                    if (!values.Exists(known => string.Equals(known, value, StringComparison.OrdinalIgnoreCase)))
                    {
                        values.Add(value);
                    }
                }
            }
            return new WMPStringCollection(values);
        }

        public void remove(IWMPMedia item, bool deleteFile)
        {
            _items.Remove(item);
            WMPMedia media = item as WMPMedia;
            if (deleteFile && media != null && media.LocalPath != null && File.Exists(media.LocalPath))
            {
                File.Delete(media.LocalPath);
            }
        }

        #endregion
    }

    /// <summary>
    /// The library's named playlists.
    /// </summary>
    internal sealed class WMPPlaylistCollection : IWMPPlaylistCollection
    {
        #region Fields

        private readonly List<IWMPPlaylist> _playlists = new List<IWMPPlaylist>();

        #endregion

        #region IWMPPlaylistCollection Members

        /// <summary>
        /// Creates an empty playlist with this name in the library.
        /// </summary>
        public IWMPPlaylist newPlaylist(string name)
        {
            IWMPPlaylist playlist = new WMPPlaylist(name);
            _playlists.Add(playlist);
            return playlist;
        }

        public IWMPPlaylistArray getAll()
        {
            return new WMPPlaylistArray(new List<IWMPPlaylist>(_playlists));
        }

        public IWMPPlaylistArray getByName(string name)
        {
            return new WMPPlaylistArray(_playlists.FindAll(playlist => string.Equals(playlist.name, name, StringComparison.OrdinalIgnoreCase)));
        }

        public void remove(IWMPPlaylist playlist)
        {
            _playlists.Remove(playlist);
        }

        #endregion
    }
}
