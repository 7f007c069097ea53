/*
 * Groups compile-time constants into nested holder classes: display text for menu entries, media
 * library attribute keys, column names for modified media tables, and file filter patterns with
 * the character that separates them. Callers read these values by name, so changing a string
 * changes what every menu shows or which attribute and column it looks up.
 */
namespace Torrimex.Obdatra.Applications.Entertainment.Common
{
    internal class Constants { 
        // Menu names used by the various menus 
        internal class MenuNames 
        { 
            public const string Music = "Music"; 
            public const string Video = "Video"; 
            public const string Camera = "Camera"; 

            public const string ListenToRadio = "Listen To Radio"; 
            public const string PlayCDROM = "Listen To Music CD"; 
            public const string PlayFromMusicLibrary = "Listen To Music Jukebox"; 
            public const string PlayAPlayList = "Play a PlayList"; // Play list

            public const string WatchSATTV = "Watch SAT TV"; 
            public const string WatchTV = "Watch TV"; 
            public const string WatchDVD = "Watch DVD"; 
            public const string WatchVCR = "Watch VCR"; 
            public const string MastCAM = "Mast Camera"; 
            public const string WatchNetworkDVD = "Watch Network DVD"; 
            public const string All = "All"; 
            /// <summary>
            /// Alphabetic range labels for splitting long lists into four groups.
            /// </summary>
            public const string A_G="A - G";
            public const string H_M="H - M";
            public const string N_S="N - S";
            public const string T_Z = "T - Z";
            public const string Radio1 = "Radio 1";
            public const string Radio2 = "Radio 2";
            public const string Radio3 = "Radio 3";

            public const string PlayHDDVideo = "Play Video File";
        } 
        internal class MediaLibraryAttributes
        {
            public const string Author = "Author"; 
            public const string Genre = "WM/Genre"; 
            public const string Title = "Title";
            public const string AlbumID = "AlbumID";
            public const string AlbumArtist = "WM/AlbumArtist";
            public const string AlbumTitle = "WM/AlbumTitle";
            public const string MediaTypeAudio = "audio";
            public const string MediaTypeVideo = "video";
            /// <summary>
            /// ReleaseYear and ReleaseDate hold the same key, so both read the same attribute.
            /// </summary>
            public const string ReleaseYear = "ReleaseDate";
            public const string Publisher = "WM/Publisher";
            public const string TrackNumber = "WM/TrackNumber";

            public const string MediaType = "MediaType";
            public const string SourceURL = "SourceURL";
            public const string ReleaseDate = "ReleaseDate";
            
            
            public const string Director = "WM/Director";
        }
        internal class ModifiedMediaColumnnames
        {
            public const string URL = "URL";
            public const string Genre = "Genre";
            public const string Album = "Album";
            public const string Artist = "Artist";

            public const string Title = "Title";
            public const string FileName = "FileName";
        }
        internal class ConfigFile
        {
            /// <summary>
            /// Splitting on Delimiter gives two patterns: *.wma and *.mp3.
            /// </summary>
            public const string MusicFileFilter = "*.wma|*.mp3";

            //currently the only character regional settings translate to as the apparent path variable seperator 
            public const char Delimiter = '|';
            /// <summary>
            /// Splitting on Delimiter gives four patterns; the MPEG pattern is upper case while the
            /// others are lower case.
            /// </summary>
            public const string PortableDriveFileFilter = "*.wma|*.mp3|*.MPEG|*.wmv";
        }
    } 
}
