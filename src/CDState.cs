namespace Torrimex.Obdatra.Applications.Entertainment
{
    /// <summary>
    /// What happened to the disc in the CD drive: newly inserted, removed, or found already
    /// present.
    /// </summary>
    public enum CDState
    {
        Inserted,
        Removed,
        Present
    }
}
