// Stand-in for the platform's common enumerations (Torrimex.Obdatra.Common.Enumerations): the application types.
namespace Torrimex.Obdatra.Common.Enumerations
{
    /// <summary>
    /// The platform's applications (panes) that the shell can ask for.
    /// </summary>
    public enum ApplicationType
    {
        MediaPlayer,
        ApplicationMediaMusic,
        ApplicationMediaVideo,
        ApplicationMediaCDMusic,
        ApplicationMediaDVD,
        DVD
    }
}
