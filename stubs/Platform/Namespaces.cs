// Stand-in for platform namespaces that the application's files import with a using line but take no type
// from: Torrimex.Obdatra.Utilities, UICanvas, PoiModule, Common.Messages, Applications.Primitives and
// Torrimex.Toolkit.ThreadHelpers, DateTimeProvider. A namespace from another assembly exists for the compiler
// only when that assembly holds a type in it, so each gets one empty internal placeholder class.
// (Torrimex.Obdatra.Data needs none: its child namespaces Data.GlobalData and Data.LocalData declare it.)

namespace Torrimex.Obdatra.Utilities
{
    /// <summary>
    /// Placeholder: makes the namespace exist.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Torrimex.Obdatra.UICanvas
{
    /// <summary>
    /// Placeholder: makes the namespace exist.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Torrimex.Obdatra.PoiModule
{
    /// <summary>
    /// Placeholder: makes the namespace exist.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Torrimex.Obdatra.Common.Messages
{
    /// <summary>
    /// Placeholder: makes the namespace exist.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Torrimex.Obdatra.Applications.Primitives
{
    /// <summary>
    /// Placeholder: makes the namespace exist.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Torrimex.Toolkit.ThreadHelpers
{
    /// <summary>
    /// Placeholder: makes the namespace exist.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Torrimex.Toolkit.DateTimeProvider
{
    /// <summary>
    /// Placeholder: makes the namespace exist.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
