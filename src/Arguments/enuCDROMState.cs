namespace Torrimex.Obdatra.Applications.Entertainment.Arguments
{
    /// <summary>
    /// Whether the watched CD-ROM drive holds a disc.
    /// </summary>
    public enum enuCDROMState
    {
        PRESENT,
        NOTPRESENT
    }
}
