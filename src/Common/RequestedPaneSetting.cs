namespace Torrimex.Obdatra.Applications.Entertainment.Common
{
    /// <summary>
    /// The pane a command comes from, and so the player it controls.
    /// </summary>
    public enum RequestedPaneSetting
    {
        Music,
        Video,
        Camera
    }
}
