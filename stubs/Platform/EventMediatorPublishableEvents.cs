// Stand-in for the platform's publishable events (Torrimex.Obdatra.EventMediatorPublishableEvents): the args of
// the events that the event mediator carries to the applications (setting and library changes), each holding
// the value handed to the subscribers' handlers, and the value types those events carry.
using System;

namespace Torrimex.Obdatra.EventMediatorPublishableEvents
{
    #region Value types

    /// <summary>
    /// Which media library changed.
    /// </summary>
    public enum EntertainmentLib
    {
        Video
    }

    /// <summary>
    /// The bit rate (kbit/s) at which CD tracks are recorded to WMA files.
    /// </summary>
    public enum RecordCDBitRateSetting
    {
        Kbps64 = 64,
        Kbps96 = 96,
        Kbps128 = 128,
        Kbps160 = 160,
        Kbps192 = 192
    }

    #endregion

    #region Event args

    /// <summary>
    /// Base of every published event: the value that the mediator passes to each handler.
    /// </summary>
    public abstract class PublishableEventArgs : EventArgs
    {
        private readonly object _value;

        protected PublishableEventArgs(object value)
        {
            _value = value;
        }

        /// <summary>
        /// The event's value, the one argument of its handlers.
        /// </summary>
        public object Value
        {
            get
            {
                return _value;
            }
        }
    }

    /// <summary>
    /// The music library moved or its contents changed. Value: the new location (string), empty when only
    /// the contents changed.
    /// </summary>
    public class MusicLibraryChangedEventArgs : PublishableEventArgs
    {
        public MusicLibraryChangedEventArgs(string newMusicLibraryLocation)
            : base(newMusicLibraryLocation)
        {
        }
    }

    /// <summary>
    /// A media library's contents changed. Value: which library (EntertainmentLib).
    /// </summary>
    public class EntertainmentLibraryChangedEventArgs : PublishableEventArgs
    {
        public EntertainmentLibraryChangedEventArgs(EntertainmentLib library)
            : base(library)
        {
        }
    }

    /// <summary>
    /// The music (jukebox) volume setting changed. Value: the new volume (int, 0-100).
    /// </summary>
    public class EntertainmentMusicVolumeChangedEventArgs : PublishableEventArgs
    {
        public EntertainmentMusicVolumeChangedEventArgs(int newVolume)
            : base(newVolume)
        {
        }
    }

    /// <summary>
    /// The hard-disc video volume setting changed. Value: the new volume (int, 0-100).
    /// </summary>
    public class EntertainmentVideoVolumeChangedEventArgs : PublishableEventArgs
    {
        public EntertainmentVideoVolumeChangedEventArgs(int newVolume)
            : base(newVolume)
        {
        }
    }

    /// <summary>
    /// The DVD volume setting changed. Value: the new volume (int, 0-100).
    /// </summary>
    public class EntertainmentDVDVolumeChangedEventArgs : PublishableEventArgs
    {
        public EntertainmentDVDVolumeChangedEventArgs(int newVolume)
            : base(newVolume)
        {
        }
    }

    /// <summary>
    /// The CD volume setting changed. Value: the new volume (int, 0-100).
    /// </summary>
    public class EntertainmentCDVolumeChangedEventArgs : PublishableEventArgs
    {
        public EntertainmentCDVolumeChangedEventArgs(int newVolume)
            : base(newVolume)
        {
        }
    }

    /// <summary>
    /// The CD recording (WMA) bit rate setting changed. Value: the new bit rate (RecordCDBitRateSetting).
    /// </summary>
    public class EntertainmentWMABitrateChangedEventArgs : PublishableEventArgs
    {
        public EntertainmentWMABitrateChangedEventArgs(RecordCDBitRateSetting newBitRate)
            : base(newBitRate)
        {
        }
    }

    #endregion
}
