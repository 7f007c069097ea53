/*
 * Plays videos from the hard disc inside a 2D pane that switches between a grid for choosing a
 * video and a player view. The player view is the HDVPlay surface with a progress bar along its
 * bottom. A DirectShowController draws clips into the player surface's window handle. Its
 * state-change and clip-finished events set the menu button labels and states, and whether the
 * progress bar takes input. Fast forward and rewind work through a second timer that steps the
 * controller again and again, while _playBack and the doubling _rate record the mode; each path
 * back to normal speed sets _playBack before _rate so the rate labels clear. OnResize and
 * RefreshTheme lay out the same controls from AvailableRegion and choose between the pane's own
 * scroll buttons and the menu's scroller buttons.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.Common;
using Torrimex.Obdatra.Common.UI;
using Torrimex.Obdatra.UI;
using Torrimex.Obdatra.SharedLocalModules;
using Torrimex.Obdatra.EventMediator;
using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Obdatra.EventMediatorInterface;
using Torrimex.Obdatra.EventMediatorPublishableEvents;
using Torrimex.Obdatra.Applications.Entertainment.EntertainmentControls;
using ButtonState = Torrimex.Obdatra.Common.UI.ButtonState;

namespace Torrimex.Obdatra.Applications.Entertainment
{
    /// <summary>
    /// Pane for selecting and playing videos from the hard disc.
    /// </summary>
    public sealed class HardDiscVideoPaneForm : PaneBaseControl2D
    {
        #region private variables
        /// <summary>
        /// Scroll strip along the right edge of the grid. It shows only while the grid is visible
        /// and _buttonsNeeded is true, and its clicks scroll _videoGrid.
        /// </summary>
        NavScrollButtons _scrollButtons = new NavScrollButtons();
        /// <summary>
        /// Busy overlay covering AvailableRegion. It is created hidden, OnResize and RefreshTheme
        /// keep it sized, and _busyLabel fills it.
        /// </summary>
        Panel _busyPanel = new Panel();
        Label _busyLabel = new Label();

        /// <summary>
        /// Player surface whose window handle the controller draws into; it is visible only in the
        /// player view.
        /// </summary>
        HDVPlay hdvPlay1;
        /// <summary>
        /// Progress bar docked at the bottom. It holds the value from GetPosition, which ZoomEvent
        /// treats as a percentage, and dragging it seeks.
        /// </summary>
        TrackProgressionMarker trackProgressionMarker1;
        /// <summary>
        /// Polls the clip position into the progress bar. It starts at 500 ms, and DoPlayVideo
        /// stretches it for long clips.
        /// </summary>
        Timer _trackTimer;
        /// <summary>
        /// Ticks only while fast forward or rewind is active, stepping the clip by an amount that
        /// grows with _rate.
        /// </summary>
        Timer _rewindOrForwardTimer;

        private string _VideoRoot;
        private PlayBack _playBack;
        /// <summary>
        /// True when the next PausePlaybackIfPlaying call should record the player state. That call
        /// clears it and ResumePlaybackIfPaused sets it again, so repeated pauses keep the first
        /// recorded state.
        /// </summary>
        bool _CheckState = true;
        /// <summary>
        /// Player state recorded at pause time, which ResumePlaybackIfPaused restores.
        /// </summary>
        private PlayState _PlayerState;
        private bool _fullScreen;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Backing value for _rate: 1 is normal speed, and each fast forward or rewind press
        /// doubles it, up to 64.
        /// </summary>
        int rate = 1;
        /// <summary>
        /// Setting a new rate rewrites the rate labels on the fast forward and rewind buttons from
        /// the current _playBack, so callers must set _playBack first. Setting the same value does
        /// nothing, labels included.
        /// </summary>
        private int _rate
        {
            get { return rate; }
            set
            {
                if (value != rate)
                {
                    rate = value;
                    MultiButton fastForwardMultiButton = ApplicationMenu.GetButton("btnFForward");
                    MultiButton rewindMultiButton = ApplicationMenu.GetButton("btnRewind");

                    // Only the button for the active direction shows the multiplier. For example,
                    // rate 8 while rewinding shows X8 on rewind and clears fast forward.
                    switch (_playBack)
                    {
                        case PlayBack.Normal:
                            fastForwardMultiButton.AdditionalButtonText = "";
                            rewindMultiButton.AdditionalButtonText = "";
                            break;
                        case PlayBack.Rewind:
                            fastForwardMultiButton.AdditionalButtonText = "";
                            rewindMultiButton.AdditionalButtonText = "X" + rate.ToString();
                            break;
                        case PlayBack.FastForward:
                            fastForwardMultiButton.AdditionalButtonText = "X" + rate.ToString();
                            rewindMultiButton.AdditionalButtonText = "";
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// False when the pane is below 60% of the screen resolution in either dimension. The menu
        /// scroller then takes the place of _scrollButtons.
        /// </summary>
        bool _buttonsNeeded = true;
        #endregion

        #region public variables

        public NavGrid _videoGrid = new NavGrid();

        public string VideoRoot{get{return _VideoRoot;}set{_VideoRoot = value;}}
        public Settings _appSettings;
        /// <summary>
        /// Holds the playback session. InitializeComponent hooks its events, which works because
        /// field initializers run before the constructor body.
        /// </summary>
        public DirectShowController _dsController = new DirectShowController();

        /// <summary>
        /// Set to PlayVideoPanel when playback starts; ActivatePane reads it to reopen the player
        /// menu.
        /// </summary>
        public string CurrentPanelName = string.Empty;
        
        #endregion
        #region constructor
        /// <summary>
        /// Builds the designer controls, then adds the busy overlay, grid and scroll strip to
        /// pnlPane. InitializeComponent must come first because the controller is given hdvPlay1's
        /// handle further down.
        /// </summary>
        public HardDiscVideoPaneForm(Settings applicationSettings)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            this.ShowTitle = true;
            this.PageTitle = LT.Get("VJBTitleSelect");

            _busyLabel.Font = new Font("NewsGoth BT", 24F, FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            _busyLabel.ForeColor = Color.White;
            _busyLabel.Name = "label1";
            _busyLabel.Text = LT.Get("WORKING...");
            _busyLabel.TextAlign = ContentAlignment.MiddleCenter;
            _busyPanel.Controls.Add(_busyLabel);
            _busyPanel.Visible = false;
            _busyPanel.BackColor = Color.FromArgb(0, 150, 195);
            _busyPanel.ForeColor = Color.White;
            pnlPane.Controls.Add(_busyPanel);


            _videoGrid.Visible = true;
            pnlPane.Controls.Add(_videoGrid);
            

            _scrollButtons.Visible = true;
            _scrollButtons.ButtonClicked += new NavScrollButtonClickedDelegate(_scrollButtons_ButtonClicked);
            pnlPane.Controls.Add(_scrollButtons);
            

            _appSettings = applicationSettings;

            // The track timer runs from construction, so the position is polled even before a clip
            // plays.
            _trackTimer = new Timer();
            _trackTimer.Interval = 500;
            _trackTimer.Tick += new EventHandler(_trackTimer_Tick);
            _trackTimer.Enabled = true;

            _rewindOrForwardTimer = new Timer();
            _rewindOrForwardTimer.Interval = 500;
            // Left disabled; DoFastForward and DoRewind turn it on.
            _rewindOrForwardTimer.Tick += new EventHandler(_rewindOrForwardTimer_Tick);

            // Video is drawn into the player surface's window, which exists only after
            // InitializeComponent.
            _dsController.FormHandle = hdvPlay1.Handle;
            _dsController.ChangeVideoWindowSize += new ChangeVideoWindowSizeDelegate(_dsController_ChangeVideoWindowSize);

            _dsController.Volume = Torrimex.Obdatra.SetupProperties.GlobalProperties.Instance.EntertainmentVideoVolume;

            // Registers the pane with the event mediator, which routes
            // EntertainmentVideoVolumeChangedEventArgs to OnVolumeChanged through that method's
            // attribute.
            EventMediatorFacade.Subscribe(this, true);
        }

        /// <summary>
        /// Explicit accessors over the private delegate field; OnVideoScreenClicked raises the
        /// event.
        /// </summary>
        public event VideoScreenClickedDelegate VideoScreenClicked
        {
            add { _VideoScreenClickedEvents += value; }
            remove { _VideoScreenClickedEvents -= value; }
        }

        /// <summary>
        /// Called from OnMouseDown while the player surface is visible.
        /// </summary>
        public void OnVideoScreenClicked()
        {
            if (_VideoScreenClickedEvents != null)
                _VideoScreenClickedEvents(this, EventArgs.Empty);
        }

        private VideoScreenClickedDelegate _VideoScreenClickedEvents;
        #endregion

        #region public properties
        protected override UIMode PaneMode
        {
            get
            {
                return UIMode.Mode_2D;
            }
        }

        /// <summary>
        /// _fullScreen only mirrors the last call made here or in ReturnFromFullScreen, and
        /// IsFullScreen reports it.
        /// </summary>
        public void DoFullScreen()
        {
            _dsController.RunFullScreen();
            _fullScreen = true;
        }

        public override bool IsFullScreen()
        {
            return _fullScreen;
        }

        public override void ReturnFromFullScreen()
        {
            _dsController.CancelFullScreen();
            _fullScreen = false;
        }
        #endregion

        #region public methods

        /// <summary>
        /// Sets the clip, then plays it at once, or asks a Yes/No question when bitrate exceeds
        /// AppSettingsHelper.MaxVideoBitRate and leaves playback to OnReturnFromBitrateWarning.
        /// ClipFile is set before the question so the callback plays the same file.
        /// </summary>
        public void DoPlayVideo(string path, int bitrate)
        {
            _dsController.ClipFile = path;

            if (bitrate > AppSettingsHelper.MaxVideoBitRate)
            {
                this.ShowMessage(LT.Get("_HighDefinitionVideoMsg"), LT.Get("Warning"), LT.Get("Yes"), LT.Get("No"), new NavMessageResponseDelegate(OnReturnFromBitrateWarning));
            }
            else
            {
                // Switches the menu to the player buttons and records this for ActivatePane.
                ApplicationMenu.SetCurrentPanel("PlayVideoPanel");
                CurrentPanelName = "PlayVideoPanel";

                _videoGrid.Visible = false;
                _scrollButtons.Visible = false;

                hdvPlay1.Visible = true;
                trackProgressionMarker1.Visible = true;

                this.ShowTitle = false;

                // The player fills the region the pane leaves free (inside its border and beside
                // its menu), as OnResize sizes it. The progress bar height is taken off the bottom.
                hdvPlay1.SetWindowSize(this.AvailableRegion.Width, this.AvailableRegion.Height - trackProgressionMarker1.Height);
                // The controller's video window gets the same size as the surface; OnResize sets
                // its position.
                _dsController.SetWindowSize(this.AvailableRegion.Width, this.AvailableRegion.Height - trackProgressionMarker1.Height);
                _dsController.DoPlayClip(this.Handle);

                trackProgressionMarker1.Value = 0;
                // Stretches the track timer with clip length: duration is divided by 500,
                // truncated, then multiplied by 1000. For 1500 that gives 3 and an interval of
                // 3000 ms. For 400 it gives 0, so the current interval stays. A GetDuration result
                // of -1 skips the step.
                int duration = _dsController.GetDuration();
                if (duration > -1)
                {
                    duration = (int)(duration / 500f);
                    duration = duration * 1000;
                    if (duration > 500)
                    {
                        _trackTimer.Enabled = false;
                        _trackTimer.Interval = duration;
                        _trackTimer.Enabled = true;
                    }
                }

                // Sends a left-button message to the pane at its origin, the same call
                // ResumePlaybackIfPaused makes to restore the frames.
                WindowMessage.SendLButton(this, 0, 0);

                
            }
            // Lets pending paint and layout messages run before returning, on both branches.
            Application.DoEvents();
        }

        /// <summary>
        /// Runs the same player setup as the direct branch of DoPlayVideo, but only on Yes. On No
        /// the grid stays in view and nothing plays.
        /// </summary>
        private void OnReturnFromBitrateWarning(object sender, NavMessageResponseEventArgs e)
        {
            if (e.Confirmed)
            {
                ApplicationMenu.SetCurrentPanel("PlayVideoPanel");
                CurrentPanelName = "PlayVideoPanel";

                _videoGrid.Visible = false;
                _scrollButtons.Visible = false;

                hdvPlay1.Visible = true;
                trackProgressionMarker1.Visible = true;

                this.ShowTitle = false;

                hdvPlay1.SetWindowSize(this.AvailableRegion.Width, this.AvailableRegion.Height - trackProgressionMarker1.Height);
                _dsController.SetWindowSize(this.AvailableRegion.Width, this.AvailableRegion.Height - trackProgressionMarker1.Height);
                _dsController.DoPlayClip(this.Handle);

                trackProgressionMarker1.Value = 0;
                int duration = _dsController.GetDuration();
                if (duration > -1)
                {
                    duration = (int)(duration / 500f);
                    duration = duration * 1000;
                    if (duration > 500)
                    {
                        _trackTimer.Enabled = false;
                        _trackTimer.Interval = duration;
                        _trackTimer.Enabled = true;
                    }
                }

                WindowMessage.SendLButton(this, 0, 0);
                
            }
        }
        /// <summary>
        /// stop the clip
        /// </summary>
        public void DoStopVideo()
        {
            // Leaves fast forward or rewind first. The step timer stops, _playBack returns to
            // Normal before _rate resets so the rate labels clear, and a zero-step FastForward
            // goes to the controller.
            if (_playBack != PlayBack.Normal)
            {
                MultiButton play = ApplicationMenu.GetButton("btnPlay");
                _rewindOrForwardTimer.Enabled = false;
                _playBack = PlayBack.Normal;

                _rate = 1;
                // looks like we were playing so need to set the button to say
                // pause - 'coz it will be when we start playing again for real
                play.Text = LT.Get("Pause");
                _dsController.FastForward(0);
            }

            // Stop is sent in both cases, after any fast forward or rewind has been cancelled.
            _dsController.StopClip();
        }
        /// <summary>
        /// play or pause the clip
        /// </summary>
        public void DoPlayOrPause()
        {
            // This is the state to put the player into
            if (_playBack == PlayBack.Normal)
            {
                // The position is stored before the play/pause toggle.
                _dsController.StorePosition();
                _dsController.PlayOrPauseClip();
            }
            else // we need to set the fast forward or rewind back to normal
            {
                // Pressing play during fast forward or rewind only returns to normal speed; the
                // play/pause toggle is not called in this case.
                MultiButton play = ApplicationMenu.GetButton("btnPlay");
                _rewindOrForwardTimer.Enabled = false;
                _playBack = PlayBack.Normal;

                _rate = 1;
                // looks like we were playing so need to set the button to say
                // pause - 'coz it will be when we start playing again for real
                play.Text = LT.Get("Pause");
                _dsController.FastForward(0);
            }
            Application.DoEvents();
        }

        /// <summary>
        /// do repeat playback
        /// </summary>
        /// <param name="repeat"></param>
        public void DoRepeat(bool repeat)
        {
            _dsController.Repeat = repeat;
        }
        /// <summary>
        /// fast forward the clip
        /// </summary>
        public void DoFastForward()
        {
            // Each press doubles the rate: 2, 4, 8, 16, 32, 64. The press after 64 (128 > 64), or
            // a press while rewinding, drops back to normal speed instead.
            MultiButton play = ApplicationMenu.GetButton("btnPlay");

            if (_rate * 2 > 64 || _playBack == PlayBack.Rewind)
            {
                _rewindOrForwardTimer.Enabled = false;
                _playBack = PlayBack.Normal;

                _rate = 1;
                _dsController.FastForward(0);
                play.Text = LT.Get("Pause");
            }
            else
            {
                // _playBack is set before the doubling so the rate label appears on the fast
                // forward button; the play button reads Play while stepping.
                _playBack = PlayBack.FastForward;
                _rate = _rate * 2;
                _rewindOrForwardTimer.Enabled = true;
                play.Text = LT.Get("Play");
            }
        }

        /// <summary>
        /// rewind the clip
        /// </summary>
        public void DoRewind()
        {
            // Mirrors DoFastForward. A press while fast forwarding, or after rate 64, returns to
            // normal speed, with Rewind(0) sent instead of FastForward(0).
            MultiButton play = ApplicationMenu.GetButton("btnPlay");

            if (_rate * 2 > 64 || _playBack == PlayBack.FastForward)
            {
                _rewindOrForwardTimer.Enabled = false;
                _playBack = PlayBack.Normal;
                _rate = 1;
                _dsController.Rewind(0);
                play.Text = LT.Get("Pause");
            }
            else
            {
                _playBack = PlayBack.Rewind;
                _rate = _rate * 2;
                _rewindOrForwardTimer.Enabled = true;
                play.Text = LT.Get("Play");
            }
        }

        /// <summary>
        /// select videos
        /// </summary>
        public void DoSelectVideos()
        {
            // Playback is paused, with its position stored, before the grid replaces the player.
            _dsController.StorePosition();
            _dsController.PauseClip();

            hdvPlay1.Visible = false;
            trackProgressionMarker1.Visible = false;


            _videoGrid.Visible = true;

            // The scroll strip comes back only when the pane is large enough; otherwise the menu
            // scroller is in use.
            if (_buttonsNeeded)
            {
                _scrollButtons.Visible = true;
            }

            this.ShowTitle = true;
            this.PageTitle = LT.Get("VJBTitleSelect");
            Application.DoEvents();
        }
        /// <summary>
        /// show the screen
        /// </summary>
        public void DoReturn()
        {
            // Reverse of DoSelectVideos: restarts the clip through the controller, swaps the grid
            // out for the player and hides the title.
            _dsController.RestartClip();

            hdvPlay1.Visible = true;
            trackProgressionMarker1.Visible = true;


            _videoGrid.Visible = false;
            _scrollButtons.Visible = false;

            this.ShowTitle = false;
            Application.DoEvents();
        }
        /// <summary>
        /// Marks the pane unavailable and sets two busy notices through base-class properties;
        /// DoEndWait makes it available again.
        /// </summary>
        public void DoWait()
        {
            this.Available = false;
            this.Notices = new string[] { "System Busy", "Please Wait" };
            Application.DoEvents();
        }
        public void DoEndWait()
        {
            this.Available = true;
            Application.DoEvents();
        }
        #endregion

        #region private methods

        /// <summary>
        /// Creates the player surface and progress bar and adds them to pnlPane. The child indexes
        /// put the bar in front, then the player, then the menus, and both new controls start
        /// hidden. It also hooks the controller's state-change and clip-finished events and the
        /// bar's seek handler.
        /// </summary>
        private void InitializeComponent()
        {
            this.hdvPlay1 = new HDVPlay();
            this.trackProgressionMarker1 = new TrackProgressionMarker();
            this.pnlPane.SuspendLayout();
            this.SuspendLayout();

            this.pnlPane.Controls.Add(this.trackProgressionMarker1);
            this.pnlPane.Controls.Add(this.hdvPlay1);
            this.pnlPane.Name = "pnlPane";
            this.pnlPane.Size = new System.Drawing.Size(592, 624);
            this.pnlPane.Controls.SetChildIndex(this.pnlMenus, 0);
            this.pnlPane.Controls.SetChildIndex(this.hdvPlay1, 0);
            this.pnlPane.Controls.SetChildIndex(this.trackProgressionMarker1, 0);
            this.pnlMenus.Name = "pnlMenus";

            // 
            // hdvPlay1
            // 
            this.hdvPlay1.Location = new System.Drawing.Point(4, 4);
            this.hdvPlay1.Name = "hdvPlay1";
            this.hdvPlay1.Size = new System.Drawing.Size(584, 616);
            this.hdvPlay1.TabIndex = 11;
            this.hdvPlay1.Visible = false;
            _dsController.PlayerStateChanged +=new PlayerStateChangedDelegate(_dsController_PlayerStateChanged);
            _dsController.MediaFileFinished +=new MediaFileFinishedDelegate(_dsController_MediaFileFinished);
            // 
            // trackProgressionMarker1
            // 
            this.trackProgressionMarker1.BackColor = System.Drawing.Color.Black;
            this.trackProgressionMarker1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.trackProgressionMarker1.DockPadding.Bottom = 2;
            this.trackProgressionMarker1.DockPadding.Left = 2;
            this.trackProgressionMarker1.DockPadding.Right = 2;
            this.trackProgressionMarker1.DockPadding.Top = 2;
            this.trackProgressionMarker1.Location = new System.Drawing.Point(4, 580);
            this.trackProgressionMarker1.Name = "trackProgressionMarker1";
            this.trackProgressionMarker1.Size = new System.Drawing.Size(584, 40);
            this.trackProgressionMarker1.TabIndex = 12;
            this.trackProgressionMarker1.Value = 0;
            this.trackProgressionMarker1.Visible = false;
            this.trackProgressionMarker1.TrackProgressMarkerValueChanged += new TrackProgressMarkerValueChangedEventHandler(trackProgressionMarker1_TrackProgressMarkerValueChanged);
            // 
            // HardDiscVideoPaneForm
            // 
            this.Name = "HardDiscVideoPaneForm";
            _HelpProvider.SetShowHelp(this, false);
            this.Text = "HardDiscVideoPaneForm";

            this.pnlPane.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Writes only while the bar is enabled, and _dsController_PlayerStateChanged disables it
        /// on pause, so ticks then leave it still.
        /// </summary>
        private void SetTrackProgressionMarker(int position)
        {
            if (trackProgressionMarker1.Enabled)
            {
                trackProgressionMarker1.Value = position;
            }
        }

        /// <summary>
        /// Minus and plus keys move the position by 4 percentage points, clamped to 0..100: at 98,
        /// plus gives 100; at 2, minus gives 0. Any other key seeks again to the current position,
        /// and the key is always reported as handled.
        /// </summary>
        public override bool ZoomEvent(System.Windows.Forms.Keys keyCode)
        {
            int position = _dsController.GetPosition();
            switch (keyCode)
            {
                case Keys.Subtract:
                    position = Math.Max(0, position - 4);
                    break;
                case Keys.Add:
                    position = Math.Min(100, position + 4);
                    break;
            }
            _dsController.SetPositionFromPercentage(position);
            return true;
        }
        #endregion

        #region event overrides
        /// <summary>
        /// Returns early until a theme is set, since the size limit and the strip width come from
        /// the theme.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (_currentTheme == null)
                return;

            Size resolution = _currentTheme.CurrentScreenResolution;

            //Action of resizing( zoom in or zoom out)
            //0.6 is equal to 345/575, one is the height of zoomin page, the other is normal page
            if (this.Width < resolution.Width * .6F || this.Height < resolution.Height * 0.6F)
            {
                // At an 800x600 resolution the limits are 480 by 360, so a pane 400 wide drops the
                // strip even when it is tall enough.
                _buttonsNeeded = false;
            }
            else
            {
                _buttonsNeeded = true;
            }

            // The player area is AvailableRegion minus the progress bar height, placed at the
            // region's top-left corner.
            if (hdvPlay1 != null && trackProgressionMarker1 != null && _videoGrid != null)
            {
                NavScroller scroller = null;

                this.hdvPlay1.SetWindowSize(this.AvailableRegion.Width, this.AvailableRegion.Height - this.trackProgressionMarker1.Height);
                _dsController.Location = new Point(this.AvailableRegion.Left, this.AvailableRegion.Top);
                _dsController.SetWindowSize(this.AvailableRegion.Width, this.AvailableRegion.Height - this.trackProgressionMarker1.Height);

                _videoGrid.Initialise(1, 50);
                _videoGrid.Location = new Point(this.AvailableRegion.Left, this.AvailableRegion.Top);
                _videoGrid.Height = this.AvailableRegion.Height;

                // Only the WM5Disc product with a menu uses the menu's NavScroller. Otherwise
                // scroller stays null and the menu's scroll button is left as it is.
                bool doScroller = AppSettingsHelper.Product == ProductCode.WM5Disc && ApplicationMenu != null;

                if (doScroller)
                {
                    scroller = (NavScroller)ApplicationMenu.GetControl("NavScrollBar", "NavScroller");
                }

                // The strip is a column Dimension_Splitter wide at the region's right edge, and
                // the grid takes the rest of the width. The menu scroller hides its own buttons so
                // only one set shows.
                if (_buttonsNeeded)
                {
                    if (_videoGrid.Visible)
                        _scrollButtons.Visible = true;
                    else
                        _scrollButtons.Visible = false;

                    this._scrollButtons.Location = new Point(this.AvailableRegion.Right - _currentTheme.GetDimension(ThemeDimension.Dimension_Splitter), this.AvailableRegion.Top);
                    this._scrollButtons.Size = new Size(_currentTheme.GetDimension(ThemeDimension.Dimension_Splitter), this.AvailableRegion.Height);

                    _videoGrid.Width = this.AvailableRegion.Width - _currentTheme.GetDimension(ThemeDimension.Dimension_Splitter);

                    if (scroller != null)
                    {
                        scroller.ShowButtons = false;
                    }
                }
                else
                {
                    // Without the strip the grid spans the full width and the menu scroller shows
                    // its buttons. The strip is still placed so it is ready if the pane grows.
                    _scrollButtons.Visible = false;
                    this._scrollButtons.Location = new Point(this.AvailableRegion.Right - _currentTheme.GetDimension(ThemeDimension.Dimension_Splitter), this.AvailableRegion.Top);
                    this._scrollButtons.Size = new Size(_currentTheme.GetDimension(ThemeDimension.Dimension_Splitter), this.AvailableRegion.Height);

                    _videoGrid.Width = this.AvailableRegion.Width;

                    if (scroller != null)
                    {
                        scroller.ShowButtons = true;
                    }
                }

                if (doScroller)
                {
                    // The menu's scroll button is enabled only when GridIsScrollable reports true.
                    bool isScrollable = _videoGrid.GridIsScrollable();
                    this.ApplicationMenu.GetButton("MainPanel", "btnScroll").State = isScrollable ? ButtonState.Normal : ButtonState.Disabled;
                }
            }

            // The busy overlay and its label fill AvailableRegion.
            if (_busyPanel != null)
            {
                this._busyPanel.Location = new Point(this.AvailableRegion.Left, this.AvailableRegion.Top);
                this._busyPanel.Size = new Size(this.AvailableRegion.Width, this.AvailableRegion.Height);
                this._busyLabel.Location = new Point(0, 0);
                this._busyLabel.Size = new Size(_busyPanel.Width, _busyPanel.Height);
            }
        }

        /// <summary>
        /// A click on the pane while the player is shown is reported as VideoScreenClicked.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (hdvPlay1 != null && hdvPlay1.Visible == true)
            {
                OnVideoScreenClicked();
            }
        }
        /// <summary>
        /// Records the player state once per pause/resume cycle. It then pauses through the
        /// controller if the player is showing, or releases the controller's resources if the grid
        /// is showing.
        /// </summary>
        public override void PausePlaybackIfPlaying()
        {
            if (_CheckState)
            {
                _CheckState = false;
                _PlayerState = _dsController.playState;
            }

            if (hdvPlay1 != null)
            {
                if (hdvPlay1.Visible)
                {
                    _dsController.TestPause();
                }
                else
                {
                    _dsController.DisposeResource();
                }
            }
        }
        /// <summary>
        /// Restores the state recorded by PausePlaybackIfPlaying: Running resumes, Paused resumes
        /// then pauses, and Stopped resumes then stops. Any other state skips the controller, and
        /// the recording flag is set again in every case.
        /// </summary>
        public override void ResumePlaybackIfPaused()
        {
            switch (_PlayerState)
            {
                case PlayState.Running:
                    _dsController.TestResume(this.Handle);
                    break;
                case PlayState.Paused:
                    _dsController.TestResume(this.Handle);
                    _dsController.PauseClip();
                    break;
                case PlayState.Stopped:
                    _dsController.TestResume(this.Handle);
                    _dsController.StopClip();
                    break;
            }
            _CheckState = true;
            
            //restore the frames
            WindowMessage.SendLButton(this, 0, 0);
        }

        /// <summary>
        /// Controller resources are released on both the Dispose and finalizer paths. The timers
        /// and components are disposed only when disposing, since they are managed objects.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_dsController != null)
            {
                _dsController.DisposeResource();
            }
            if (disposing)
            {
                // The timers stop ticking with the pane.
                _trackTimer.Dispose();
                _rewindOrForwardTimer.Dispose();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Passes the theme to the grid and the strip, then repeats the OnResize layout. Here the
        /// 60% limits are truncated to whole pixels before comparing, e.g. 1001 * 0.6 = 600.6
        /// becomes 600.
        /// </summary>
        protected override void RefreshTheme()
        {
            base.RefreshTheme();
            _scrollButtons.CurrentTheme = _currentTheme;
            _videoGrid.CurrentTheme = _currentTheme;

            Size resolution = _currentTheme.CurrentScreenResolution;

            //Action of resizing( zoom in or zoom out)
            //0.6 is equal to 345/575, one is the height of zoomin page, the other is normal page
            if (this.Width < (int)(resolution.Width * .6F) || this.Height < (int)(resolution.Height * 0.6F))
            {
                _buttonsNeeded = false;
            }
            else
            {
                _buttonsNeeded = true;
            }

            if (hdvPlay1 != null && trackProgressionMarker1 != null && _videoGrid != null)
            {
                NavScroller scroller = null;

                this.hdvPlay1.SetWindowSize(this.AvailableRegion.Width, this.AvailableRegion.Height - this.trackProgressionMarker1.Height);
                _dsController.Location = new Point(this.AvailableRegion.Left, this.AvailableRegion.Top);
                _dsController.SetWindowSize(this.AvailableRegion.Width, this.AvailableRegion.Height - this.trackProgressionMarker1.Height);

                _videoGrid.Initialise(1, 50);
                _videoGrid.Location = new Point(this.AvailableRegion.Left, this.AvailableRegion.Top);
                _videoGrid.Height = this.AvailableRegion.Height;

                bool doScroller = AppSettingsHelper.Product == ProductCode.WM5Disc && ApplicationMenu != null;

                if (doScroller)
                {
                    scroller = (NavScroller)ApplicationMenu.GetControl("NavScrollBar", "NavScroller");
                }

                if (_buttonsNeeded)
                {
                    if (_videoGrid.Visible)
                        _scrollButtons.Visible = true;
                    else
                        _scrollButtons.Visible = false;

                    this._scrollButtons.Location = new Point(this.AvailableRegion.Right - _currentTheme.GetDimension(ThemeDimension.Dimension_Splitter), this.AvailableRegion.Top);
                    this._scrollButtons.Size = new Size(_currentTheme.GetDimension(ThemeDimension.Dimension_Splitter), this.AvailableRegion.Height);

                    _videoGrid.Width = this.AvailableRegion.Width - _currentTheme.GetDimension(ThemeDimension.Dimension_Splitter);

                    if (scroller != null)
                    {
                        scroller.ShowButtons = false;
                    }
                }
                else
                {
                    _scrollButtons.Visible = false;
                    this._scrollButtons.Location = new Point(this.AvailableRegion.Right - _currentTheme.GetDimension(ThemeDimension.Dimension_Splitter), this.AvailableRegion.Top);
                    this._scrollButtons.Size = new Size(_currentTheme.GetDimension(ThemeDimension.Dimension_Splitter), this.AvailableRegion.Height);

                    _videoGrid.Width = this.AvailableRegion.Width;

                    if (scroller != null)
                    {
                        scroller.ShowButtons = true;
                    }
                }

                // Same scroll-button rule as OnResize, written as an if/else.
                if (doScroller)
                {
                    if (_videoGrid.GridIsScrollable())
                    {
                        this.ApplicationMenu.GetButton("MainPanel", "btnScroll").State = ButtonState.Normal;
                    }
                    else
                    {
                        this.ApplicationMenu.GetButton("MainPanel", "btnScroll").State = ButtonState.Disabled;
                    }
                }
            }

            if (_busyPanel != null)
            {
                this._busyPanel.Location = new Point(this.AvailableRegion.Left, this.AvailableRegion.Top);
                this._busyPanel.Size = new Size(this.AvailableRegion.Width, this.AvailableRegion.Height);
                this._busyLabel.Location = new Point(0, 0);
                this._busyLabel.Size = new Size(_busyPanel.Width, _busyPanel.Height);
            }
        }

        public override void SetMute(bool muteOn)
        {
            _dsController.SetMute(muteOn);
        }

        /// <summary>
        /// Restores the menu panel when the pane is activated again. It shows the player menu if a
        /// video was started here, or the main panel if the menu was left on EditLibraryPanel.
        /// </summary>
        public override void ActivatePane()
        {
            base.ActivatePane();

            if (ApplicationMenu != null)
            {
                if (CurrentPanelName == "PlayVideoPanel")//user had been play video
                {
                    ApplicationMenu.SetCurrentPanel("PlayVideoPanel");
                }
                else if (ApplicationMenu.CurrentPanelName == "EditLibraryPanel")//user record the video.
                {
                    ApplicationMenu.SetCurrentPanel("MainPanel");// return to main menu
                }
            }
        }

        #endregion
        #region events
        /// <summary>
        /// Dragging the bar seeks to its new value as a percentage.
        /// </summary>
        private void trackProgressionMarker1_TrackProgressMarkerValueChanged(object sender, TrackProgressMarkerValueChangedEventArgs e)
        {
            _dsController.SetPositionFromPercentage(e.NewValue);
        }

        /// <summary>
        /// Steps the clip every 500 ms by half the rate: rate 2 gives 1, rate 16 gives 8 and rate
        /// 64 gives 32. Each rate reached here is even, so Convert.ToInt32 never has to round.
        /// </summary>
        private void _rewindOrForwardTimer_Tick(object sender, EventArgs e)
        {
            double offset = 0.5 * _rate;
            if (_playBack == PlayBack.FastForward)
                _dsController.FastForward(Convert.ToInt32(offset));
            else if (_playBack == PlayBack.Rewind)
                _dsController.Rewind(Convert.ToInt32(offset));
        }

        /// <summary>
        /// When the clip ends during fast forward or rewind, stepping stops and normal speed
        /// returns. _playBack is set first so the rate labels clear.
        /// </summary>
        private void _dsController_MediaFileFinished(object sender, EventArgs e)
        {
            if (_playBack == PlayBack.FastForward || _playBack == PlayBack.Rewind)
            {
                _rewindOrForwardTimer.Enabled = false;
                _playBack = PlayBack.Normal;

                _rate = 1;
            }
        }

        /// <summary>
        /// Keeps the player menu in step with the controller. Running shows Pause and enables the
        /// controls and the bar. Paused during normal playback shows Play and disables the bar.
        /// Stopped shows Play and disables stop, fast forward, rewind and full screen. A pause
        /// during fast forward or rewind matches none of these branches, so the Play label set
        /// there stays.
        /// </summary>
        private void _dsController_PlayerStateChanged(object sender, PlayState ps)
        {
            //Get the relevant buttons
            MultiButton multiButton = ApplicationMenu.GetButton("PlayVideoPanel", "btnPlay");
            MultiButton stopButton = ApplicationMenu.GetButton("PlayVideoPanel", "btnStop");
            MultiButton fastForwardMultiButton = ApplicationMenu.GetButton("PlayVideoPanel", "btnFForward");
            MultiButton rewindMultiButton = ApplicationMenu.GetButton("PlayVideoPanel", "btnRewind");
            MultiButton fullScreenMultiButton = ApplicationMenu.GetButton("PlayVideoPanel", "btnFullScreen");

            if (ps == PlayState.Running)
            {
                multiButton.Text = LT.Get("Pause");

                stopButton.State = ButtonState.Normal;
                fastForwardMultiButton.State = ButtonState.Normal;
                rewindMultiButton.State = ButtonState.Normal;
                fullScreenMultiButton.State = ButtonState.Normal;

                trackProgressionMarker1.Enabled = true;
                
            }
            else if (ps == PlayState.Paused && _playBack == PlayBack.Normal)
            {
                multiButton.Text = LT.Get("Play");

                stopButton.State = ButtonState.Normal;
                fastForwardMultiButton.State = ButtonState.Normal;
                rewindMultiButton.State = ButtonState.Normal;
                fullScreenMultiButton.State = ButtonState.Normal;

                trackProgressionMarker1.Enabled = false;
            }
            else if (ps == PlayState.Stopped)
            {

                multiButton.Text = LT.Get("Play");

                stopButton.State = ButtonState.Disabled;
                fastForwardMultiButton.State = ButtonState.Disabled;
                rewindMultiButton.State = ButtonState.Disabled;
                fullScreenMultiButton.State = ButtonState.Disabled;

            }
        }

        /// <summary>
        /// The player surface follows the position and size the controller reports for its video
        /// window.
        /// </summary>
        private void _dsController_ChangeVideoWindowSize(object sender, VideoWindowChangedEventArgs e)
        {
            hdvPlay1.Location = e.Location;
            hdvPlay1.Height = e.Height;
            hdvPlay1.Width = e.Width;
        }

        /// <summary>
        /// Each tick copies the controller position into the bar unless the bar is disabled.
        /// </summary>
        private void _trackTimer_Tick(object sender, EventArgs e)
        {
            SetTrackProgressionMarker(_dsController.GetPosition());
        }

        /// <summary>
        /// Scrolls the grid only while it is visible, then passes the new top row to the menu
        /// scroller as a one-based value: top row index 0 shows 1. While the grid is hidden, row
        /// stays -1 and the scroller is left alone.
        /// </summary>
        private void _scrollButtons_ButtonClicked(object sender, NavScrollButtonClickedEventArgs e)
        {
            int row = -1;

            NavScroller scroller = (NavScroller)ApplicationMenu.GetControl("NavScrollBar", "NavScroller");

            if (_videoGrid.Visible)
            {
                switch (e.Button)
                {
                    case NavScrollButton.Top:
                        _videoGrid.ScrollToTop();
                        break;
                    case NavScrollButton.PageUp:
                        _videoGrid.ScrollPage(ScrollDirection.Up);
                        break;
                    case NavScrollButton.Up:
                        _videoGrid.Scroll(ScrollDirection.Up, 1);
                        break;
                    case NavScrollButton.Down:
                        _videoGrid.Scroll(ScrollDirection.Down, 1);
                        break;
                    case NavScrollButton.PageDown:
                        _videoGrid.ScrollPage(ScrollDirection.Down);
                        break;
                    case NavScrollButton.Bottom:
                        _videoGrid.ScrollToBottom();
                        break;
                }

                row = _videoGrid.CurrentTopRowIndex + 1;

            }

            if (row != -1)
            {
                scroller.Value = row;
            }
        }

        /// <summary>
        /// The event mediator calls this when the entertainment video volume changes, through the
        /// subscription made in the constructor.
        /// </summary>
        [EventHandlerAttribute(typeof(Torrimex.Obdatra.EventMediatorPublishableEvents.EntertainmentVideoVolumeChangedEventArgs))]
        void OnVolumeChanged(int newVolume)
        {
            if (_dsController != null)
            {
                _dsController.Volume = newVolume;
            }
        }

        protected override MenuIndicatorMode UseMenuIndicator()
        {
            return MenuIndicatorMode.ActionMenu;
        }

        #endregion
    }
}
