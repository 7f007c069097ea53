namespace Torrimex.Obdatra.Applications.Entertainment
{
    /// <summary>
    /// The music library view a letter filter is built for.
    /// </summary>
    public enum DisplayMode
    {
        ByAlbum,
        ByArtist,
        ByGenre,
        ByPlaylist
    }
}
