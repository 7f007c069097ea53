/*
 * Hosts a Windows Media Player ActiveX control as an entertainment pane that plays either a DVD as
 * full video or an audio CD as a track grid with a progress bar and scroll buttons. DetectDisc
 * picks a drive from the player's CD-ROM collection, tells DVD from CD by whether the first
 * playlist item's source URL starts with "wmpdvd", and switches the visible controls, menu panel
 * and volume to match. The player's PlayStateChange, CurrentItemChange and CdromMediaChange events
 * feed SetUIState, grid selection and re-detection. The public Run* methods drive the player and
 * keep transport button states and labels in step. Shared fields hold the chosen drive index,
 * current track, scan state and separate DVD and CD volumes, and optical drive notifications
 * either re-detect, mark the pane unavailable or ask for an application restart.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AxWMPLib;
using WMPLib;
using Torrimex.Obdatra.Common;
using Torrimex.Obdatra.Common.UI;
using Torrimex.Obdatra.Logging;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.Applications.Entertainment.EntertainmentControls;
using Torrimex.Obdatra.EventMediator;
using Torrimex.Obdatra.EventMediatorInterface;
using Torrimex.Obdatra.EventMediatorPublishableEvents;
using Torrimex.Obdatra.Common.Enumerations;
using Torrimex.Obdatra.UI;
using Torrimex.Obdatra.UICanvas;
using Torrimex.Obdatra.LogicalDiskHelpers;
using Torrimex.Obdatra.SharedLocalModules;
using Torrimex.Obdatra.SetupProperties;
using Torrimex.Toolkit.LanguageTranslation;
using ButtonState = Torrimex.Obdatra.Common.UI.ButtonState;

namespace Torrimex.Obdatra.Applications.Entertainment
{
	/// <summary>
	/// Pane whose visible content is one of three mutually exclusive views: the full-size player
	/// for a DVD, the track grid with its scroll buttons and progress bar for a CD, or the centred
	/// label for messages such as "Insert DVD or CD" and media errors.
	/// </summary>
	public sealed class DVDVideoPaneForm : PaneBaseControl2D
	{
		/// <summary>
		/// Track list for an audio CD, with three columns (track number, name, duration); each
		/// row's key is the zero-based playlist index as a string.
		/// </summary>
		private NavGrid _cdGrid = new NavGrid();
		/// <summary>
		/// Localised once when the type is initialised and reused for every Play label this pane
		/// sets.
		/// </summary>
		private static readonly string _TextPlay = LT.Get("Play") ;
		private NavScrollButtons _cdGridButtons;
		/// <summary>
		/// Zero-based index of the track the grid shows as current; -1 until DetectDisc fills the
		/// grid. _cdGrid_RowSelected relies on it to know how many next/previous steps to send to
		/// the player.
		/// </summary>
		private int _currentTrack = -1;
		/// <summary>
		/// Index into the player's cdromCollection of the drive in use, or -1 when none is chosen;
		/// DetectDisc and CdromMediaChange set it, and it returns to -1 when the drive reports no
		/// disc.
		/// </summary>
		private int _CDDrive = -1;
		/// <summary>
		/// Drive specifier of the drive in use, refreshed on every play state change;
		/// OpticalRemoved compares it with the drives still present.
		/// </summary>
		private String _PlayingDrive = String.Empty;
		/// <summary>
		/// False while muted; SetUIState stops a CD that starts playing in this state and marks it
		/// for resuming.
		/// </summary>
		private bool _ActiveAudio = true;
		/// <summary>
		/// Starts true, so a DVD detected before SetMute(false) is called comes up at volume 0.
		/// </summary>
		private bool _DVDMuted = true;

		private static TraceLogFilter _TraceLogFilter = new TraceLogFilter("DVD");

		private const double _defaultForwardRewindRate = 1.0;

		/// <summary>
		/// Enabling autoplay runs disc detection straight away, except while paused, so that a
		/// paused DVD is not reloaded. DetectDisc itself does nothing while playing.
		/// </summary>
		public override bool DVDAutoPlay
		{
			get { return _DVDAutoPlay; }
			set
			{
                _TraceLogFilter.WriteLine(TraceLevel.Verbose, "Set DVD autoplay = {0}", value);
                _DVDAutoPlay = value;

                if (value && _currentState != WMPPlayState.wmppsPaused)
                {
                    DetectDisc();
                }
			}
		}

		private Label label1;
		private System.ComponentModel.Container components;
		private String[] mediaPaths = null;
		private Settings _appSettings;


		private AxWindowsMediaPlayer _WinMediaPlayerMain;
		private IWMPMedia _Media;
		private IWMPPlaylist _MediaPlaylist;
		private Label labelInsertDVD;
		// currentstate is to detect the actual official state
		private WMPPlayState _currentState = WMPPlayState.wmppsUndefined;
		/// <summary>
		/// Shows playback position as a percentage from 0 to 100; the timer moves it, and the user
		/// dragging it seeks the player.
		/// </summary>
		private TrackProgressionMarker _progressBar;
		private Timer _mediaTimer;
		/// <summary>
		/// True while fast forward or rewind runs at a rate other than 1.0; cleared by stop,
		/// play/pause, returning to rate 1.0, or the player playing or stopping on its own.
		/// </summary>
		private bool _scanning;
		private int _DVDVolume;
		private int _CDVolume;
		/// <summary>
		/// Set when a CD is stopped because audio is inactive, or relied on by
		/// ResumePlaybackIfPaused; the next resume plays and clears it.
		/// </summary>
		private bool _ResumePlay;
		private bool _DVDAutoPlay;

		public AxWindowsMediaPlayer MediaPlayer
		{
			get
			{
				return _WinMediaPlayerMain;
			}
		}

		/// <summary>
		/// Builds the grid, scroll buttons and progress bar inside pnlPane, starts the progress
		/// timer at the configured interval, loads the stored DVD and CD volumes, and subscribes to
		/// optical drive and event-mediator notifications. The modeParameter1 argument is not read
		/// here.
		/// </summary>
		public DVDVideoPaneForm(string[] mediaPathsInitial, String modeParameter1, Settings applicationSettings)
        {
			InitializeComponent();

			PageTitle = LT.Get("CD/DVD");
			ShowTitle = true;

			float[] columnWidths = {0.1f, 0.8f, 0.1f};
			CellAlign[] columnAlign = { CellAlign.Left, CellAlign.Left, CellAlign.Right};
			// Starts with the same 10/80/10 column split that OnResize uses for wide panes.
			_cdGrid.Initialise(3, 45, columnWidths, columnAlign);
			_cdGrid.RowSelected += new GridRowClickedEventHandler(_cdGrid_RowSelected);
			pnlPane.Controls.Add(_cdGrid);


			_cdGridButtons = new NavScrollButtons();
			_cdGridButtons.ButtonClicked += new NavScrollButtonClickedDelegate(_cdGridButtons_ButtonClicked);
			this.pnlPane.Controls.Add(_cdGridButtons);

			_progressBar = new TrackProgressionMarker();
			this.pnlPane.Controls.Add(_progressBar);
			_progressBar.TrackProgressMarkerValueChanged += new TrackProgressMarkerValueChangedEventHandler(_progressBar_TrackProgressMarkerValueChanged);

			_ApplicationType = ApplicationType.DVD;

			_appSettings = applicationSettings;
			mediaPaths = mediaPathsInitial;

			_mediaTimer = new Timer();
			_mediaTimer.Interval = _appSettings.UpdateTimerInterval;
			_mediaTimer.Tick+=new EventHandler(_mediaTimer_Tick);
			_mediaTimer.Enabled = true;

			_DVDVolume = GlobalProperties.Instance.EntertainmentDVDVolume;
			_CDVolume = GlobalProperties.Instance.EntertainmentCDVolume;

			DeviceVolumeMonitorForm.Instance.OnOpticalInserted += new DeviceVolumeAction(OpticalInserted);
			DeviceVolumeMonitorForm.Instance.OnOpticalRemoved += new DeviceVolumeAction(OpticalRemoved);

			// for receiving changed volumes
			EventMediatorFacade.Subscribe(this, true);


		}

		/// <summary>
		/// Mode0 hides the cursor and gives focus back to the last focused item of the current menu
		/// panel; any other mode shows the cursor and clears pane focus.
		/// </summary>
		public override void AppUIModeChanged(UIMode newMode)
		{
			bool newModeIsModeZero = newMode == UIMode.Mode0;
			CursorManager.Instance.CursorShowing(!newModeIsModeZero);

			if (newModeIsModeZero)
			{
				this._PaneFocusManager.SetFocus(_ApplicationMenu.CurrentPanel.LastFocus);
			}
			else
			{
				this._PaneFocusManager.SetFocus(null);
			}


			// Rectangle.Empty releases the clip in Mode0; other modes confine the cursor to the
			// pane's screen area.
			if (CursorManager.Instance.HasFeature(CursorFeature.ConstrainInApp))
			{
				// clip the cursor to the current user control
				Cursor.Clip = newModeIsModeZero ? Rectangle.Empty : pnlPane.RectangleToScreen(pnlPane.ClientRectangle);
			}
		}

		protected override UIMode PaneMode
		{
			get
			{
				return UIMode.Mode2;
			}
		}

		/// <summary>
		/// An empty CD-ROM collection marks the pane unavailable with a notice; otherwise it is
		/// available and notices are cleared.
		/// </summary>
		public void SetCDDVDAvailable()
		{

			if (_WinMediaPlayerMain.cdromCollection.count == 0)
			{				
				Available = false;
				Notices = new string[] { LT.Get("No DVD/CD Player Available") };
			}
			else
			{
				Available = true;
				Notices = null;
			}
		}

		/// <summary>
		/// Seeks by percentage: e.g. a marker value of 25 on a 200-second item gives percent 0.25,
		/// ms 200000, and position (200000 × 0.25) / 1000 = 50 seconds. Items reporting zero
		/// duration are not sought.
		/// </summary>
		private void _progressBar_TrackProgressMarkerValueChanged(object sender, TrackProgressMarkerValueChangedEventArgs e)
		{
			// update the play back

			if (_WinMediaPlayerMain.currentMedia.duration != 0)
			{
				double percent = Convert.ToDouble(e.NewValue ) / 100;
				int ms = Convert.ToInt32(_WinMediaPlayerMain.currentMedia.duration * 1000);
				double pos = (ms * percent)/1000;
				_WinMediaPlayerMain.Ctlcontrols.currentPosition = pos;
			}
		}

		/// <summary>
		/// Refreshes the marker only while the CD view is visible and the player has a current
		/// item, so DVD playback never moves it.
		/// </summary>
		private void _mediaTimer_Tick(object sender, EventArgs e)
		{
			if (_progressBar.Visible && _WinMediaPlayerMain != null && _WinMediaPlayerMain.currentMedia != null)
			{
				SetTrackProgressionMarker(_WinMediaPlayerMain.Ctlcontrols.currentPosition, _WinMediaPlayerMain.currentMedia.duration);
			}
		}

		/// <summary>
		/// Converts seconds to a whole percentage, truncated: position 50 of 200 gives 25. A zero
		/// duration leaves the marker at 0 instead of dividing by zero.
		/// </summary>
		private void SetTrackProgressionMarker(double currentPosition, double currentDuration)
		{
			int percent = 0;
			if (currentDuration != 0)
			{
				percent = (int)((currentPosition * 100) / currentDuration);
			}
			_progressBar.Value = percent;
		}

		/// <summary>
		/// Moves the player to the chosen row by stepping next() or previous() the difference in
		/// rows, e.g. current track 2 and row 5 gives three next() calls. Shuffle is switched off
		/// around the stepping so each step moves one track in list order, then switched back on.
		/// </summary>
		private void _cdGrid_RowSelected(object sender, GridRowSelectedEventArgs e)
		{
			// Shuffle state is read from the CD panel button's extra text rather than from the
			// player.
			bool shuffleOn = ApplicationMenu.GetButton("CDPanel", "btnShuffle").AdditionalButtonText == "On";
			if (shuffleOn == true)
			{
				_WinMediaPlayerMain.settings.setMode("shuffle",false);
			}
			if (e.NumRowsSelected > 0)
			{
                // With no current track yet, the selection is only recorded and the player is not
                // moved.
                if (_currentTrack != -1)
                {
                    if (e.SelectedRowIndex > _currentTrack)
                    {
                        int nextCount = e.SelectedRowIndex - _currentTrack;
                        for (int nextCounter = 0; nextCounter < nextCount; nextCounter++)
                        {
                            _WinMediaPlayerMain.Ctlcontrols.next();
                        }
                    }
                    else
                    {
                        int prevCount = _currentTrack - e.SelectedRowIndex;
                        for (int prevCounter = 0; prevCounter < prevCount; prevCounter++)
                        {
                            _WinMediaPlayerMain.Ctlcontrols.previous();
                        }
                    }
                }
                _currentTrack = e.SelectedRowIndex;

			}

			if (shuffleOn == true)
			{
				_WinMediaPlayerMain.settings.setMode("shuffle",true);
			}
		}

		/// <summary>
		/// Scrolls the track grid for the pressed button and then mirrors the new top row into the
		/// shared scroller, whose value is one-based (top row index 0 shows as 1).
		/// </summary>
		private void _cdGridButtons_ButtonClicked(object sender, NavScrollButtonClickedEventArgs e)
		{
			int newIndex = -1;
			NavScroller theScroller = (NavScroller)ApplicationMenu.GetControl("NavScrollBar", "NavScroller");
			
			if (_cdGrid.Visible)
			{
				switch (e.Button)
				{
					case NavScrollButton.Top:
						_cdGrid.ScrollToTop();
						break;
					case NavScrollButton.PageUp:
						this._cdGrid.ScrollPage(ScrollDirection.Up);
						break;
					case NavScrollButton.Up:
						this._cdGrid.Scroll(ScrollDirection.Up, 1);
						break;
					case NavScrollButton.Down:
						this._cdGrid.Scroll(ScrollDirection.Down, 1);
						break;
					case NavScrollButton.PageDown:
						this._cdGrid.ScrollPage(ScrollDirection.Down);
						break;
					case NavScrollButton.Bottom:
						this._cdGrid.ScrollToBottom();
						break;
				}
				newIndex = this._cdGrid.CurrentTopRowIndex + 1;
			}
			

			// A hidden grid leaves newIndex at -1, so the scroller is left unchanged.
			if (newIndex != -1)
			{
				theScroller.Value = newIndex;
			}

		}

		/// <summary>
		/// DVD playlists are recognised by a source URL beginning with "wmpdvd".
		/// </summary>
		private bool IsDVDInDrive()
		{
			
			return GetSourceURL().IndexOf("wmpdvd",0) == 0;
		}

		/// <summary>
		/// Plain negation of the DVD test, so it also reports true when GetSourceURL finds no
		/// source and returns an empty string.
		/// </summary>
		private bool IsCDInDrive()
		{
			return !(GetSourceURL().IndexOf("wmpdvd",0) == 0);
		}

		/// <summary>
		/// Walks from the chosen drive to its playlist's first item and returns that item's source
		/// URL; any missing step (no drive chosen, index past the collection, the "No Disc in
		/// Drive" playlist, an empty playlist) returns String.Empty. Also refreshes _MediaPlaylist
		/// and _Media as a side effect.
		/// </summary>
		private string GetSourceURL()
		{
            if (_CDDrive != -1)
            {
                if (_WinMediaPlayerMain.cdromCollection.count > 0)
                {
                    if (_WinMediaPlayerMain.cdromCollection.count > _CDDrive)
                    {
                        _MediaPlaylist = _WinMediaPlayerMain.cdromCollection.Item(_CDDrive).Playlist;
                        if (_MediaPlaylist != null)
                        {
                            if (String.Compare(_MediaPlaylist.name, "No Disc in Drive") != 0)
                            {
                                if (_MediaPlaylist.count > 0)
                                {
                                    _Media = _MediaPlaylist[0];
                                    if (_Media != null)
                                    {
                                        _TraceLogFilter.WriteLine(TraceLevel.Verbose, "source = \"{0}\"", _Media.sourceURL);
                                        return _Media.sourceURL;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return String.Empty;
		}

		/// <summary>
		/// A disc counts as present when the chosen drive's playlist has any name other than "No
		/// Disc in Drive"; it refreshes _MediaPlaylist too.
		/// </summary>
		private bool IsDiscInDrive()
		{
            if (_CDDrive != -1)
            {
                if (_WinMediaPlayerMain.cdromCollection.count > 0)
                {
                    if (_WinMediaPlayerMain.cdromCollection.count > _CDDrive)
                    {
                        _MediaPlaylist = _WinMediaPlayerMain.cdromCollection.Item(_CDDrive).Playlist;
                        if (String.Compare(_MediaPlaylist.name, "No Disc in Drive") != 0)
                        {
                            return true;
                        }
                    }
                }
            }
			return false;
		}

		/// <summary>
		/// Unsubscribing from the drive monitor comes first, so no insert or remove notification
		/// reaches the pane while it is being torn down.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The player is stopped before it is disposed, and the COM wrappers for media and
			// playlist are fully released and cleared so a second Dispose does nothing. Items that
			// are not COM objects have nothing to release. A disposed pane no longer answers drive
			// notifications (it would ask for a restart when its drive is removed).
			DeviceVolumeMonitorForm.Instance.OnOpticalInserted -= new DeviceVolumeAction(OpticalInserted);
			DeviceVolumeMonitorForm.Instance.OnOpticalRemoved -= new DeviceVolumeAction(OpticalRemoved);
			GC.Collect();
			if (_WinMediaPlayerMain != null)
			{
				if (!_WinMediaPlayerMain.Disposing)
				{
					_WinMediaPlayerMain.Ctlcontrols.stop();
					_WinMediaPlayerMain.Dispose();
				}

				_WinMediaPlayerMain = null;
			}
			if (_Media != null && Marshal.IsComObject(_Media))
			{
				Marshal.FinalReleaseComObject(_Media);
				_Media= null;
			}
			if (_MediaPlaylist != null && Marshal.IsComObject(_MediaPlaylist))
			{
				Marshal.FinalReleaseComObject(_MediaPlaylist);
				_MediaPlaylist = null;
			}
			if( disposing )
			{
				// The progress timer stops ticking with the pane.
				_mediaTimer.Dispose();
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		/// <summary>
		/// Interface the the pane containing this pause. Signals this pane to resume play if it was paused by PausePlaybackIfPlaying().
		/// </summary>
		/// <returns></returns>
		public override void PausePlaybackIfPlaying()
		{
			// Only a DVD that is playing or scanning is paused; a CD is left as it is.
			if (IsDVDInDrive())
			{
				WMPPlayState playState = _WinMediaPlayerMain.playState;
				if (playState == WMPPlayState.wmppsPlaying || playState == WMPPlayState.wmppsScanForward || playState == WMPPlayState.wmppsScanReverse )
				{
					_WinMediaPlayerMain.Ctlcontrols.pause();
					_TraceLogFilter.WriteLine(TraceLevel.Verbose, "After pausing, play state = {0}", _WinMediaPlayerMain.playState);
					// When pause does not leave the player in the paused state, playback is
					// stopped instead so that nothing keeps playing.
					if (_WinMediaPlayerMain.playState != WMPPlayState.wmppsPaused)
					{
						_WinMediaPlayerMain.Ctlcontrols.stop();
					}
				}
			}
		}

		/// <summary>
		/// Interface the the pane containing this pause. Call this methodto resume play if it was paused by PausePlaybackIfPlaying().
		/// </summary>
		public override void ResumePlaybackIfPaused()
		{			
			// A DVD resumes when paused or when marked for resuming; a CD resumes only when
			// marked, i.e. after SetUIState stopped it.
			if (IsDVDInDrive())
			{
				if (_WinMediaPlayerMain.playState == WMPPlayState.wmppsPaused || _ResumePlay)
				{
					_ResumePlay = false;
					_WinMediaPlayerMain.Ctlcontrols.play();	
				}
			}
			else if (IsCDInDrive())
			{
				if (_ResumePlay)
				{
					_ResumePlay = false;
					_WinMediaPlayerMain.Ctlcontrols.play();	
				}
			}
		}

		/// <summary>
		/// Signals whether the audio is currently mute or not.
		/// </summary>
		/// <param name="muteOn"></param>
		public override void SetMute(bool muteOn)
		{
			// Both flags are kept opposite; CurrentItemChange and DetectDisc read _DVDMuted,
			// SetUIState reads _ActiveAudio.
			_ActiveAudio = !muteOn;
			_DVDMuted = muteOn;

			// Unmuting a DVD restores its stored volume, since DetectDisc and CurrentItemChange
			// may have set it to 0 while muted.
			if (!_DVDMuted)
			{
				if (IsDVDInDrive())
				{
					_WinMediaPlayerMain.settings.volume = _DVDVolume;	
				}
			}
			_WinMediaPlayerMain.settings.mute = muteOn;
		}

		/// <summary>
		/// Player and message label fill the area inside the four border panels; the grid and
		/// progress bar split the available region 90/10 vertically beside the scroller column on
		/// the right.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);

			// exit if we haven't finished initialising
			if (labelInsertDVD == null || _cdGrid == null || _cdGridButtons == null || _progressBar == null || _currentTheme == null)
				return;

			_WinMediaPlayerMain.Location = new Point(pnlBorderLeft.Right, pnlBorderTop.Bottom)	;
			_WinMediaPlayerMain.Size = new Size(Width - pnlBorderLeft.Width - pnlBorderRight.Width, Height - pnlBorderTop.Height - pnlBorderBottom.Height);
			labelInsertDVD.Location = new Point(pnlBorderLeft.Right, pnlBorderTop.Bottom)	;
			labelInsertDVD.Size = new Size(Width - pnlBorderLeft.Width - pnlBorderRight.Width, Height - pnlBorderTop.Height - pnlBorderBottom.Height);

			_cdGridButtons.Location = new Point(this.AvailableRegion.Right - _currentTheme.GetDimension(ThemeDimension.ScrollerWidth), AvailableRegion.Top);
			_cdGridButtons.Size = new Size(_currentTheme.GetDimension(ThemeDimension.ScrollerWidth), AvailableRegion.Height);

			SizeF screenRes = _currentTheme.CurrentScreenResolution;

			// In a narrow pane the name column shrinks: e.g. at a screen width of 1024, any
			// available width under 819.2 pixels switches to 20/50/30 instead of 10/80/10.
			if (this.AvailableRegion.Width < screenRes.Width * 0.8f)
			{
				_cdGrid.ResizeColumns(new float[] {0.2f, 0.5f, 0.3f});
			}
			else
			{
				_cdGrid.ResizeColumns(new float[] {0.1f, 0.8f, 0.1f});
			}

			_cdGrid.Location = AvailableRegion.Location;
			_cdGrid.Size = new Size(AvailableRegion.Width - _cdGridButtons.Width, (int)(AvailableRegion.Height * 0.9f));

			// A grid that now fits without scrolling is reset to the top so no rows stay hidden
			// above it.
			if (!_cdGrid.GridIsScrollable())
			{
				_cdGrid.ScrollToTop();
			}

			_progressBar.Location = new Point(_cdGrid.Left, _cdGrid.Bottom);
			_progressBar.Size = new Size(AvailableRegion.Width - _cdGridButtons.Width, (int)(AvailableRegion.Height * 0.1f));
		}

		/// <summary>
		/// Pushes the new theme into the child controls and then re-runs layout, since OnResize
		/// reads theme dimensions such as the scroller width.
		/// </summary>
		protected override void RefreshTheme()
		{
			base.RefreshTheme ();

			if (_cdGridButtons != null)
			{
				_cdGridButtons.CurrentTheme = _currentTheme;
			}
			if (_cdGrid != null)
			{
				_cdGrid.CurrentTheme = _currentTheme;
			}
			this.OnResize(EventArgs.Empty);
		}

		#region Component Designer generated code
		
		protected override void OnLoad(EventArgs e) 
		{
			base.OnLoad(e);
		}
	

		/// <summary>
		/// Central reaction to player state: records the state, ends any scan, records the drive in
		/// use, then sets every transport button for the new state. Without a disc, all buttons
		/// except next/previous DVD and the CD scroll button are switched off.
		/// </summary>
		private void SetUIState(WMPPlayState newState)
		{
			_currentState = newState;
			// A scan also ends when the player itself plays at normal speed or stops (a reverse
			// scan reaching the start, a scan reaching the end of the disc).
			if (_scanning && (newState == WMPPlayState.wmppsPlaying || newState == WMPPlayState.wmppsStopped))
			{
				_scanning = false;
				_WinMediaPlayerMain.settings.rate = 1.0;
				ResetForwardRewindButtons();
			}
            // This specifier is what OpticalRemoved later looks for among the connected drives.
            if (_CDDrive != -1)
            {
                _PlayingDrive = _WinMediaPlayerMain.cdromCollection.Item(_CDDrive).driveSpecifier;
            }
            else
            {
                _PlayingDrive = String.Empty;
            }
			MultiButton btnPlay = ApplicationMenu.GetButton("MainPanel","btnPlay");
			MultiButton btnStop = ApplicationMenu.GetButton("MainPanel","btnStop");
			MultiButton btnMenu = ApplicationMenu.GetButton("MainPanel","btnMenu");
			MultiButton btnTransMenu = ApplicationMenu.GetButton("MainPanel","btnTransportMenu");
			MultiButton btnFullScreen = ApplicationMenu.GetButton("MainPanel","btnFullScreen");

			MultiButton btnForward = ApplicationMenu.GetButton("DVDTransportPanel","btnForward");
			MultiButton btnRewind = ApplicationMenu.GetButton("DVDTransportPanel","btnRewind");
			MultiButton btnNextDVD = ApplicationMenu.GetButton("DVDTransportPanel","btnNext");
			MultiButton btnPrevDVD = ApplicationMenu.GetButton("DVDTransportPanel","btnPrevious");
			MultiButton btnPlayDVD = ApplicationMenu.GetButton("DVDTransportPanel","btnPlay");
			MultiButton btnStopDVD = ApplicationMenu.GetButton("DVDTransportPanel","btnStop");

			MultiButton btnPlayCD = ApplicationMenu.GetButton("CDPanel","btnPlay");
			MultiButton btnNextCD = ApplicationMenu.GetButton("CDPanel","btnNext");
			MultiButton btnPrevCD = ApplicationMenu.GetButton("CDPanel","btnPrevious");
			MultiButton btnScrollCD = ApplicationMenu.GetButton("CDPanel","btnScroll");

			if (IsDiscInDrive())
			{
				// The DVD menu and transport-menu buttons, switched off while no disc is in or the
				// player is between states, come back with a disc.
				btnMenu.State = ButtonState.Active;
				btnTransMenu.State = ButtonState.Active;
				switch (newState)
				{
					case WMPPlayState.wmppsStopped:								
						btnStopDVD.State = ButtonState.Inactive;
						btnStop.State = ButtonState.Inactive;
						btnPlayCD.State = ButtonState.Active;
						btnPlay.State = ButtonState.Active;
						btnPlayDVD.State = ButtonState.Active;
						btnForward.State = ButtonState.Inactive;
						btnRewind.State = ButtonState.Inactive;
						btnNextCD.State = ButtonState.Active;
						btnPrevCD.State = ButtonState.Active;
						btnNextDVD.State = ButtonState.Inactive;
						btnPrevDVD.State = ButtonState.Inactive;
						btnFullScreen.State = ButtonState.Inactive;
						btnPlayDVD.Text = _TextPlay;
						btnPlay.Text = _TextPlay;
						btnPlayCD.Text = _TextPlay;

						break;

					case WMPPlayState.wmppsPlaying:
						btnStopDVD.State = ButtonState.Active;
						btnStop.State = ButtonState.Active;
						btnPlayCD.State = ButtonState.Active;
						btnPlay.State = ButtonState.Active;
						btnPlayDVD.State = ButtonState.Active;
						btnNextDVD.State = ButtonState.Active;
						btnPrevDVD.State = ButtonState.Active;
						btnForward.State = ButtonState.Active;
						btnFullScreen.State = ButtonState.Active;
						btnRewind.State = ButtonState.Active;
						btnNextCD.State = ButtonState.Active;
						btnPrevCD.State = ButtonState.Active;
						string pause = LT.Get("Pause");
						btnPlayCD.Text = pause;
						btnPlayDVD.Text = pause;
						btnPlay.Text = pause;
						// A CD that starts while audio is muted is stopped at once and flagged so
						// ResumePlaybackIfPaused plays it later.
						if (_ActiveAudio == false && IsCDInDrive())
						{
							_WinMediaPlayerMain.Ctlcontrols.stop();
							_ResumePlay = true;
						}

						// A DVD that starts playing on its own while autoplay is off is stopped.
						if (!_DVDAutoPlay && !IsCDInDrive())
						{
							_WinMediaPlayerMain.Ctlcontrols.stop();
						}
						break;

					case WMPPlayState.wmppsPaused:
						btnStopDVD.State = ButtonState.Active;
						btnStop.State = ButtonState.Active;
						btnPlayCD.State = ButtonState.Active;
						btnPlay.State = ButtonState.Active;
						btnPlayDVD.State = ButtonState.Active;
						btnNextDVD.State = ButtonState.Inactive;
						btnPrevDVD.State = ButtonState.Inactive;
						btnForward.State = ButtonState.Inactive;
						btnRewind.State = ButtonState.Inactive;
						btnFullScreen.State = ButtonState.Inactive;
						btnNextCD.State = ButtonState.Active;
						btnPrevCD.State = ButtonState.Active;
						btnPlayCD.Text = _TextPlay;
						btnPlayDVD.Text = _TextPlay;
						btnPlay.Text = _TextPlay;	

						break;

					case WMPPlayState.wmppsReady:
						btnStopDVD.State = ButtonState.Inactive;
						btnStop.State = ButtonState.Inactive;
						btnPlayCD.State = ButtonState.Active;
						btnPlay.State = ButtonState.Active;
						btnPlayDVD.State = ButtonState.Active;
						btnNextDVD.State = ButtonState.Inactive;
						btnFullScreen.State = ButtonState.Inactive;
						btnForward.State = ButtonState.Inactive;
						btnRewind.State = ButtonState.Inactive;
						btnPrevDVD.State = ButtonState.Inactive;
						btnNextCD.State = ButtonState.Active;
						btnPrevCD.State = ButtonState.Active;

						btnPlayCD.Text = _TextPlay;
						btnPlayDVD.Text = _TextPlay;
						btnPlay.Text = _TextPlay;

						break;

					case WMPPlayState.wmppsScanForward:
						btnStopDVD.State = ButtonState.Active;
						btnStop.State = ButtonState.Active;
						btnPlayCD.State = ButtonState.Active;
						btnPlay.State = ButtonState.Active;
						btnPlayDVD.State = ButtonState.Active;
						btnForward.State = ButtonState.Active;
						btnRewind.State = ButtonState.Inactive;
						btnNextCD.State = ButtonState.Inactive;
						btnPrevCD.State = ButtonState.Inactive;
						btnNextDVD.State = ButtonState.Inactive;
						btnPrevDVD.State = ButtonState.Inactive;
						btnFullScreen.State = ButtonState.Inactive;
						btnPlayCD.Text = _TextPlay;
						btnPlayDVD.Text = _TextPlay;
						btnPlay.Text = _TextPlay;

						break;

					case WMPPlayState.wmppsScanReverse:
						btnStopDVD.State = ButtonState.Active;
						btnStop.State = ButtonState.Active;
						btnPlayCD.State = ButtonState.Active;
						btnPlay.State = ButtonState.Active;
						btnPlayDVD.State = ButtonState.Active;
						btnForward.State = ButtonState.Inactive;
						btnRewind.State = ButtonState.Active;
						btnFullScreen.State = ButtonState.Inactive;
						btnNextCD.State = ButtonState.Inactive;
						btnPrevCD.State = ButtonState.Inactive;
						btnNextDVD.State = ButtonState.Inactive;
						btnPrevDVD.State = ButtonState.Inactive;
						btnPlayCD.Text = _TextPlay;
						btnPlayDVD.Text = _TextPlay;
						btnPlay.Text = _TextPlay;	

						break;
					// Covers the remaining states, such as transitioning, buffering or undefined,
					// in which play and transport controls are off but CD track stepping stays on.
					default:
						btnStopDVD.State = ButtonState.Inactive;
						btnStop.State = ButtonState.Inactive;
						btnPlayCD.State = ButtonState.Inactive;
						btnTransMenu.State = ButtonState.Inactive;
						btnPlayDVD.State = ButtonState.Inactive;
						btnForward.State = ButtonState.Inactive;
						btnRewind.State = ButtonState.Inactive;
						btnPlay.State = ButtonState.Inactive;
						btnPrevCD.State = ButtonState.Active;
						btnNextCD.State = ButtonState.Active;
						btnNextDVD.State = ButtonState.Inactive;
						btnPrevDVD.State = ButtonState.Inactive;
						btnFullScreen.State = ButtonState.Inactive;
						btnPlayDVD.Text = _TextPlay;
						btnPlay.Text = _TextPlay;
						btnPlayCD.Text = _TextPlay;

						break;
				}

			}
			else
			{
				btnPlayCD.State = ButtonState.Inactive;
				btnForward.State = ButtonState.Inactive;
				btnRewind.State = ButtonState.Inactive;
				btnPlay.State = ButtonState.Inactive;
				btnTransMenu.State = ButtonState.Inactive;
				btnPrevCD.State = ButtonState.Inactive;
				btnNextCD.State = ButtonState.Inactive;
				btnStopDVD.State = ButtonState.Inactive;
				btnStop.State = ButtonState.Inactive;
				btnMenu.State = ButtonState.Inactive;
				btnPlayDVD.State = ButtonState.Inactive;
				btnFullScreen.State = ButtonState.Inactive;

				btnPlayDVD.Text = _TextPlay;
				btnPlay.Text = _TextPlay;
				btnPlayCD.Text = _TextPlay;
			}
		}

		public override bool IsFullScreen()
		{
			return _WinMediaPlayerMain.fullScreen;
		}

		/// <summary>
		/// Clears the rate numbers shown on the forward and rewind buttons.
		/// </summary>
		private void ResetForwardRewindButtons()
		{
			MultiButton btnRewind = ApplicationMenu.GetButton("DVDTransportPanel","btnRewind");
			MultiButton btnForward = ApplicationMenu.GetButton("DVDTransportPanel","btnForward");
			btnRewind.AdditionalButtonText = String.Empty;
			btnForward.AdditionalButtonText = String.Empty;
		}

		/// <summary>
		/// Picks a drive if none is chosen, then shows the view for what is in it: the full-size
		/// player for a DVD (only with autoplay on), the filled track grid for a CD, or the insert
		/// message when the drive has no disc or is busy. It does nothing while playing, so a
		/// playing disc is not reloaded.
		/// </summary>
		private void DetectDisc()
		{
            if (_currentState == WMPPlayState.wmppsPlaying)
            {
                return;
            }

			// Each index is taken in turn and the loop stops at the first drive with a disc, e.g.
			// with three drives and a disc only in the second, _CDDrive ends at 1. With no disc
			// anywhere it ends at the last index; with no drives it stays -1.
			if (_CDDrive == -1)
			{
				// search media list for cd that has media
				for (int index = 0; index < _WinMediaPlayerMain.cdromCollection.count; index++)
				{
					_CDDrive = index;
					if (_WinMediaPlayerMain.cdromCollection.Item(index).Playlist.name != "No Disc in Drive")
					{
						break;
					}
				}
			}

			if (_CDDrive != -1)
			{
				Available = true;
				if (_WinMediaPlayerMain.cdromCollection.count > _CDDrive)
				{
					_MediaPlaylist = _WinMediaPlayerMain.cdromCollection.Item(_CDDrive).Playlist;
					if (String.Compare(_MediaPlaylist.name,"No Disc in Drive") != 0 && String.Compare(_MediaPlaylist.name,"Drive busy...") != 0)
					{
						if (_MediaPlaylist.count > 0)
						{
							_Media = _MediaPlaylist[0];
							if (_Media != null)
							{
								// Without autoplay a DVD leaves the views untouched and is not
								// assigned to the player.
								if (_Media.sourceURL.IndexOf("wmpdvd",0) == 0)
								{
									if (_DVDAutoPlay)
									{
										ApplicationMenu.SetCurrentPanel("MainPanel");
										_WinMediaPlayerMain.Visible = true;
										_WinMediaPlayerMain.Width = this.Width - this.pnlBorderLeft.Width - this.pnlBorderRight.Width;
										_WinMediaPlayerMain.Height = this.Height - this.pnlBorderTop.Height - this.pnlBorderBottom.Height;
										labelInsertDVD.Visible = false;
										_cdGrid.Visible = false;
										_cdGridButtons.Visible = false;
										_progressBar.Visible = false;
										_WinMediaPlayerMain.BringToFront();
										_WinMediaPlayerMain.currentPlaylist = _MediaPlaylist;
										if (!_WinMediaPlayerMain.fullScreen)
										{
											// Hides the player's own controls, as the application
											// menu supplies transport buttons.
											_WinMediaPlayerMain.uiMode = "none";
										}
										if (_DVDMuted)
										{
											_WinMediaPlayerMain.settings.volume = 0;
										}
										else
										{
											_WinMediaPlayerMain.settings.volume = _DVDVolume;	
										}
									}
								}
								else
								{
									ApplicationMenu.SetCurrentPanel("CDPanel");
									_cdGrid.Visible = true;
									_cdGridButtons.Visible = true;
									_progressBar.Visible = true;
									labelInsertDVD.Visible = false;
									_WinMediaPlayerMain.Visible = false;
									_cdGrid.BringToFront();
									_cdGrid.DeleteAllRows();
									// Rows show one-based track numbers, e.g. the first item
									// appears as "1" with key "0".
									for (int index = 0; index < _MediaPlaylist.count; index++)
									{
										IWMPMedia item = _MediaPlaylist[index];
										string[] def = {(index+1).ToString(), item.name, item.durationString};
										_cdGrid.AddRow(index.ToString() ,def);
									}
	
									// The first track is marked current without moving the player,
									// matching _currentTrack = 0.
									_cdGrid.SetRowSelected(0, true, false);
                                    _currentTrack = 0;
									_cdGrid.ScrollToTop();
									if (_MediaPlaylist.count > 0)
									{
										ApplicationMenu.GetButton("CDPanel","btnNext").State = ButtonState.Active;
										ApplicationMenu.GetButton("CDPanel","btnPrevious").State = ButtonState.Active;
										ApplicationMenu.GetButton("CDPanel","btnScroll").State = ButtonState.Active;
									}
									else
									{
										ApplicationMenu.GetButton("CDPanel","btnNext").State = ButtonState.Inactive;
										ApplicationMenu.GetButton("CDPanel","btnPrevious").State = ButtonState.Inactive;
										ApplicationMenu.GetButton("CDPanel","btnScroll").State = ButtonState.Inactive;
									}
									// Only CD volume is applied here; CD playback is never muted
									// at this point.
									_WinMediaPlayerMain.currentPlaylist = _MediaPlaylist;
									_WinMediaPlayerMain.settings.volume = _CDVolume;	
								}
							}
						}
					}
					else
					{
						//no disc in drive
						_CDDrive = -1;
						// Updating buttons with an undefined state switches the transport controls
						// off while no disc is ready.
						SetUIState(WMPPlayState.wmppsUndefined);

						ApplicationMenu.GetButton("CDPanel","btnScroll").State = ButtonState.Inactive;
						ApplicationMenu.GetButton("CDPanel","btnPlay").State = ButtonState.Inactive;
						ApplicationMenu.SetCurrentPanel("CDPanel");
						_WinMediaPlayerMain.Visible = false;
						_cdGrid.Visible = false;
						_cdGridButtons.Visible = false;
						_progressBar.Visible = false;
						labelInsertDVD.Text = LT.Get("Insert DVD or CD");
						labelInsertDVD.Visible = true;
						labelInsertDVD.BringToFront();
					}
				}
			}
			else
			{
				// Reached only when the collection has no drives at all.
				this.Available = false;
				this.Notices = new string[] { LT.Get("No DVD/CD Player Available") };
			}
		}

		#region Cd Drive helpers


		/// <summary>
		/// Checks each connected optical drive against the player's CD-ROM collection; the flag is
		/// true for a drive that the collection knows, and the loop stops at the first drive it
		/// does not know. If every drive is known, a pane previously marked unavailable becomes
		/// available and detects its disc; otherwise playback is paused and the user is asked to
		/// restart, since the player only lists drives present when it started.
		/// </summary>
		private void OpticalInserted(int aMask)
		{
			bool noNewDriveFound = false;

			string[] opticalDrives = RemovableDriveHelper.Instance.OpticalDrivesAsArray;

			foreach (string opticalDrive in opticalDrives)
			{
				noNewDriveFound = false;
				for (int index = 0; index < _WinMediaPlayerMain.cdromCollection.count; index++)
				{
					if (opticalDrive == _WinMediaPlayerMain.cdromCollection.Item(index).driveSpecifier)
					{
						noNewDriveFound = true;
					}
				}
				
				if (!noNewDriveFound)
					break;

			}

			// if there are new drives, go ask the user if we can restart
			if (noNewDriveFound)
			{
				if (!Available)
				{
					Available = true;
					DetectDisc();
				}
			}
			else
			{
				PausePlaybackIfPlaying();

				ShowMessage("You must restart Obdatra before you can use the newly connected drive. Restart now?" , "New Drive Inserted", LT.Get("Ok"), LT.Get("Cancel"), new NavMessageResponseDelegate(OnCloseObdatraConfirm));
			}


		}

		/// <summary>
		/// The drive in use still being connected ends the check. If it has gone, a restart is
		/// requested; if no drive was in use, the pane becomes unavailable only when no optical
		/// drives remain.
		/// </summary>
		private void OpticalRemoved(int aMask)
		{
			bool driveFound = false;
			string[] opticalDrives = RemovableDriveHelper.Instance.OpticalDrivesAsArray;

			foreach (string opticalDrive in opticalDrives)
			{
				if  (opticalDrive == _PlayingDrive)
				{
					driveFound = true;
					break;
				}
			}

			if (driveFound)
				return;

			if (_PlayingDrive != String.Empty)
			{
				AppRestarter.Instance.RequestApplicationRestart(true);
				return;
			}
			if (RemovableDriveHelper.Instance.OpticalDrivesAsArray.Length == 0)
			{
				Available = false;
				Notices = new string[] {"No Drive Available"};
			}


		}

		/// <summary>
		/// Reply to the new-drive prompt: confirming requests a restart, declining resumes the
		/// playback that OpticalInserted paused.
		/// </summary>
		private void OnCloseObdatraConfirm(object sender, NavMessageResponseEventArgs e)
		{
			if (e.Confirmed)
			{
				AppRestarter.Instance.RequestApplicationRestart(true);
				return;
			}

			ResumePlaybackIfPaused();
		}


		#endregion

		/// <summary>
		/// Creates the player and the two labels and wires the player's click, mouse, item, CD-ROM,
		/// play state, open state and error events; the player is loaded from saved OCX state held
		/// in the form's resources.
		/// </summary>
		private void InitializeComponent()
        {
			ResourceManager resources = new ResourceManager(typeof(DVDVideoPaneForm));
			this._WinMediaPlayerMain = new AxWindowsMediaPlayer();
			this.label1 = new System.Windows.Forms.Label();
			this.labelInsertDVD = new System.Windows.Forms.Label();
			this.pnlPane.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this._WinMediaPlayerMain)).BeginInit();
			this.SuspendLayout();
			// 
			// pnlPane
			// 
			this.pnlPane.Controls.Add(this._WinMediaPlayerMain);
			this.pnlPane.Controls.Add(this.labelInsertDVD);
			this.pnlPane.Name = "pnlPane";
			this.pnlPane.Size = new System.Drawing.Size(584, 590);
			this.pnlPane.Controls.SetChildIndex(this.pnlMenus, 0);
			this.pnlPane.Controls.SetChildIndex(this.labelInsertDVD, 0);
			this.pnlPane.Controls.SetChildIndex(this._WinMediaPlayerMain, 0);
			// 
			// pnlMenus
			// 
			this.pnlMenus.Name = "pnlMenus";
			// 
			// _WinMediaPlayerMain
			// 
			this._WinMediaPlayerMain.ContainingControl = this;
			this._WinMediaPlayerMain.Enabled = true;
			this._WinMediaPlayerMain.Location = new System.Drawing.Point(4, 4);
			this._WinMediaPlayerMain.Name = "WinMediaPlayerMain";
			this._WinMediaPlayerMain.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("WinMediaPlayerMain.OcxState")));
			this._WinMediaPlayerMain.Size = new System.Drawing.Size(576, 582);
			this._WinMediaPlayerMain.TabIndex = 17;
			this._WinMediaPlayerMain.ClickEvent += new AxWMPLib._WMPOCXEvents_ClickEventHandler(this.WinMediaPlayerMain_ClickEvent);
			this._WinMediaPlayerMain.CurrentItemChange += new AxWMPLib._WMPOCXEvents_CurrentItemChangeEventHandler(this.WinMediaPlayerMain_CurrentItemChange);
			this._WinMediaPlayerMain.CdromMediaChange += new AxWMPLib._WMPOCXEvents_CdromMediaChangeEventHandler(this.WinMediaPlayerMain_CdromMediaChange);
			this._WinMediaPlayerMain.PlayStateChange += new AxWMPLib._WMPOCXEvents_PlayStateChangeEventHandler(this.WinMediaPlayerMain_PlayStateChange);
			this._WinMediaPlayerMain.OpenStateChange += new AxWMPLib._WMPOCXEvents_OpenStateChangeEventHandler(this.WinMediaPlayerMain_OpenStateChange);
			this._WinMediaPlayerMain.MediaError += new AxWMPLib._WMPOCXEvents_MediaErrorEventHandler(this.WinMediaPlayerMain_MediaError);
			this._WinMediaPlayerMain.MouseDownEvent += new AxWMPLib._WMPOCXEvents_MouseDownEventHandler(_WinMediaPlayerMain_MouseDownEvent);
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Name = "label1";
			this.label1.TabIndex = 0;
			// 
			// labelInsertDVD
			// 
			this.labelInsertDVD.BackColor = System.Drawing.Color.Transparent;
			this.labelInsertDVD.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelInsertDVD.ForeColor = System.Drawing.Color.White;
			this.labelInsertDVD.Name = "labelInsertCD";
			this.labelInsertDVD.Text = string.Empty;
			this.labelInsertDVD.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labelInsertDVD.Visible = false;
			// 
			// DVDVideoPaneForm
			// 
			this.ClientSize = new System.Drawing.Size(584, 590);
			this.Name = "DVDVideoPaneForm";
			this._HelpProvider.SetShowHelp(this, false);
			this.Text = "DVDVideoPaneForm";
			this.pnlPane.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this._WinMediaPlayerMain)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Marks the pane as clicked when the mouse goes down on the player, since that control
		/// takes the mouse itself.
		/// </summary>
		private void _WinMediaPlayerMain_MouseDownEvent(object sender, AxWMPLib._WMPOCXEvents_MouseDownEvent e)
		{
			ControlClicked = true;
		}

		/// <summary>
		/// A click on the video is raised as this pane's Click and also leaves full screen.
		/// </summary>
		private void WinMediaPlayerMain_ClickEvent(object sender, AxWMPLib._WMPOCXEvents_ClickEvent e)
		{
			OnClick(EventArgs.Empty);
			RunFullScreen(false);
		}

		/// <summary>
		/// Keeps the grid on the track the player moved to. For a DVD while muted, each new item is
		/// forced silent again so a title change does not bring sound back.
		/// </summary>
		private void WinMediaPlayerMain_CurrentItemChange(object sender, AxWMPLib._WMPOCXEvents_CurrentItemChangeEvent e)
		{
			if (_cdGrid.Visible && _WinMediaPlayerMain.currentMedia != null)
			{
				// The grid row is found by matching the track name, so with duplicate names the
				// first match is selected. With no item (the disc taken out) there is none to match.
				string songName = _WinMediaPlayerMain.currentMedia.name;

				for (int index = 0; index < _WinMediaPlayerMain.currentPlaylist.count; index++)
				{
					IWMPMedia item = _WinMediaPlayerMain.currentPlaylist[index];
					if (item.name == songName)
					{
						_cdGrid.SetRowSelected(index, true, false);
						_cdGrid.ScrollToRowIndex(index);
						_currentTrack = index;
						break;
					}
				}
			}
			else if (_DVDMuted && IsDVDInDrive())
			{
				_WinMediaPlayerMain.settings.volume = 0;
				_WinMediaPlayerMain.settings.mute = true;
			}
		}

		/// <summary>
		/// Re-runs detection only for the drive in use, or for any drive when none is chosen;
		/// changes on other drives are ignored.
		/// </summary>
		private void WinMediaPlayerMain_CdromMediaChange(object sender, AxWMPLib._WMPOCXEvents_CdromMediaChangeEvent e)
		{
			if (_CDDrive == -1 || _CDDrive == e.cdromNum)
			{
				_CDDrive = e.cdromNum;
				DetectDisc();
			}
		}

		/// <summary>
		/// Shows the player's error text on the message label in front of the other views; an error
		/// without details clears the label text while still showing it.
		/// </summary>
		private void WinMediaPlayerMain_MediaError(object sender, AxWMPLib._WMPOCXEvents_MediaErrorEvent e)
		{
            IWMPMedia2 mediaObject = e.pMediaObject as IWMPMedia2;
            IWMPErrorItem error = mediaObject.Error;
            string errorDescrption = string.Empty;
            if (error != null)
            {
                errorDescrption = error.errorDescription;
            }
            
            labelInsertDVD.Text = errorDescrption;

			labelInsertDVD.Visible = true;
			labelInsertDVD.BringToFront();
		}

		/// <summary>
		/// Open state changes are received but not used.
		/// </summary>
		private void WinMediaPlayerMain_OpenStateChange(object sender, AxWMPLib._WMPOCXEvents_OpenStateChangeEvent e)
		{
		}

		/// <summary>
		/// Logs each play state at Info level and passes it to SetUIState.
		/// </summary>
		private void WinMediaPlayerMain_PlayStateChange(object sender, AxWMPLib._WMPOCXEvents_PlayStateChangeEvent e)
		{
			WMPPlayState state = (WMPPlayState)e.newState;
			_TraceLogFilter.WriteLine(TraceLevel.Info, "play state now: {0}", state);
			SetUIState(state);
		}
        /// <summary>
        /// Called through the event mediator; the stored DVD volume is always updated but applied
        /// to the player only while a DVD is in the drive.
        /// </summary>
        [EventHandler(typeof(EntertainmentDVDVolumeChangedEventArgs))]
        private void OnDVDVolumeChanged(int newVolume)
        {
            _DVDVolume = newVolume;


            if (IsDVDInDrive())
			{
				_WinMediaPlayerMain.settings.volume = newVolume;
			}
		}

        /// <summary>
        /// Stored CD volume is applied whenever the disc is not a DVD, including when no source is
        /// found.
        /// </summary>
        [EventHandler(typeof(EntertainmentCDVolumeChangedEventArgs))]
        private void OnCDVolumeChanged(int newVolume)
        {
            _CDVolume = newVolume;


			if (!IsDVDInDrive())
			{
				_WinMediaPlayerMain.settings.volume = newVolume;
			}
		}

		/// <summary>
		/// Switches to the scroller panel and sizes it to the grid: e.g. a 450-pixel grid with
		/// 45-pixel rows gives a page of 10, the maximum is the row count, and the value is the
		/// one-based top row.
		/// </summary>
		public void RunScroll()
		{
			ApplicationMenu.SetCurrentPanel("NavScrollBar");

			NavScroller theScroller = (NavScroller)ApplicationMenu.GetControl("NavScroller");
			theScroller.LargeChange = _cdGrid.Height / _cdGrid.RowHeight;
			theScroller.Maximum = _cdGrid.RowCount;
			theScroller.Value = _cdGrid.CurrentTopRowIndex + 1;
		}

		public void RunScrollChanged(int newValue)
		{
			_cdGrid.ScrollToRowIndex(newValue);
		}

		/// <summary>
		/// Closing the scroller always returns to the CD panel; the final value is not used here.
		/// </summary>
		public void RunScrollerClosed(int newValue)
		{
			ApplicationMenu.SetCurrentPanel("CDPanel");
		}

		/// <summary>
		/// Turns the player's shuffle mode on or off; _cdGrid_RowSelected reads the menu button,
		/// not this setting, when it pauses shuffle.
		/// </summary>
		public void RunShuffle(bool shuffle)
		{
			_WinMediaPlayerMain.settings.setMode("shuffle",shuffle);
		}

		public void RunRepeat(bool repeat)
		{
			_WinMediaPlayerMain.settings.setMode("loop",repeat);
		}

		/// <summary>
		/// Ending a scan first puts the rate back to 1.0 and clears the rate labels, so the next
		/// play starts at normal speed.
		/// </summary>
		public void RunStopCommand()
		{
			if (_scanning)
			{
				_scanning = false;
				_WinMediaPlayerMain.settings.rate = 1.0;

				MultiButton btnNextDVD = ApplicationMenu.GetButton("DVDTransportPanel","btnNext");
				MultiButton btnPrevDVD = ApplicationMenu.GetButton("DVDTransportPanel","btnPrevious");
				MultiButton btnForward = ApplicationMenu.GetButton("DVDTransportPanel","btnForward");
				MultiButton btnRewind = ApplicationMenu.GetButton("DVDTransportPanel","btnRewind");
				btnNextDVD.State = ButtonState.Inactive;
				btnPrevDVD.State = ButtonState.Inactive;
				btnForward.State = ButtonState.Inactive;
				btnRewind.State = ButtonState.Inactive;
				ApplicationMenu.GetButton("DVDTransportPanel","btnPlay").Text = _TextPlay;
				ApplicationMenu.GetButton("MainPanel","btnPlay").Text = _TextPlay;
				btnForward.AdditionalButtonText = String.Empty;
				btnRewind.AdditionalButtonText = String.Empty;
			}
			_WinMediaPlayerMain.Ctlcontrols.stop();
		}

		/// <summary>
		/// Outside a scan, toggles between pause and play from the player's current state; any
		/// state other than playing, including stopped, leads to play().
		/// </summary>
		public void RunPlayPause()
		{
			// While scanning, play only returns to normal rate and does not toggle pause: playing
			// on, the buttons come back as when RunFForward/RunRWind return to normal speed.
			if (_scanning)
			{
				_scanning = false;
				MultiButton btnNextDVD = ApplicationMenu.GetButton("DVDTransportPanel","btnNext");
				MultiButton btnPrevDVD = ApplicationMenu.GetButton("DVDTransportPanel","btnPrevious");
				MultiButton btnForward = ApplicationMenu.GetButton("DVDTransportPanel","btnForward");
				MultiButton btnRewind = ApplicationMenu.GetButton("DVDTransportPanel","btnRewind");
				_WinMediaPlayerMain.settings.rate = 1.0;
				btnNextDVD.State = ButtonState.Active;
				btnPrevDVD.State = ButtonState.Active;
				btnForward.State = ButtonState.Active;
				btnRewind.State = ButtonState.Active;
				ApplicationMenu.GetButton("DVDTransportPanel","btnPlay").Text = LT.Get("Pause");
				ApplicationMenu.GetButton("MainPanel","btnPlay").Text = LT.Get("Pause");
				btnForward.AdditionalButtonText = String.Empty;
				btnRewind.AdditionalButtonText = String.Empty;
			}
			else
			{
				if (_WinMediaPlayerMain.playState == WMPPlayState.wmppsPlaying)
				{
					_WinMediaPlayerMain.Ctlcontrols.pause();
				}
				else
				{
					_WinMediaPlayerMain.Ctlcontrols.play();
				}
			}
		}

		public void RunNext()
		{
			_WinMediaPlayerMain.Ctlcontrols.next();
		}

		public void RunPrevious()
		{
			_WinMediaPlayerMain.Ctlcontrols.previous();
		}

		/// <summary>
		/// Opens the DVD's top menu through the player's DVD interface.
		/// </summary>
		public void RunMenu()
		{
			_WinMediaPlayerMain.dvd.topMenu();
		}

		/// <summary>
		/// Each press doubles the forward rate, 1 → 2 → 4 → 8 → 16 → 32 → 64, and the press after
		/// 64 returns to 1. Any other rate, such as a rewind rate of -4, also returns to 1, so
		/// switching direction from a scan first restores normal speed.
		/// </summary>
		public void RunFForward()
		{
			double currentRate = _WinMediaPlayerMain.settings.rate;
			double newRate;
			if (currentRate == _defaultForwardRewindRate) // 1.0
			{
				newRate = _defaultForwardRewindRate * 2; // 2.0
			}
			else if (currentRate == (_defaultForwardRewindRate * 2)) // 2.0
			{
				newRate = _defaultForwardRewindRate * 4; // 4.0
			}
			else if (currentRate == (_defaultForwardRewindRate * 4)) // 4.0
			{
				newRate = _defaultForwardRewindRate * 8; // 8.0
			}
			else if (currentRate == (_defaultForwardRewindRate * 8)) // 8.0
			{
				newRate = _defaultForwardRewindRate * 16; // 16.0
			}
			else if (currentRate == (_defaultForwardRewindRate * 16)) // 16.0
			{
				newRate = _defaultForwardRewindRate * 32; // 32.0
			}
			else if (currentRate == (_defaultForwardRewindRate * 32)) // 32.0
			{
				newRate = _defaultForwardRewindRate * 64; // 64.0
			}
			else
			{
				newRate = _defaultForwardRewindRate; // 1.0
			}
			_WinMediaPlayerMain.settings.rate = newRate;
			// Back at normal speed the other transport buttons return and Play reads Pause again,
			// as the disc keeps playing.
			if (newRate == _defaultForwardRewindRate)
			{
				_scanning = false;
				MultiButton btnNextDVD = ApplicationMenu.GetButton("DVDTransportPanel","btnNext");
				MultiButton btnPrevDVD = ApplicationMenu.GetButton("DVDTransportPanel","btnPrevious");
				MultiButton btnRewind = ApplicationMenu.GetButton("DVDTransportPanel","btnRewind");
				btnNextDVD.State = ButtonState.Active;
				btnPrevDVD.State = ButtonState.Active;
				btnRewind.State = ButtonState.Active;
				ApplicationMenu.GetButton("DVDTransportPanel","btnPlay").Text = LT.Get("Pause");
				ApplicationMenu.GetButton("MainPanel","btnPlay").Text = LT.Get("Pause");
				ApplicationMenu.GetButton("DVDTransportPanel","btnForward").AdditionalButtonText = String.Empty;
			}
			else 
			{
				_scanning = true;
				MultiButton btnNextDVD = ApplicationMenu.GetButton("DVDTransportPanel","btnNext");
				MultiButton btnPrevDVD = ApplicationMenu.GetButton("DVDTransportPanel","btnPrevious");
				MultiButton btnRewind = ApplicationMenu.GetButton("DVDTransportPanel","btnRewind");
				btnNextDVD.State = ButtonState.Inactive;
				btnPrevDVD.State = ButtonState.Inactive;
				btnRewind.State = ButtonState.Inactive;
				ApplicationMenu.GetButton("DVDTransportPanel","btnPlay").Text = _TextPlay;
				ApplicationMenu.GetButton("MainPanel","btnPlay").Text = _TextPlay;
				ApplicationMenu.GetButton("DVDTransportPanel","btnForward").AdditionalButtonText = Convert.ToInt32(newRate).ToString();
			}
		}

		/// <summary>
		/// Mirror of RunFForward with negative rates: 1 → -2 → -4 → ... → -64, then back to 1; a
		/// forward rate such as 8 also returns to 1.
		/// </summary>
		public void RunRWind()
		{
			double currentRate = _WinMediaPlayerMain.settings.rate;
			double newRate;
			if (currentRate == _defaultForwardRewindRate) // 1.0
			{
				newRate = _defaultForwardRewindRate * -2; // -2.0
			}
			else if (currentRate == (_defaultForwardRewindRate * -2)) // -2.0
			{
				newRate = _defaultForwardRewindRate * -4; // -4.0
			}
			else if (currentRate == (_defaultForwardRewindRate * -4)) // -4.0
			{
				newRate = _defaultForwardRewindRate * -8; // -8.0
			}
			else if (currentRate == (_defaultForwardRewindRate * -8)) // -8.0
			{
				newRate = _defaultForwardRewindRate * -16; // -16.0
			}
			else if (currentRate == (_defaultForwardRewindRate * -16)) // -16.0
			{
				newRate = _defaultForwardRewindRate * -32; // -32.0
			}
			else if (currentRate == (_defaultForwardRewindRate * -32)) // -32.0
			{
				newRate = _defaultForwardRewindRate * -64; // -64.0
			}
			else
			{
				newRate = _defaultForwardRewindRate; // 1.0
			}
			_WinMediaPlayerMain.settings.rate = newRate;
			if (newRate == _defaultForwardRewindRate) // 1.0
			{
				_scanning = false;
				MultiButton btnNextDVD = ApplicationMenu.GetButton("DVDTransportPanel","btnNext");
				MultiButton btnPrevDVD = ApplicationMenu.GetButton("DVDTransportPanel","btnPrevious");
				MultiButton btnForward = ApplicationMenu.GetButton("DVDTransportPanel","btnForward");
				btnNextDVD.State = ButtonState.Active;
				btnPrevDVD.State = ButtonState.Active;
				btnForward.State = ButtonState.Active;
				ApplicationMenu.GetButton("DVDTransportPanel","btnPlay").Text = LT.Get("Pause");
				ApplicationMenu.GetButton("MainPanel","btnPlay").Text = LT.Get("Pause");
				ApplicationMenu.GetButton("DVDTransportPanel","btnRewind").AdditionalButtonText = String.Empty;
			}
			else 
			{
				_scanning = true;
				MultiButton btnNextDVD = ApplicationMenu.GetButton("DVDTransportPanel","btnNext");
				MultiButton btnPrevDVD = ApplicationMenu.GetButton("DVDTransportPanel","btnPrevious");
				MultiButton btnForward = ApplicationMenu.GetButton("DVDTransportPanel","btnForward");
				btnNextDVD.State = ButtonState.Inactive;
				btnPrevDVD.State = ButtonState.Inactive;
				btnForward.State = ButtonState.Inactive;
				ApplicationMenu.GetButton("DVDTransportPanel","btnPlay").Text = _TextPlay;
				ApplicationMenu.GetButton("MainPanel","btnPlay").Text = _TextPlay;
				// Shown as a positive number: -8 × -1 gives "8".
				ApplicationMenu.GetButton("DVDTransportPanel","btnRewind").AdditionalButtonText = Convert.ToInt32(_defaultForwardRewindRate * newRate * -1).ToString();
			}
		}

		/// <summary>
		/// Full screen is set only through this method, from the player's click handler with false,
		/// and from ReturnFromFullScreen.
		/// </summary>
		public void RunFullScreen(bool fullScreen)
		{
			_WinMediaPlayerMain.fullScreen = fullScreen;
		}

		/// <summary>
		/// Checks for the player because Dispose sets it to null.
		/// </summary>
		public override void ReturnFromFullScreen()
		{
			base.ReturnFromFullScreen ();

			if (_WinMediaPlayerMain != null)
			{
				_WinMediaPlayerMain.fullScreen = false;
			}
		}
	}
}
