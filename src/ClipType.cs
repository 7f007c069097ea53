namespace Torrimex.Obdatra.Applications.Entertainment
{
    /// <summary>
    /// Which streams the DirectShowController's clip has; only clips with video get a video
    /// window.
    /// </summary>
    public enum ClipType
    {
        None,
        AudioOnly,
        VideoOnly,
        AudioVideo
    }
}
