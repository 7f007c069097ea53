// Stand-in for the platform's application base (Torrimex.Obdatra.Applications.Common): what the shell
// knows of an application - it initialises it, asks it for a pane and asks why a pane can't be given.
using System;
using Torrimex.Obdatra.Common.Enumerations;

namespace Torrimex.Obdatra.Applications.Common
{
    /// <summary>
    /// Why an application can't give the pane asked for.
    /// </summary>
    public enum AppUnavailableReason
    {
        Unavailable,
        MusicAndVideoOfflineRestrictedUnavailable,
        NoCdromDriveAvailable,
        MediaServerNotLocated,
        MediaServerStatusUnknown
    }

    /// <summary>
    /// The shell's request for the pane of one application type.
    /// </summary>
    public class ChangePaneContentsEventArgs : EventArgs
    {
        private readonly ApplicationType _application;

        public ChangePaneContentsEventArgs(ApplicationType application)
        {
            _application = application;
        }

        public ApplicationType Application
        {
            get { return _application; }
        }
    }

    /// <summary>
    /// An application of the platform. The shell calls Initialise once, then DeliverPane for each pane
    /// it shows; when no pane comes back it asks GetAppUnavailableReason why.
    /// </summary>
    public abstract class ApplicationBase
    {
        public abstract void Initialise();

        public abstract AppUnavailableReason GetAppUnavailableReason(ChangePaneContentsEventArgs paneArgs);

        /// <summary>
        /// The pane for the requested application type, or null when the application can't give it.
        /// </summary>
        public PaneBaseControl DeliverPane(ChangePaneContentsEventArgs paneArgs)
        {
            return DeliverPaneChild(paneArgs);
        }

        /// <summary>
        /// Builds the pane (with its controller) for the requested application type.
        /// </summary>
        protected abstract PaneBaseControl DeliverPaneChild(ChangePaneContentsEventArgs paneArgs);
    }
}
