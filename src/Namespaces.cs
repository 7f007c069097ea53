// The application's namespaces that CDMusicPaneForm.cs and CDMusicController.cs import and from which they use
// no type: a namespace exists only while it holds a type, so each holds one empty placeholder.
namespace Torrimex.Obdatra.Applications.Entertainment.Common.CDInformation
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Torrimex.Obdatra.Applications.Entertainment.MediaPlayer
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Torrimex.Obdatra.Applications.Entertainment.MenuItem
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Torrimex.Obdatra.Applications.Entertainment.NowPlayingWindow
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Torrimex.Obdatra.Applications.Entertainment.PlayList
{
    internal static class NamespacePlaceholder
    {
    }
}
