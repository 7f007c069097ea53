// Stands in for the Windows Media Player type library (WMPLib): the play states and the interfaces of
// the player's media, playlists, library, disc drives, settings and controls, with the members the
// application calls.
namespace WMPLib
{
    /// <summary>
    /// The player's play state, numbered as the player reports it in PlayStateChange.
    /// </summary>
    public enum WMPPlayState
    {
        wmppsUndefined = 0,
        wmppsStopped = 1,
        wmppsPaused = 2,
        wmppsPlaying = 3,
        wmppsScanForward = 4,
        wmppsScanReverse = 5,
        wmppsBuffering = 6,
        wmppsWaiting = 7,
        wmppsMediaEnded = 8,
        wmppsTransitioning = 9,
        wmppsReady = 10
    }

    /// <summary>
    /// One media item: a file, a disc track or title, or a stream.
    /// </summary>
    public interface IWMPMedia
    {
        string sourceURL { get; }

        string name { get; }

        /// <summary>
        /// The length in seconds; 0 for a live stream or a disc menu, which play until stopped.
        /// </summary>
        double duration { get; }

        /// <summary>
        /// The length as "mm:ss" ("h:mm:ss" from an hour on).
        /// </summary>
        string durationString { get; }

        /// <summary>
        /// The value of an attribute such as "WM/AlbumTitle"; empty when the item has none.
        /// </summary>
        string getItemInfo(string attribute);

        void setItemInfo(string attribute, string value);
    }

    /// <summary>
    /// A media item with its error.
    /// </summary>
    public interface IWMPMedia2 : IWMPMedia
    {
        /// <summary>
        /// The error met opening the item; null when there was none.
        /// </summary>
        IWMPErrorItem Error { get; }
    }

    public interface IWMPErrorItem
    {
        string errorDescription { get; }
    }

    /// <summary>
    /// An ordered list of media items with a name.
    /// </summary>
    public interface IWMPPlaylist
    {
        string name { get; }

        int count { get; }

        IWMPMedia this[int index] { get; }

        void appendItem(IWMPMedia item);

        void insertItem(int index, IWMPMedia item);

        void clear();
    }

    /// <summary>
    /// A list of playlists.
    /// </summary>
    public interface IWMPPlaylistArray
    {
        int count { get; }

        IWMPPlaylist Item(int index);
    }

    /// <summary>
    /// A list of strings, such as the values of one attribute in the library.
    /// </summary>
    public interface IWMPStringCollection
    {
        int count { get; }

        string Item(int index);
    }

    /// <summary>
    /// The media library: the files added to it, with their attributes.
    /// </summary>
    public interface IWMPMediaCollection
    {
        /// <summary>
        /// Adds a file (once) and returns its item.
        /// </summary>
        IWMPMedia add(string url);

        IWMPPlaylist getAll();

        IWMPPlaylist getByAlbum(string album);

        IWMPPlaylist getByAttribute(string attribute, string value);

        /// <summary>
        /// The distinct values of an attribute among the items of one media type ("audio", "video").
        /// </summary>
        IWMPStringCollection getAttributeStringCollection(string attribute, string mediaType);

        /// <summary>
        /// Takes the item out of the library, and deletes its file when asked.
        /// </summary>
        void remove(IWMPMedia item, bool deleteFile);
    }

    /// <summary>
    /// The library's named playlists.
    /// </summary>
    public interface IWMPPlaylistCollection
    {
        IWMPPlaylist newPlaylist(string name);

        IWMPPlaylistArray getAll();

        IWMPPlaylistArray getByName(string name);

        void remove(IWMPPlaylist playlist);
    }

    /// <summary>
    /// One optical drive and the disc in it.
    /// </summary>
    public interface IWMPCdrom
    {
        /// <summary>
        /// The drive, as "D:".
        /// </summary>
        string driveSpecifier { get; }

        /// <summary>
        /// The disc's tracks or titles; the playlist named "No Disc in Drive" when the drive is empty.
        /// </summary>
        IWMPPlaylist Playlist { get; }
    }

    /// <summary>
    /// The machine's optical drives.
    /// </summary>
    public interface IWMPCdromCollection
    {
        int count { get; }

        IWMPCdrom Item(int index);

        /// <summary>
        /// The drive with this letter ("d", "D:" or "D:\"); null when there is none.
        /// </summary>
        IWMPCdrom getByDriveSpecifier(string driveSpecifier);
    }

    /// <summary>
    /// DVD navigation.
    /// </summary>
    public interface IWMPDVD
    {
        /// <summary>
        /// Whether a DVD feature (such as "dvdDecoder") is present.
        /// </summary>
        bool get_isAvailable(string feature);

        /// <summary>
        /// Goes to the disc's top menu.
        /// </summary>
        void topMenu();
    }

    /// <summary>
    /// The player's settings.
    /// </summary>
    public interface IWMPSettings
    {
        bool mute { get; set; }

        /// <summary>
        /// 0 to 100.
        /// </summary>
        int volume { get; set; }

        /// <summary>
        /// Play speed: 1 is normal, above 1 scans forward, below 0 scans backward.
        /// </summary>
        double rate { get; set; }

        /// <summary>
        /// Turns the mode "shuffle" or "loop" on or off.
        /// </summary>
        void setMode(string mode, bool on);

        bool getMode(string mode);
    }

    /// <summary>
    /// The player's transport controls.
    /// </summary>
    public interface IWMPControls
    {
        /// <summary>
        /// The position in the current item, in seconds.
        /// </summary>
        double currentPosition { get; set; }

        /// <summary>
        /// The item of the current playlist being played; setting it plays that item.
        /// </summary>
        IWMPMedia currentItem { get; set; }

        void play();

        void pause();

        void stop();

        void next();

        void previous();
    }
}
