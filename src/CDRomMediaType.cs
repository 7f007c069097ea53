namespace Torrimex.Obdatra.Applications.Entertainment
{
    /// <summary>
    /// The kind of disc in a CD-ROM drive, carried by CdromMediaChangeEventArgs.MediaType. No code
    /// sets or reads a value of it.
    /// </summary>
    public enum CDRomMediaType
    {
    }
}
