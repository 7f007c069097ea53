// Stand-in support for the player stand-ins (Windows Media Player, DirectShow): what a media file holds
// (length, picture size, tags), read with TagLibSharp, for players that have no sound or picture output.
using System;
using System.IO;

namespace Torrimex.Obdatra.StandIns
{
    /// <summary>
    /// The length, picture size and tags of one media file. A file that TagLibSharp cannot read gets a
    /// length worked out from its size at a nominal bit rate (audio 128 kbit/s, video 1 Mbit/s, DVD
    /// video objects 5 Mbit/s, at least one second), and no picture size.
    /// </summary>
    internal sealed class MediaFileFacts
    {
        #region Constants

        private const double AudioBytesPerSecond = 16000;
        private const double VideoBytesPerSecond = 125000;
        private const double DvdBytesPerSecond = 625000;

        private static readonly string[] _videoExtensions = { ".avi", ".wmv", ".asf", ".mpg", ".mpeg", ".mp4", ".m4v", ".mov", ".mkv", ".webm", ".ogv", ".divx", ".vob" };

        #endregion

        #region Properties

        /// <summary>
        /// The length in seconds.
        /// </summary>
        public double Duration { get; private set; }

        public bool HasVideo { get; private set; }

        public bool HasAudio { get; private set; }

        public int VideoWidth { get; private set; }

        public int VideoHeight { get; private set; }

        public string Title { get; private set; }

        public string Album { get; private set; }

        public string AlbumArtist { get; private set; }

        public string Genre { get; private set; }

        public string Publisher { get; private set; }

        public uint Year { get; private set; }

        public uint Track { get; private set; }

        #endregion

        #region Constructors

        private MediaFileFacts()
        {
            Title = Album = AlbumArtist = Genre = Publisher = string.Empty;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the facts of an existing local file (a path already made local with StandInSettings.MapPath).
        /// </summary>
        public static MediaFileFacts Read(string localPath)
        {
            MediaFileFacts facts = new MediaFileFacts();
            bool dvdObject = string.Equals(Path.GetExtension(localPath), ".vob", StringComparison.OrdinalIgnoreCase);
            try
            {
                // TagLibSharp knows DVD video objects as MPEG program streams, not by their extension.
                using (TagLib.File file = dvdObject ? TagLib.File.Create(localPath, "taglib/mpg", TagLib.ReadStyle.Average) : TagLib.File.Create(localPath))
                {
                    TagLib.Tag tag = file.Tag;
                    TagLib.Properties properties = file.Properties;
                    facts.Duration = properties.Duration.TotalSeconds;
                    facts.HasVideo = (properties.MediaTypes & TagLib.MediaTypes.Video) == TagLib.MediaTypes.Video;
                    facts.HasAudio = (properties.MediaTypes & TagLib.MediaTypes.Audio) == TagLib.MediaTypes.Audio;
                    facts.VideoWidth = properties.VideoWidth;
                    facts.VideoHeight = properties.VideoHeight;
                    facts.Title = tag.Title ?? string.Empty;
                    facts.Album = tag.Album ?? string.Empty;
                    facts.AlbumArtist = string.IsNullOrEmpty(tag.FirstAlbumArtist) ? (tag.FirstPerformer ?? string.Empty) : tag.FirstAlbumArtist;
                    facts.Genre = tag.FirstGenre ?? string.Empty;
                    facts.Publisher = tag.Publisher ?? string.Empty;
                    facts.Year = tag.Year;
                    facts.Track = tag.Track;
                }
            }
            catch (Exception)
            {
                // TagLibSharp throws for formats it does not know and for damaged files.
            }

            if (!facts.HasAudio && !facts.HasVideo)
            {
                // Known by its name.
                facts.HasVideo = Array.IndexOf(_videoExtensions, Path.GetExtension(localPath).ToLowerInvariant()) >= 0;
                facts.HasAudio = true;
            }
            if (facts.Duration <= 0)
            {
                double bytesPerSecond = dvdObject ? DvdBytesPerSecond : (facts.HasVideo ? VideoBytesPerSecond : AudioBytesPerSecond);
                facts.Duration = Math.Max(1.0, new FileInfo(localPath).Length / bytesPerSecond);
            }
            return facts;
        }

        #endregion
    }
}
