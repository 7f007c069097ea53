namespace Torrimex.Obdatra.Applications.Entertainment
{
    /// <summary>
    /// Raised by the MediaPlayerController with a message to show the user.
    /// </summary>
    public delegate void ErrorMessageEventHandler(object sender, ErrorMessageEventArgs e);

    /// <summary>
    /// Raised by the MediaPlayerController with the DVD's new playback rate (1.0 is normal
    /// speed).
    /// </summary>
    public delegate void DVDPlayBackRateChangedDelegate(object sender, double playbackRate);
}
