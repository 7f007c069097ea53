// Stand-in for the platform's setup properties (Torrimex.Obdatra.SetupProperties.GlobalProperties): the
// entertainment settings made in the platform's setup, from the MusicLibraryFolder, VideoLibraryFolder,
// MusicVolume, VideoVolume, CDVolume, DVDVolume and RecordCDBitRate settings. Changing a setting publishes its change event
// through the event mediator, as the platform's setup does.
using System;
using Torrimex.Obdatra.EventMediator;
using Torrimex.Obdatra.EventMediatorPublishableEvents;
using Torrimex.Obdatra.StandIns;

namespace Torrimex.Obdatra.SetupProperties
{
    /// <summary>
    /// The platform's global setup properties used by the entertainment application.
    /// </summary>
    public sealed class GlobalProperties
    {
        #region Fields

        private const string MusicLibraryFolderKey = "MusicLibraryFolder";
        private const string VideoLibraryFolderKey = "VideoLibraryFolder";
        private const string MusicVolumeKey = "MusicVolume";
        private const string VideoVolumeKey = "VideoVolume";
        private const string CDVolumeKey = "CDVolume";
        private const string DVDVolumeKey = "DVDVolume";
        private const string RecordCDBitRateKey = "RecordCDBitRate";

        /// <summary>
        /// The volume (0-100) of a volume setting that is not set.
        /// </summary>
        private const int DefaultVolume = 50;

        private static readonly GlobalProperties _instance = new GlobalProperties();

        #endregion

        #region Construction

        private GlobalProperties()
        {
        }

        #endregion

        #region Properties

        public static GlobalProperties Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// The folder of the music library, holding MusicLibrary.xml (setting MusicLibraryFolder, full path).
        /// Setting it publishes MusicLibraryChangedEventArgs with the new location.
        /// </summary>
        public string EntertainmentMusicLibraryLocation
        {
            get
            {
                return StandInSettings.GetFolder(MusicLibraryFolderKey);
            }
            set
            {
                StandInSettings.Set(MusicLibraryFolderKey, value);
                EventMediatorFacade.Publish(new MusicLibraryChangedEventArgs(EntertainmentMusicLibraryLocation));
            }
        }

        /// <summary>
        /// The folder of the video library, holding VideoLibrary.xml (setting VideoLibraryFolder, full path).
        /// </summary>
        public string EntertainmentVideoLibraryLocation
        {
            get
            {
                return StandInSettings.GetFolder(VideoLibraryFolderKey);
            }
            set
            {
                StandInSettings.Set(VideoLibraryFolderKey, value);
            }
        }

        /// <summary>
        /// The music jukebox volume, 0-100 (setting MusicVolume). Setting it publishes
        /// EntertainmentMusicVolumeChangedEventArgs.
        /// </summary>
        public int EntertainmentMusicVolume
        {
            get
            {
                return GetVolume(MusicVolumeKey);
            }
            set
            {
                StandInSettings.Set(MusicVolumeKey, value.ToString());
                EventMediatorFacade.Publish(new EntertainmentMusicVolumeChangedEventArgs(value));
            }
        }

        /// <summary>
        /// The hard-disc video volume, 0-100 (setting VideoVolume). Setting it publishes
        /// EntertainmentVideoVolumeChangedEventArgs.
        /// </summary>
        public int EntertainmentVideoVolume
        {
            get
            {
                return GetVolume(VideoVolumeKey);
            }
            set
            {
                StandInSettings.Set(VideoVolumeKey, value.ToString());
                EventMediatorFacade.Publish(new EntertainmentVideoVolumeChangedEventArgs(value));
            }
        }

        /// <summary>
        /// The CD volume, 0-100 (setting CDVolume). Setting it publishes EntertainmentCDVolumeChangedEventArgs.
        /// </summary>
        public int EntertainmentCDVolume
        {
            get
            {
                return GetVolume(CDVolumeKey);
            }
            set
            {
                StandInSettings.Set(CDVolumeKey, value.ToString());
                EventMediatorFacade.Publish(new EntertainmentCDVolumeChangedEventArgs(value));
            }
        }

        /// <summary>
        /// The DVD volume, 0-100 (setting DVDVolume). Setting it publishes EntertainmentDVDVolumeChangedEventArgs.
        /// </summary>
        public int EntertainmentDVDVolume
        {
            get
            {
                return GetVolume(DVDVolumeKey);
            }
            set
            {
                StandInSettings.Set(DVDVolumeKey, value.ToString());
                EventMediatorFacade.Publish(new EntertainmentDVDVolumeChangedEventArgs(value));
            }
        }

        /// <summary>
        /// The bit rate CD tracks are recorded at, in kbit/s (setting RecordCDBitRate, 128 when not set).
        /// Setting it publishes EntertainmentWMABitrateChangedEventArgs.
        /// </summary>
        public RecordCDBitRateSetting EntertainmentRecordCDBitRate
        {
            get
            {
                return (RecordCDBitRateSetting)int.Parse(StandInSettings.Get(RecordCDBitRateKey, ((int)RecordCDBitRateSetting.Kbps128).ToString()));
            }
            set
            {
                StandInSettings.Set(RecordCDBitRateKey, ((int)value).ToString());
                EventMediatorFacade.Publish(new EntertainmentWMABitrateChangedEventArgs(value));
            }
        }

        #endregion

        #region Private methods

        private static int GetVolume(string key)
        {
            return int.Parse(StandInSettings.Get(key, DefaultVolume.ToString()));
        }

        #endregion
    }
}
