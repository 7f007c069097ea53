namespace Torrimex.Obdatra.Applications.Entertainment.Common.CDInformation
{
    /// <summary>
    /// Information about the disc in the CD drive. CDMusicController imports this namespace but
    /// uses no type from it; this class only makes the namespace exist.
    /// </summary>
    internal static class NamespaceDoc
    {
    }
}
