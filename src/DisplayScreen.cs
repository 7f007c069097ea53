namespace Torrimex.Obdatra.Applications.Entertainment
{
    /// <summary>
    /// The screen a controller shows: the music library list or the now-playing display (hard
    /// disc music), the track list or the rip screen (CD).
    /// </summary>
    public enum DisplayScreen
    {
        DisplayList,
        PlayMusic,
        PlayCD,
        RecordCD
    }
}
