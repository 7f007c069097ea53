// Stands in for the Windows Media Player control (AxWMPLib.AxWindowsMediaPlayer), which Mono cannot host
// (no COM/ActiveX): a plain control holding a player with no sound or picture output. It keeps the play
// state, the current playlist and item, a position that advances with time while playing, volume, mute,
// shuffle and loop, rate and full screen, plays the playlist through, watches the optical drives' disc
// folders and raises the player's events. As its picture it shows the item's name and position.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Torrimex.Obdatra.StandIns;
using WMPLib;

namespace AxWMPLib
{
    /// <summary>
    /// The media player control. Its events are raised on the control's thread, each once the call
    /// (or timer tick) that caused it has finished its work, in the order the changes happened.
    /// </summary>
    public class AxWindowsMediaPlayer : Control, ISupportInitialize, IWMPControls, IWMPSettings, IWMPDVD
    {
        #region Constants

        /// <summary>
        /// How often, in milliseconds, the player checks for the end of the item.
        /// </summary>
        private const int TickInterval = 250;

        /// <summary>
        /// The drives' disc folders are looked at every this many ticks (once a second).
        /// </summary>
        private const int DiscWatchTicks = 4;

        #endregion

        #region Fields

        /// <summary>
        /// The machine's one media library and its playlists, shared by every player.
        /// </summary>
        private static readonly WMPMediaCollection _mediaCollection = new WMPMediaCollection();
        private static readonly WMPPlaylistCollection _playlistCollection = new WMPPlaylistCollection();

        private readonly WMPCdromCollection _cdromCollection = new WMPCdromCollection();
        private readonly Timer _timer = new Timer();
        private readonly PlayClock _clock = new PlayClock();
        private readonly Queue<Action> _pendingEvents = new Queue<Action>();
        private readonly Dictionary<string, bool> _modes = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);
        private readonly Random _random = new Random();

        private int _operationDepth;
        private bool _raisingEvents;
        private int _ticks;

        private WMPPlayState _playState = WMPPlayState.wmppsUndefined;
        private IWMPPlaylist _currentPlaylist = new WMPPlaylist(string.Empty);
        private IWMPMedia _currentItem;
        private List<int> _shuffleOrder = new List<int>();
        private int _volume = 50;
        private bool _mute;
        private Form _fullScreenForm;
        private Control _windowedParent;
        private int _windowedIndex;
        private Rectangle _windowedBounds;

        #endregion

        #region Constructors

        public AxWindowsMediaPlayer()
        {
            BackColor = Color.Black;
            _timer.Interval = TickInterval;
            _timer.Tick += new EventHandler(Timer_Tick);
            _timer.Start();
        }

        #endregion

        #region Events

        public event _WMPOCXEvents_PlayStateChangeEventHandler PlayStateChange;

        public event _WMPOCXEvents_CurrentItemChangeEventHandler CurrentItemChange;

        public event _WMPOCXEvents_CdromMediaChangeEventHandler CdromMediaChange;

        public event _WMPOCXEvents_MediaErrorEventHandler MediaError;

        /// <summary>
        /// Not raised: the application's handler does nothing.
        /// </summary>
        public event _WMPOCXEvents_OpenStateChangeEventHandler OpenStateChange;

        public event _WMPOCXEvents_ClickEventHandler ClickEvent;

        public event _WMPOCXEvents_MouseDownEventHandler MouseDownEvent;

        #endregion

        #region Properties

        /// <summary>
        /// The control that contains this one (kept; nothing is drawn from it).
        /// </summary>
        public ContainerControl ContainingControl { get; set; }

        /// <summary>
        /// The saved control state from the form's resources (kept, not read).
        /// </summary>
        public AxHost.State OcxState { get; set; }

        public WMPPlayState playState
        {
            get { return _playState; }
        }

        public IWMPCdromCollection cdromCollection
        {
            get { return _cdromCollection; }
        }

        public IWMPMediaCollection mediaCollection
        {
            get { return _mediaCollection; }
        }

        public IWMPPlaylistCollection playlistCollection
        {
            get { return _playlistCollection; }
        }

        /// <summary>
        /// The playlist being played. Setting it starts playing its first item.
        /// </summary>
        public IWMPPlaylist currentPlaylist
        {
            get { return _currentPlaylist; }
            set { Operate(() => OpenPlaylist(value)); }
        }

        /// <summary>
        /// The item being played. Setting it replaces the playlist with that one item and plays it.
        /// </summary>
        public IWMPMedia currentMedia
        {
            get { return _currentItem; }
            set { Operate(() => OpenPlaylist(new WMPPlaylist(value.name, new List<IWMPMedia> { value }))); }
        }

        public IWMPDVD dvd
        {
            get { return this; }
        }

        public IWMPSettings settings
        {
            get { return this; }
        }

        public IWMPControls Ctlcontrols
        {
            get { return this; }
        }

        /// <summary>
        /// Whether the picture fills the screen: the control moves to a borderless window over the
        /// whole screen, and back to its place.
        /// </summary>
        public bool fullScreen
        {
            get { return _fullScreenForm != null; }
            set
            {
                if (value != fullScreen)
                {
                    ShowFullScreen(value);
                }
            }
        }

        /// <summary>
        /// Which of the player's own controls show ("none", "mini", "full"); this player shows none.
        /// </summary>
        public string uiMode { get; set; }

        private bool IsRunning
        {
            get { return _playState == WMPPlayState.wmppsPlaying || _playState == WMPPlayState.wmppsScanForward || _playState == WMPPlayState.wmppsScanReverse; }
        }

        /// <summary>
        /// The running state that the rate gives: scanning forward above 1, backward below 0.
        /// </summary>
        private WMPPlayState RunningState
        {
            get
            {
                if (_clock.Rate > 1)
                {
                    return WMPPlayState.wmppsScanForward;
                }
                return _clock.Rate < 0 ? WMPPlayState.wmppsScanReverse : WMPPlayState.wmppsPlaying;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a playlist with this name. The url (a playlist file to load) is not read: the
        /// application passes none.
        /// </summary>
        public IWMPPlaylist newPlaylist(string name, string url)
        {
            return new WMPPlaylist(name);
        }

        /// <summary>
        /// Creates a media item for a file or a stream URL (a stream has no end).
        /// </summary>
        public IWMPMedia newMedia(string url)
        {
            return WMPMedia.FromURL(url);
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (ClickEvent != null)
            {
                ClickEvent(this, new _WMPOCXEvents_ClickEvent());
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (MouseDownEvent != null)
            {
                MouseDownEvent(this, new _WMPOCXEvents_MouseDownEvent());
            }
        }

        /// <summary>
        /// The picture: this player decodes none, so it shows the item's name and position (m:ss).
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_currentItem != null)
            {
                int seconds = (int)_clock.Position;
                string text = string.Format("{0}{1}{2}:{3:00}", _currentItem.name, Environment.NewLine, seconds / 60, seconds % 60);
                TextRenderer.DrawText(e.Graphics, text, Font, ClientRectangle, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer.Dispose();
                if (_fullScreenForm != null)
                {
                    _fullScreenForm.Controls.Remove(this);
                    _fullScreenForm.Dispose();
                    _fullScreenForm = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Moves the control to a window over the whole screen, or back to where it was.
        /// </summary>
        private void ShowFullScreen(bool full)
        {
            if (full)
            {
                _windowedParent = Parent;
                _windowedIndex = Parent == null ? 0 : Parent.Controls.GetChildIndex(this);
                _windowedBounds = Bounds;
                _fullScreenForm = new Form();
                _fullScreenForm.FormBorderStyle = FormBorderStyle.None;
                _fullScreenForm.StartPosition = FormStartPosition.Manual;
                _fullScreenForm.Bounds = Screen.PrimaryScreen.Bounds;
                _fullScreenForm.Controls.Add(this);
                Bounds = _fullScreenForm.ClientRectangle;
                _fullScreenForm.Show();
            }
            else
            {
                _fullScreenForm.Controls.Remove(this);
                if (_windowedParent != null)
                {
                    _windowedParent.Controls.Add(this);
                    _windowedParent.Controls.SetChildIndex(this, _windowedIndex);
                }
                Bounds = _windowedBounds;
                _fullScreenForm.Dispose();
                _fullScreenForm = null;
            }
        }

        /// <summary>
        /// Runs one player operation; the events it caused are raised when the outermost operation ends.
        /// An operation started by an event handler has its events raised after those already waiting.
        /// </summary>
        private void Operate(Action operation)
        {
            _operationDepth++;
            try
            {
                operation();
            }
            finally
            {
                _operationDepth--;
            }
            if (_operationDepth == 0 && !_raisingEvents)
            {
                _raisingEvents = true;
                try
                {
                    while (_pendingEvents.Count > 0)
                    {
                        _pendingEvents.Dequeue()();
                    }
                }
                finally
                {
                    _raisingEvents = false;
                }
            }
        }

        private void ChangeState(WMPPlayState newState)
        {
            if (_playState == newState)
            {
                return;
            }
            _playState = newState;
            _pendingEvents.Enqueue(() =>
            {
                if (PlayStateChange != null)
                {
                    PlayStateChange(this, new _WMPOCXEvents_PlayStateChangeEvent((int)newState));
                }
            });
        }

        private void ChangeCurrentItem(IWMPMedia item)
        {
            _clock.Duration = item == null ? 0 : item.duration;
            _clock.Position = 0;
            if (_currentItem == item)
            {
                return;
            }
            _currentItem = item;
            _pendingEvents.Enqueue(() =>
            {
                if (CurrentItemChange != null)
                {
                    CurrentItemChange(this, new _WMPOCXEvents_CurrentItemChangeEvent());
                }
            });
        }

        private void OpenPlaylist(IWMPPlaylist playlist)
        {
            _clock.Stop();
            _currentPlaylist = playlist;
            _shuffleOrder.Clear();
            if (playlist.count == 0)
            {
                ChangeCurrentItem(null);
                ChangeState(WMPPlayState.wmppsReady);
                return;
            }
            PlayItemAt(NextIndex(-1, false), false);
        }

        /// <summary>
        /// The item's place in the current playlist; -1 when it is not in it.
        /// </summary>
        private int IndexOf(IWMPMedia item)
        {
            for (int index = 0; index < _currentPlaylist.count; index++)
            {
                if (_currentPlaylist[index] == item)
                {
                    return index;
                }
            }
            return -1;
        }

        /// <summary>
        /// The playlist order: its own, or a shuffled one that starts with the current item.
        /// </summary>
        private List<int> PlayOrder()
        {
            List<int> order = new List<int>();
            if (!GetMode("shuffle"))
            {
                for (int index = 0; index < _currentPlaylist.count; index++)
                {
                    order.Add(index);
                }
                return order;
            }
            if (_shuffleOrder.Count != _currentPlaylist.count)
            {
                _shuffleOrder = new List<int>();
                int current = IndexOf(_currentItem);
                for (int index = 0; index < _currentPlaylist.count; index++)
                {
                    if (index != current)
                    {
                        _shuffleOrder.Insert(_random.Next(_shuffleOrder.Count + 1), index);
                    }
                }
                if (current >= 0)
                {
                    _shuffleOrder.Insert(0, current);
                }
            }
            return _shuffleOrder;
        }

        /// <summary>
        /// The item after this one in play order (the first for -1); -1 after the last unless wrapping.
        /// </summary>
        private int NextIndex(int index, bool wrap)
        {
            List<int> order = PlayOrder();
            int place = order.IndexOf(index);
            if (place + 1 < order.Count)
            {
                return order[place + 1];
            }
            return wrap && order.Count > 0 ? order[0] : -1;
        }

        /// <summary>
        /// The item before this one in play order; -1 before the first unless wrapping.
        /// </summary>
        private int PreviousIndex(int index, bool wrap)
        {
            List<int> order = PlayOrder();
            int place = order.IndexOf(index);
            if (place > 0)
            {
                return order[place - 1];
            }
            return wrap && order.Count > 0 ? order[order.Count - 1] : -1;
        }

        /// <summary>
        /// Opens the item at this place of the playlist and plays it (from the start, or from the position
        /// already set). An item whose file is missing raises MediaError and the next one is tried; when
        /// none is left the player stops.
        /// </summary>
        private void PlayItemAt(int index, bool keepPosition)
        {
            int tried = 0;
            while (index >= 0 && tried < _currentPlaylist.count)
            {
                IWMPMedia item = _currentPlaylist[index];
                double position = keepPosition && item == _currentItem ? _clock.Position : 0;
                ChangeCurrentItem(item);
                ChangeState(WMPPlayState.wmppsTransitioning);

                WMPMedia media = item as WMPMedia;
                if (media == null || media.LocalPath == null || File.Exists(media.LocalPath))
                {
                    _clock.Position = position;
                    _clock.Start();
                    ChangeState(RunningState);
                    return;
                }

                media.SetError("The file " + item.sourceURL + " cannot be found.");
                _pendingEvents.Enqueue(() =>
                {
                    if (MediaError != null)
                    {
                        MediaError(this, new _WMPOCXEvents_MediaErrorEvent(item));
                    }
                });
                index = NextIndex(index, false);
                tried++;
            }
            Stop();
        }

        private void Play()
        {
            if (IsRunning)
            {
                return;
            }
            if (_playState == WMPPlayState.wmppsPaused)
            {
                _clock.Start();
                ChangeState(RunningState);
                return;
            }
            int index = IndexOf(_currentItem);
            if (index >= 0)
            {
                PlayItemAt(index, true);
            }
            else if (_currentPlaylist.count > 0)
            {
                PlayItemAt(NextIndex(-1, false), false);
            }
        }

        private void Pause()
        {
            if (IsRunning)
            {
                _clock.Stop();
                ChangeState(WMPPlayState.wmppsPaused);
            }
        }

        private void Stop()
        {
            _clock.Stop();
            _clock.Position = 0;
            if (_currentItem != null)
            {
                ChangeState(WMPPlayState.wmppsStopped);
            }
        }

        /// <summary>
        /// Moves to another item; it plays if the player was playing, else it waits at its start.
        /// </summary>
        private void MoveTo(int index)
        {
            if (index < 0)
            {
                return;
            }
            if (IsRunning)
            {
                PlayItemAt(index, false);
            }
            else
            {
                ChangeCurrentItem(_currentPlaylist[index]);
            }
        }

        private bool GetMode(string mode)
        {
            bool on;
            return _modes.TryGetValue(mode, out on) && on;
        }

        /// <summary>
        /// At the end of an item the next one in play order plays (after the last, the first when loop is
        /// on); at the end of the playlist the player stops at its first item. Scanning backward to the
        /// start plays on at normal speed. Once a second the drives are looked at: a changed disc raises
        /// CdromMediaChange and stops its own playback, and its playlist goes with it (the player is
        /// left with an empty one).
        /// </summary>
        private void OnTick()
        {
            if (IsRunning)
            {
                if (_clock.Rate > 0 && _clock.Duration > 0 && _clock.Position >= _clock.Duration)
                {
                    _clock.Stop();
                    ChangeState(WMPPlayState.wmppsMediaEnded);
                    int next = NextIndex(IndexOf(_currentItem), GetMode("loop"));
                    if (next >= 0)
                    {
                        PlayItemAt(next, false);
                    }
                    else
                    {
                        ChangeState(WMPPlayState.wmppsStopped);
                        ChangeCurrentItem(_currentPlaylist.count > 0 ? _currentPlaylist[NextIndex(-1, false)] : null);
                    }
                }
                else if (_clock.Rate < 0 && _clock.Position <= 0)
                {
                    _clock.Rate = 1.0;
                    ChangeState(WMPPlayState.wmppsPlaying);
                }
            }

            _ticks++;
            if (_ticks % DiscWatchTicks == 0)
            {
                foreach (WMPCdrom drive in _cdromCollection.Drives)
                {
                    if (drive.CheckDiscChanged())
                    {
                        string discPrefix = "://" + drive.Index + "/";
                        if (_currentItem != null && (_currentItem.sourceURL.StartsWith("wmpcd" + discPrefix, StringComparison.Ordinal) || _currentItem.sourceURL.StartsWith("wmpdvd" + discPrefix, StringComparison.Ordinal)))
                        {
                            Stop();
                            _currentPlaylist = new WMPPlaylist(string.Empty);
                            ChangeCurrentItem(null);
                        }
                        int cdromNum = drive.Index;
                        _pendingEvents.Enqueue(() =>
                        {
                            if (CdromMediaChange != null)
                            {
                                CdromMediaChange(this, new _WMPOCXEvents_CdromMediaChangeEvent(cdromNum));
                            }
                        });
                    }
                }
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            Operate(OnTick);
            if (Visible)
            {
                Invalidate();
            }
        }

        #endregion

        #region IWMPControls, IWMPSettings, IWMPDVD Members

        double IWMPControls.currentPosition
        {
            get { return _clock.Position; }
            set { _clock.Position = value; }
        }

        IWMPMedia IWMPControls.currentItem
        {
            get { return _currentItem; }
            set
            {
                Operate(() =>
                {
                    int index = IndexOf(value);
                    if (index >= 0)
                    {
                        PlayItemAt(index, false);
                    }
                });
            }
        }

        void IWMPControls.play()
        {
            Operate(Play);
        }

        void IWMPControls.pause()
        {
            Operate(Pause);
        }

        void IWMPControls.stop()
        {
            Operate(Stop);
        }

        void IWMPControls.next()
        {
            Operate(() => MoveTo(NextIndex(IndexOf(_currentItem), GetMode("loop"))));
        }

        void IWMPControls.previous()
        {
            Operate(() => MoveTo(PreviousIndex(IndexOf(_currentItem), GetMode("loop"))));
        }

        bool IWMPSettings.mute
        {
            get { return _mute; }
            set { _mute = value; }
        }

        int IWMPSettings.volume
        {
            get { return _volume; }
            set { _volume = value; }
        }

        double IWMPSettings.rate
        {
            get { return _clock.Rate; }
            set
            {
                Operate(() =>
                {
                    _clock.Rate = value;
                    if (IsRunning)
                    {
                        ChangeState(RunningState);
                    }
                });
            }
        }

        void IWMPSettings.setMode(string mode, bool on)
        {
            _modes[mode] = on;
            _shuffleOrder.Clear();
        }

        bool IWMPSettings.getMode(string mode)
        {
            return GetMode(mode);
        }

        /// <summary>
        /// This player decodes any DVD.
        /// </summary>
        bool IWMPDVD.get_isAvailable(string feature)
        {
            return string.Equals(feature, "dvdDecoder", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Goes to the DVD's top menu (the first item of a DVD playlist).
        /// </summary>
        void IWMPDVD.topMenu()
        {
            Operate(() =>
            {
                if (_currentPlaylist.count > 0 && _currentPlaylist[0].sourceURL.StartsWith("wmpdvd://", StringComparison.Ordinal))
                {
                    PlayItemAt(0, false);
                }
            });
        }

        #endregion
    }
}
