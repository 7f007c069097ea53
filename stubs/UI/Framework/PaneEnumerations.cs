// Stand-in for the platform's pane enumerations and error texts (Torrimex.Obdatra.Applications.Common).
namespace Torrimex.Obdatra.Applications.Common
{
    /// <summary>
    /// How the shell shows a pane's menu indicator.
    /// </summary>
    public enum MenuIndicatorMode
    {
        Grey,
        Alert,
        ActionMenu
    }

    /// <summary>
    /// The interface mode: the look a pane's controls take from the theme, and how the user works
    /// the platform (Mode0: by keys, with focus, no cursor).
    /// </summary>
    public enum UIMode
    {
        Full,
        Mode0,
        Mode2,
        Mode_2D
    }

    /// <summary>
    /// Errors a media application reports to the user.
    /// </summary>
    public enum ErrorMessage
    {
        DiscInDriveIsNotCD,
        CDRomNoDiscInDrive,
        DVDRomNoDiscInDrive,
        DVDDecoderNotAvailable
    }

    /// <summary>
    /// The user's text for each ErrorMessage.
    /// </summary>
    public static class ErrorMessages
    {
        public static string ReturnErrorText(ErrorMessage errorMessage)
        {
            switch (errorMessage)
            {
                case ErrorMessage.DiscInDriveIsNotCD:
                    return "The disc in the drive is not a CD.";
                case ErrorMessage.CDRomNoDiscInDrive:
                    return "There is no disc in the CD drive.";
                case ErrorMessage.DVDRomNoDiscInDrive:
                    return "There is no disc in the DVD drive.";
                case ErrorMessage.DVDDecoderNotAvailable:
                    return "No DVD decoder is available.";
                default:
                    return errorMessage.ToString();
            }
        }
    }

    /// <summary>
    /// The platform's key type; only its name is referred to (an alias in MediaPlayerController).
    /// </summary>
    public class Key
    {
    }

    /// <summary>
    /// The platform's command type; only its name is referred to (an alias in MediaPlayerController).
    /// </summary>
    public class Command
    {
    }

    /// <summary>
    /// The platform's audio class type; only its name is referred to (an alias in MediaPlayerController).
    /// </summary>
    public class AudioClass
    {
    }
}
