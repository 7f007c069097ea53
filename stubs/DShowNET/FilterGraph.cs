// Stands in for the DirectShow filter graph (the object behind Clsid.FilterGraph): a graph with no sound or
// picture output that "renders" a file. Its length and picture size come from the file (TagLibSharp), its
// position advances with time while it runs, and it queues the Complete event when the position reaches
// the end.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Torrimex.Obdatra.StandIns;

namespace DShowNET
{
    /// <summary>
    /// The filter graph, with all of its interfaces. A file TagLibSharp cannot read gets a length from
    /// its size (see MediaFileFacts); a video file always has a picture of at least 16x16.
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

        private readonly Stopwatch _clock = new Stopwatch();
        private readonly Queue<DsEvCode> _events = new Queue<DsEvCode>();

        private bool _rendered;
        private bool _hasVideo;
        private bool _hasAudio;
        private int _videoWidth;
        private int _videoHeight;

        /// <summary>
        /// The length, in 100-nanosecond units.
        /// </summary>
        private long _duration;
        private GraphState _state = GraphState.Stopped;

        /// <summary>
        /// The position when the clock was last started (or where it stands while not running).
        /// </summary>
        private long _position;
        private double _rate = 1.0;

        /// <summary>
        /// Set once Complete is queued for the end reached; cleared by a seek back or a new run.
        /// </summary>
        private bool _completeQueued;
        private int _volume;
        private int _visible = (int)OABool.True;
        private int _fullScreenMode = (int)OABool.False;
        private IntPtr _messageDrain = IntPtr.Zero;

        #endregion

        #region Nested Types

        private enum GraphState
        {
            Stopped,
            Paused,
            Running
        }

        #endregion

        #region Properties

        /// <summary>
        /// The position: it advances at the rate while running and stays within the stream.
        /// </summary>
        private long CurrentPosition
        {
            get
            {
                double position = _position;
                if (_state == GraphState.Running)
                {
                    position += _clock.Elapsed.Ticks * _rate;
                }
                return Clamp((long)position);
            }
        }

        #endregion

        #region Methods

        private long Clamp(long position)
        {
            if (position > _duration)
            {
                return _duration;
            }
            return position < 0 ? 0 : position;
        }

        private void FreezePosition()
        {
            _position = CurrentPosition;
            _clock.Reset();
        }

        /// <summary>
        /// Queues Complete once when the running stream has reached its end.
        /// </summary>
        private void CheckComplete()
        {
            if (_state == GraphState.Running && !_completeQueued && CurrentPosition >= _duration)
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
            string localPath = string.IsNullOrEmpty(file) ? null : MediaFileFacts.LocalPath(file);
            if (localPath == null || !File.Exists(localPath))
            {
                return E_FILENOTFOUND;
            }
            MediaFileFacts facts = MediaFileFacts.Read(localPath);
            _duration = (long)(facts.Duration * TimeSpan.TicksPerSecond);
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
            if (!_rendered)
            {
                return E_UNEXPECTED;
            }
            if (_state != GraphState.Running)
            {
                _state = GraphState.Running;
                _completeQueued = false;
                _clock.Restart();
            }
            return S_OK;
        }

        public int Pause()
        {
            if (!_rendered)
            {
                return E_UNEXPECTED;
            }
            FreezePosition();
            _state = GraphState.Paused;
            return S_OK;
        }

        /// <summary>
        /// Stops where it is; the position stays.
        /// </summary>
        public int Stop()
        {
            FreezePosition();
            _state = GraphState.Stopped;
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
            if (!_rendered)
            {
                return E_UNEXPECTED;
            }
            if ((currentFlags & SeekingFlags.AbsolutePositioning) == SeekingFlags.AbsolutePositioning && current != null)
            {
                _position = Clamp(current.Value);
                if (_state == GraphState.Running)
                {
                    _clock.Restart();
                }
                if (_position < _duration)
                {
                    _completeQueued = false;
                }
            }
            return S_OK;
        }

        public int GetDuration(out long duration)
        {
            duration = _duration;
            return _rendered ? S_OK : E_UNEXPECTED;
        }

        public int GetCurrentPosition(out long position)
        {
            CheckComplete();
            position = CurrentPosition;
            return _rendered ? S_OK : E_UNEXPECTED;
        }

        #endregion

        #region IMediaPosition Members

        public int put_Rate(double rate)
        {
            FreezePosition();
            _rate = rate;
            if (_state == GraphState.Running)
            {
                _clock.Restart();
            }
            return S_OK;
        }

        #endregion

        #region IVideoWindow Members

        public int put_Owner(IntPtr owner)
        {
            return _hasVideo ? S_OK : E_NOINTERFACE;
        }

        public int put_WindowStyle(int windowStyle)
        {
            return _hasVideo ? S_OK : E_NOINTERFACE;
        }

        public int put_Visible(int visible)
        {
            if (!_hasVideo)
            {
                return E_NOINTERFACE;
            }
            _visible = visible;
            return S_OK;
        }

        public int get_Visible(out int visible)
        {
            visible = _visible;
            return _hasVideo ? S_OK : E_NOINTERFACE;
        }

        public int put_MessageDrain(IntPtr drain)
        {
            if (!_hasVideo)
            {
                return E_NOINTERFACE;
            }
            _messageDrain = drain;
            return S_OK;
        }

        public int get_MessageDrain(out IntPtr drain)
        {
            drain = _messageDrain;
            return _hasVideo ? S_OK : E_NOINTERFACE;
        }

        public int get_FullScreenMode(out int fullScreenMode)
        {
            fullScreenMode = _fullScreenMode;
            return _hasVideo ? S_OK : E_NOINTERFACE;
        }

        public int put_FullScreenMode(int fullScreenMode)
        {
            if (!_hasVideo)
            {
                return E_NOINTERFACE;
            }
            _fullScreenMode = fullScreenMode;
            return S_OK;
        }

        public int SetWindowPosition(int left, int top, int width, int height)
        {
            return _hasVideo ? S_OK : E_NOINTERFACE;
        }

        #endregion

        #region IBasicVideo2 Members

        public int GetVideoSize(out int width, out int height)
        {
            width = _videoWidth;
            height = _videoHeight;
            return _hasVideo ? S_OK : E_NOINTERFACE;
        }

        #endregion

        #region IVideoFrameStep Members

        public int CanStep(int multiple, object stepObject)
        {
            return _hasVideo ? S_OK : E_NOINTERFACE;
        }

        #endregion

        #region IBasicAudio Members

        public int get_Volume(out int volume)
        {
            volume = _volume;
            return _hasAudio ? S_OK : E_NOTIMPL;
        }

        public int put_Volume(int volume)
        {
            if (!_hasAudio)
            {
                return E_NOTIMPL;
            }
            _volume = volume;
            return S_OK;
        }

        #endregion
    }
}
