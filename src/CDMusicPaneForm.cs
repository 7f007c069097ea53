/*
 * Plays audio CDs and DVDs from an optical drive in an embedded Windows Media Player control, and
 * rips selected CD tracks to MP3 files under a music library folder. Disc insert and removal
 * notices from a drive monitor rebuild or tear down the player. The player's play-state and
 * current-item events, and the controller's disc-change event, all funnel into UpdatePane, which
 * refreshes the shared PaneData tables, the cached player state and the menu buttons. User actions
 * become command objects routed through IssueCommand to a MediaPlayerController that wraps the
 * player control, while ripping progress returns from a CDRipper and is re-raised as pane events.
 * Settings changes for bitrate, CD volume and library location arrive through an event mediator
 * subscription made in the constructor.
 */
namespace Torrimex.Obdatra.Applications.Entertainment
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.ComponentModel;
    using System.Data;
    using System.Windows.Forms;
    using System.Timers;

    using Torrimex.Obdatra.Applications.Entertainment.CDRipper;
    using Torrimex.Obdatra.Applications.Entertainment.Command;
    using Torrimex.Obdatra.Applications.Entertainment.Common;
    using Torrimex.Obdatra.Applications.Entertainment.MediaPlayer;
    using Torrimex.Obdatra.Applications.Entertainment.MenuItem;
    using Torrimex.Obdatra.Applications.Entertainment.NowPlayingWindow;
    using Torrimex.Obdatra.Applications.Entertainment.PlayList;
    using Torrimex.Obdatra.Applications.Entertainment.EntertainmentControls;
    using Torrimex.Obdatra.Common.UI;
    using ButtonState = Torrimex.Obdatra.Common.UI.ButtonState;
    using EventMediatorPublishableEvents = Torrimex.Obdatra.EventMediatorPublishableEvents;
    using Torrimex.Obdatra.EventMediatorInterface;

    public sealed class CDMusicPaneForm : Torrimex.Obdatra.Applications.Common.PaneBaseControl2D
    {
        /// <summary>
        /// Starting text of _userErrorMessage; HandlesEntertainmentUserErrorMessageSent replaces it
        /// with whatever message the controller reports.
        /// </summary>
        private const string defaultErrorMessage = "Unspecified Error Occurred.";
        private const int maxErrorDisplayCount = 6;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The embedded player control. It is null when no optical drive was found at construction,
        /// after OpticalRemoved tears it down, and after Dispose, so most members test it before
        /// use.
        /// </summary>
        private AxWMPLib.AxWindowsMediaPlayer WinMediaPlayerMain;
        private Torrimex.Obdatra.Common.UI.MultiButton btnMainPlay;
        private Torrimex.Obdatra.Common.UI.MultiButton btnTransportPlay;
        private Torrimex.Obdatra.Common.UI.MultiButton btnMainStop;
        private Torrimex.Obdatra.Common.UI.MultiButton btnTransportStop;
        /// <summary>
        /// Paths given to the constructor; they are handed to every MediaPlayerController the pane
        /// builds and are not changed here.
        /// </summary>
        private string[] mediaPaths;
        private Torrimex.Obdatra.Common.UI.NavScrollButtons _scrollButtons = new Torrimex.Obdatra.Common.UI.NavScrollButtons();
        public Settings _appSettings;
        /// <summary>
        /// Mirrors the flag last passed to DoShuffle; _CDGrid_SelectedIndexChanged uses it to
        /// switch shuffle off around a track jump and back on afterwards.
        /// </summary>
        private bool _shuffleOn;
        /// <summary>
        /// Starts true. OnLoad clears it when a CD is already in the drive, so that
        /// winMediaPlayerMain_PlayStateChange stops the first playback the player starts on its
        /// own.
        /// </summary>
        private bool _autoPlay = true;
        /// <summary>
        /// Zero-based grid row of the playing track, or -1 when none. It is set from the one-based
        /// CurrentTrackNumber in winMediaPlayerMain_CurrentItemChange and put back to -1 when the
        /// disc is removed.
        /// </summary>
        private int _currentTrack = -1;
        /// <summary>
        /// Playback track list. Each row is keyed by the track number as text and holds number,
        /// name and length cells, matching the three columns set up in OnResize.
        /// </summary>
        public  Torrimex.Obdatra.Common.UI.NavGrid _CDGrid =  new Torrimex.Obdatra.Common.UI.NavGrid();
        private Torrimex.Obdatra.Applications.Entertainment.EntertainmentControls.TrackProgressionMarker trackProgressionMarker1;
        private System.Windows.Forms.Label labelInsertCD;
        private string _userErrorMessage = defaultErrorMessage;
        /// <summary>
        /// Root folder that ripped tracks are written under as artist\album\track.mp3. It is read
        /// from the global properties in the constructor and replaced by OnMediaLibraryChanged.
        /// </summary>
        private string _MusicLibraryLocation = string.Empty;

        private Torrimex.Obdatra.Applications.Entertainment.CDRipper.CDRipper _ripper;
        private Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData _paneData;
        /// <summary>
        /// Cached copy of the PlayState stored in PaneData's player-state row.
        /// UpdateControlButtonStates refreshes it, and the play/pause toggle and the button labels
        /// are chosen from it.
        /// </summary>
        private Torrimex.Obdatra.Applications.Entertainment.Common.PlayerMode _playerState;
        
        /// <summary>
        /// True while the DVD playback rate is a scan speed. The transport actions clear it,
        /// together with the speed suffix on the rewind and forward buttons, before they issue
        /// their own command.
        /// </summary>
        private bool _ScanInProgress;


         /// <summary>
         /// Backing field for MediaPlayerControllerMain; ResetMediaPlayer assigns it directly with
         /// a freshly built controller.
         /// </summary>
         private MediaPlayerController _mediaPlayerControllerMain;

        private AxWMPLib.AxWindowsMediaPlayer winMediaPlayerMain
        {
            get {return WinMediaPlayerMain;}                
        }


        /// <summary>
        /// Creates the controller the first time it is needed, or again after Dispose has set it to
        /// null. The four event wirings here must match the ones in ResetMediaPlayer, or playlist,
        /// error, disc-change and playback-rate notices would reach the pane from only one of the
        /// two paths.
        /// </summary>
        private MediaPlayerController MediaPlayerControllerMain
        {
            get {
                if(_mediaPlayerControllerMain == null)
                {
                    _mediaPlayerControllerMain = new MediaPlayerController(winMediaPlayerMain, mediaPaths, Modes.CDMusic, _appSettings);
                    _mediaPlayerControllerMain.MediaPlayerPlaylistChanged += new System.EventHandler(HandlesMediaPlayerPlaylistChanged);
                    _mediaPlayerControllerMain.MediaPlayerUserErrorMessageSent += new ErrorMessageEventHandler(HandlesEntertainmentUserErrorMessageSent);
                    _mediaPlayerControllerMain.MediaPlayerCDRomChanged += new EventHandler(_mediaPlayerControllerMain_MediaPlayerCDRomChanged);
                    _mediaPlayerControllerMain.DVDPlayBackRateChanged += new DVDPlayBackRateChangedDelegate(_mediaPlayerControllerMain_DVDPlayBackRateChanged);
                }
                return _mediaPlayerControllerMain;
            }
            set { _mediaPlayerControllerMain = value; }
        }

        /// <summary>
        /// Created on first read. RefreshPlayList swaps in a new instance, and the controller
        /// writes the Track, Album and PlayerState tables of whichever instance is current.
        /// </summary>
        public Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData PaneData
        {
            get 
            {
                if (_paneData == null) { _paneData = new Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData(); } 
                return _paneData; 
            }
            set { _paneData = value; }
        }
        /// <summary>
        /// Reflects only the last refresh done by UpdatePane or UpdateEntertainmentPane, not a live
        /// query of the player.
        /// </summary>
        public Torrimex.Obdatra.Applications.Entertainment.Common.PlayerMode PlayerState
        {
            get { return _playerState; }
        }

        private bool _RecordMode = false;
        /// <summary>
        /// When true, a newly detected CD opens the record panel instead of the play grid, and the
        /// play-state handler stops playback once the player reports Playing.
        /// </summary>
        public bool RecordMode
        {
            get { return _RecordMode; }
            set { _RecordMode = value; }
        }

        /// <summary>
        /// Record view with its own grid and progress marker. DoRecordCD fills it, and the pane
        /// shows it in place of the play grid.
        /// </summary>
        public Torrimex.Obdatra.Applications.Entertainment.EntertainmentControls.CDRecord CDRecordControl;
        
        #region CDMediaChanged
        
		/// <summary>
		/// Subscribers are stored in a private multicast delegate through explicit add and remove
		/// accessors; OnCDMediaChanged invokes it only when at least one handler is attached, since
		/// invoking a null delegate throws.
		/// </summary>
		private CDMediaChangedDelegate _CDMediaChangedEvents;
        //========================================================
		// Declaration of the events above are defined here
		//========================================================
		public event CDMediaChangedDelegate CDMediaChanged
		{
			add
			{
				_CDMediaChangedEvents += value;
			}
			remove
			{
				_CDMediaChangedEvents -= value;
			}
		}
        //========================================================
		// The following routines fire the individual or all 
		// related events. The purpose of them is to provide
		// a standardised method of raising events.
		//========================================================
        // fire all event that are attached to this event generator
		public void OnCDMediaChanged(CDMediaChangedEventArgs e)
		{
			if (_CDMediaChangedEvents != null) _CDMediaChangedEvents(this, e);
		}
        #endregion

        #region CDRecordingFinishedEvent

		/// <summary>
		/// Raised from the ripper handler when a rip either finishes or is aborted, so subscribers
		/// get the same signal in both cases.
		/// </summary>
		private CDRecordingFinishedDelegate _CDRecordingFinishedEvents;

		public event CDRecordingFinishedDelegate CDRecordingFinished
		{
			add
			{
				_CDRecordingFinishedEvents += value;
			}
			remove
			{
				_CDRecordingFinishedEvents -= value;
			}
		}

		public void OnCDRecordingFinished(System.EventArgs e)
		{
			if (_CDRecordingFinishedEvents != null) _CDRecordingFinishedEvents(this, e);
		}

        #endregion
		
        #region CDRecordStartedEvent

		/// <summary>
		/// Raised at the start of DoRecordCD, before the record view is filled from the album and
		/// track tables.
		/// </summary>
		private CDRecordStartedDelegate _CDRecordStartedEvents;

		public event CDRecordStartedDelegate CDRecordStarted
		{
			add
			{
				_CDRecordStartedEvents += value;
			}
			remove
			{
				_CDRecordStartedEvents -= value;
			}
		}

		public void OnCDRecordStarted(System.EventArgs e)
		{
			if (_CDRecordStartedEvents != null) _CDRecordStartedEvents(this, e);
		}

        #endregion

        #region CDRecordTrackFinished

		/// <summary>
		/// Raised once for each NextTrack stage reported by the ripper, passing the ripper's own
		/// event arguments through unchanged.
		/// </summary>
		private CDRecordTrackFinishedDelegate _CDRecordTrackFinishedEvents;
        //========================================================
		// Declaration of the events above are defined here
		//========================================================
		public event CDRecordTrackFinishedDelegate CDRecordTrackFinished
		{
			add
			{
				_CDRecordTrackFinishedEvents += value;
			}
			remove
			{
				_CDRecordTrackFinishedEvents -= value;
			}
		}
        //========================================================
		// The following routines fire the individual or all 
		// related events. The purpose of them is to provide
		// a standardised method of raising events.
		//========================================================
        // fire all event that are attached to this event generator
		public void OnCDRecordTrackFinished(RipperProgressChangedEventArgs e)
		{
			if (_CDRecordTrackFinishedEvents != null) _CDRecordTrackFinishedEvents(this, e);
		}
        #endregion

        #region Constructors

        /// <summary>
        /// Builds the pane's controls, the player and controller, the ripper, the drive-monitor and
        /// mediator subscriptions and the grids, in that order.
        /// </summary>
        public CDMusicPaneForm(string[] mediaPathsInitial, string modeParameter1, Settings applicationSettings)
        {
            // Must run first, because ResetMediaPlayer writes trackProgressionMarker1.Value and
            // adds the player to pnlPane, both of which InitializeComponent sets up.
            InitializeComponent();

            // Set before ResetMediaPlayer, which hands them to the controller it creates.
            _appSettings = applicationSettings;
            //append strings already loaded otherwise they are lost
            mediaPaths = mediaPathsInitial;

            // When no optical drive exists this returns without creating a player. The player then
            // stays null, and the attempt to show it in SetEntertainmentApplicationForMode fails
            // inside that method's try and is published rather than stopping construction.
            ResetMediaPlayer();

            _ApplicationType = Torrimex.Obdatra.Common.Enumerations.ApplicationType.MediaPlayer;

            SetEntertainmentApplicationForMode(PaneData);

            base.SetHelpTopic("253.htm");

            _MusicLibraryLocation = Torrimex.Obdatra.SetupProperties.GlobalProperties.Instance.EntertainmentMusicLibraryLocation;

            // One ripper serves the pane's lifetime. SetBitRate takes no value here;
            // OnBitRateChanged calls it again when the bitrate setting changes.
            _ripper = new Torrimex.Obdatra.Applications.Entertainment.CDRipper.CDRipper();
            _ripper.SetBitRate();
            _ripper.RipperProgressChanged +=new RipperProgressChangedDelegate(_ripper_RipperProgressChanged);

            // The starting volume comes from the global CD volume property. IssueCommand passes it
            // to the controller only when a player exists.
            Volume volumeCommand = new Volume(Torrimex.Obdatra.SetupProperties.GlobalProperties.Instance.EntertainmentCDVolume);
            IssueCommand(volumeCommand);

            // Row selection in the play grid drives track jumps while a disc is playing; see
            // _CDGrid_SelectedIndexChanged.
            _CDGrid.RowSelected +=new GridRowClickedEventHandler(_CDGrid_SelectedIndexChanged);
            pnlPane.Controls.Add(this._CDGrid);

            _scrollButtons.Visible = true;
            _scrollButtons.ButtonClicked +=new NavScrollButtonClickedDelegate(_scrollButtons_ButtonClicked);
            pnlPane.Controls.Add(this._scrollButtons);

            // Subscribes to the drive monitor singleton so disc insert and removal reach this
            // pane; Dispose unsubscribes the handlers.
            Torrimex.Obdatra.LogicalDiskHelpers.DeviceVolumeMonitorForm.Instance.OnOpticalInserted+=new Torrimex.Obdatra.LogicalDiskHelpers.DeviceVolumeAction(OpticalInserted);
            Torrimex.Obdatra.LogicalDiskHelpers.DeviceVolumeMonitorForm.Instance.OnOpticalRemoved+=new Torrimex.Obdatra.LogicalDiskHelpers.DeviceVolumeAction(OpticalRemoved);

            // Registers the pane with the event mediator, which is how the attributed callbacks at
            // the end of the class receive bitrate, volume and library changes.
            Torrimex.Obdatra.EventMediator.EventMediatorFacade.Subscribe(this, true);
        }
        #endregion

        #region optical devices
        /// <summary>
        /// The mask is not examined. The player is rebuilt only when OpticalRemoved has torn it
        /// down, so inserting a disc into a pane that still has its player changes nothing here.
        /// </summary>
        private void OpticalInserted(int aMask)
        {
            if (!Available) Available = true;
            if (winMediaPlayerMain == null) ResetMediaPlayer();
        }
        /// <summary>
        /// Teardown happens only when no optical drive remains. If one of several drives goes away,
        /// the existing player is kept.
        /// </summary>
        private void OpticalRemoved(int aMask)
        {
            if (Torrimex.Obdatra.LogicalDiskHelpers.RemovableDriveHelper.Instance.OpticalDrivesAsArray.Length == 0)
            {
                // remove CD Player functionality
                this.pnlPane.Controls.Remove(this.WinMediaPlayerMain);
                // Remove the objects from memory; null lets OpticalInserted rebuild the player
                this.WinMediaPlayerMain.Dispose();
                this.WinMediaPlayerMain = null;
                // report such
                Available = false;
                // Same notice text that ResetMediaPlayer shows when no drive exists at start-up.
                Notices = new string[] { "CD Player Unavailable", "[No CD drive available]" };
            }
        }
        #endregion

        #region ResetMediaplayer

        /// <summary>
        /// Rebuilds the player control and its controller from scratch: it bails out when no drive
        /// exists, clears the track list and progress, disposes any old control, creates and
        /// configures a new one, and wires its events.
        /// </summary>
        private void ResetMediaPlayer()
        {
            if (Torrimex.Obdatra.LogicalDiskHelpers.RemovableDriveHelper.Instance.OpticalDrivesAsArray.Length == 0)
            {
                Available = false;
                Notices = new string[] { "CD Player Unavailable", "[No CD drive available]" };
                return;
            }
            
            // Emptying the grid matters because HandlesMediaPlayerPlaylistChanged only refills a
            // grid that has no rows; leaving stale rows would keep the old disc's tracks on
            // screen.
            _CDGrid.DeleteAllRows();
            trackProgressionMarker1.Value = 0;

            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CDMusicPaneForm));
            
            if (WinMediaPlayerMain != null)
            {
                this.Controls.Remove(this.WinMediaPlayerMain);
                this.WinMediaPlayerMain.Dispose();
            }
            this.WinMediaPlayerMain = new AxWMPLib.AxWindowsMediaPlayer();
            ((System.ComponentModel.ISupportInitialize)(this.winMediaPlayerMain)).BeginInit();

            this.pnlPane.Controls.Add(this.WinMediaPlayerMain);
            this.winMediaPlayerMain.ContainingControl = this;
            this.winMediaPlayerMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.winMediaPlayerMain.Enabled = true;
            this.winMediaPlayerMain.Location = new System.Drawing.Point(4, 4);
            this.winMediaPlayerMain.Name = "winMediaPlayerMain";
            // The saved control state is loaded from this form's resources under that key.
            this.winMediaPlayerMain.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("winMediaPlayerMain.OcxState")));
            this.winMediaPlayerMain.Size = new System.Drawing.Size(584, 616);
            this.winMediaPlayerMain.TabIndex = 17;
            // Both player events lead to UpdatePane, which is how the pane learns about new discs,
            // track changes and play or pause from the player itself.
            this.winMediaPlayerMain.PlayStateChange +=new AxWMPLib._WMPOCXEvents_PlayStateChangeEventHandler(winMediaPlayerMain_PlayStateChange);
            this.winMediaPlayerMain.CurrentItemChange +=new AxWMPLib._WMPOCXEvents_CurrentItemChangeEventHandler(winMediaPlayerMain_CurrentItemChange);

            ((System.ComponentModel.ISupportInitialize)(this.winMediaPlayerMain)).EndInit();

            // Rebuilds the controller around the new player control so commands never reach the
            // disposed one. It is created in DVDVideo mode (the same mode as DVD), so, as with
            // the lazy getter's CDMusic, disc changes reach the pane.
            _mediaPlayerControllerMain = new MediaPlayerController(winMediaPlayerMain, mediaPaths, Modes.DVDVideo, _appSettings);
            _mediaPlayerControllerMain.MediaPlayerPlaylistChanged += new System.EventHandler(HandlesMediaPlayerPlaylistChanged);
            _mediaPlayerControllerMain.MediaPlayerUserErrorMessageSent += new ErrorMessageEventHandler(HandlesEntertainmentUserErrorMessageSent);
            _mediaPlayerControllerMain.MediaPlayerCDRomChanged += new EventHandler(_mediaPlayerControllerMain_MediaPlayerCDRomChanged);
            _mediaPlayerControllerMain.DVDPlayBackRateChanged += new DVDPlayBackRateChangedDelegate(_mediaPlayerControllerMain_DVDPlayBackRateChanged);

        }
        #endregion


        #region Dispose

		// <summary>
		// Clean up any resources being used.
		// </summary>
		protected override void Dispose( bool disposing )
		{
			// Stops playback before the controller is disposed. The unsubscriptions work with new
			// delegate instances because delegate removal matches on target object and method.
			if( disposing )
			{
                IssueCommand(new Stop());
                MediaPlayerControllerMain.Dispose();
                // Assigning through the property clears the backing field, so a later read of
                // MediaPlayerControllerMain would create a new controller.
                MediaPlayerControllerMain = null;
                WinMediaPlayerMain = null;
                Torrimex.Obdatra.LogicalDiskHelpers.DeviceVolumeMonitorForm.Instance.OnOpticalInserted-=new Torrimex.Obdatra.LogicalDiskHelpers.DeviceVolumeAction(OpticalInserted);
                Torrimex.Obdatra.LogicalDiskHelpers.DeviceVolumeMonitorForm.Instance.OnOpticalRemoved-=new Torrimex.Obdatra.LogicalDiskHelpers.DeviceVolumeAction(OpticalRemoved);

                if(components != null)
                    components.Dispose();					
			}
			base.Dispose( disposing );
		}

        #endregion

        #region Resize

        /// <summary>
        /// Lays out the play grid, progress marker, insert-disc label, record view and scroll
        /// buttons inside AvailableRegion, switching between a normal layout and a compact one.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize (e);
            //For some reason when the right pane is loaded this method is sometimes executed
            //before the variables are instantiated.
            if (_CDGrid == null || trackProgressionMarker1 == null || labelInsertCD == null) return;

            bool normalMode = true;
            // Without a theme there is no resolution to compare against, so the layout stays
            // normal and the record view's small-screen flags keep their previous values.
            if (_currentTheme != null)
            {
                Size resolution = _currentTheme.CurrentScreenResolution;
                // The layout becomes compact when the pane is narrower or shorter than 60% of the
                // screen. For example, on a 1024 by 768 screen a width of 600 is below 614.4,
                // which selects the compact layout.
                if (this.Width < (resolution.Width * 0.6f))
                {
                    normalMode = false;
                    this.CDRecordControl.SmallScreenWidth = true;
                }
                else
                {
                    this.CDRecordControl.SmallScreenWidth = false;
                }

                if (this.Height < (resolution.Height * 0.6f))
                {
                    normalMode = false;
                    this.CDRecordControl.SmallScreenHeight = true;
                }
                else
                {
                    this.CDRecordControl.SmallScreenHeight = false;
                }
            }
            NavScroller scroller = null;
            MultiButton btnScroll = null;
            // The menu scroller and the record panel's scroll button are looked up only when a
            // menu is attached; both stay null otherwise and are then skipped below.
            if (ApplicationMenu != null)
            {
                scroller = (NavScroller)this.ApplicationMenu.GetControl("NavScrollBar", "NavScroller");
                btnScroll = this.ApplicationMenu.GetButton("RecordCDPanel", "btnScroll");
            }

            // Three columns at 10%, 80% and 10% of the width, for the number, name and length
            // cells that AddRow supplies. The grid is re-initialised with the same values on every
            // resize.
            float[] columnWidths = new float[] { 0.100f, 0.800f, 0.100f };
            _CDGrid.Initialise(3, 50, columnWidths);				
            _CDGrid.Location = new Point(AvailableRegion.Left, AvailableRegion.Top);
            // Leaves 50 pixels at the bottom, where the progress marker is placed directly under
            // the grid with a height of 50.
            _CDGrid.Height = AvailableRegion.Height - 50;
            
            trackProgressionMarker1.Location = new Point(_CDGrid.Left, _CDGrid.Bottom);
            trackProgressionMarker1.Height = 50;

            // The record view overlays the same region as the grid but uses the full height, since
            // it carries its own progress marker.
            CDRecordControl.Location = new Point(AvailableRegion.Left, AvailableRegion.Top);
            CDRecordControl.Height = AvailableRegion.Height;

            // In the normal layout the pane's own scroll buttons take a 40-pixel strip on the
            // right, so the grid, marker and record view are 40 pixels narrower and the menu
            // scroller hides its buttons.
            if (normalMode)
            {
                _scrollButtons.Visible = true;
                _scrollButtons.Location = new Point(AvailableRegion.Right - _scrollButtons.Width, AvailableRegion.Top);
                _scrollButtons.Size = new Size(40, AvailableRegion.Height);
                _CDGrid.Width = AvailableRegion.Width - 40;

                trackProgressionMarker1.Width = AvailableRegion.Width - 40;

                labelInsertCD.Location = new Point(AvailableRegion.Left, AvailableRegion.Top);
                labelInsertCD.Width = AvailableRegion.Width;
                labelInsertCD.Height = AvailableRegion.Height;

                CDRecordControl.Width = AvailableRegion.Width - 40;
                if (scroller != null) scroller.ShowButtons = false;
                
            }
            else
            {
                // In the compact layout the pane's scroll buttons are hidden, the content uses the
                // full width, and the menu scroller shows its buttons instead.
                _scrollButtons.Visible = false;
                _scrollButtons.Location = new Point(AvailableRegion.Width - _scrollButtons.Width, AvailableRegion.Top);
                _scrollButtons.Size = new Size(40, AvailableRegion.Height);
                _CDGrid.Width = AvailableRegion.Width;

                trackProgressionMarker1.Width = AvailableRegion.Width;

                labelInsertCD.Location = new Point(AvailableRegion.Left, AvailableRegion.Top);
                labelInsertCD.Width = AvailableRegion.Width;
                labelInsertCD.Height = AvailableRegion.Height;

                CDRecordControl.Width = AvailableRegion.Width;
                if (scroller != null) scroller.ShowButtons = true;
            }

            // The record panel's scroll button is disabled whenever the pane is short, following
            // the small-height flag set above.
            if (btnScroll != null)
            {
                if (CDRecordControl.SmallScreenHeight)
                    btnScroll.State = ButtonState.Disabled;
                else
                    btnScroll.State = ButtonState.Normal;
            }
        }

       
        #endregion

        #region OnLoad
        /// <summary>
        /// Chooses the initial view: the CD track list, a DVD playing in the player, or the
        /// insert-disc prompt.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad (e);

            // A CD takes precedence over a DVD. When a CD is already present at load, autoplay is
            // turned off, so the track list is shown and the player's own start of the disc is
            // stopped (see winMediaPlayerMain_PlayStateChange).
            if(winMediaPlayerMain != null && MediaPlayerControllerMain.IsPlayCDROMAvailable())
            {
                _autoPlay = false;                
                winMediaPlayerMain.Visible = false;
                _CDGrid.Visible = true;                
                trackProgressionMarker1.Visible = true;
                labelInsertCD.Visible = false;
                // Fills the grid from the disc's contents and sets the main scroll button's state
                // to match the row count.
                ShowCurrentCDDetails();
            }
            else if(winMediaPlayerMain != null && MediaPlayerControllerMain.IsPlayDVDAvailable())
            {
                // For a DVD, the grid and marker are hidden and the player is shown, and playback
                // starts at once.
                _CDGrid.Visible = false;                
                trackProgressionMarker1.Visible = false;
                labelInsertCD.Visible = false;
                winMediaPlayerMain.Visible = true;
                MediaPlayerControllerMain.PlayDVD();
            }
            else
            {               
                _CDGrid.Visible = false;                
                trackProgressionMarker1.Visible = false;
                labelInsertCD.Visible = true;
                labelInsertCD.BringToFront();
            }
        }
        #endregion

        #region OnRefreshTheme
        protected override void RefreshTheme()
        {
            base.RefreshTheme();
            // Propagate the theme call to each of the sub-controls on this pane
            this._CDGrid.CurrentTheme = _currentTheme;
            this._scrollButtons.CurrentTheme = _currentTheme;
            CDRecordControl.CurrentTheme = _currentTheme;
            
        }
        #endregion

        #region Playback overrides
        /// <summary>
        /// The mute command is built only when a player exists; IssueCommand would drop it
        /// otherwise anyway.
        /// </summary>
        public override void SetMute(bool muteOn)
        {
            if (WinMediaPlayerMain != null)
            {
                Mute muteCommand = new Mute(muteOn);
                IssueCommand(muteCommand);
            }
        }

        public override void PausePlaybackIfPlaying()
        {
            // Acts only when a DVD is available and the cached state is Play, so CD playback is
            // left running.
            if (MediaPlayerControllerMain.IsPlayDVDAvailable() && _playerState == PlayerMode.Play)
            {
                IssueCommand(new Pause());
            }
        }

        public override void ResumePlaybackIfPaused()
        {
            // The counterpart of PausePlaybackIfPlaying: it resumes only a paused DVD and leaves a
            // CD alone.
            if (MediaPlayerControllerMain.IsPlayDVDAvailable() && _playerState == PlayerMode.Pause)
            {
                IssueCommand(new Play());
            }
        }
        #endregion
        
        #region Component Designer generated code

		// <summary>
		// Required method for Designer support - do not modify 
		// the contents of this method with the code editor.
		// </summary>
		private void InitializeComponent()
		{
            this.trackProgressionMarker1 = new Torrimex.Obdatra.Applications.Entertainment.EntertainmentControls.TrackProgressionMarker();
            this.CDRecordControl = new Torrimex.Obdatra.Applications.Entertainment.EntertainmentControls.CDRecord();
            this.labelInsertCD = new System.Windows.Forms.Label();
            this.pnlPane.SuspendLayout();
            this.SuspendLayout();

            // Add the other components to the parent base

            this.pnlPane.Controls.Add(this.labelInsertCD);
            this.pnlPane.Controls.Add(this.trackProgressionMarker1);
            this.pnlPane.Controls.Add(this.CDRecordControl);

            // Set up the size of panel region
            this.pnlPane.Name = "pnlPane";
            this.pnlPane.Size = new System.Drawing.Size(592, 624);
            this.pnlPane.Controls.SetChildIndex(this.trackProgressionMarker1, 0);
            this.pnlPane.Controls.SetChildIndex(this.CDRecordControl, 0);
            this.pnlPane.Controls.SetChildIndex(this.labelInsertCD, 0);
            this.pnlPane.Controls.SetChildIndex(this.pnlMenus, 0);

            this.pnlMenus.Name = "pnlMenus";

            // 
            // trackProgressionMarker1
            // 
            this.trackProgressionMarker1.BackColor = System.Drawing.Color.Black;
            this.trackProgressionMarker1.Name = "trackProgressionMarker1";
            this.trackProgressionMarker1.Value = 0;
            this.trackProgressionMarker1.TrackProgressMarkerValueChanged += new Torrimex.Obdatra.Applications.Entertainment.EntertainmentControls.TrackProgressMarkerValueChangedEventHandler(this.trackProgressionMarker1_TrackProgressMarkerValueChanged);
            // 
            // labelInsertCD
            // 
            this.labelInsertCD.BackColor = System.Drawing.Color.Transparent;
            this.labelInsertCD.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelInsertCD.ForeColor = System.Drawing.Color.White;
            this.labelInsertCD.Name = "labelInsertCD";
            this.labelInsertCD.Text = "Please insert a CD or DVD";
            this.labelInsertCD.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // CDRecordControl
            // 
            this.CDRecordControl.BackColor = System.Drawing.Color.White;
            this.CDRecordControl.Name = "_HardDriveMusicDisplay";
            this.CDRecordControl.TabIndex = 10;
            this.CDRecordControl.Visible = false;

            // Initialise the Control 
            this.ClientSize = new Size(592, 624);
            this.Name = "CDMusicPaneForm";
            this._HelpProvider.SetShowHelp(this, false);

            this.VisibleChanged += new EventHandler(EntertainmentPaneForm_VisibleChanged);

            this.pnlPane.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

        #region Public Methods

        /// <summary>
        /// Hands the file and artist straight to the controller's media library.
        /// </summary>
        public void AddToMediaPlayer(string filePath, string artist)
        {
            MediaPlayerControllerMain.AddItemToMediaLibrary(filePath, artist);
        }
        /// <summary>
        /// Converts the player's current position and duration into the percentage shown on the
        /// progress marker. It does nothing unless the marker is visible and a player, controller
        /// and current media item all exist; any exception from the player is swallowed, so the
        /// call simply has no effect then.
        /// </summary>
        public void UpdateProgressionTimer()
        {
            try
            {
                if (this.trackProgressionMarker1.Visible == true && winMediaPlayerMain != null)
                {
                    if (_mediaPlayerControllerMain != null)
                    {
                        if (winMediaPlayerMain.currentMedia != null)
                            SetTrackProgressionMarker(winMediaPlayerMain.Ctlcontrols.currentPosition, winMediaPlayerMain.currentMedia.duration);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reports a CD only when a player exists and the controller says CD playback is available.
        /// </summary>
        public bool IsCDPresent()
        {
            if (this.winMediaPlayerMain == null)
            {
                return false;
            }
            else
            {
                if (MediaPlayerControllerMain.IsPlayCDROMAvailable())
                {
                    return true;
                }
                return false;
            }
        }



        /// <summary>
        /// Toggles play and pause for the CD. UpdatePane runs first so that _playerState is current
        /// before the choice is made, and runs again at the end so the button labels follow the new
        /// state.
        /// </summary>
        public void PlayButtonClick()
        {
            UpdatePane();

            if (this._ScanInProgress == true)
            {
                ResetForwardRewindButtons();
            }
            if (_playerState != PlayerMode.Play)
            {
                // With no row selected, the row of the current track is selected. With a row other
                // than the current track selected, an absolute Select is issued, so that for
                // example current row 2 and selected row 5 produce a Select with NewPosition 5
                // before Play.
                if (_CDGrid.CurrentSelectedRowIndex == -1)
                {
                    _CDGrid.SetRowSelected(_currentTrack, true, false);
                }
                else if (_CDGrid.CurrentSelectedRowIndex != _currentTrack)
                {
                    Select sc = new Select();
                    sc.IsIncrement = false;
                    sc.NewPosition = _CDGrid.CurrentSelectedRowIndex;
                    IssueCommand(sc);
                }

                IssueCommand(new Play());
            }
            else
            {
                IssueCommand(new Pause());
            }
            UpdatePane();
        }
        /// <summary>
        /// Issues a Select flagged FastForward with IncrementNumber 1, the same shape
        /// _CDGrid_SelectedIndexChanged uses for a forward jump of several tracks; any DVD scan
        /// labels are cleared first.
        /// </summary>
        public void RunForwardButtonClick()
        {
            if (this._ScanInProgress == true)
            {
                ResetForwardRewindButtons();
            }
            Select sc = new Select();
            sc.FastForward = true;
            sc.IncrementNumber = 1;
            IssueCommand(sc);      

            UpdatePane();
        }
        /// <summary>
        /// Clears any scan state, stops the player and refreshes the pane so that the Stop buttons
        /// are disabled.
        /// </summary>
        public void RunStopCommand()
        {
            if(this._ScanInProgress == true)
            {
                ResetForwardRewindButtons();
            }
            IssueCommand(new Stop());
            UpdatePane();
        }

    
        /// <summary>
        /// Mirror of RunForwardButtonClick, using a Select flagged Rewind with IncrementNumber 1.
        /// </summary>
        public void RunBackButtonClick()
        {
            if (this._ScanInProgress == true)
            {
                ResetForwardRewindButtons();
            }
            Select sc = new Select();
            sc.Rewind = true;
            sc.IncrementNumber = 1;
            IssueCommand(sc);
            
            UpdatePane();
        }
        /// <summary>
        /// The flag is recorded after the command is issued and is used later to suspend shuffle
        /// around grid-driven jumps.
        /// </summary>
        public void DoShuffle(bool shuffle)
        {
            IssueCommand(new Shuffle(shuffle));
            _shuffleOn = shuffle;
        }
        /// <summary>
        /// Same as the two-argument overload without the follow-up refresh.
        /// </summary>
        public bool IssueCommand(EntertainmentCommand commandIssued)
        {
            return IssueCommand(commandIssued, false);
        }
        /// <summary>
        /// Dispatches on the exact runtime type of the command, so a subclass of one of the listed
        /// types would match none of them. Player commands go to the controller only when a player
        /// exists and are otherwise dropped, SetMedia is handled here, and any other type is
        /// ignored. The result is true in all three of those cases and false only when an exception
        /// was caught and published. The refresh in finally runs even after a failure.
        /// </summary>
        public bool IssueCommand(EntertainmentCommand commandIssued, bool runUpdate)
        {
            bool hasRun = false;
            try
            {
                Type commanndType = commandIssued.GetType();
                if(commanndType == typeof(Play) || commanndType == typeof(Shuffle) || commanndType == typeof(Mute) || commanndType == typeof(Pause) || commanndType == typeof(Select) || commanndType == typeof(Volume) || commanndType == typeof(Stop) || commanndType == typeof(Repeat) || commanndType == typeof(Position) || commanndType == typeof(DVDMenu) || commanndType == typeof(FastForwardReverse))
                {
                    if(winMediaPlayerMain != null)
                    {
                        MediaPlayerControllerMain.IssueCommand(commandIssued);
                    }
                }
                else if(commanndType == typeof(SetMedia))
                {
                    IssueCommandSetMedia((SetMedia)commandIssued);
                }
                hasRun = true;
            }
            catch (Exception ex)
            {
                Torrimex.Toolkit.ExceptionManagement.ExceptionManager.Publish(ex);
            }
            finally
            {
                if(runUpdate == true)
                {
                    UpdateEntertainmentPane();
                }
            }
            return hasRun;
        }

        /// <summary>
        /// Writes a 0 to 100 percentage, truncated to an integer: 90 seconds into a 240-second
        /// track gives 9000 / 240 = 37.5, shown as 37. A zero duration gives 0 rather than dividing
        /// by zero.
        /// </summary>
        public void SetTrackProgressionMarker(double currentPosition, double currentDuration)
        {
            int value = 0;
            if (currentDuration != 0)
            {
                value = (int)((currentPosition * 100) / currentDuration);
            }
            this.trackProgressionMarker1.Value = value;
        }
        public void SetRecordProgressMarker(int position)
        {
            this.CDRecordControl.trackProgressionMarker1.Value = position;
        }
        /// <summary>
        /// Switches to the record view. It reads Album row 0, so the album table must already hold
        /// a row; the controller fills it via DisplayCDRomContents or
        /// ReturnEntertainmentDataForCurrentPlaylist. The album details are copied into editable
        /// fields on the record control, every track is listed and selected, and the play views are
        /// hidden.
        /// </summary>
        public void DoRecordCD()
        {
            OnCDRecordStarted(System.EventArgs.Empty);
            
            Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData.AlbumRow albumRow = (Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData.AlbumRow)PaneData.Album.Rows[0];

            CDRecordControl.Album = albumRow.Name;
            CDRecordControl.Artist = albumRow.Artist;
            CDRecordControl.Genre = albumRow.Genre;
            CDRecordControl.Publisher = albumRow.Label;
            CDRecordControl.ReleaseYear = albumRow.ReleaseDate;

            CDRecordControl._recordGrid.DeleteAllRows();
            foreach (Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData.TrackRow row in PaneData.Track.Rows)
            {
                CDRecordControl._recordGrid.AddRow(row.Number.ToString(), new string[] { row.Number.ToString(), row.Name, row.Length }, true);
            }

            CDRecordControl._recordGrid.SetRowSelectedAll(true, false);
            labelInsertCD.Visible = false;
            _CDGrid.Visible = false;
            trackProgressionMarker1.Visible = false;
            CDRecordControl.Visible = true;
        }
        /// <summary>
        /// Brings back the play grid only when a CD is still available; the record view is always
        /// hidden.
        /// </summary>
        public void DoReturnToPlayCD()
        {            
            if (MediaPlayerControllerMain.IsPlayCDROMAvailable())
            {
                _CDGrid.Visible = true;
                trackProgressionMarker1.Visible = true;
            }
            CDRecordControl.Visible = false;
        }
        /// <summary>
        /// Rips the tracks whose codes are selected in the record grid. The codes are track
        /// numbers. The artist, album and other details are read back from the record control, so
        /// edits made there reach the files. With nothing selected, nothing happens.
        /// </summary>
        public void RecordSelectedTracks()
        {
            string[] sels = CDRecordControl._recordGrid.SelectedRowCodes();
            int numRec = sels.Length;
            string artist = string.Empty;
            string album = string.Empty;
            string genre = string.Empty;
            string publisher = string.Empty;
            string releaseYear = string.Empty;

            string tmpArtist = string.Empty;
            string tmpAlbum = string.Empty;

            if (numRec > 0)
            {
                artist = CDRecordControl.Artist;
                album = CDRecordControl.Album;
                genre = CDRecordControl.Genre;
                publisher = CDRecordControl.Publisher;
                releaseYear = CDRecordControl.ReleaseYear;

                // Artist and album are sanitised for use as folder names. For example, artist
                // "Rock/Pop" and album "Live: Two" give the folder library\RockPop\Live Two.
                tmpArtist = FormatFileName(artist);
                tmpAlbum = FormatFileName(album);

                // ConverterInfo is a struct, so each slot is filled in place, in the order of the
                // selected codes.
                ConverterInfo[] info = new ConverterInfo[numRec];


                DirectoryInfo diParent;
                DirectoryInfo diChildArtist;
                DirectoryInfo diChildAlbum;

                // Creates the library, artist and album folders in turn when missing. If any step
                // throws, the method returns before any event is raised or ripping is started.
                try
                {
                    diParent = new DirectoryInfo(this._MusicLibraryLocation);
                    if (!diParent.Exists) diParent.Create();

                    diChildArtist = new DirectoryInfo(this._MusicLibraryLocation + @"\" + tmpArtist);
                    if (!diChildArtist.Exists) diChildArtist.Create();

                    diChildAlbum = new DirectoryInfo(diChildArtist.FullName + @"\" + tmpAlbum);
                    if (!diChildAlbum.Exists) diChildAlbum.Create();
                }
                catch
                {
                    // the path requested by the record process can't be created
                    return;
                }

                string tmpTrack = string.Empty;

                Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData.TrackRow dr;
                string trackName = string.Empty;
                int i = 0;

                foreach (string sel in sels)
                {
                    // Finds the Track row through a DataTable filter such as "Number = 3";
                    // indexing the result at 0 assumes the selected code matches a row.
                    dr = (Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData.TrackRow)PaneData.Track.Select("Number = " + sel)[0];
                    trackName = dr.Name;

                    tmpTrack = FormatFileName(trackName);

                    // Each track becomes album folder\sanitised name.mp3, so a track named "Why?"
                    // is written as Why.mp3. FilePath and Destination are both given that path.
                    info[i].FilePath = diChildAlbum.FullName + @"\" + tmpTrack + ".mp3";
                    info[i].Destination = diChildAlbum.FullName + @"\" + tmpTrack + ".mp3";

                    info[i].Title = dr.Name;
                    info[i].Album = album;
                    info[i].Artist = artist;
                    info[i].Genre = genre;
                    info[i].Publisher = publisher;
                    info[i].Year = releaseYear;
                    info[i].TrackNumber = dr.Number;
                    info[i].TrackDuration = dr.Length;
                    info[i].TrackSeconds = dr.Duration;
                    // These paths are relative to the library root and begin with a backslash; the
                    // album art paths name fixed files inside the album folder.
                    info[i].RelativeFilePath = @"\" + tmpArtist + @"\" + tmpAlbum + "\\" + tmpTrack + ".mp3";
                    info[i].ImageFilePathSmall = @"\" + tmpArtist + @"\" + tmpAlbum + @"\AlbumArtSmall.jpg";
                    info[i].ImageFilePathLarge = @"\" + tmpArtist + @"\" + tmpAlbum + @"\AlbumArtLarge.jpg";
                    i++;

                }

                // The selection has to be captured before this call, because DisplayForRecording
                // rebuilds the record grid with selection disabled.
                DisplayForRecording();

                _ripper.RipTracks(MediaPlayerControllerMain.CDDrivePath, info, new CDProgressChangedDelegate(OnCDRecordTrackProgressChanged));
            }
        }

        /// <summary>
        /// Converts bytes read into a percentage on the record marker. The cast to double avoids
        /// integer division, so 1,500,000 of 6,000,000 bytes gives 25. It is skipped while the
        /// marker is disabled.
        /// </summary>
        private void OnCDRecordTrackProgressChanged(object sender, ReadProgressEventArgs e)
        {
            if (CDRecordControl.trackProgressionMarker1.Enabled) CDRecordControl.trackProgressionMarker1.Value = (int)((double)e.BytesRead / e.Bytes2Read * 100);
        }



        public void StopRecording()
        {
            // Passes the stop request to the ripper, which reports the outcome through
            // _ripper_RipperProgressChanged.
            _ripper.StopRecording();
        }

        /// <summary>
        /// Locks the record grid for the duration of a rip. It captures the selected codes, clears
        /// the selection, disables selecting and multi-select, and relists only the selected tracks
        /// in table order. DoEvents lets the change paint before ripping starts.
        /// </summary>
        public void DisplayForRecording()
        {

            string[] sels = CDRecordControl._recordGrid.SelectedRowCodes();

            CDRecordControl._recordGrid.SetRowSelectedAll(false, false);
            CDRecordControl._recordGrid.MultiSelect = false;
            CDRecordControl._recordGrid.DisableSelect = true;

            CDRecordControl._recordGrid.DeleteAllRows();
            foreach (Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData.TrackRow dr in PaneData.Track.Rows)
            {
                // Nested scan over the captured codes; a match adds the row and moves on to the
                // next track.
                foreach (string sel in sels)
                {
                    if (sel == dr.Number.ToString())
                    {
                        CDRecordControl._recordGrid.AddRow(dr.Number.ToString(), new string[] { dr.Number.ToString(), dr.Name, dr.Length }, true);
                        break;
                    }
                }
            }
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Undoes DisplayForRecording: selection and multi-select are re-enabled, every track is
        /// listed again and the grid scrolls to the top. The ripper handler calls it on both
        /// completion and abort.
        /// </summary>
        private void RecordingFinished()
        {

            CDRecordControl._recordGrid.DisableSelect = false;
            CDRecordControl._recordGrid.MultiSelect = true;

            CDRecordControl._recordGrid.DeleteAllRows();
            foreach (Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData.TrackRow dr in PaneData.Track.Rows)
            {
                CDRecordControl._recordGrid.AddRow(dr.Number.ToString(), new string[] { dr.Number.ToString(), dr.Name, dr.Length }, true);
            }
            CDRecordControl._recordGrid.ScrollToTop();
            System.Windows.Forms.Application.DoEvents();

        }

        /// <summary>
        /// Enters full screen only while the player reports Playing, and leaves it only if it is
        /// currently in full screen.
        /// </summary>
        private void RunFullScreenClick(bool isFullScreen)
        {

            if (isFullScreen)
            {
                if (winMediaPlayerMain.playState == WMPLib.WMPPlayState.wmppsPlaying)
                    winMediaPlayerMain.fullScreen = true;
            }
            else
            {
                if (winMediaPlayerMain.fullScreen)
                    winMediaPlayerMain.fullScreen = false;
            }
        }

        /// <summary>
        /// Reads the flag directly from the player control, so it needs a player to exist.
        /// </summary>
        public override bool IsFullScreen()
        {
            return (winMediaPlayerMain.fullScreen);
        }

        public void RunDVDMenuClick()
        {
            IssueCommand(new DVDMenu());
        }
        /// <summary>
        /// The public entry point only ever enters full screen; leaving it goes through the private
        /// overload with false.
        /// </summary>
        public void RunFullScreenClick()
        {
            RunFullScreenClick(true);
        }
        /// <summary>
        /// A FastForwardReverse command scans, unlike the Select used by RunForwardButtonClick. The
        /// resulting rate change returns through _mediaPlayerControllerMain_DVDPlayBackRateChanged,
        /// which labels the buttons.
        /// </summary>
        public void RunFastForwardClick()
        {
            FastForwardReverse ff = new FastForwardReverse();
            ff.FastForward = true;
            IssueCommand(ff);
            UpdatePane();
        }

        public void RunRewindClick()
        {
            FastForwardReverse ff = new FastForwardReverse();
            ff.FastReverse = true;
            IssueCommand(ff);
            UpdatePane();
        }

        /// <summary>
        /// Clears the scan flag and the speed suffixes. It relies on the menu having a
        /// DVDTransportPanel with both buttons.
        /// </summary>
        private void ResetForwardRewindButtons()
        {
            MultiButton btnRewind = this.ApplicationMenu.GetButton("DVDTransportPanel", "btnRewind");
            MultiButton btnForward = this.ApplicationMenu.GetButton("DVDTransportPanel", "btnForward");

            _ScanInProgress = false;
            btnRewind.AdditionalButtonText = "";
            btnForward.AdditionalButtonText = "";
        }


        protected override Torrimex.Obdatra.Applications.Common.MenuIndicatorMode UseMenuIndicator()
        {
            return Torrimex.Obdatra.Applications.Common.MenuIndicatorMode.Grey;
        }

        #endregion

		#region Private Methods
        /// <summary>
        /// Removes the characters that Windows does not allow in file and folder names, \ / * " ?
        /// &lt; &gt; | and :, by deleting them outright. "Live: Two?" becomes "Live Two".
        /// </summary>
        private string FormatFileName(string fileName)
        {
            string retFile = fileName;

            retFile = retFile.Replace("\\", string.Empty);
            retFile = retFile.Replace("/", string.Empty);
            retFile = retFile.Replace("*", string.Empty);
            retFile = retFile.Replace(@"""", string.Empty);
            retFile = retFile.Replace("?", string.Empty);
            retFile = retFile.Replace("<", string.Empty);
            retFile = retFile.Replace(">", string.Empty);
            retFile = retFile.Replace("|", string.Empty);
            retFile = retFile.Replace(":", string.Empty);

            return retFile;
        }

        /// <summary>
        /// Central refresh reached from the player events, the visibility change and the transport
        /// actions. It runs only when the controller reports no media error and the pane is not
        /// cached. Its order is: hide the player UI, handle new media once, copy now-playing data,
        /// update the cached state and main button, update the DVD buttons, and then let the
        /// controller issue any cached commands. Any exception is swallowed.
        /// </summary>
        private void UpdatePane()
        {
            //Only want to update pane if a CD or DVD is currently in drive 
            //also if this flag is set then the pane content has changed and needs to be updated
            if (MediaPlayerControllerMain.MediaError == false)
            {
                try
                {
                    if (!base.PaneIsInCache)
                    {
                        //we don't want to set the uimode to "none" if in fullscreen mode
                        //because this gives the video the control menu and a title bar
                        if (winMediaPlayerMain.fullScreen == false)
                        {
                            winMediaPlayerMain.uiMode = "none";
                        }

                        if (MediaPlayerControllerMain.IsNewMediaPresent)
                        {
                            // The flag is cleared before UpdateForNewMedia runs, because that
                            // method starts playback, whose play-state event re-enters UpdatePane;
                            // with the flag already false, the new-media handling is not repeated.
                            MediaPlayerControllerMain.IsNewMediaPresent = false;
                            UpdateForNewMedia();

                        }

                        UpdateNowPlayingData();
                        UpdatePlayerState(PaneData.PlayerState);                        

                        UpdateButtonStates();
                        // Cached commands are issued last, after the state and buttons reflect the
                        // new media.
                        MediaPlayerControllerMain.IssueCachedCommands();
                    }

                }
                catch
                {
                    //dont want errors to occur because the thread was still running when this pane is destroyed.
                }
            }
        }

        /// <summary>
        /// Looks up the four play and stop buttons from the DVD panels once and keeps them in
        /// fields. It then sets the play label to Pause while playing and to Play otherwise, and
        /// enables Stop only in Play and Pause. States not listed leave the buttons as they are.
        /// </summary>
        private void UpdateButtonStates()
        {
            if (this.ApplicationMenu != null)
            {
                if (btnMainPlay == null)
                {
                    btnMainPlay = this.ApplicationMenu.GetButton("DVDPanel", "btnPlay");
                }
                if (btnTransportPlay == null)
                {
                    btnTransportPlay = this.ApplicationMenu.GetButton("DVDTransportPanel", "btnPlay");
                }
                if (btnMainStop == null)
                {
                    btnMainStop = this.ApplicationMenu.GetButton("DVDPanel", "btnStop");
                }
                if (btnTransportStop == null)
                {
                    btnTransportStop = this.ApplicationMenu.GetButton("DVDTransportPanel", "btnStop");
                }

                switch (_playerState)
                {
                    case PlayerMode.Play:                        
                        // These labels are literal strings, whereas UpdateControlButtonStates
                        // passes its Play and Pause labels through LT.Get.
                        btnMainPlay.Text = "Pause";
                        btnTransportPlay.Text = "Pause";
                        btnMainStop.State = ButtonState.Normal;
                        btnTransportStop.State = ButtonState.Normal;
                        break;
                    case PlayerMode.Pause:
                        btnMainPlay.Text = "Play";
                        btnTransportPlay.Text = "Play";
                        btnMainStop.State = ButtonState.Normal;
                        btnTransportStop.State = ButtonState.Normal;
                        break;
                    case PlayerMode.FastForward:
                        btnMainPlay.Text = "Play";
                        btnTransportPlay.Text = "Play";
                        btnMainStop.State = ButtonState.Disabled;
                        btnTransportStop.State = ButtonState.Disabled;
                        break;
                    case PlayerMode.Rewind:
                        btnMainPlay.Text = "Play";
                        btnTransportPlay.Text = "Play";
                        btnMainStop.State = ButtonState.Disabled;
                        btnTransportStop.State = ButtonState.Disabled;
                        break;
                    case PlayerMode.Stop:
                        btnMainPlay.Text = "Play";
                        btnTransportPlay.Text = "Play";
                        btnMainStop.State = ButtonState.Disabled;
                        btnTransportStop.State = ButtonState.Disabled;
                        break;
                }
                // Pumps pending messages so that the changed buttons repaint immediately.
                Application.DoEvents();


            }
        }


        /// <summary>
        /// Takes the single player-state row and applies it to _playerState and the main play
        /// button.
        /// </summary>
        private void UpdatePlayerState(Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData.PlayerStateDataTable playerStateData)
        {
            Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData.PlayerStateRow currentState = GetCurrentStateDataRow(playerStateData);
            UpdateControlButtonStates(currentState);
        }

        /// <summary>
        /// Returns row 0, or null when the table is missing or empty. A null row makes the
        /// PlayState read in UpdateControlButtonStates throw, which is caught and published there,
        /// leaving _playerState unchanged.
        /// </summary>
        private Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData.PlayerStateRow GetCurrentStateDataRow(Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData.PlayerStateDataTable playerStateData)
        {
            if (playerStateData != null && playerStateData.Rows != null && playerStateData.Rows.Count > 0)
            {
                return (Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData.PlayerStateRow)playerStateData.Rows[0];
            }
            return null;
        }

        private void UpdateControlButtonStates(Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData.PlayerStateRow currentState)
        {
            try
            {
                // The row's PlayState is cast straight to PlayerMode, so both must use the same
                // numeric values.
                _playerState = (PlayerMode)currentState.PlayState;

            
                //Update the Play Button
                if (this.ApplicationMenu != null)
                {
                    MultiButton btnPlay = this.ApplicationMenu.GetButton("MainPanel", "btnPlay");

                    if (btnPlay != null)
                    {
                        if (_playerState == PlayerMode.Play)
                        {
                            btnPlay.Text = Torrimex.Toolkit.LanguageTranslation.LT.Get("Pause");
                        }
                        else
                        {
                            btnPlay.Text = Torrimex.Toolkit.LanguageTranslation.LT.Get("Play");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Torrimex.Toolkit.ExceptionManagement.ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Shows the player and sizes it to the panel. Any failure, such as having no player, is
        /// published rather than thrown.
        /// </summary>
        private void SetEntertainmentApplicationForMode(Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData applicationData)
        {
            try
            {
                this.winMediaPlayerMain.Visible = true;
                ResizeMediaPlayer();
            }
            catch (Exception ex)
            {
                Torrimex.Toolkit.ExceptionManagement.ExceptionManager.Publish(ex);
            }
        }


        /// <summary>
        /// Has the controller load the disc's contents into PaneData and rebuilds the grid from the
        /// Track table. The main scroll button is enabled only when the rows need more height than
        /// the grid has; if RowHeight were 50, 12 rows would need 600 and so enable scrolling in a
        /// 574-pixel grid.
        /// </summary>
        private void ShowCurrentCDDetails()
        {
            MediaPlayerControllerMain.DisplayCDRomContents(PaneData);
            _CDGrid.DeleteAllRows();

            foreach (Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData.TrackRow row in PaneData.Track.Rows)
            {
                _CDGrid.AddRow(row.Number.ToString(), new string[] { row.Number.ToString(), row.Name, row.Length}, true);
            }
            _CDGrid.ScrollToTop();

            if (this.ApplicationMenu != null)
            {
                MultiButton btnScroll = this.ApplicationMenu.GetButton("MainPanel", "btnScroll");

                if(_CDGrid.RowCount *_CDGrid.RowHeight> _CDGrid.Height)
                {
                    btnScroll.State = ButtonState.Normal;
                }
                else
                {
                    btnScroll.State = ButtonState.Disabled;
                }
            }
        }

        /// <summary>
        /// Matches the player to the panel's size only while it is visible.
        /// </summary>
        private void ResizeMediaPlayer()
        {
            try
            {
                if (winMediaPlayerMain.Visible == true)
                {
                    winMediaPlayerMain.Width = pnlPane.Width;
                    winMediaPlayerMain.Height = pnlPane.Height;
                }
            }
            catch (Exception ex)
            {
                Torrimex.Toolkit.ExceptionManagement.ExceptionManager.Publish(ex);
            }
        }


        #region +++ Update Now Playing Window ++++

        /// <summary>
        /// Only stores the message.
        /// </summary>
        private void HandlesEntertainmentUserErrorMessageSent(object sender, ErrorMessageEventArgs e)
        {
            _userErrorMessage = e.MessageToUser;
            
        }

        #endregion

        #region +++ Update Playlist Window ++++


        /// <summary>
        /// A lighter refresh than UpdatePane, used by IssueCommand when runUpdate is true. It
        /// copies now-playing data and the player state without checking for new media, updating
        /// the DVD buttons or issuing cached commands.
        /// </summary>
        private void UpdateEntertainmentPane()
        {
            try
            {
                UpdateNowPlayingData();
                UpdatePlayerState(PaneData.PlayerState);
            }
            catch (Exception ex)
            {
                Torrimex.Toolkit.ExceptionManagement.ExceptionManager.Publish(ex);
            }
        }
        #endregion
        #region +++ general stuff +++
        /// <summary>
        /// Chooses the view for whatever disc is now in the drive: CD, DVD or none. CDMediaChanged
        /// is raised for a CD and for removal but not for a DVD.
        /// </summary>
        internal void UpdateForNewMedia()
        {
            CDMediaChangedEventArgs e = new CDMediaChangedEventArgs();
            if(MediaPlayerControllerMain.IsPlayCDROMAvailable())
            {
                this.winMediaPlayerMain.Visible = false;
                labelInsertCD.Visible = false;
                _scrollButtons.Visible = true;

                // In record mode the pane data is filled before DoRecordCD, which reads Album row
                // 0, and the event reports Present; in play mode the grid is shown and the event
                // reports Inserted.
                if (_RecordMode)
                {
                    base.ApplicationMenu.SetCurrentPanel("RecordCDPanel");
                    CDRecordControl.Visible = true;
                    MediaPlayerControllerMain.DisplayCDRomContents(this._paneData);
                    DoRecordCD();
                    MediaPlayerControllerMain.PlayCDRom();
                    e.DiscState  = CDState.Present;
                }
                else
                {
                    base.ApplicationMenu.SetCurrentPanel("MainPanel");
                    _CDGrid.Visible = true;                    
                    trackProgressionMarker1.Visible = true;
                    MediaPlayerControllerMain.ReturnEntertainmentDataForCurrentPlaylist(PaneData);                    
                    MediaPlayerControllerMain.PlayCDRom();
                    e.DiscState  = CDState.Inserted;
                }
                OnCDMediaChanged(e);
            }
            else if (MediaPlayerControllerMain.IsPlayDVDAvailable())
            {

                labelInsertCD.Visible = false;
                _scrollButtons.Visible = false;
                base.ApplicationMenu.SetCurrentPanel("DVDPanel");
                winMediaPlayerMain.Visible = true;
                _CDGrid.Visible = false;
                trackProgressionMarker1.Visible = false;
                MediaPlayerControllerMain.PlayDVD();

                Mute m;
                // DVD audio follows the pane's border: unmuted when BorderVisible is true and
                // muted otherwise.
                if (this.BorderVisible)
                {
                    m = new Mute(false);
                }
                else
                {
                    m = new Mute(true);
                }
                IssueCommand(m);
                
            }
            else
            {
                e.DiscState  = CDState.Removed;
                base.ApplicationMenu.SetCurrentPanel("MainPanel");
                labelInsertCD.Visible = true;
                labelInsertCD.BringToFront();

                // Resetting the current track keeps the playlist handler from selecting a row left
                // over from the previous disc.
                _currentTrack = -1;
                if (_RecordMode)
                {
                    // The record marker is reset only when record mode is on, and the record view
                    // is hidden with it.
                    SetRecordProgressMarker(0);
                    CDRecordControl.Visible = false;
                }
                SetTrackProgressionMarker(0, 0);
                _CDGrid.Visible = false;
                // Emptied, so the playlist handler lists the next disc's tracks.
                _CDGrid.DeleteAllRows();
                trackProgressionMarker1.Visible = false;

                MediaPlayerControllerMain.ReturnEntertainmentDataForCurrentPlaylist(PaneData);
                OnCDMediaChanged(e);
            }
        }

        /// <summary>
        /// Ensures the player-state table holds a row, adding an empty one when it has none, so the
        /// controller always has row 0 to write into.
        /// </summary>
        private void UpdateNowPlayingData()
        {

            if (PaneData.PlayerState.Rows.Count < 1)
            {
                Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData.PlayerStateRow dr = PaneData.PlayerState.NewPlayerStateRow();
                
                PaneData.PlayerState.AddPlayerStateRow(dr);
            }
            MediaPlayerControllerMain.ReturnPlayerState((Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData.PlayerStateRow)PaneData.PlayerState.Rows[0]);
        }
        #endregion
        #region +++ media controlls ++++

        /// <summary>
        /// Loads playlists or albums into the controller. A selected track of 1 issues no Select;
        /// any other value is passed as NewPosition together with the requesting pane. PaneData is
        /// then refreshed from the new playlist.
        /// </summary>
        private void IssueCommandSetMedia(SetMedia setMediaCommand)
        {
            if (setMediaCommand.PlayFromPlaylist)
            {
                MediaPlayerControllerMain.PlayPlaylists(setMediaCommand.SelectedItems, setMediaCommand.SelectedTrack);
            }
            else
            {
                MediaPlayerControllerMain.PlayAlbums(setMediaCommand.SelectedItems);
            }
            if (setMediaCommand.SelectedTrack != 1)
            {
                Select selectCommand = new Select();
                selectCommand.NewPosition = setMediaCommand.SelectedTrack;
                selectCommand.PaneRequestingChange = setMediaCommand.PaneRequestingChange;
                IssueCommand(selectCommand);
            }
            MediaPlayerControllerMain.ReturnEntertainmentDataForCurrentPlaylist(PaneData);
        }

        /// <summary>
        /// CDMusic and DVDVideo are checked against the drive through the controller; every other
        /// mode counts as available.
        /// </summary>
        private bool IsNewModeAvailable(SetMode setModeCommand)
        {
            bool isNewModeAvailable = false;
            switch (setModeCommand.NewMode)
            {
                case Modes.CDMusic:
                    isNewModeAvailable = MediaPlayerControllerMain.IsPlayCDROMAvailable();
                    break;
                case Modes.DVDVideo:
                    isNewModeAvailable = MediaPlayerControllerMain.IsPlayDVDAvailable();
                    break;
                default:
                    isNewModeAvailable = true;
                    break;
            }
            return isNewModeAvailable;
        }
        #endregion
        #endregion
        #region +++ internal methods +++
        /// <summary>
        /// Replaces PaneData with a new instance filled with the controller's hard-disc music data,
        /// then refreshes the pane from it.
        /// </summary>
        internal void RefreshPlayList()
        {
            winMediaPlayerMain.mediaCollection.getAll();

            PaneData = new Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData();
            MediaPlayerControllerMain.ReturnHardDiscMusicData(PaneData);
            UpdatePane();
        }
        #endregion

        #region Events
        /// <summary>
        /// Labels the rewind or forward button with the scan speed. The speed is truncated and made
        /// positive, so a rate of -4.0 labels rewind "X4" and 8.0 labels forward "X8". A rate of
        /// exactly 1 clears both labels, and rates from 0 up to but not including 1 change nothing.
        /// </summary>
        private void _mediaPlayerControllerMain_DVDPlayBackRateChanged(object sender, double playbackRate)
        {
            MultiButton btnRewind = this.ApplicationMenu.GetButton("DVDTransportPanel", "btnRewind");
            MultiButton btnForward = this.ApplicationMenu.GetButton("DVDTransportPanel", "btnForward");

            int scanSpeed = (int)playbackRate;

            if (scanSpeed < 0)
            {
                scanSpeed = -1 * scanSpeed;
            }

            if (playbackRate == 1)
            {
                ResetForwardRewindButtons();
            }
            else if (playbackRate < 0)
            {
                this._ScanInProgress = true;
                btnRewind.AdditionalButtonText = "X" + scanSpeed.ToString();
                btnForward.AdditionalButtonText = "";
            }
            else if (playbackRate > 1)
            {
                this._ScanInProgress = true;
                btnRewind.AdditionalButtonText = "";
                btnForward.AdditionalButtonText = "X" + scanSpeed.ToString();
            }
        } 

        #region Host Events
        /// <summary>
        /// After UpdatePane has refreshed the player-state row, the one-based CurrentTrackNumber
        /// becomes a zero-based row that is selected and scrolled into view; "3" selects row 2. An
        /// empty track number leaves the grid as it is.
        /// </summary>
        private void winMediaPlayerMain_CurrentItemChange(object sender, AxWMPLib._WMPOCXEvents_CurrentItemChangeEvent e)
        {
            UpdatePane();

            Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData.PlayerStateRow state = null;

            if (PaneData.PlayerState.Rows.Count > 0)
            {
                state = (Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData.PlayerStateRow)PaneData.PlayerState.Rows[0];
                if (state != null && state.CurrentTrackNumber != String.Empty)
                {
                    int track = Convert.ToInt32(state.CurrentTrackNumber) - 1;
                    // Selecting the row raises the grid's RowSelected event, which runs
                    // _CDGrid_SelectedIndexChanged; by then the selected track matches the current
                    // one, so no jump follows.
                    _CDGrid.SetRowSelected(track, true, false);
                    _currentTrack = track;
                    _CDGrid.ScrollToRowIndex(track);


                }
            }
        }

        /// <summary>
        /// Refreshes only when the pane becomes visible, since UpdatePane does nothing while the
        /// pane is cached.
        /// </summary>
        private void EntertainmentPaneForm_VisibleChanged(object sender, EventArgs e)
        {
            if (this.Visible == true)
            {
                UpdatePane();
            }
        }

        /// <summary>
        /// A disc change reported by the controller leads to UpdatePane, which then runs
        /// UpdateForNewMedia once IsNewMediaPresent is set.
        /// </summary>
        private void _mediaPlayerControllerMain_MediaPlayerCDRomChanged(object sender, EventArgs e)
        {
            UpdatePane();
        }

        /// <summary>
        /// After the refresh, this is where the playback started automatically on a disc is stopped
        /// in record mode or when OnLoad turned autoplay off.
        /// </summary>
        private void winMediaPlayerMain_PlayStateChange(object sender, AxWMPLib._WMPOCXEvents_PlayStateChangeEvent e)
        {
            UpdatePane();

            // Only when record mode is on or autoplay was turned off at load: when the player
            // reports Playing, autoplay is re-enabled and a Stop is issued, so later play-state
            // changes no longer stop playback.
            if (this.RecordMode == true || this._autoPlay == false)
            {
                if (e.newState == (int)WMPLib.WMPPlayState.wmppsPlaying)
                {
                    this._autoPlay = true;
                    RunStopCommand();
                }
            }
        }

        /// <summary>
        /// Seeks with the marker's new value, which is on the same 0 to 100 scale that
        /// SetTrackProgressionMarker writes.
        /// </summary>
        private void trackProgressionMarker1_TrackProgressMarkerValueChanged(object sender, TrackProgressMarkerValueChangedEventArgs e)
        {
            IssueCommand(new Position(e.NewValue));
        }

        /// <summary>
        /// Moves the menu's scroller to the given value; it expects the NavScrollBar panel to hold
        /// a NavScroller.
        /// </summary>
        private void EntertainmentTrackListing_ChangeScroller(object sender, int newValue)
        {
            NavScroller scroller = (NavScroller)this.ApplicationMenu.GetControl("NavScrollBar", "NavScroller");
            scroller.Value = newValue;
        }     

        #endregion

        #region Ripper Events
        /// <summary>
        /// CurrentTrack is one-based; it is turned into a row index clamped at 0, so track 3
        /// highlights row 2. The row is highlighted only when it exists in the record grid, which
        /// during a rip lists just the selected tracks.
        /// </summary>
        private void _ripper_RipperProgressChanged(object sender, RipperProgressChangedEventArgs e)
        {
            int number = e.CurrentTrack - 1;
            if (number < 0)
            {
                number = 0;
            }

            if (number < this.CDRecordControl._recordGrid.RowCount)
            {
                this.CDRecordControl._recordGrid.SetRowSelected(number, true, false);
                this.CDRecordControl._recordGrid.ScrollToRowIndex(number);
                Application.DoEvents();
            }
            // Completion and abort are handled the same way: finished event, grid restored, disc
            // ejected. NextTrack is only forwarded as a per-track event.
            if (e.Process == RippingStage.RecordingFinished)
            {
                OnCDRecordingFinished(System.EventArgs.Empty);
                RecordingFinished();
                _ripper.EjectCD();
            }
            else if (e.Process == RippingStage.Aborted)
            {
                OnCDRecordingFinished(System.EventArgs.Empty);
                RecordingFinished();
                _ripper.EjectCD();
            }
            else if (e.Process == RippingStage.NextTrack)
            {
                OnCDRecordTrackFinished(e);
            }
        }
        #endregion

        #region Media Player pane Events
       
        /// <summary>
        /// Copies the controller's current playlist into PaneData and fills the play grid only when
        /// the grid is empty and tracks exist, which is why disc removal and ResetMediaPlayer empty
        /// the grid first. The current track is reselected, and in record mode the record view is
        /// filled too. With no tracks, the grid is cleared.
        /// </summary>
        void HandlesMediaPlayerPlaylistChanged(object sender, System.EventArgs e)
        {
            try
            {
                MediaPlayerControllerMain.ReturnEntertainmentDataForCurrentPlaylist(PaneData);
                if (_CDGrid.RowCount < 1 && PaneData.Track.Rows.Count > 0)
                {
                    _CDGrid.DeleteAllRows();

                    foreach (Torrimex.Obdatra.Data.LocalData.EntertainmentApplicationData.TrackRow row in PaneData.Track.Rows)
                    {
                        _CDGrid.AddRow(row.Number.ToString(), new string[] { row.Number.ToString(), row.Name, row.Length}, true);
                    }
                    _CDGrid.ScrollToTop();

                    //select the row
                    if (_currentTrack != -1)
                    {
                        _CDGrid.SetRowSelected(_currentTrack, true, false);
                        _CDGrid.ScrollToRowIndex(_currentTrack);
                    }

                    if (this._RecordMode == true)
                    {
                        DoRecordCD();
                    }
                }
                else if (PaneData.Track.Rows.Count == 0)
                {
                    _CDGrid.DeleteAllRows();
                }

            }
            catch (Exception ex)
            {
                Torrimex.Toolkit.ExceptionManagement.ExceptionManager.Publish(ex);
            }
        }
        #endregion

        #region Track Selector pane events

        /// <summary>
        /// Jumps to a clicked track, but only while playing. The row code is a one-based track
        /// number, and the jump is relative to _currentTrack: with current row 1, clicking track
        /// "5" gives row 4 and a FastForward Select of 3. Clicking the current track takes the
        /// Rewind branch with an increment of 0.
        /// </summary>
        private void _CDGrid_SelectedIndexChanged(object sender, GridRowSelectedEventArgs e)
        {
            if (e.NumRowsSelected > 0)
            {
                string[] sels = _CDGrid.SelectedRowCodes();
                int selTrack = Convert.ToInt32(sels[0]) - 1;
                if (_playerState == PlayerMode.Play)
                {
                    Select selectCommand = new Select();
                    // Shuffle is switched off around the jump so that the relative step counts
                    // tracks in disc order, and switched back on afterwards.
                    if (_shuffleOn)
                    {
                        Shuffle shuffleCommand = new Shuffle(false);
                        IssueCommand(shuffleCommand);
                    }
                    if (selTrack > _currentTrack)
                    {
                        selectCommand.FastForward = true;
                        selectCommand.IncrementNumber = (selTrack - _currentTrack);
                    }
                    else
                    {
                        selectCommand.Rewind = true;
                        selectCommand.IncrementNumber = (_currentTrack - selTrack);
                    }
                    IssueCommand(selectCommand);
                    if (_shuffleOn)
                    {
                        Shuffle shuffleCommand = new Shuffle(true);
                        IssueCommand(shuffleCommand);
                    }
                }
            }
            UpdatePane();
        }
        
        #region scroll events
        /// <summary>
        /// Applies the button to whichever grid is visible, checking the play grid first. The menu
        /// scroller is then set to the one-based index of the top visible row, so a top row of 0
        /// shows 1. With neither grid visible, the scroller is left unchanged.
        /// </summary>
        private void _scrollButtons_ButtonClicked(object sender, NavScrollButtonClickedEventArgs e)
        {
            int index = -1;
            NavScroller scroller = (NavScroller)this.ApplicationMenu.GetControl("NavScrollBar", "NavScroller");

            if (this._CDGrid.Visible)
            {
                switch (e.Button)
                {
                    case NavScrollButton.Top:
                        _CDGrid.ScrollToTop();
                        break;
                    case NavScrollButton.PageUp:
                        _CDGrid.ScrollPage(ScrollDirection.Up);
                        break;
                    case NavScrollButton.Up:
                        _CDGrid.Scroll(ScrollDirection.Up, 1);
                        break;
                    case NavScrollButton.Down:
                        _CDGrid.Scroll(ScrollDirection.Down, 1);
                        break;
                    case NavScrollButton.PageDown:
                        _CDGrid.ScrollPage(ScrollDirection.Down);
                        break;
                    case NavScrollButton.Bottom:
                        _CDGrid.ScrollToBottom();
                        break;
                }
                index = _CDGrid.CurrentTopRowIndex + 1;
            }
            else if (this.CDRecordControl.Visible)
            {
                switch (e.Button)
                {
                    case NavScrollButton.Top:
                        CDRecordControl._recordGrid.ScrollToTop();
                        break;
                    case NavScrollButton.PageUp:
                        CDRecordControl._recordGrid.ScrollPage(ScrollDirection.Up);
                        break;
                    case NavScrollButton.Up:
                        CDRecordControl._recordGrid.Scroll(ScrollDirection.Up, 1);
                        break;
                    case NavScrollButton.Down:
                        CDRecordControl._recordGrid.Scroll(ScrollDirection.Down, 1);
                        break;
                    case NavScrollButton.PageDown:
                        CDRecordControl._recordGrid.ScrollPage(ScrollDirection.Down);
                        break;
                    case NavScrollButton.Bottom:
                        CDRecordControl._recordGrid.ScrollToBottom();
                        break;
                }
                index = CDRecordControl._recordGrid.CurrentTopRowIndex + 1;
            }
            if (index != -1) scroller.Value = index;
        }
         #endregion
        #endregion
        #endregion

        #region Event Mediator callback methods

        /// <summary>
        /// The new bitrate value is not passed on; SetBitRate is called without arguments, as in
        /// the constructor.
        /// </summary>
        [EventMediatorInterface.EventHandlerAttribute(typeof(EventMediatorPublishableEvents.EntertainmentWMABitrateChangedEventArgs))]
        void OnBitRateChanged(EventMediatorPublishableEvents.RecordCDBitRateSetting bitRate)
        {
            if (_ripper != null)
            {
                _ripper.SetBitRate();
            }
        }

        /// <summary>
        /// Goes through IssueCommand, so the change is dropped while no player exists.
        /// </summary>
        [EventMediatorInterface.EventHandlerAttribute(typeof(EventMediatorPublishableEvents.EntertainmentCDVolumeChangedEventArgs))]
        void OnCDVolumeChanged(int newVolume)
        {
            Volume newVolumeCommand = new Volume(newVolume);
            IssueCommand(newVolumeCommand);
        }

        /// <summary>
        /// An empty location is ignored and the previous library folder is kept; the new one
        /// applies to the next call to RecordSelectedTracks.
        /// </summary>
        [EventMediatorInterface.EventHandlerAttribute(typeof(EventMediatorPublishableEvents.MusicLibraryChangedEventArgs))]
        void OnMediaLibraryChanged(string newMusicLocation)
        {
            if (newMusicLocation != string.Empty)
            {
                _MusicLibraryLocation = newMusicLocation;
            }
        }
        #endregion

    }
}
