// Stand-in for the platform's media server status tracking (Torrimex.Obdatra.ServerStatusTracking): the name of
// the machine that serves the media libraries and whether it can be reached, from the MediaServerName and
// MediaServerStatus settings.
using System;
using Torrimex.Obdatra.StandIns;

namespace Torrimex.Obdatra.ServerStatusTracking
{
    /// <summary>
    /// Whether the media server can be reached.
    /// </summary>
    public enum MediaServerStatus
    {
        Available,
        NotAvailable,
        Unknown
    }

    /// <summary>
    /// Tracks the media server: its name and availability.
    /// </summary>
    public sealed class MediaServerAvailabilityHandler
    {
        #region Fields

        private const string MediaServerNameKey = "MediaServerName";
        private const string MediaServerStatusKey = "MediaServerStatus";

        private static readonly MediaServerAvailabilityHandler _instance = new MediaServerAvailabilityHandler();

        #endregion

        #region Construction

        private MediaServerAvailabilityHandler()
        {
        }

        #endregion

        #region Properties

        public static MediaServerAvailabilityHandler Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// The media server's machine name (setting MediaServerName); this machine when not set.
        /// </summary>
        public string MediaServer
        {
            get
            {
                return StandInSettings.Get(MediaServerNameKey, Environment.MachineName);
            }
            set
            {
                StandInSettings.Set(MediaServerNameKey, value);
            }
        }

        /// <summary>
        /// The media server's availability (setting MediaServerStatus: Available, NotAvailable or Unknown);
        /// Available when not set.
        /// </summary>
        public MediaServerStatus MediaServerAvailable
        {
            get
            {
                return (MediaServerStatus)Enum.Parse(typeof(MediaServerStatus), StandInSettings.Get(MediaServerStatusKey, MediaServerStatus.Available.ToString()), true);
            }
            set
            {
                StandInSettings.Set(MediaServerStatusKey, value.ToString());
            }
        }

        #endregion
    }
}
