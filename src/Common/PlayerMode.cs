namespace Torrimex.Obdatra.Applications.Entertainment.Common
{
    /// <summary>
    /// What the player is doing. Stored as an int in PlayerStateRow.PlayState and cast back by
    /// the panes.
    /// </summary>
    public enum PlayerMode
    {
        Stop,
        Play,
        Pause,
        FastForward,
        Rewind
    }
}
