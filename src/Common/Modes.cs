namespace Torrimex.Obdatra.Applications.Entertainment.Common
{
    /// <summary>
    /// The entertainment player's modes. DVD and DVDVideo name the same mode, so a player started
    /// in either one gets the disc-change events.
    /// </summary>
    public enum Modes
    {
        Idle,
        MenuDisplay,
        CDMusic,
        DVDVideo,
        DVD = DVDVideo,
        HardDiscMusic,
        HardDiscVideo,
        PlayListMusic,
        LiveVideo
    }
}
