// Stands in for the DirectShow filter graph (the object behind Clsid.FilterGraph): a graph with no sound or
// picture output that "renders" a file. Its length and picture size come from the file (TagLibSharp), its
// position advances with time while it runs, and it queues the Complete event when the position reaches
// the end.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Torrimex.Obdatra.StandIns;

namespace DShowNET
{
    /// <summary>
    /// The filter graph, with all of its interfaces. Its position is kept in seconds (PlayClock) and
    /// handed out in 100-nanosecond units. The video window's calls fail when the file has no video,
    /// the volume's when it has no sound.
    /// </summary>
    [Guid("D2F9E07C-AD7E-4B3A-B2E0-B7D74D6CA996")]
    internal sealed class FilterGraph : IGraphBuilder, IMediaControl, IMediaEventEx, IMediaSeeking, IMediaPosition, IVideoWindow, IBasicVideo2, IVideoFrameStep, IBasicAudio
    {
        #region Constants

        private const int S_OK = 0;
        private const int E_NOTIMPL = unchecked((int)0x80004001);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);
        private const int E_ABORT = unchecked((int)0x80004004);
        private const int E_UNEXPECTED = unchecked((int)0x8000FFFF);
        private const int E_FILENOTFOUND = unchecked((int)0x80070002);

        #endregion

        #region Fields

        private readonly PlayClock _clock = new PlayClock();
        private readonly Queue<DsEvCode> _events = new Queue<DsEvCode>();

        private bool _rendered;
        private bool _hasVideo;
        private bool _hasAudio;
        private int _videoWidth;
        private int _videoHeight;

        /// <summary>
        /// Set once Complete is queued for the end reached; cleared by a seek back or a new run.
        /// </summary>
        private bool _completeQueued;
        private int _volume;
        private int _visible = (int)OABool.True;
        private int _fullScreenMode = (int)OABool.False;
        private IntPtr _messageDrain = IntPtr.Zero;

        #endregion

        #region Properties

        /// <summary>
        /// The result of the graph's calls that need it to have been rendered.
        /// </summary>
        private int RenderedResult
        {
            get { return _rendered ? S_OK : E_UNEXPECTED; }
        }

        /// <summary>
        /// The result of the video window's calls.
        /// </summary>
        private int VideoResult
        {
            get { return _hasVideo ? S_OK : E_NOINTERFACE; }
        }

        /// <summary>
        /// The result of the volume's calls.
        /// </summary>
        private int AudioResult
        {
            get { return _hasAudio ? S_OK : E_NOTIMPL; }
        }

        #endregion

        #region Methods

        private static long ToTicks(double seconds)
        {
            return (long)(seconds * TimeSpan.TicksPerSecond);
        }

        /// <summary>
        /// Queues Complete once when the running stream has reached its end.
        /// </summary>
        private void CheckComplete()
        {
            if (_clock.Running && !_completeQueued && _clock.Position >= _clock.Duration)
            {
                _completeQueued = true;
                _events.Enqueue(DsEvCode.Complete);
            }
        }

        #endregion

        #region IGraphBuilder Members

        /// <summary>
        /// Reads the file (a drive letter of a drive setting is mapped to its folder). A missing file
        /// fails with the file-not-found HRESULT.
        /// </summary>
        public int RenderFile(string file, string playList)
        {
            string localPath = string.IsNullOrEmpty(file) ? null : StandInSettings.MapPath(file);
            if (localPath == null || !File.Exists(localPath))
            {
                return E_FILENOTFOUND;
            }
            MediaFileFacts facts = MediaFileFacts.Read(localPath);
            _clock.Duration = facts.Duration;
            _hasVideo = facts.HasVideo;
            _hasAudio = facts.HasAudio;
            _videoWidth = facts.VideoWidth;
            _videoHeight = facts.VideoHeight;
            _rendered = true;
            return S_OK;
        }

        #endregion

        #region IMediaControl Members

        public int Run()
        {
            if (_rendered && !_clock.Running)
            {
                _completeQueued = false;
                _clock.Start();
            }
            return RenderedResult;
        }

        public int Pause()
        {
            _clock.Stop();
            return RenderedResult;
        }

        /// <summary>
        /// Stops where it is; the position stays.
        /// </summary>
        public int Stop()
        {
            _clock.Stop();
            return S_OK;
        }

        public int StopWhenReady()
        {
            return Stop();
        }

        #endregion

        #region IMediaEventEx Members

        /// <summary>
        /// Accepted; this graph posts no window messages (events are fetched with GetEvent).
        /// </summary>
        public int SetNotifyWindow(IntPtr hwnd, int msg, IntPtr instanceData)
        {
            return S_OK;
        }

        /// <summary>
        /// The next event without waiting (the timeout is not used); E_ABORT when none is waiting.
        /// </summary>
        public int GetEvent(out DsEvCode code, out int param1, out int param2, int timeoutMs)
        {
            CheckComplete();
            param1 = 0;
            param2 = 0;
            if (_events.Count == 0)
            {
                code = 0;
                return E_ABORT;
            }
            code = _events.Dequeue();
            return S_OK;
        }

        public int FreeEventParams(DsEvCode code, int param1, int param2)
        {
            return S_OK;
        }

        #endregion

        #region IMediaSeeking Members

        /// <summary>
        /// Moves to an absolute position (kept within the stream). Stop positions are not used: the
        /// stream always plays to its end.
        /// </summary>
        public int SetPositions(DsOptInt64 current, SeekingFlags currentFlags, DsOptInt64 stop, SeekingFlags stopFlags)
        {
            if (_rendered && (currentFlags & SeekingFlags.AbsolutePositioning) == SeekingFlags.AbsolutePositioning && current != null)
            {
                _clock.Position = (double)current.Value / TimeSpan.TicksPerSecond;
                if (_clock.Position < _clock.Duration)
                {
                    _completeQueued = false;
                }
            }
            return RenderedResult;
        }

        public int GetDuration(out long duration)
        {
            duration = ToTicks(_clock.Duration);
            return RenderedResult;
        }

        public int GetCurrentPosition(out long position)
        {
            CheckComplete();
            position = ToTicks(_clock.Position);
            return RenderedResult;
        }

        #endregion

        #region IMediaPosition Members

        public int put_Rate(double rate)
        {
            _clock.Rate = rate;
            return S_OK;
        }

        #endregion

        #region IVideoWindow Members

        public int put_Owner(IntPtr owner)
        {
            return VideoResult;
        }

        public int put_WindowStyle(int windowStyle)
        {
            return VideoResult;
        }

        public int put_Visible(int visible)
        {
            _visible = visible;
            return VideoResult;
        }

        public int get_Visible(out int visible)
        {
            visible = _visible;
            return VideoResult;
        }

        public int put_MessageDrain(IntPtr drain)
        {
            _messageDrain = drain;
            return VideoResult;
        }

        public int get_MessageDrain(out IntPtr drain)
        {
            drain = _messageDrain;
            return VideoResult;
        }

        public int get_FullScreenMode(out int fullScreenMode)
        {
            fullScreenMode = _fullScreenMode;
            return VideoResult;
        }

        public int put_FullScreenMode(int fullScreenMode)
        {
            _fullScreenMode = fullScreenMode;
            return VideoResult;
        }

        public int SetWindowPosition(int left, int top, int width, int height)
        {
            return VideoResult;
        }

        #endregion

        #region IBasicVideo2 Members

        public int GetVideoSize(out int width, out int height)
        {
            width = _videoWidth;
            height = _videoHeight;
            return VideoResult;
        }

        #endregion

        #region IVideoFrameStep Members

        public int CanStep(int multiple, object stepObject)
        {
            return VideoResult;
        }

        #endregion

        #region IBasicAudio Members

        public int get_Volume(out int volume)
        {
            volume = _volume;
            return AudioResult;
        }

        public int put_Volume(int volume)
        {
            _volume = volume;
            return AudioResult;
        }

        #endregion
    }
}
