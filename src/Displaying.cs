namespace Torrimex.Obdatra.Applications.Entertainment
{
    /// <summary>
    /// What a library list shows. DoNotDisplay marks a view not chosen yet; video is the video
    /// library.
    /// </summary>
    public enum Displaying
    {
        DoNotDisplay,
        Albums,
        Artists,
        Genres,
        PlayLists,
        video
    }
}
