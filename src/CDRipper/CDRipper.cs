using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Torrimex.Obdatra.EventMediatorPublishableEvents;
using Torrimex.Obdatra.SetupProperties;
using Torrimex.Obdatra.StandIns;
using Torrimex.Toolkit.ExceptionManagement;

namespace Torrimex.Obdatra.Applications.Entertainment.CDRipper
{
    /// <summary>
    /// Rips tracks of the audio CD in a drive into the music library. The disc in a drive is the
    /// folder its letter is mapped to (StandInSettings.MapPath), and the audio files of that
    /// folder, in name order, are its tracks 1, 2, 3 ... as the player lists them; a track's audio
    /// is PCM in a WAV file, as on a CD. Ripping a track encodes it to MP3 at the recording bit
    /// rate (LAME, libmp3lame) into the track's Destination. RipTracks works on the caller's thread
    /// and raises every event there before it returns; after each block read it lets the caller's
    /// windows handle their messages, so they paint the progress and a Stop pressed meanwhile ends
    /// the rip at its next read.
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
        private int _bitRate = (int)RecordCDBitRateSetting.Kbps128;

        public event RipperProgressChangedDelegate RipperProgressChanged;

        #region Public methods

        /// <summary>
        /// Reads the recording bit rate (kbit/s) from the setup properties; the next rip uses it.
        /// </summary>
        public void SetBitRate()
        {
            _bitRate = (int)GlobalProperties.Instance.EntertainmentRecordCDBitRate;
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
        /// moved aside to "folder.ejected" (numbered when that name is taken) and an empty folder
        /// takes its place, which leaves the drive there and empty. Nothing happens when the drive
        /// holds no disc.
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
            Directory.CreateDirectory(_discFolder);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Encodes the disc track to track.Destination, block by block as it is read. False when
        /// stopped or on an error (published); a destination file begun here is then deleted.
        /// </summary>
        private bool RipTrack(ConverterInfo track, CDProgressChangedDelegate progress)
        {
            bool ripped = false;
            FileStream destination = null;
            IntPtr encoder = IntPtr.Zero;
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
                    BinaryReader reader = new BinaryReader(source);
                    int channels, sampleRate, bitsPerSample;
                    long dataLength = ReadWaveHeader(reader, out channels, out sampleRate, out bitsPerSample);

                    encoder = Lame.lame_init();
                    Lame.lame_set_num_channels(encoder, channels);
                    Lame.lame_set_in_samplerate(encoder, sampleRate);
                    Lame.lame_set_brate(encoder, _bitRate);
                    Lame.lame_set_bWriteVbrTag(encoder, 0);
                    Lame.lame_init_params(encoder);

                    destination = new FileStream(track.Destination, FileMode.Create, FileAccess.Write);
                    int bytesPerFrame = channels * bitsPerSample / 8;
                    byte[] block = new byte[ReadBlockSize - ReadBlockSize % bytesPerFrame];
                    short[] samples = new short[block.Length / (bitsPerSample / 8)];
                    byte[] mp3 = new byte[samples.Length * 5 / 4 + 7200];
                    long dataRead = 0;
                    int count;
                    while (!_stopRequested && dataRead < dataLength && (count = source.Read(block, 0, (int)Math.Min(block.Length, dataLength - dataRead))) > 0)
                    {
                        count -= count % bytesPerFrame;
                        dataRead += count;
                        int sampleCount = count / (bitsPerSample / 8);
                        for (int i = 0; i < sampleCount; i++)
                        {
                            // 8-bit samples are unsigned, 16-bit ones signed little-endian.
                            samples[i] = bitsPerSample == 8 ? (short)((block[i] - 128) << 8) : BitConverter.ToInt16(block, i * 2);
                        }
                        int written = channels == 2
                            ? Lame.lame_encode_buffer_interleaved(encoder, samples, sampleCount / 2, mp3, mp3.Length)
                            : Lame.lame_encode_buffer(encoder, samples, samples, sampleCount, mp3, mp3.Length);
                        destination.Write(mp3, 0, written);
                        progress(this, new ReadProgressEventArgs(source.Position, source.Length));
                        System.Windows.Forms.Application.DoEvents();
                    }
                    if (!_stopRequested)
                    {
                        destination.Write(mp3, 0, Lame.lame_encode_flush(encoder, mp3, mp3.Length));
                        ripped = true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            finally
            {
                if (encoder != IntPtr.Zero)
                {
                    Lame.lame_close(encoder);
                }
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

        /// <summary>
        /// Reads a WAV file's header up to its audio: the PCM format (1 or 2 channels of 8 or
        /// 16-bit samples) and the length of the audio in bytes.
        /// </summary>
        private static long ReadWaveHeader(BinaryReader reader, out int channels, out int sampleRate, out int bitsPerSample)
        {
            channels = sampleRate = bitsPerSample = 0;
            // "RIFF", its length, "WAVE"
            reader.ReadBytes(12);
            while (true)
            {
                string chunk = new string(reader.ReadChars(4));
                long length = reader.ReadUInt32();
                if (chunk == "data")
                {
                    if (channels < 1 || channels > 2 || (bitsPerSample != 8 && bitsPerSample != 16))
                    {
                        throw new InvalidDataException("The disc track is not 8 or 16-bit PCM audio of 1 or 2 channels.");
                    }
                    return length;
                }
                if (chunk == "fmt ")
                {
                    // Format tag, channels, sample rate, byte rate, block align, bits per sample.
                    reader.ReadInt16();
                    channels = reader.ReadInt16();
                    sampleRate = reader.ReadInt32();
                    reader.ReadInt32();
                    reader.ReadInt16();
                    bitsPerSample = reader.ReadInt16();
                    length -= 16;
                }
                reader.BaseStream.Seek(length + (length & 1), SeekOrigin.Current);
            }
        }

        private void OnRipperProgressChanged(RipperProgressChangedEventArgs e)
        {
            if (RipperProgressChanged != null)
            {
                RipperProgressChanged(this, e);
            }
        }
        #endregion

        #region Nested types

        /// <summary>
        /// The LAME MP3 encoder library (Debian package libmp3lame0).
        /// </summary>
        private static class Lame
        {
            private const string Library = "libmp3lame.so.0";

            [DllImport(Library)]
            public static extern IntPtr lame_init();

            [DllImport(Library)]
            public static extern int lame_set_num_channels(IntPtr flags, int channels);

            [DllImport(Library)]
            public static extern int lame_set_in_samplerate(IntPtr flags, int sampleRate);

            [DllImport(Library)]
            public static extern int lame_set_brate(IntPtr flags, int bitRate);

            [DllImport(Library)]
            public static extern int lame_set_bWriteVbrTag(IntPtr flags, int write);

            [DllImport(Library)]
            public static extern int lame_init_params(IntPtr flags);

            [DllImport(Library)]
            public static extern int lame_encode_buffer(IntPtr flags, short[] left, short[] right, int samples, byte[] mp3, int mp3Size);

            [DllImport(Library)]
            public static extern int lame_encode_buffer_interleaved(IntPtr flags, short[] pcm, int samples, byte[] mp3, int mp3Size);

            [DllImport(Library)]
            public static extern int lame_encode_flush(IntPtr flags, byte[] mp3, int mp3Size);

            [DllImport(Library)]
            public static extern int lame_close(IntPtr flags);
        }
        #endregion
    }
}
