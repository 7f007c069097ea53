using System;

namespace Torrimex.Obdatra.Applications.Entertainment.CDRipper
{
    /// <summary>
    /// Raised by the CDRipper when a rip moves on to the next track, finishes or is aborted.
    /// </summary>
    public delegate void RipperProgressChangedDelegate(object sender, RipperProgressChangedEventArgs e);

    /// <summary>
    /// The stage a rip has reached, the track it concerns and the 1-based position, in the list
    /// given to RipTracks, of the track the ripper is now on.
    /// </summary>
    public class RipperProgressChangedEventArgs : EventArgs
    {
        private int _currentTrack;
        private RippingStage _process;
        private ConverterInfo _track;

        public RipperProgressChangedEventArgs(int currentTrack, RippingStage process, ConverterInfo track)
        {
            _currentTrack = currentTrack;
            _process = process;
            _track = track;
        }

        #region Properties

        /// <summary>
        /// After NextTrack, the track now being ripped (one past the list after the last track);
        /// after Aborted, the track that was being ripped; after RecordingFinished, the last one.
        /// </summary>
        public int CurrentTrack
        {
            get { return _currentTrack; }
        }

        public RippingStage Process
        {
            get { return _process; }
        }

        /// <summary>
        /// After NextTrack, the track just written to its Destination.
        /// </summary>
        public ConverterInfo Track
        {
            get { return _track; }
        }
        #endregion
    }
}
