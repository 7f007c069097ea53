/*
 * Hosts a music library and player inside one pane: a library grid, a library tree, an HDMPlay
 * playback display and a busy overlay all sit in pnlPane, and a DirectShowController does the
 * playing. Outside callers build a tree template with TreeClearAll, TreeAddBranch and
 * TreeAddLeafToBranch, and drive playback through the Do… and PlayFile methods. resizeComponents
 * recomputes every child's bounds from the theme and AvailableRegion, so it runs only once a theme
 * exists. Controller events flow back into the display: a finished file advances to the next
 * track, and play-state changes pause or restart the progress marker. Volume is read from
 * GlobalProperties at construction and updated later through a mediator event.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Obdatra.SharedLocalModules;
using Torrimex.Obdatra.SetupProperties;
using Torrimex.Obdatra.EventMediator;
using Torrimex.Obdatra.EventMediatorInterface;
using Torrimex.Obdatra.EventMediatorPublishableEvents;
using Torrimex.Obdatra.Common;
using Torrimex.Obdatra.Common.UI;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.UI;
using Torrimex.Obdatra.Applications.Entertainment.EntertainmentControls;
using Torrimex.Obdatra.Applications.Navigation;

namespace Torrimex.Obdatra.Applications.Entertainment
{
    public sealed class HardDiscMusicPaneForm : PaneBaseControl2D
	{
		
		#region Member Variables

        /// <summary>
        /// Stored and returned only; nothing in this class reads _currentRowIndex itself.
        /// </summary>
        public int CurrentRowIndex
        {
            set { _currentRowIndex = value; }
            get { return _currentRowIndex; }
        }
        /// <summary>
        /// Added to pnlPane and hidden in InitializeComponent; ChangeScreen toggles its visibility
        /// against the grid and tree.
        /// </summary>
        public Entertainment.EntertainmentControls.HDMPlay _HardDriveMusicDisplay = new Entertainment.EntertainmentControls.HDMPlay();
        public NavGrid LibraryGrid = new NavGrid();
        /// <summary>
        /// Built in the constructor rather than here because ObdatraTree takes this pane as its
        /// argument.
        /// </summary>
        public Torrimex.Obdatra.Common.UI.ObdatraTree LibraryTree;

        private Panel _busyPanel = new Panel();
        private Label _busyLabel = new Label();
        
		
		public Settings _appSettings;
        private int _currentRowIndex = 0;

		public DirectShowController _dsController = new DirectShowController();
		public NavScrollButtons _scrollButtons = new NavScrollButtons();
        public string CurrentPanelName = string.Empty;

        /// <summary>
        /// _branchesTemplate and _leavesTemplate are parallel lists: entry i of _leavesTemplate is
        /// an ArrayList of NavImageLabel leaves belonging to branch i, so both must be added to and
        /// cleared together.
        /// </summary>
        ArrayList _branchesTemplate = new ArrayList();
        ArrayList _leavesTemplate = new ArrayList();
        Font _branchDefaultFont = new Font("Arial", 12F);

        private System.ComponentModel.Container components = null;

		#endregion

		#region Method Group: Constructor

		public HardDiscMusicPaneForm(Settings applicationSettings) : base()
		{
			LibraryTree = new Torrimex.Obdatra.Common.UI.ObdatraTree(this);

			InitializeComponent();

			// Required to display the application info and menus, gets them from the base's AvailableRegion.
			base.ShowTitle = true;
            base.PageTitle = LT.Get("MJBTitleSelect");

            // Grid and tree start hidden; the constructor only adds them to pnlPane and
            // resizeComponents positions them.
            LibraryGrid.Visible = false;
            LibraryGrid.MultiSelect = true;
            pnlPane.Controls.Add(LibraryGrid);

            this.LibraryTree.Visible = false;
            LibraryTree.Selectable = true;
            pnlPane.Controls.Add(LibraryTree);
			

			_appSettings = applicationSettings;
			
			_scrollButtons.Visible = true;
			pnlPane.Controls.Add(_scrollButtons);

            // The busy panel starts hidden; resizeComponents stretches it over the whole
            // AvailableRegion and makes the label fill it.
            _busyLabel.Font = new Font("NewsGoth BT", 24F, FontStyle.Regular, GraphicsUnit.Point, ((Byte)(0)));
            _busyLabel.ForeColor = Color.White;
            _busyLabel.Name = "label1";
            _busyLabel.Text = LT.Get("WORKING...");
            _busyLabel.TextAlign = ContentAlignment.MiddleCenter;
            _busyPanel.Controls.Add(_busyLabel);
            _busyPanel.Visible = false;
            _busyPanel.BackColor = Color.FromArgb(0, 150, 195);
            _busyPanel.ForeColor = Color.White;
            pnlPane.Controls.Add(_busyPanel);

            
            // These two handlers are how playback feeds back into the display: end of file
            // triggers the next track, and Paused or Running states drive the progress marker.
            _dsController.MediaFileFinished += new MediaFileFinishedDelegate(_dsController_MediaFileFinished);
            _dsController.PlayerStateChanged += new PlayerStateChangedDelegate(_dsController_PlayerStateChanged);
            // Initial volume only; later changes arrive through OnMusicJukeboxVolumeChanged.
            _dsController.Volume = GlobalProperties.Instance.EntertainmentMusicVolume;

            // Registers this pane with the event mediator; the EventHandler attribute on
            // OnMusicJukeboxVolumeChanged marks it for the volume-changed event.
            EventMediatorFacade.Subscribe(this, true);		
		}

		#endregion  // Method Group : Constructor

		#region properties to define components drawn

		protected override UIMode PaneMode
		{
			// make sure you return the right mode that the theme determines the component's look and feel with.
			get { return UIMode.Full; }

		}

		#endregion

		#region resizing

		/// <summary>
		/// _currentTheme is null until a theme is applied, and resizeComponents dereferences it, so
		/// layout is skipped until then; GridSizeChanged is raised here only while the grid is
		/// showing.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			
			base.OnResize(e);
			if (_currentTheme == null)
				return;
			resizeComponents();
			if (LibraryGrid.Visible)
			{
				OnGridSizeChanged();
			}
		}

		#endregion
		#region Disose

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Events

		public event EntertainmentControls.AlbumCompletedDelegate AlbumFinished;
		/// <summary>
		/// Raised only when a caller invokes this method; the pane itself never calls it.
		/// </summary>
		public void OnAlbumFinished(EventArgs e)
		{
			if (AlbumFinished != null)
				AlbumFinished(this, e);
		}

		public event EntertainmentControls.TrackSelectedDelegate TrackSelected;
		public void OnTrackSelected(EntertainmentControls.TrackSelectedEventArgs e)
		{
			if (TrackSelected != null)
				TrackSelected(this, e);
		}

        /// <summary>
        /// Raised after layout so listeners can refill the grid for its new size: always from
        /// RefreshTheme, but from OnResize and OnLayout only when the grid is visible.
        /// </summary>
        public event GridSizeChangedDelegate GridSizeChanged;
        public void OnGridSizeChanged()
        {
            if ( GridSizeChanged != null )
                GridSizeChanged(this, EventArgs.Empty);
        }

		/// <summary>
		/// The player position is handled here as a percentage. Subtract steps back 4 and Add steps
		/// forward 4, clamped to 0..100: 2 minus gives 0, 98 plus gives 100. Any other key leaves
		/// the position unchanged, yet it is still written back. Always returns true.
		/// </summary>
		public override bool ZoomEvent(System.Windows.Forms.Keys keyCode)
		{
			int position = _dsController.GetPosition();
			int newPosition;

			switch (keyCode)
			{
				case Keys.Subtract:

					newPosition = Math.Max(0, (position-4));
					if(newPosition != position)
					{
						position = newPosition;
					}

					break;
				
				case Keys.Add:                    
					newPosition = Math.Min(100, (position+4));
					if(newPosition != position)
					{
						position = newPosition;
					}
					break;
			}
			
			_dsController.SetPositionFromPercentage(position);
			
			return true;
			
		}

		public override void SetMute(bool muteOn)
		{
            _dsController.SetMute(muteOn);
		}
	
		#endregion  // Method Group: Events

		#region Method Group: Board functionality

		/// <summary>
		/// The theme is pushed into every child before resizeComponents, because layout reads theme
		/// dimensions and screen resolution.
		/// </summary>
		protected override void RefreshTheme()
		{
			// done generally for all Board Controls
			base.RefreshTheme();

			_scrollButtons.CurrentTheme = _currentTheme;
			LibraryGrid.CurrentTheme = _currentTheme;
			LibraryTree.CurrentTheme = _currentTheme;
			_HardDriveMusicDisplay.CurrentTheme = _currentTheme;

            resizeComponents();
            OnGridSizeChanged();

			
		}
        /// <summary>
        /// A pane narrower or shorter than 60% of the screen resolution switches HDMPlay to
        /// small-screen mode and hides the pane's own scroll buttons. For example, on a 1024-wide
        /// screen the limit is 614, so a 600-wide pane is small. The menu's NavScroller then shows
        /// its buttons instead, and content takes the full width.
        /// </summary>
        private void resizeComponents()
        {
            bool showScrollButtons = true;
            Size screenResolution = _currentTheme.CurrentScreenResolution;

            if (Width < (int)(screenResolution.Width * 0.6f))
            {
                showScrollButtons = false;
                _HardDriveMusicDisplay.SmallScreenWidth = true;
            }
            else
            {
                _HardDriveMusicDisplay.SmallScreenWidth = false;
            }

            if (Height < (int)(screenResolution.Height * 0.6f))
            {
                showScrollButtons = false;
                _HardDriveMusicDisplay.SmallScreenHeight = true;
            }
            else
            {
                _HardDriveMusicDisplay.SmallScreenHeight = false;
            }

            NavScroller scroller = null;
            if (ApplicationMenu != null)
                scroller = (NavScroller)ApplicationMenu.GetControl("NavScrollBar", "NavScroller");

            int scrollArrowWidth = _currentTheme.GetDimension(ThemeDimension.ScrollArrowWidth);
            // When hidden, the buttons are placed from Width rather than Right, so their position
            // ignores AvailableRegion.Left.
            int scrollButtonsRight = showScrollButtons ? AvailableRegion.Right : AvailableRegion.Width;

            _scrollButtons.Visible = showScrollButtons;
            _scrollButtons.Location = new Point(scrollButtonsRight - scrollArrowWidth, AvailableRegion.Top);
            _scrollButtons.Size = new Size(scrollArrowWidth, AvailableRegion.Height);

            int contentWidth = showScrollButtons ? AvailableRegion.Width - _scrollButtons.Width : AvailableRegion.Width;

            LibraryTree.Location = new Point(AvailableRegion.Left, AvailableRegion.Top);
            LibraryTree.BranchSize = new Size(contentWidth, 50);
            LibraryTree.Size = new Size(contentWidth, AvailableRegion.Height);

            // The grid is re-initialised on every layout pass with two columns split 10% and 90%
            // of its width.
            float[] leftRightRatios = { (float)0.1, (float)0.9 };
            LibraryGrid.Initialise(2, 50, leftRightRatios);
            LibraryGrid.Location = new Point(AvailableRegion.Left, AvailableRegion.Top);
            LibraryGrid.Size = new Size(contentWidth, AvailableRegion.Height);
            _HardDriveMusicDisplay.Location = new Point(AvailableRegion.Left, AvailableRegion.Top);
            _HardDriveMusicDisplay.Size = new Size(contentWidth, AvailableRegion.Height);

            if (scroller != null)
            {
                scroller.ShowButtons = !showScrollButtons;
                // Assigning Value back to itself runs the setter again after ShowButtons has
                // changed.
                scroller.Value = scroller.Value;
            }
            
            // Covers the full AvailableRegion width, including the scroll button column.
            _busyPanel.Location = new Point(AvailableRegion.Left, AvailableRegion.Top);
            _busyPanel.Size = new Size(AvailableRegion.Width, AvailableRegion.Height);
            _busyLabel.Location = new Point(0, 0);
            _busyLabel.Size = new Size(_busyPanel.Width, _busyPanel.Height);
        }
		/// <summary>
		/// Same theme guard as OnResize; layout can run before any theme is set.
		/// </summary>
		protected override void OnLayout(System.Windows.Forms.LayoutEventArgs levent)
		{
            base.OnLayout(levent);
            if (_currentTheme == null)
                return;
            resizeComponents();
            if (LibraryGrid.Visible)
            {
                OnGridSizeChanged();
            }
		}

        /// <summary>
        /// Function called when the pane is activated or moved onto. Can be used for any initialisation.
        /// </summary>
        public override void ActivatePane()
        {
			base.ActivatePane();

            // The first test reads this pane's CurrentPanelName and the second reads the menu's
            // own. Playlist library returns to MainPanel, and any other state leaves the menu as
            // it is.
            if (ApplicationMenu != null)
            {
                if (CurrentPanelName == "PlayMusicPanel")
                    ApplicationMenu.SetCurrentPanel("PlayMusicPanel");
                else if (ApplicationMenu.CurrentPanelName == "PlaylistLibraryPanel")
                    ApplicationMenu.SetCurrentPanel("MainPanel");
            }
            
        }

        // methods called by EntertainmentApplicationUI

        public void TreeClearAll()
        {
            // Both templates are cleared together so branch indices stay aligned with their leaf
            // lists.
            _branchesTemplate.Clear();
            _leavesTemplate.Clear();
        }

        public void TreeAddBranch(string branchTitle)
        {
            NavTreeBranch branch = new NavTreeBranch();
            // Without a theme the branch keeps NavTreeBranch's own default font.
            if (_currentTheme != null)
                branch.Font = _currentTheme.GetFont("TreeBranchFont");
            branch.Title = branchTitle;
            _branchesTemplate.Add(branch);
            _leavesTemplate.Add(new ArrayList());
        }

        /// <summary>
        /// branchIndex must name a branch added since the last TreeClearAll; otherwise the
        /// ArrayList indexer throws ArgumentOutOfRangeException. A null image leaves LabelImage
        /// unset.
        /// </summary>
        public void TreeAddLeafToBranch(int branchIndex, string leafCode, string leafText, float imageWidth, Image leafImage)
        {
            NavImageLabel leaf = new NavImageLabel();
            leaf.Text = leafText;
            if (_currentTheme != null)
                leaf.LabelFont = _currentTheme.GetFont("TreeLeafFont");
            leaf.ImageWidth = imageWidth;
            if (leafImage != null)
                leaf.LabelImage = leafImage;
            leaf.Code = leafCode;

            ((ArrayList)_leavesTemplate[branchIndex]).Add(leaf);
        }


        /// <summary>
        /// Text-only leaf: zero image width and no image.
        /// </summary>
        public void TreeAddLeafToBranch(int branchIndex, string leafCode, string leafText)
        {
            TreeAddLeafToBranch(branchIndex, leafCode, leafText, 0F, null);
        }

        public void TreeGenerateStructure(EventHandler handlesNodeClicked)
        {
        }

        public void DisplayHeaderInfo(string pArtist, string pAlbum, string pGenre, string pImage, string pPublisher, string pReleaseDate, double pDuration)
        {
            _HardDriveMusicDisplay.DisplayHeaderInformation(pArtist, pAlbum, pGenre, pImage, pPublisher, pReleaseDate, pDuration);
        }

        public void DoPrevious()
        {
            _HardDriveMusicDisplay.PlayPrevious();
        }

        /// <summary>
        /// Passes false, while _dsController_MediaFileFinished passes true; these are the two
        /// routes into PlayNext.
        /// </summary>
        public void DoNext()
        {
            _HardDriveMusicDisplay.PlayNext(false);
        }

        public void DoShuffle(Boolean shuffle, Boolean inProgress)
        {
            _HardDriveMusicDisplay.ShuffleTracks(shuffle, inProgress);
        }

        /// <summary>
        /// Showing the display retitles the page and hides grid and tree; hiding it changes nothing
        /// else, so grid, tree and title stay as they were.
        /// </summary>
        public void ChangeScreen()
        {
            _HardDriveMusicDisplay.Visible = !_HardDriveMusicDisplay.Visible;
            if (_HardDriveMusicDisplay.Visible)
            {
                base.PageTitle = LT.Get("MJBTitlePlaying");
                LibraryGrid.Visible = false;
                LibraryTree.Visible = false;
            }
        }

        public void DoPlayPause()
        {
            _dsController.PlayOrPauseClip();
        }

        public void PlayFile()
        {
            // The progress marker is reset before the clip starts so it begins from zero.
            _HardDriveMusicDisplay.RestartTrackProgressMarker();
            _dsController.DoPlayClip();
        }

        public void RepeatList()
        {
            _HardDriveMusicDisplay.RepeatList();
        }

        public void DoStop()
        {
            _dsController.StopClip();
        }

        /// <summary>
        /// Application.DoEvents pumps pending messages so the unavailable state paints before the
        /// busy work that follows on the UI thread; DoEndWait reverses it the same way.
        /// </summary>
        public void DoWait()
        {
            base.Available = false;
            base.Notices = new string[] { "System Busy", "Please Wait" };
            Application.DoEvents();
        }

        public void DoEndWait()
        {
            base.Available = true;
            Application.DoEvents();
        }
        
        #endregion  //Method Group: Board functionality

        /// <summary>
        /// Requires ApplicationMenu to be non-null and the NavScroller to exist, unlike
        /// resizeComponents, which checks for null first.
        /// </summary>
        private void _HardDriveMusicDisplay_ChangeScroller(object sender, int newValue)
        {
            ((NavScroller)ApplicationMenu.GetControl("NavScrollBar", "NavScroller")).Value = newValue;
        }

        /// <summary>
        /// Wired to HDMPlay's timer in InitializeComponent; copies the player position into the
        /// progress marker on each tick.
        /// </summary>
        private void _trackTimer_Tick(object sender, EventArgs e)
        {
            _HardDriveMusicDisplay.SetTrackProgressionMarker(_dsController.GetPosition());
        }

        /// <summary>
        /// The reverse direction of _trackTimer_Tick: moving the marker seeks the player to that
        /// percentage.
        /// </summary>
        private void trackProgressionMarker1_TrackProgressMarkerValueChanged(object sender, TrackProgressMarkerValueChangedEventArgs e)
        {
            _dsController.SetPositionFromPercentage(e.NewValue);
        }

        /// <summary>
        /// End of file advances automatically, with true passed to PlayNext.
        /// </summary>
        private void _dsController_MediaFileFinished(object sender, EventArgs e)
        {
            _HardDriveMusicDisplay.PlayNext(true);
        }

        private void _dsController_PlayerStateChanged(object sender, PlayState ps)
        {
            // States other than Paused and Running leave the marker untouched.
            if (ps == PlayState.Paused)
            {
                _HardDriveMusicDisplay.PauseTrackProgressMarker();
            }
            else if (ps == PlayState.Running)
            {
                _HardDriveMusicDisplay.RestartTrackProgressMarker();
            }
        }

        [EventHandler(typeof(EntertainmentMusicVolumeChangedEventArgs))]
        private void OnMusicJukeboxVolumeChanged(int newVolume)
        {
            // Guards against a volume event arriving when no controller is set.
            if (_dsController != null)
            {
                _dsController.Volume = newVolume;
            }
        }

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.pnlPane.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlPane
            // 
            this.pnlPane.Controls.Add(this._HardDriveMusicDisplay);
            this.pnlPane.Name = "pnlPane";
            this.pnlPane.Size = new System.Drawing.Size(592, 624);
            this.pnlPane.Controls.SetChildIndex(this._HardDriveMusicDisplay, 0);
            this.pnlPane.Controls.SetChildIndex(this.pnlMenus, 0);
            this.pnlMenus.Name = "pnlMenus";
            //
            // _HardDriveMusicDisplay
            // 
            this._HardDriveMusicDisplay.BackColor = System.Drawing.Color.White;
            this._HardDriveMusicDisplay.Name = "_HardDriveMusicDisplay";
            this._HardDriveMusicDisplay.Visible = false;
            this._HardDriveMusicDisplay._trackTimer.Tick += new System.EventHandler(this._trackTimer_Tick);
            this._HardDriveMusicDisplay.trackProgressionMarker1.TrackProgressMarkerValueChanged += new Torrimex.Obdatra.Applications.Entertainment.EntertainmentControls.TrackProgressMarkerValueChangedEventHandler(this.trackProgressionMarker1_TrackProgressMarkerValueChanged);
            // 
            // HardDiscMusicPaneForm
            // 
            this.Name = "HardDiscMusicPaneForm";
            this._HelpProvider.SetShowHelp(this, false);
            this.Text = "HardDiscMusicPaneForm";
            this.pnlPane.ResumeLayout(false);
            this.ResumeLayout(false);

        }



		#endregion

        /// <summary>
        /// Always asks the base for the Alert indicator.
        /// </summary>
        protected override MenuIndicatorMode UseMenuIndicator()
        {
            return MenuIndicatorMode.Alert;
        }
	}
}
