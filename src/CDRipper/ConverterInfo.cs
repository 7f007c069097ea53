namespace Torrimex.Obdatra.Applications.Entertainment.CDRipper
{
    /// <summary>
    /// One track to rip: which disc track it is, where it goes and the library details it is
    /// added with. Paths starting with "\" are relative to the music library folder.
    /// </summary>
    public struct ConverterInfo
    {
        public string FilePath;
        public string Destination;
        public string Title;
        public string Album;
        public string Artist;
        public string Genre;
        public string Publisher;
        public string Year;
        /// <summary>
        /// The track's number on the disc, from 1.
        /// </summary>
        public int TrackNumber;
        /// <summary>
        /// The track's length as shown, e.g. "(03:05)".
        /// </summary>
        public string TrackDuration;
        public double TrackSeconds;
        public string RelativeFilePath;
        public string ImageFilePathSmall;
        public string ImageFilePathLarge;
    }
}
