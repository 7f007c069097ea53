// Stands in for the Windows Media Player control (AxWMPLib.AxWindowsMediaPlayer), which Mono cannot host
// (no COM/ActiveX): a plain control holding a player with no sound or picture output. It keeps the play
// state, the current playlist and item, a position that advances with time while playing, volume, mute,
// shuffle and loop, rate and full screen, plays the playlist through, watches the optical drives' disc
// folders and raises the player's events.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using WMPLib;

namespace AxWMPLib
{
    /// <summary>
    /// The media player control. Its events are raised on the control's thread, each once the call
    /// (or timer tick) that caused it has finished its work, in the order the changes happened.
    /// </summary>
    public class AxWindowsMediaPlayer : Control, ISupportInitialize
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

        private readonly WMPCdromCollection _cdromCollection = new WMPCdromCollection();
        private readonly PlayerControls _controls;
        private readonly PlayerSettings _settings;
        private readonly PlayerDvd _dvd;
        private readonly Timer _timer = new Timer();
        private readonly Stopwatch _clock = new Stopwatch();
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

        /// <summary>
        /// The position in seconds when the clock was last started (or where it stands while not playing).
        /// </summary>
        private double _position;
        private double _rate = 1.0;
        private int _volume = 50;
        private bool _mute;
        private bool _fullScreen;
        private string _uiMode = "full";
        private ContainerControl _containingControl;
        private AxHost.State _ocxState;
        private Form _fullScreenForm;
        private Control _windowedParent;
        private int _windowedIndex;
        private Rectangle _windowedBounds;

        #endregion

        #region Constructors

        public AxWindowsMediaPlayer()
        {
            _controls = new PlayerControls(this);
            _settings = new PlayerSettings(this);
            _dvd = new PlayerDvd(this);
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

        public event _WMPOCXEvents_OpenStateChangeEventHandler OpenStateChange;

        public event _WMPOCXEvents_ClickEventHandler ClickEvent;

        public event _WMPOCXEvents_MouseDownEventHandler MouseDownEvent;

        #endregion

        #region Properties

        /// <summary>
        /// The control that contains this one (kept; nothing is drawn from it).
        /// </summary>
        public ContainerControl ContainingControl
        {
            get { return _containingControl; }
            set { _containingControl = value; }
        }

        /// <summary>
        /// The saved control state from the form's resources (kept, not read).
        /// </summary>
        public AxHost.State OcxState
        {
            get { return _ocxState; }
            set { _ocxState = value; }
        }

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
            get { return WMPMediaCollection.Instance; }
        }

        public IWMPPlaylistCollection playlistCollection
        {
            get { return WMPPlaylistCollection.Instance; }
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
            get { return _dvd; }
        }

        public IWMPSettings settings
        {
            get { return _settings; }
        }

        public IWMPControls Ctlcontrols
        {
            get { return _controls; }
        }

        /// <summary>
        /// Whether the picture fills the screen: the control moves to a borderless window over the
        /// whole screen, and back to its place.
        /// </summary>
        public bool fullScreen
        {
            get { return _fullScreen; }
            set
            {
                if (value != _fullScreen)
                {
                    _fullScreen = value;
                    ShowFullScreen(value);
                }
            }
        }

        /// <summary>
        /// Which of the player's own controls show ("none", "mini", "full"); this player shows none.
        /// </summary>
        public string uiMode
        {
            get { return _uiMode; }
            set { _uiMode = value; }
        }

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
                if (_rate > 1)
                {
                    return WMPPlayState.wmppsScanForward;
                }
                return _rate < 0 ? WMPPlayState.wmppsScanReverse : WMPPlayState.wmppsPlaying;
            }
        }

        private double CurrentDuration
        {
            get { return _currentItem == null ? 0 : _currentItem.duration; }
        }

        /// <summary>
        /// The position in seconds: it advances at the rate while playing and stays within the item.
        /// </summary>
        private double CurrentPosition
        {
            get
            {
                double position = _position;
                if (IsRunning)
                {
                    position += _clock.Elapsed.TotalSeconds * _rate;
                }
                return ClampPosition(position);
            }
            set
            {
                _position = ClampPosition(value);
                if (IsRunning)
                {
                    _clock.Restart();
                }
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
        /// The picture: this player decodes none, so it shows what it plays (name, position and
        /// length, rate while scanning).
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (_currentItem != null)
            {
                string text = _currentItem.name + Environment.NewLine + TimeText(CurrentPosition)
                    + (CurrentDuration > 0 ? " / " + TimeText(CurrentDuration) : string.Empty)
                    + (IsRunning && _rate != 1.0 ? "  x" + _rate : string.Empty);
                TextRenderer.DrawText(e.Graphics, text, Font, ClientRectangle, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _timer.Stop();
                _timer.Dispose();
                _clock.Stop();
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
        /// Seconds as m:ss.
        /// </summary>
        private static string TimeText(double seconds)
        {
            int whole = (int)seconds;
            return string.Format("{0}:{1:00}", whole / 60, whole % 60);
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
                _fullScreenForm.BackColor = Color.Black;
                _fullScreenForm.Controls.Add(this);
                Bounds = _fullScreenForm.ClientRectangle;
                _fullScreenForm.Show();
            }
            else if (_fullScreenForm != null)
            {
                _fullScreenForm.Controls.Remove(this);
                if (_windowedParent != null && !_windowedParent.IsDisposed)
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
            _position = 0;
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

        private double ClampPosition(double position)
        {
            double duration = CurrentDuration;
            if (duration > 0 && position > duration)
            {
                return duration;
            }
            return position < 0 ? 0 : position;
        }

        /// <summary>
        /// Stops the clock, keeping the position reached.
        /// </summary>
        private void FreezePosition()
        {
            _position = CurrentPosition;
            _clock.Reset();
        }

        private void OpenPlaylist(IWMPPlaylist playlist)
        {
            FreezePosition();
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

        private int IndexOfCurrentItem()
        {
            for (int index = 0; index < _currentPlaylist.count; index++)
            {
                if (_currentPlaylist[index] == _currentItem)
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
                List<int> remaining = new List<int>();
                int current = IndexOfCurrentItem();
                for (int index = 0; index < _currentPlaylist.count; index++)
                {
                    if (index != current)
                    {
                        remaining.Add(index);
                    }
                }
                _shuffleOrder = new List<int>();
                if (current >= 0)
                {
                    _shuffleOrder.Add(current);
                }
                while (remaining.Count > 0)
                {
                    int pick = _random.Next(remaining.Count);
                    _shuffleOrder.Add(remaining[pick]);
                    remaining.RemoveAt(pick);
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
            if (order.Count == 0)
            {
                return -1;
            }
            int place = order.IndexOf(index);
            if (place + 1 < order.Count)
            {
                return order[place + 1];
            }
            return wrap ? order[0] : -1;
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
                double position = keepPosition && item == _currentItem ? _position : 0;
                ChangeCurrentItem(item);
                ChangeState(WMPPlayState.wmppsTransitioning);

                WMPMedia media = item as WMPMedia;
                if (media == null || media.LocalPath == null || File.Exists(media.LocalPath))
                {
                    _pendingEvents.Enqueue(() =>
                    {
                        if (OpenStateChange != null)
                        {
                            OpenStateChange(this, new _WMPOCXEvents_OpenStateChangeEvent());
                        }
                    });
                    _position = position;
                    _clock.Restart();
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
            _clock.Reset();
            _position = 0;
            ChangeState(WMPPlayState.wmppsStopped);
        }

        private void Play()
        {
            if (IsRunning)
            {
                return;
            }
            if (_playState == WMPPlayState.wmppsPaused)
            {
                _clock.Restart();
                ChangeState(RunningState);
                return;
            }
            int index = IndexOfCurrentItem();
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
                FreezePosition();
                ChangeState(WMPPlayState.wmppsPaused);
            }
        }

        private void Stop()
        {
            _clock.Reset();
            _position = 0;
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

        private void SelectItem(IWMPMedia item)
        {
            for (int index = 0; index < _currentPlaylist.count; index++)
            {
                if (_currentPlaylist[index] == item)
                {
                    PlayItemAt(index, false);
                    return;
                }
            }
        }

        private void SetRate(double rate)
        {
            bool running = IsRunning;
            if (running)
            {
                FreezePosition();
            }
            _rate = rate;
            if (running)
            {
                _clock.Restart();
                ChangeState(RunningState);
            }
        }

        private bool GetMode(string mode)
        {
            bool on;
            return _modes.TryGetValue(mode, out on) && on;
        }

        private void SetMode(string mode, bool on)
        {
            _modes[mode] = on;
            _shuffleOrder.Clear();
        }

        /// <summary>
        /// Goes to the DVD's top menu (the first item of a DVD playlist).
        /// </summary>
        private void TopMenu()
        {
            if (_currentPlaylist.count > 0 && _currentPlaylist[0].sourceURL.StartsWith("wmpdvd://", StringComparison.Ordinal))
            {
                PlayItemAt(0, false);
            }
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
                double duration = CurrentDuration;
                double position = CurrentPosition;
                if (_rate > 0 && duration > 0 && position >= duration)
                {
                    FreezePosition();
                    ChangeState(WMPPlayState.wmppsMediaEnded);
                    int next = NextIndex(IndexOfCurrentItem(), GetMode("loop"));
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
                else if (_rate < 0 && position <= 0)
                {
                    _position = 0;
                    _rate = 1.0;
                    _clock.Restart();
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

        #region Nested Types

        /// <summary>
        /// The player's transport controls.
        /// </summary>
        private sealed class PlayerControls : IWMPControls
        {
            private readonly AxWindowsMediaPlayer _player;

            public PlayerControls(AxWindowsMediaPlayer player)
            {
                _player = player;
            }

            public double currentPosition
            {
                get { return _player.CurrentPosition; }
                set { _player.CurrentPosition = value; }
            }

            public IWMPMedia currentItem
            {
                get { return _player._currentItem; }
                set { _player.Operate(() => _player.SelectItem(value)); }
            }

            public void play()
            {
                _player.Operate(_player.Play);
            }

            public void pause()
            {
                _player.Operate(_player.Pause);
            }

            public void stop()
            {
                _player.Operate(_player.Stop);
            }

            public void next()
            {
                _player.Operate(() => _player.MoveTo(_player.NextIndex(_player.IndexOfCurrentItem(), _player.GetMode("loop"))));
            }

            public void previous()
            {
                _player.Operate(() => _player.MoveTo(_player.PreviousIndex(_player.IndexOfCurrentItem(), _player.GetMode("loop"))));
            }
        }

        /// <summary>
        /// The player's settings.
        /// </summary>
        private sealed class PlayerSettings : IWMPSettings
        {
            private readonly AxWindowsMediaPlayer _player;

            public PlayerSettings(AxWindowsMediaPlayer player)
            {
                _player = player;
            }

            public bool mute
            {
                get { return _player._mute; }
                set { _player._mute = value; }
            }

            public int volume
            {
                get { return _player._volume; }
                set { _player._volume = value; }
            }

            public double rate
            {
                get { return _player._rate; }
                set { _player.Operate(() => _player.SetRate(value)); }
            }

            public void setMode(string mode, bool on)
            {
                _player.SetMode(mode, on);
            }

            public bool getMode(string mode)
            {
                return _player.GetMode(mode);
            }
        }

        /// <summary>
        /// DVD navigation: this player decodes any DVD.
        /// </summary>
        private sealed class PlayerDvd : IWMPDVD
        {
            private readonly AxWindowsMediaPlayer _player;

            public PlayerDvd(AxWindowsMediaPlayer player)
            {
                _player = player;
            }

            public bool get_isAvailable(string feature)
            {
                return string.Equals(feature, "dvdDecoder", StringComparison.OrdinalIgnoreCase);
            }

            public void topMenu()
            {
                _player.Operate(_player.TopMenu);
            }
        }

        #endregion
    }
}
