namespace Torrimex.Obdatra.Applications.Entertainment
{
    /// <summary>
    /// Playback direction of the hard disc video: normal speed, or scanning forward or back.
    /// </summary>
    public enum PlayBack
    {
        Normal,
        FastForward,
        Rewind
    }
}
