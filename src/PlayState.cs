namespace Torrimex.Obdatra.Applications.Entertainment
{
    /// <summary>
    /// State of the DirectShowController's clip. Init means no clip has been built yet.
    /// </summary>
    public enum PlayState
    {
        Init,
        Stopped,
        Paused,
        Running
    }
}
