using System;
using System.Collections.Generic;
using System.IO;
using Torrimex.Obdatra.StandIns;
using Torrimex.Toolkit.ExceptionManagement;

namespace Torrimex.Obdatra.Applications.Entertainment.CDRipper
{
    /// <summary>
    /// Rips tracks of the audio CD in a drive into the music library. The disc in a drive is the
    /// folder its letter is mapped to (StandInSettings.MapPath), and the audio files of that
    /// folder, in name order, are its tracks 1, 2, 3 ... as the player lists them. Ripping a track
    /// copies its file to the track's Destination. RipTracks works on the caller's thread and raises every event there before it
    /// returns.
    /// </summary>
    public class CDRipper
    {
        private const int ReadBlockSize = 65536;

        /// <summary>
        /// The files that the player lists as a disc's tracks.
        /// </summary>
        private static readonly string[] _audioExtensions = { ".mp3", ".wma", ".wav", ".flac", ".ogg", ".oga", ".m4a", ".aac", ".aif", ".aiff", ".ape", ".wv", ".mpc", ".opus" };

        private string _discFolder;
        private volatile bool _stopRequested;

        public event RipperProgressChangedDelegate RipperProgressChanged;

        #region Public methods

        /// <summary>
        /// The tracks are copied as they are, with no encoder, so there is no bit rate to set.
        /// </summary>
        public void SetBitRate()
        {
        }

        /// <summary>
        /// Rips the tracks in the order given. Each written track raises RipperProgressChanged with
        /// NextTrack, and the end of the list RecordingFinished. A stop request, or a track that
        /// can't be read or written, ends the rip with Aborted; the track's partly written file is
        /// deleted. While a track is read, progress gets the bytes read so far.
        /// </summary>
        public void RipTracks(char cdDriveLetter, ConverterInfo[] tracks, CDProgressChangedDelegate progress)
        {
            _stopRequested = false;
            _discFolder = StandInSettings.MapPath(cdDriveLetter + ":");

            ConverterInfo track = new ConverterInfo();
            for (int i = 0; i < tracks.Length; i++)
            {
                track = tracks[i];
                if (_stopRequested || !RipTrack(track, progress))
                {
                    OnRipperProgressChanged(new RipperProgressChangedEventArgs(i + 1, RippingStage.Aborted, track));
                    return;
                }
                OnRipperProgressChanged(new RipperProgressChangedEventArgs(i + 2, RippingStage.NextTrack, track));
            }
            OnRipperProgressChanged(new RipperProgressChangedEventArgs(tracks.Length, RippingStage.RecordingFinished, track));
        }

        /// <summary>
        /// Asks the rip in progress to stop; it ends with Aborted at its next read.
        /// </summary>
        public void StopRecording()
        {
            _stopRequested = true;
        }

        /// <summary>
        /// Takes the disc of the last rip out of its drive: the folder that stands for the disc is
        /// moved aside to "folder.ejected" (numbered when that name is taken), which leaves the
        /// drive empty. Nothing happens when the drive holds no disc.
        /// </summary>
        public void EjectCD()
        {
            if (_discFolder == null || !Directory.Exists(_discFolder))
            {
                return;
            }
            string ejected = _discFolder + ".ejected";
            for (int n = 2; Directory.Exists(ejected); n++)
            {
                ejected = _discFolder + ".ejected" + n;
            }
            Directory.Move(_discFolder, ejected);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Copies the disc track to track.Destination block by block. False when stopped or on an
        /// error (published); a destination file begun here is then deleted.
        /// </summary>
        private bool RipTrack(ConverterInfo track, CDProgressChangedDelegate progress)
        {
            bool ripped = false;
            FileStream destination = null;
            try
            {
                List<string> discTracks = new List<string>();
                foreach (string file in Directory.GetFiles(_discFolder))
                {
                    if (Array.IndexOf(_audioExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)
                    {
                        discTracks.Add(file);
                    }
                }
                discTracks.Sort(StringComparer.OrdinalIgnoreCase);

                using (FileStream source = File.OpenRead(discTracks[track.TrackNumber - 1]))
                {
                    destination = new FileStream(track.Destination, FileMode.Create, FileAccess.Write);
                    byte[] block = new byte[ReadBlockSize];
                    long bytesRead = 0;
                    int count;
                    while (!_stopRequested && (count = source.Read(block, 0, block.Length)) > 0)
                    {
                        destination.Write(block, 0, count);
                        bytesRead += count;
                        progress(this, new ReadProgressEventArgs(bytesRead, source.Length));
                    }
                    ripped = !_stopRequested;
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            finally
            {
                if (destination != null)
                {
                    destination.Close();
                    if (!ripped)
                    {
                        File.Delete(track.Destination);
                    }
                }
            }
            return ripped;
        }

        private void OnRipperProgressChanged(RipperProgressChangedEventArgs e)
        {
            if (RipperProgressChanged != null)
            {
                RipperProgressChanged(this, e);
            }
        }
        #endregion
    }
}
