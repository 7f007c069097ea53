/*
 * Decides whether an entertainment pane can be shown and builds the matching pane form with its
 * controller. Every pane built gets the same lazily created Settings, and each controller is given
 * both its form and this application. A media player control can be supplied through a write-only
 * property, and when it is present its CD drive count joins the availability checks. Initialise
 * clears portable media from the library. Two small event-argument classes, for CD-ROM media
 * changes and for user error messages, sit alongside.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using AxWMPLib;
using Torrimex.Obdatra.Applications.Primitives;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.Applications.Entertainment.Common;
using Torrimex.Obdatra.Common;
using Torrimex.Obdatra.Common.Enumerations;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.Data.GlobalData;
using Torrimex.Obdatra.Logging;

namespace Torrimex.Obdatra.Applications.Entertainment
{
    public sealed class EntertainmentApplication : ApplicationBase
    {
        /// <summary>
        /// Created on the first read of AppSettings and reused after that, so every pane form
        /// shares one instance.
        /// </summary>
        private Settings _appSettings = null;

        private Settings AppSettings
        {
            get
            {
                if (_appSettings == null)
                {
                    _appSettings = new Torrimex.Obdatra.Applications.Entertainment.Settings();
                }
                return _appSettings;
            }
        }

        /// <summary>
        /// While this stays null, GetAppUnavailableReason skips the CD drive check entirely.
        /// </summary>
        private AxWMPLib.AxWindowsMediaPlayer _winMediaPlayerMain = null;

        public AxWMPLib.AxWindowsMediaPlayer WinMediaPlayerMain
        {
            set { _winMediaPlayerMain = value; }
        }

        /// <summary>
        /// Read from the global setup properties on every access rather than stored here.
        /// </summary>
        public string HardDriveMusicPath
        {
            get
            {
                return Torrimex.Obdatra.SetupProperties.GlobalProperties.Instance.EntertainmentMusicLibraryLocation;
            }
        }

        public int UpdateTimerInterval
        {
            get { return AppSettings.UpdateTimerInterval;}
        }

        public EntertainmentApplication()
        {

        }

        public override void Initialise()
        {
            // No drive is in use yet, so portable media in the library are left from an earlier run.
            EditLibraryController.DeletePortableMedia();
        }


        /// <summary>
        /// Checks run in a fixed order and the first match wins. Music and video panes are refused
        /// when offline unless this machine is the media server. Next, a known player with no CD
        /// drives blocks the pane. Then a media server status of NotAvailable or Unknown is
        /// reported. Otherwise AppUnavailableReason.Unavailable is returned.
        /// </summary>
        public override AppUnavailableReason GetAppUnavailableReason(Applications.Common.ChangePaneContentsEventArgs paneArgs)
        {
            //if an application mode, is not conducive with current program state,
            //the state of the app should be returned here.

            //if trying to put VIdeo or MUSic pane up, when the network is not
            //availble, and the media server is not THIS machine, then return that music and video only
            //available offline.

            switch (paneArgs.Application)
            {
                case ApplicationType.ApplicationMediaMusic:
                case ApplicationType.ApplicationMediaVideo:
                    // For example, with the network down and the media server named as another
                    // machine, a music request returns the offline reason. With the network down
                    // but the server equal to this machine's name, the request falls through to
                    // the later checks.
                    if (!NetworkAvailabilityHandler.Instance.IsNetworkAvailable && Torrimex.Obdatra.ServerStatusTracking.MediaServerAvailabilityHandler.Instance.MediaServer != 
                        System.Environment.MachineName)
                    {
                        return AppUnavailableReason.MusicAndVideoOfflineRestrictedUnavailable;
                    }
                    break;
            }

			// This check applies to every application type that passes the switch above, not only
			// to disc panes.
			if (_winMediaPlayerMain != null)
			{
				if (_winMediaPlayerMain.cdromCollection.count <= 0)
				{
					return AppUnavailableReason.NoCdromDriveAvailable;
				}
			}
			// Any status other than NotAvailable or Unknown reaches the final branch.
			if (Torrimex.Obdatra.ServerStatusTracking.MediaServerAvailabilityHandler.Instance.MediaServerAvailable == Torrimex.Obdatra.ServerStatusTracking.MediaServerStatus.NotAvailable)
            {
                return AppUnavailableReason.MediaServerNotLocated;
            }
            else if (Torrimex.Obdatra.ServerStatusTracking.MediaServerAvailabilityHandler.Instance.MediaServerAvailable == Torrimex.Obdatra.ServerStatusTracking.MediaServerStatus.Unknown)
            {
                return AppUnavailableReason.MediaServerStatusUnknown;
            }
            else
            {
				return AppUnavailableReason.Unavailable;
            }

        }


        /// <summary>
        /// The form is built first and then handed to a new controller along with this application.
        /// A type with no case returns null. If construction throws, the exception's message goes
        /// to the error trace log and null is returned as well.
        /// </summary>
        protected override PaneBaseControl DeliverPaneChild(ChangePaneContentsEventArgs paneArgs)
        {
            PaneBaseControl paneControl = null;
            try
            {
                switch (paneArgs.Application)
                {
                    case ApplicationType.ApplicationMediaCDMusic:
                        // The CD and DVD panes start with a one-element array holding an empty
                        // location and an empty second argument, so no disc is named when the pane
                        // is built.
                        string[] discLocations = new string[1];
                        discLocations[0] = String.Empty;
                        CDMusicPaneForm cdm = new CDMusicPaneForm(discLocations, String.Empty, AppSettings);
                        cdm.Controller = new CDMusicController(cdm, this);
                        paneControl = cdm;
                        break;
                    case ApplicationType.ApplicationMediaVideo:
                        HardDiscVideoPaneForm vp = new HardDiscVideoPaneForm(AppSettings);
                        vp.Controller = new HardDiscVideoController(vp, this);
                        paneControl = vp;
                        break;
                    case ApplicationType.ApplicationMediaDVD:
                        string[] dvdDiscLocations = new string[1];
                        dvdDiscLocations[0] = String.Empty;
                        DVDVideoPaneForm dvdp = new DVDVideoPaneForm(dvdDiscLocations, String.Empty, AppSettings);
                        dvdp.Controller = new DVDVideoController(dvdp, this);
                        paneControl = dvdp;
                        break;
                    case ApplicationType.ApplicationMediaMusic:
                        HardDiscMusicPaneForm hmp = new HardDiscMusicPaneForm(AppSettings);
                        hmp.Controller = new HardDiscMusicController(hmp, this);
                        paneControl = hmp;
                        break;
                }
            }
            catch (Exception ex)
            {
                TraceLogFilter.Default.WriteLine(TraceLevel.Error, "Failed to create entertainment pane : " + ex.Message);
            }

            return paneControl;
        }
    }

    /// <summary>
    /// Carries the media type found on a CD-ROM change and a Continue flag, which starts false
    /// until a handler sets it.
    /// </summary>
    public class CdromMediaChangeEventArgs
    {
        bool _continue = false;
        public bool Continue
        {
            get { return _continue;}
            set { _continue = value;}
        }

        CDRomMediaType _mediaType;
        public CDRomMediaType MediaType
        {
            get { return _mediaType;}
            set { _mediaType = value;}
        }
    }

    /// <summary>
    /// Wraps one message for the user; the constructor stores whatever it is given, null included.
    /// </summary>
    public class ErrorMessageEventArgs
    {
        /// <summary>
        /// The constructor always overwrites this default, so it shows only if the value is reset
        /// elsewhere.
        /// </summary>
        private string _messageToUser = "Unspecified Error Occured.";
        public string MessageToUser
        {
            get { return _messageToUser; }
            set { _messageToUser = value; }
        }

        public ErrorMessageEventArgs(string messageToUser)
        {
            MessageToUser = messageToUser;
        }
    }

}
