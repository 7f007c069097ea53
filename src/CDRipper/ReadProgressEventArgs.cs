using System;

namespace Torrimex.Obdatra.Applications.Entertainment.CDRipper
{
    /// <summary>
    /// Called by the CDRipper as it reads the track being ripped.
    /// </summary>
    public delegate void CDProgressChangedDelegate(object sender, ReadProgressEventArgs e);

    /// <summary>
    /// How many bytes of the track being ripped have been read, out of how many.
    /// </summary>
    public class ReadProgressEventArgs : EventArgs
    {
        private long _bytesRead;
        private long _bytes2Read;

        public ReadProgressEventArgs(long bytesRead, long bytes2Read)
        {
            _bytesRead = bytesRead;
            _bytes2Read = bytes2Read;
        }

        #region Properties

        public long BytesRead
        {
            get { return _bytesRead; }
        }

        public long Bytes2Read
        {
            get { return _bytes2Read; }
        }
        #endregion
    }
}
