/*
 * Plays one media file through a DirectShow filter graph and draws its video in a window given by
 * handle. DoPlayClip releases any previous graph and builds a new one for ClipFile with
 * RenderFile. It then takes the control, event, seeking, video and audio interfaces, attaches the
 * video window to FormHandle, and runs. The transport methods act on those interfaces and set
 * playState, and its setter raises PlayerStateChanged when the value changes. Volume is kept in
 * DirectShow's hundredths-of-a-decibel scale, and muting stores and restores a saved level. The
 * end of a clip is found when a caller polls GetPosition and the position reaches the duration.
 * That drains the graph's events, rewinds, and may restart for repeat.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using DShowNET;


namespace Torrimex.Obdatra.Applications.Entertainment
{
    public class DirectShowController
    {

        #region Constants

        /// <summary>
        /// 0x8000 is WM_APP, so this is the first private application message. SetNotifyWindow asks
        /// the graph to post it to FormHandle.
        /// </summary>
        private const int WM_GRAPHNOTIFY = 0x8000 + 1;
        /// <summary>
        /// These styles make the video window a child of its owner that clips its own children and
        /// its siblings. PlayClip combines them.
        /// </summary>
        private const int WS_CHILD = 0x40000000;    // attributes for video window
        private const int WS_CLIPCHILDREN = 0x02000000;
        private const int WS_CLIPSIBLINGS = 0x04000000;

        #endregion

        #region Vars Exposed

        /// <summary>
        /// OnClipCompleted reads this after the clip ends: when true, the clip rewinds and runs
        /// again.
        /// </summary>
        private bool _Repeat = false;
        public bool Repeat
        {
            get { return _Repeat; }
            set { _Repeat = value; }
        }

        /// <summary>
        /// SetMuteOn sets and clears this as it moves the volume to and from -10000. The Volume
        /// setter and the seek methods check it to decide whether to apply or lift a mute.
        /// </summary>
        private bool _Muted = false;
        public bool Muted
        {
            get { return _Muted; }
            set { _Muted = value; }
        }        

        private PlayState _playState = PlayState.Init;
        public PlayState playState
        {
            get { return _playState; }
            set
            {
                // PlayerStateChanged is raised only when the value really changes, so assigning
                // the current state again is silent.
                if (_playState != value)
                {
                    _playState = value;
                    OnPlayerStateChanged();
                }
            }
        }

        /// <summary>
        /// This handle owns the video window and receives graph notifications. It is also the
        /// message drain while in full screen.
        /// </summary>
        private IntPtr _FormHandle = IntPtr.Zero;
        public IntPtr FormHandle
        {
            get { return _FormHandle; }
            set { _FormHandle = value; }
        }

        /// <summary>
        /// SetWindowSize sets Width and Height. ResizeVideoWindow fits the video inside this area,
        /// keeping its aspect ratio.
        /// </summary>
        private int _Width = 0;
        public int Width
        {
            get { return _Width; }
            set { _Width = value; }
        }

        private int _Height = 0;
        public int Height
        {
            get { return _Height; }
            set { _Height = value; }
        }

        private Point _Location = new Point();
        public Point Location
        {
            get { return _Location; }
            set { _Location = value; }
        }

        /// <summary>
        /// The path passed to RenderFile. While it is null, SetWindowSize does not refit the video
        /// window.
        /// </summary>
        private string _ClipFile = null;
        public string ClipFile
        {
            get { return _ClipFile; }
            set { _ClipFile = value; }
        }

        private int _Volume = 0;
        public int Volume
        {
            // This inverts the setter. For example, a stored -5000 reads as -5000 / 100 + 100 =
            // 50, and the initial 0 reads as 100.
            get { return _Volume / 100 + 100; }
            set
            {
                // A range of 0..100 maps to -10000..0. For example, 50 stores (50 - 100) * 100 =
                // -5000, and 0 stores -10000, which SetMuteOn treats as silent.
                _Volume = (value - 100) * 100;
                // While muted, the new level goes only into savedVolume, so that unmuting restores
                // it instead of the silent -10000.
                if (_Muted)
                {
                    //Don't set it, but save it for when mute off
                    savedVolume = _Volume;
                }
                else
                {
                    SetVolume();
                }
            }
        }

        #endregion

        #region Events

        //we declare an event as public, but also assign it another event (requires a Delegate both in the
        //publisher and listener)

        public event MediaFileFinishedDelegate MediaFileFinished
        {
            // Handlers are combined into the private field below. Removing a handler that was
            // never added leaves the field as it was.
            add { _MediaFileFinishedEvents += value; }
            remove { _MediaFileFinishedEvents -= value; }
        }
        private MediaFileFinishedDelegate _MediaFileFinishedEvents = null;
        /// <summary>
        /// Raised after a clip completes and when fast-forward or rewind runs past an end of the
        /// clip. The controller is the sender and the args are empty.
        /// </summary>
        public virtual void OnMediaFileFinished()
        {
            if (_MediaFileFinishedEvents != null)
            {
                _MediaFileFinishedEvents(this, EventArgs.Empty);
            }
        }

        public event PlayerStateChangedDelegate PlayerStateChanged
        {
            add { _PlayerStateChangedEvents += value; }
            remove { _PlayerStateChangedEvents -= value; }
        }
        private PlayerStateChangedDelegate _PlayerStateChangedEvents = null;
        /// <summary>
        /// Called from the playState setter after a change, so listeners get the new state as the
        /// second argument.
        /// </summary>
        public virtual void OnPlayerStateChanged()
        {
            if (_PlayerStateChangedEvents != null)
            {
                _PlayerStateChangedEvents(this, playState);
            }
        }

        public event ChangeVideoWindowSizeDelegate ChangeVideoWindowSize
        {
            add { _ChangeVideoWindowSizeEvents += value; }
            remove { _ChangeVideoWindowSizeEvents -= value; }
        }
        private ChangeVideoWindowSizeDelegate _ChangeVideoWindowSizeEvents = null;
        /// <summary>
        /// Copies the current Width, Height and Location into the args. SetWindowSize raises it.
        /// </summary>
        public virtual void OnChangeVideoWindowSize()
        {
            if (_ChangeVideoWindowSizeEvents != null)
            {
                VideoWindowChangedEventArgs eArgs = new VideoWindowChangedEventArgs();
                eArgs.Height = _Height;
                eArgs.Location = _Location;
                eArgs.Width = _Width;
                _ChangeVideoWindowSizeEvents(this, eArgs);
            }
        }

        #endregion


        #region Methods Exposed

        /// <summary>
        /// The clip is closed first, so a new graph is always built. If playing fails it is closed
        /// again, which releases the half-built graph and leaves clipType as None. The parent
        /// handle becomes the video window's message drain.
        /// </summary>
        public void DoPlayClip(IntPtr parent)
        {
            CloseClip();

            if (!PlayClip(parent))
            {
                CloseClip();
            }
        }

        /// <summary>
        /// Same as the overload above, except that the video window keeps its default message
        /// drain.
        /// </summary>
        public void DoPlayClip()
        {
            CloseClip();

            if (!PlayClip())
            {
                CloseClip();
            }
        }

        public void SetWindowSize(int width, int height)
        {
            Height = height;
            Width = width;
            // ResizeVideoWindow uses the same offset of 4 for its panel rectangle.
            Location = new Point(4, 4);    //we must move it by two to the right otherwise we don't see it
            // Listeners place their video surface at the new size and place.
            OnChangeVideoWindowSize();

            // The video is refitted only when a clip path is set. InitVideoWindow also does
            // nothing while no graph exists.
            if (_ClipFile != null)
            {
                InitVideoWindow();
            }
        }

        public void PlayOrPauseClip()
        {
            // don't do anything if we are not already initialised
            if (mediaCtrl == null)
                return;

            // Toggle play/pause behavior
            if ((playState == PlayState.Paused) || (playState == PlayState.Stopped))
            {
                // Run and Pause return HRESULTs. playState changes only on a non-negative code, so
                // a failed call leaves the old state.
                if (mediaCtrl.Run() >= 0)
                {
                    playState = PlayState.Running;
                }
            }
            else if (playState == PlayState.Running)
            {
                if (mediaCtrl.Pause() >= 0)
                {
                    playState = PlayState.Paused;
                }
            }
        }

        public void RestartClip()
        {
            // don't do anything if we are not already initialised
            if (mediaCtrl == null)
                return;

            // Resumes only from Paused. Unlike PlayOrPauseClip, a stopped clip is not started
            // here.
            if ((playState == PlayState.Paused) && (mediaCtrl.Run() >= 0))
            {
                playState = PlayState.Running;
            }
        }


        public void PauseClip()
        {
            // don't do anything if we are not already initialised
            if (mediaCtrl == null)
                return;

            // Pausing is tried only from Running. Other states are left alone.
            if (playState == PlayState.Running)
            {
                if (mediaCtrl.Pause() >= 0)
                {
                    playState = PlayState.Paused;
                }
            }
        }

        public void TestPause()
        {
            // get media position and store it
            long lngPos = this.GetPositionLong();
            // GetPositionLong returns long.MinValue unless the clip is running and the read
            // succeeds. In that case the previous saved position is kept.
            if (lngPos != long.MinValue)
            {
                _positionInClip = lngPos;
            }

            // stop the video (and all the other unmanaged objects)
            StopClip();
            // The position is read before StopClip, because StopClip seeks back to zero. The whole
            // graph is then released, and TestResume must rebuild it.
            CloseInterfaces();
        }

        public void StorePosition()
        {
            // get media position and store it
            long lngPos = this.GetPositionLong();
            // Same capture as in TestPause, without stopping or releasing anything.
            if (lngPos != long.MinValue)
            {
                _positionInClip = lngPos;
            }
        }

        /// <summary>
        /// Rebuilds the graph through PlayClip and then seeks to the saved position in 100 ns
        /// units. If no position was ever saved, the value is 0 and playback starts at the
        /// beginning.
        /// </summary>
        public void TestResume(IntPtr parent)
        {
            // recreate and display video
            PlayClip(parent);

            // switch to old position
            SetPosition(_positionInClip);
        }

        public void StopClip()
        {
            // don't do anything if we are not already initialised, or stopped already
            if ((mediaCtrl == null) || (mediaSeek == null))
                return;

            // Only a paused or running clip is stopped.
            if ((playState != PlayState.Paused) && (playState != PlayState.Running))
                return; //no sense doing anything - already stopped

            // Stop and reset postion to beginning
            int hr = mediaCtrl.Stop();
            if (hr >= 0)
            {
                playState = PlayState.Stopped;
            }

            DsOptInt64 pos = new DsOptInt64(0);
            // The result of this seek is overwritten by the Pause result below without being
            // checked.
            hr = mediaSeek.SetPositions(pos, SeekingFlags.AbsolutePositioning, null,
                                        SeekingFlags.NoPositioning);

            //stall on current frame (rather than show yellowish screeb)
            hr = mediaCtrl.Pause();

            if (hr >= 0)
            {
                playState = PlayState.Stopped;
            }
        }

        public void FastForward(int seconds)
        {
            int hr;

            // special case of zero speed - unpause
            if (seconds == 0)
            {
                // With zero seconds, the clip just runs again and any mute set during seeking is
                // lifted.
                hr = mediaCtrl.Run();
                if (hr >= 0)
                {
                    playState = PlayState.Running;
                }

                if (_Muted)
                {
                    SetMuteOn(false);
                }
            }
            else
            {
                // The L suffix makes the product a long, so large values don't overflow int. For
                // example, 5 seconds becomes 50,000,000 units of 100 ns.
                long offsetTicks = seconds * 10000000L; //for some reason when using stream files time is in 100 nano seconds
                //so need to use 10 millisecs rather than 1 millisecond
                long curPositionTicks = 0;
                long stopPositionTicks = 0;
                long maxPositionTicks = 0;
                hr = mediaSeek.GetDuration(out maxPositionTicks);
                if (hr >= 0)
                {
                    hr = mediaSeek.GetCurrentPosition(out curPositionTicks);
                    if (hr >= 0)
                    {
                        if (!_Muted)
                        {
                            // Sound is muted while skipping. The zero-seconds call or reaching an
                            // end lifts the mute.
                            SetMuteOn(true);
                        }
                        // For example, 30 s in (300,000,000) plus 10 s gives 400,000,000, which is
                        // then compared with the duration.
                        stopPositionTicks = curPositionTicks + offsetTicks;

                        // A target equal to or past the duration takes the else branch: the clip
                        // returns to the start and MediaFileFinished is raised.
                        if (stopPositionTicks < maxPositionTicks)
                        {
                            hr = mediaSeek.SetPositions(new DsOptInt64(stopPositionTicks),
                                                         SeekingFlags.AbsolutePositioning, null, SeekingFlags.NoPositioning);

                            //stall at end of ff (rather than show yellowish screeb)
                            if (hr >= 0)
                            {
                                hr = mediaCtrl.Pause();
                            }

                            if (hr >= 0)
                            {
                                // After each skip the clip is left paused. A call with zero
                                // seconds resumes it.
                                playState = PlayState.Paused;
                            }
                        }
                        else
                        {
                            hr = mediaSeek.SetPositions(new DsOptInt64(0),
                                                         SeekingFlags.AbsolutePositioning, null, SeekingFlags.NoPositioning);

                            //stall at end of ff causing this to finish (rather than show yellowish screeb)
                            if (hr >= 0)
                            {
                                hr = mediaCtrl.Pause();
                                if (hr >= 0)
                                {
                                    playState = PlayState.Paused;
                                }
                                //also remove mute..
                                if (_Muted)
                                {
                                    SetMuteOn(false);
                                }

                                // Raised only when the seek to zero succeeded.
                                OnMediaFileFinished();
                            }
                        }
                    }
                }
            }
        }

        public void Rewind(int seconds)
        {
            int hr;

            // special case of zero speed - unpause
            if (seconds == 0)
            {
                hr = mediaCtrl.Run();
                if (hr >= 0)
                {
                    playState = PlayState.Running;
                }

                if (_Muted)
                {
                    SetMuteOn(false);
                }
            }
            else
            {
                // Converted as in FastForward: seconds times 10,000,000 units of 100 ns.
                long offsetTicks = seconds * 10000000L; //for some reason when using stream files time is in 100 nano seconds
                //so need to use 10 millisecs rather than 1 millisecond
                long curPositionTicks = 0;
                hr = mediaSeek.GetCurrentPosition(out curPositionTicks);
                if (hr >= 0)
                {
                    long stopPositionTicks = curPositionTicks - offsetTicks;
                    // For example, 3 s in rewound by 5 s gives -2 s. That is not above zero, so
                    // the clip goes to the start and MediaFileFinished is raised.
                    if (stopPositionTicks > 0)
                    {
                        // As in FastForward, the mute lasts until a zero-seconds call or an end of
                        // the clip lifts it.
                        if (!_Muted)
                        {
                            SetMuteOn(true);
                        }

                        hr = mediaSeek.SetPositions(new DsOptInt64(stopPositionTicks),
                                                     SeekingFlags.AbsolutePositioning, null, SeekingFlags.NoPositioning);

                        //stall at end of ff causing this to finish (rather than show yellowish screeb)
                        if (hr >= 0)
                        {
                            hr = mediaCtrl.Pause();
                            if (hr >= 0)
                            {
                                playState = PlayState.Paused;
                            }
                        }
                    }
                    else
                    {
                        hr = mediaSeek.SetPositions(new DsOptInt64(0),
                                                     SeekingFlags.AbsolutePositioning, null, SeekingFlags.NoPositioning);

                        //stall at end of rw to avoid yellow screen of disappearing
                        if (hr >= 0)
                        {
                            hr = mediaCtrl.Pause();
                            if (hr >= 0)
                            {
                                playState = PlayState.Paused;
                            }

                            //also remove mute..
                            if (_Muted)
                            {
                                SetMuteOn(false);
                            }

                            // Raised only when the seek to zero succeeded.
                            OnMediaFileFinished();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the 'Running' file position in relation to its total duration.
        /// </summary>
        /// <returns>Returns 'Running' file position in relation to its total duration.</returns>
        public int GetPosition()
        {
            int percentage = -1;
            long curPositionTicks = Int64.MinValue;
            long maxPositionTicks = Int64.MinValue;
            long units = 10000000;

            // The result is -1 unless the clip is running, both reads succeed and the duration is
            // at least one second.
            if (playState == PlayState.Running && mediaSeek != null)
            {
                int hr = mediaSeek.GetCurrentPosition(out curPositionTicks);

                if (hr >= 0)
                {
                    // The value is divided in place, so from here on both positions are whole
                    // seconds and any fraction is dropped.
                    curPositionTicks /= units;
                    int curPositionSeconds = (int)curPositionTicks;
                    hr = mediaSeek.GetDuration(out maxPositionTicks);
                    if (hr >= 0)
                    {
                        maxPositionTicks /= units;
                        // Equal whole seconds count as the end: the queued graph events are
                        // drained, and a Complete event rewinds the clip through OnClipCompleted.
                        // End of clip is detected only when something polls this method.
                        if (maxPositionTicks == curPositionTicks)
                        {
                            OnGraphNotify();
                        }
                        int maxPositionSeconds = (int)maxPositionTicks;
                        if (maxPositionSeconds > 0)
                        {
                            // For example, 45 s of 180 s gives 4500 / 180 = 25.
                            percentage = (curPositionSeconds * 100) / maxPositionSeconds;
                        }
                    }
                }
            }
            return percentage;
        }

        /// <summary>
        /// Returns the raw position in 100 ns units, or long.MinValue when the clip isn't running
        /// or the read fails.
        /// </summary>
        public long GetPositionLong()
        {
            long curPositionTicks = Int64.MinValue;

            if (playState == PlayState.Running && mediaSeek != null)
            {
                int hr = mediaSeek.GetCurrentPosition(out curPositionTicks);
                if (hr >= 0)
                {
                    return curPositionTicks;
                }
            }
            return curPositionTicks; //return minvalue if we don't know where we are
        }        

        public int GetDuration()
        {
            long maxPositionTicks = Int64.MinValue;
            long units = 10000000;
            if (mediaSeek != null)
            {
                int hr = mediaSeek.GetDuration(out maxPositionTicks);
                if (hr >= 0)
                {
                    // The duration is given in whole seconds. For example, 1,800,000,000 units
                    // becomes 180.
                    maxPositionTicks /= units;
                }
            }
            // Without a graph the value stays at MinValue, so -1 is returned.
            if (maxPositionTicks > Int64.MinValue)
            {
                return (int)(maxPositionTicks);
            }
            else
            {
                //value not set (e.g. when the media uses a streamed broadcast)
                return -1;
            }
        }



        /// <summary>
        /// Sets the file position based on a particular percentage of the duration of the file. Should be called when
        /// file is in stopped mode.
        /// </summary>
        /// <param name="percentage">The 'percentage' of the duration of the file to set the position to.</param>
        public void SetPositionFromPercentage(int percentage)
        {
            long maxPositionTicks = Int64.MinValue;
            long desiredPositionTicks = 0;

            try
            {
                int hr = mediaSeek.GetDuration(out maxPositionTicks);
                if (hr >= 0)
                {
                    // The multiplication is done first in long to keep precision. For example, 25
                    // percent of 1,800,000,000 gives 450,000,000, which is 45 s.
                    desiredPositionTicks = percentage * maxPositionTicks / 100;
                    hr = mediaSeek.SetPositions(new DsOptInt64(desiredPositionTicks),
                                                SeekingFlags.AbsolutePositioning, null, SeekingFlags.NoPositioning);
                }
            }
            catch { }
        }

        public void SetPosition(long position)
        {

            // The position is absolute, in 100 ns units. Without a graph nothing happens, and the
            // seek result is not checked.
            if (mediaSeek != null)
            {
                mediaSeek.SetPositions(new DsOptInt64(position), SeekingFlags.AbsolutePositioning,
                                       null, SeekingFlags.NoPositioning);
            }
        }

        public void RunFullScreen()
        {
            // Only clips with a video stream and a video window can go full screen.
            if (clipType != ClipType.VideoOnly && clipType != ClipType.AudioVideo)
            {
                return;
            }
            if (videoWin == null)
            {
                return;
            }
            // switch to fullscreen
            int fullScreenMode;
            videoWin.get_FullScreenMode(out fullScreenMode);
            if (fullScreenMode == (int)OABool.False)
            {
                // The current message drain is saved in drainWin before FormHandle takes it.
                // CancelFullScreen puts it back, so it must run after this method.
                videoWin.get_MessageDrain(out drainWin);
                videoWin.put_MessageDrain(_FormHandle);
                fullScreenMode = (int)OABool.True;
                videoWin.put_FullScreenMode(fullScreenMode);
            }
        }

        public void CancelFullScreen()
        {
            if (clipType != ClipType.VideoOnly && clipType != ClipType.AudioVideo)
            {
                return;
            }
            if (videoWin == null)
            {
                return;
            }
            // switch back
            int fullScreenMode;
            videoWin.get_FullScreenMode(out fullScreenMode);
            // Acts only when the window is actually full screen, so calling it twice is harmless.
            if (fullScreenMode == (int)OABool.True)
            {
                fullScreenMode = (int)OABool.False;
                videoWin.put_FullScreenMode(fullScreenMode);
                videoWin.put_MessageDrain(drainWin);
            }
        }


        public void SetMute(bool muteOn)
        {
            // The request is remembered so that SetVolume mutes again after each new graph.
            // SetMuteOn applies it now if a graph exists.
            _playMuted = muteOn;
            SetMuteOn(muteOn);
        }

        public void DisposeResource()
        {
            // Releases the graph but, unlike CloseClip, leaves clipType as it was.
            CloseInterfaces();
        }
        #endregion

        #region Local Variables

        #region Vars Marshalled

        /// <summary>
        /// CheckClipType sets this after each build and CloseClip resets it to None. It decides
        /// whether the video window is set up and whether full screen is allowed.
        /// </summary>
        private ClipType clipType;

        /// <summary>
        /// graphBuilder is the only COM object created. The other interface fields are views of
        /// that same object, which is why CloseInterfaces releases only graphBuilder.
        /// </summary>
        private IGraphBuilder graphBuilder;
        private IMediaControl mediaCtrl;
        private IMediaEventEx mediaEvt;
        private IMediaSeeking mediaSeek; //can be used to set start and stop positions of file
        private IMediaPosition mediaPos; //for getting current position
        private IVideoWindow videoWin;
        private IBasicVideo2 basicVideo;
        private IVideoFrameStep videoStep;
        private IBasicAudio basicAudio;

        /// <summary>
        /// The message drain saved when entering full screen and restored when leaving it.
        /// </summary>
        private IntPtr drainWin;

        #endregion

        #region Vars NonMarshalled
        /// <summary>
        /// The position in 100 ns units saved by TestPause or StorePosition, which TestResume seeks
        /// back to.
        /// </summary>
        private long _positionInClip = 0;
        /// <summary>
        /// The mute requested through SetMute, which SetVolume applies again on every graph build.
        /// </summary>
        private bool _playMuted = false;
        #endregion

        #endregion
 
        /// <summary>
        /// Stops the graph and detaches notifications and the video window before the graph is
        /// released. playState passes through Stopped to Init, raising a change event for each
        /// value that differs. Any exception ends the teardown early and leaves the fields not yet
        /// cleared as they were.
        /// </summary>
        private void CloseInterfaces()
        {
            try
            {
                if (mediaCtrl != null)
                {
                    mediaCtrl.StopWhenReady();
                    mediaCtrl = null;
                }

                playState = PlayState.Stopped;

                if (mediaEvt != null)
                {
                    mediaEvt.SetNotifyWindow(IntPtr.Zero, WM_GRAPHNOTIFY, IntPtr.Zero);
                    mediaEvt = null;
                }

                if (videoWin != null)
                {
                    videoWin.put_Visible((int)OABool.False);
                    videoWin.put_Owner(IntPtr.Zero);
                    videoWin = null;
                }
                mediaSeek = null;
                mediaPos = null;
                basicVideo = null;
                videoStep = null;
                basicAudio = null;

                if (graphBuilder != null)
                {
                    Marshal.ReleaseComObject(graphBuilder);
                    graphBuilder = null;
                }

                playState = PlayState.Init;
            }
            catch (Exception)
            {
                //somewhat expected to fail if in the middle of renderfile for example
            }
        }

        /// <summary>
        /// The level to restore on unmute, in DirectShow units. It stays -5000 (Volume 50) until a
        /// mute or the Volume setter stores another value.
        /// </summary>
        int savedVolume = -5000;
        /// <summary>
        /// The steps run in a fixed order: release the old graph, build the new one, set the
        /// volume, find the clip type, and register for notifications. Then, for video only, attach
        /// the window, make it a child, set the parent as message drain, fit it and check frame
        /// stepping. Last, run. The result is true only when Run succeeds, and any exception gives
        /// false.
        /// </summary>
        private bool PlayClip(IntPtr parent)
        {
            try
            {
                CloseInterfaces();

                if (!GetInterfaces())
                {
                    return false;
                }

                //bug whereby setting volume seems to be reset to 0 by renderfile or something below..
                SetVolume();

                CheckClipType();

                int hr = mediaEvt.SetNotifyWindow(_FormHandle, WM_GRAPHNOTIFY, IntPtr.Zero);

                if (clipType == ClipType.AudioVideo || clipType == ClipType.VideoOnly)
                {
                    videoWin.put_Owner(_FormHandle);
                    videoWin.put_WindowStyle(WS_CHILD | WS_CLIPCHILDREN | WS_CLIPSIBLINGS);
                    videoWin.put_MessageDrain(parent);
                    InitVideoWindow();
                    GetFrameStepInterface();
                }

                hr = mediaCtrl.Run();
                if (hr >= 0)
                {
                    playState = PlayState.Running;
                }

                return (hr >= 0);
            }
            catch
            {
                return false;
            }
            finally
            {
                // This runs on every exit, including early returns and exceptions.
                Application.DoEvents(); //not sure why we get thread marshaling error without this, but it should help.
            }
        }

        /// <summary>
        /// Same sequence as PlayClip(parent), without setting a message drain.
        /// </summary>
        private bool PlayClip()
        {
            try
            {
                CloseInterfaces();

                if (!GetInterfaces())
                {
                    return false;
                }

                //bug whereby setting volume seems to be reset to 0 by renderfile or something below..
                SetVolume();

                CheckClipType();

                int hr = mediaEvt.SetNotifyWindow(_FormHandle, WM_GRAPHNOTIFY, IntPtr.Zero);

                if (clipType == ClipType.AudioVideo || clipType == ClipType.VideoOnly)
                {
                    videoWin.put_Owner(_FormHandle);
                    videoWin.put_WindowStyle(WS_CHILD | WS_CLIPCHILDREN | WS_CLIPSIBLINGS);
                    InitVideoWindow();
                    GetFrameStepInterface();
                }

                hr = mediaCtrl.Run();
                if (hr >= 0)
                {
                    playState = PlayState.Running;
                }

                return (hr >= 0);
            }
            catch
            {
                return false;
            }
            finally
            {
                Application.DoEvents(); //not sure why we get thread marshaling error without this, but it should help.
            }
        }
 
        /// <summary>
        /// Creates the filter graph manager from its CLSID and has RenderFile build the whole chain
        /// for ClipFile. The direct casts to control, event, seeking and position throw if
        /// unsupported, which makes this return false. The video and audio interfaces are taken
        /// with as and may be null. On failure, graphBuilder may still be set, and the next
        /// CloseInterfaces releases it.
        /// </summary>
        private bool GetInterfaces()
        {
            Type comType = null;
            object comObj = null;

            try
            {
                comType = Type.GetTypeFromCLSID(Clsid.FilterGraph);
                if (comType == null)
                    throw new NotSupportedException("DirectX (8.1 or higher) not installed?");

                comObj = Activator.CreateInstance(comType);
                graphBuilder = (IGraphBuilder)comObj;
                // Cleared once graphBuilder holds the object, so the finally block releases it
                // only if the cast failed.
                comObj = null;

                int hr = graphBuilder.RenderFile(_ClipFile, null);
                if (hr < 0)
                {
                    // A failing HRESULT, such as from a missing or unplayable file, becomes an
                    // exception here, which the catch turns into false.
                    Marshal.ThrowExceptionForHR(hr);
                }

                // Get the interfaces
                mediaCtrl = (IMediaControl)graphBuilder;
                mediaEvt = (IMediaEventEx)graphBuilder;
                mediaSeek = (IMediaSeeking)graphBuilder;
                mediaPos = (IMediaPosition)graphBuilder;

                videoWin = graphBuilder as IVideoWindow;
                basicVideo = graphBuilder as IBasicVideo2;
                basicAudio = graphBuilder as IBasicAudio;

                return true;
            }
            catch
            {
                return false;
            }
            finally
            {
                if (comObj != null)
                {
                    Marshal.ReleaseComObject(comObj);
                    comObj = null;
                }
            }
        }

        private bool InitVideoWindow()
        {
            if (basicVideo == null)
            {
                return false;
            }

            int outHeight, outWidth;
            int hr = basicVideo.GetVideoSize(out outWidth, out outHeight);
            // If the size can't be read, or either side is under 16 pixels, the window is left as
            // it is but true is still returned. False means only that no video interface exists.
            if (hr != 0 || outWidth < 16 || outHeight < 16)
            {
                return true;
            }
            ResizeVideoWindow(outWidth, outHeight);
            return true;
        }

        /// <summary>
        /// Grows or shrinks the native video size in 5 percent steps until it reaches or crosses
        /// the Width by Height panel. It then snaps one side to the panel, derives the other from
        /// the original aspect ratio, and centres the result. For example, 320×240 in an 800×480
        /// panel grows until the height passes 480 while the width is still under 800. Height
        /// becomes 480 and width becomes 1.333 × 480 = 640, giving an x offset of (800 - 640) / 2 =
        /// 80.
        /// </summary>
        private void ResizeVideoWindow(int width, int height)
        {
            // keep aspect ratio of the video - taken from SDK sample code lines 617-697 in DVDPlayer.cs

            double newWidth = width;
            double newHeight = height;
            double divider;
            // Taken from the native size before any scaling, so the repeated truncation in the
            // loops doesn't distort the ratio.
            double videoAspectRatio = newWidth / newHeight;
            int adjustment;
            bool adjusted = false;

            if (videoWin == null)
            {
                return;
            }
            Rectangle panelBounds = new Rectangle(4, 4, Width, Height); //need to move by more than 1px otherwise no display (DShow bug?)


            if ((width < panelBounds.Width) || (height < panelBounds.Height))
            {
                // increase dimensions to closest size
                divider = 1.05;
                while (!adjusted)
                {
                    // A side that has become zero or negative ends the method without moving the
                    // window.
                    if (width <= 0 || height <= 0)
                    {
                        return;
                    }

                    newWidth = divider * width;
                    newHeight = divider * height;

                    width = (int)newWidth;
                    height = (int)newHeight;

                    // An exact match on both sides keeps the scaled size as it is.
                    if (height == panelBounds.Height && width == panelBounds.Width)
                    {
                        adjusted = true;
                        break;
                    }
                    if (height > panelBounds.Height && width < panelBounds.Width)
                    {
                        adjusted = true;
                        height = panelBounds.Height;
                        newWidth = videoAspectRatio * height;
                        width = (int)newWidth;
                        break;
                    }
                    if (width > panelBounds.Width && height < panelBounds.Height)
                    {
                        adjusted = true;
                        width = panelBounds.Width;
                        newHeight = width / videoAspectRatio;
                        height = (int)newHeight;
                        break;
                    }
                    if (width > panelBounds.Width && height > panelBounds.Height)
                    {
                        adjusted = true;
                        width = panelBounds.Width;
                        height = panelBounds.Height;
                        break;
                    }
                }
            }
            else if ((width > panelBounds.Width) || (height > panelBounds.Height))
            {
                // reduce dimensions to closest size
                divider = 0.95;
                while (!adjusted)
                {
                    if (width <= 0 || height <= 0)
                    {
                        return;
                    }

                    newWidth = divider * width;
                    newHeight = divider * height;

                    width = (int)newWidth;
                    height = (int)newHeight;

                    if (height == panelBounds.Height && width == panelBounds.Width)
                    {
                        adjusted = true;
                        break;
                    }

                    // Shrinking stops only once both sides are below the panel. For example,
                    // 1920×1080 in 800×480 stops near 762×429. The width gap (38) is smaller than
                    // the height gap (51), so width becomes 800 and height becomes 800 / 1.778 =
                    // 450.
                    if (width < panelBounds.Width && height < panelBounds.Height)
                    {
                        adjusted = true;
                        int diffW = panelBounds.Width - width;
                        int diffH = panelBounds.Height - height;
                        if (diffW > diffH)
                        {
                            height = panelBounds.Height;
                            newWidth = videoAspectRatio * height;
                            width = (int)newWidth;
                        }
                        else if (diffW < diffH)
                        {
                            width = panelBounds.Width;
                            newHeight = width / videoAspectRatio;
                            height = (int)newHeight;
                        }
                        else
                        {
                            height = panelBounds.Height;
                            width = panelBounds.Width;
                        }
                        break;
                    }
                }
            }
            else
            {
                // The video already matches the panel exactly, so it is placed unscaled.
                adjusted = true;
                divider = 1;
            }

            adjustment = panelBounds.Height - height;
            if (adjustment > 0)
            {
                // A positive gap is halved, so the video sits centred on that axis.
                adjustment = adjustment / 2;
            }
            int adjustmentX = panelBounds.Width - width;
            if (adjustmentX > 0)
            {
                adjustmentX = adjustmentX / 2;
            }

            videoWin.SetWindowPosition(adjustmentX, adjustment, width, height);
        }

        private bool GetFrameStepInterface()
        {
            // Get the interface for DirectShow's IVideoFrameStep
            videoStep = graphBuilder as IVideoFrameStep;

            if (videoStep == null)
            {
                return false; // Not supported.
            }

            // Check if this decoder can step
            int hr = videoStep.CanStep(0, null);
            // Only S_OK (0) counts as able to step. Any other code, including other success codes,
            // clears videoStep.
            if (hr != 0)
            {
                videoStep = null;
                return false; // Cannot step.
            }

            return true; // Step OK
        }

        private void CloseClip()
        {
            // Resetting the type first keeps full-screen calls inert even if the teardown stops
            // early.
            clipType = ClipType.None;
            CloseInterfaces();
        }

        private void CheckClipType()
        {
            // determine if clip is audio/video or just audio
            if (basicAudio == null)
            {
                // The type starts as None or AudioOnly, depending only on the audio interface.
                clipType = ClipType.None;
            }
            else
            {
                clipType = ClipType.AudioOnly;
            }

            // determine if windowless (video)
            if (videoWin == null || basicVideo == null)
            {
                return;
            }

            int visible;				// if not 0 then no video

            // Only the HRESULT is examined, not the visible value. A successful call with both
            // video interfaces present upgrades the type to VideoOnly or AudioVideo.
            int hr = videoWin.get_Visible(out visible);
            if (hr < 0)
            {
                return;
            }

            if (basicAudio == null)
            {
                clipType = ClipType.VideoOnly;
            }
            else
            {
                clipType = ClipType.AudioVideo;
            }
        }

        private void OnGraphNotify()
        {
            int evCode, param1;

            int hr = 0;
            do
            {
                DsEvCode code;
                // A zero timeout reads without waiting. The loop ends when the queue is empty and
                // GetEvent fails, or when freeing fails.
                hr = mediaEvt.GetEvent(out code, out evCode, out param1, 0);
                if (hr < 0)
                {
                    break;
                }

                // Free event parameters to prevent memory leaks
                hr = mediaEvt.FreeEventParams(code, evCode, param1);
                // Completion is handled after the parameters are freed, and the loop continues
                // reading events afterwards.
                if (code == DsEvCode.Complete)
                {
                    // had to move this from graphnotify
                    OnClipCompleted();
                }


            } while (hr >= 0);
        }

        private void OnClipCompleted()
        {
            if ((mediaCtrl == null) || (mediaSeek == null))
                return;

            // Return to beginning of clip
            DsOptInt64 pos = new DsOptInt64(0);
            // Rewinds before stopping. If either step fails, the method returns without raising
            // MediaFileFinished.
            int hr = mediaSeek.SetPositions(pos, SeekingFlags.AbsolutePositioning,
                                            null, SeekingFlags.NoPositioning);
            if (hr < 0)
            {
                return;
            }

            hr = mediaCtrl.Stop();
            if (hr >= 0)
            {
                playState = PlayState.Stopped;
            }
            else
            {
                return;
            }

            // With repeat on, the clip plays again from the start. MediaFileFinished is raised
            // either way.
            if (_Repeat)
            {
                hr = mediaCtrl.Run();
                if (hr >= 0)
                {
                    playState = PlayState.Running;
                }
            }

            OnMediaFileFinished();

            Application.DoEvents(); //not sure why we get thread marshaling error without this, but it should help.
        }

        private void SetRate(double newRate)
        {
            if (mediaPos == null)
                return;

            // The rate is a multiple of normal speed, where 1.0 is normal. Without a graph nothing
            // happens.
            mediaPos.put_Rate(newRate);
        }

        private void SetMuteOn(bool muteOn)
        {
            if (graphBuilder == null || basicAudio == null)
                return;

            int hr, currentVolume;
            // Reads the live volume each time, so a level of -10000 set through Volume 0 also
            // counts as muted. Unmuting then restores savedVolume.
            hr = basicAudio.get_Volume(out currentVolume);
            if (hr != 0)
            {
                /*Microsoft recommendation*/
                return;
            }

            if (muteOn)
            {
                // Muting when already silent does nothing, so savedVolume isn't overwritten with
                // -10000.
                if (currentVolume != -10000)
                {
                    savedVolume = currentVolume;
                    currentVolume = -10000;
                    _Muted = true;

                    hr = basicAudio.put_Volume(currentVolume);
                    hr += 1;    //to avoid 4 DDD's causing an initialise error, add 1 to the hr

                }
            }
            else
            {
                // Unmuting happens only from silence, and it restores the level saved when muting
                // or by the Volume setter.
                if (currentVolume == -10000)
                {
                    currentVolume = savedVolume;
                    _Muted = false;

                    hr = basicAudio.put_Volume(currentVolume);
                    hr += 1;    //to avoid 4 DDD's causing an initialise error, add 1 to the hr
                }
            }
        }

        /// <summary>
        /// note that this is distinct from the volume variable in EntertainmentApplication
        /// because we need to control (mute) based on other variables
        /// </summary>
        private void SetVolume()
        {
            if (graphBuilder == null || basicAudio == null)
                return;

            basicAudio.put_Volume(_Volume);  //set volume value
            if (_playMuted)
            {
                SetMuteOn(true);
            }
                
        }
    }
}
