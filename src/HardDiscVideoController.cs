/*
 * Drives the hard disc video pane: it loads the video library dataset from an XML file, lists its
 * titles in the pane's grid, and maps menu buttons to play, repeat, scroll and library-editing
 * actions. The constructor does the first load before any menu exists, so SetUpApplicationMenu
 * sets the button states again once the menu is built. Library editing is handed to an
 * EditLibraryController, whose busy, message and drive events come back here to reload the
 * library, switch dialogs and enable or disable buttons. The _playing and _repeat flags mirror
 * what the pane was last told, and the repeat choice is saved under the state name HDVRepeat.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors;
using Torrimex.Obdatra.Common;
using Torrimex.Obdatra.Common.UI;
using Torrimex.Obdatra.Data.GlobalData;
using Torrimex.Obdatra.Data.LocalData;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.EventMediator;
using Torrimex.Obdatra.EventMediatorInterface;
using Torrimex.Obdatra.EventMediatorPublishableEvents;
using Torrimex.Obdatra.LogicalDiskHelpers;
using Torrimex.Obdatra.PoiModule;
using Torrimex.Obdatra.SetupProperties;
using Torrimex.Obdatra.UI;
using Torrimex.Toolkit.ExceptionManagement;
using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Toolkit.ThreadHelpers;
using ButtonState = Torrimex.Obdatra.Common.UI.ButtonState;

namespace Torrimex.Obdatra.Applications.Entertainment
{
	/// <summary>
	/// Controller for the hard disc video pane.
	/// </summary>
	public sealed class HardDiscVideoController : ControllerBase
	{
		/// <summary>
		/// Pane that owns the grid, menu, dialogs and playback calls; most handlers here act only
		/// through it.
		/// </summary>
		private HardDiscVideoPaneForm _pane;
		/// <summary>
		/// Toggled by DoPlay, set by the play, stop and drive-removed handlers;
		/// DoReturnFromSelectVideo reads it to label the play button Pause or Play.
		/// </summary>
		private bool _playing;
		private bool _repeat;
		/// <summary>
		/// The video library is held in a MusicLibrary dataset; its Video table is what the grid
		/// lists and what playback looks up by VideoID.
		/// </summary>
		private MusicLibrary _VideoLibrary = new MusicLibrary();
		private string _MusicLibraryLocation = string.Empty;
		private string _VideoLibraryLocation = string.Empty;
		/// <summary>
		/// Server name taken from the music library path, or a drive root after the fixed-drive
		/// fallback; compared with the machine name to decide whether local drives are searched.
		/// </summary>
		private string _MediaServer = string.Empty;
        /// <summary>
        /// Created in the constructor; SetUpDialogs and the edit handlers use it directly, so it
        /// must exist before dialogs are set up.
        /// </summary>
        private EditLibraryController _editLibrary;

		public HardDiscVideoController(HardDiscVideoPaneForm pane, EntertainmentApplication app)
		{
			_pane = pane;

			_pane._videoGrid.RowSelected += new GridRowClickedEventHandler(_videoGrid_RowSelected);

			// Both locations come from global properties; an empty video location makes every
			// later library load return at once.
			_MusicLibraryLocation = GlobalProperties.Instance.EntertainmentMusicLibraryLocation;
			_VideoLibraryLocation = GlobalProperties.Instance.EntertainmentVideoLibraryLocation;

			// A UNC path such as \\HOST\Media\Music splits on backslashes into "", "", "HOST",
			// "Media", "Music", so index 2 is the server name; a local path such as C:\Music gives
			// only two parts and leaves _MediaServer empty.
			if ( _MusicLibraryLocation != null && _MusicLibraryLocation != string.Empty )
			{
				string[] locationArray = _MusicLibraryLocation.Split('\\');
				
				if ( locationArray != null && locationArray.Length > 2 )
				{
					_MediaServer = locationArray[2];
				}
			}
			// Loads and lists the library now; the menu is still null here, so the button updates
			// in that method are skipped until SetUpApplicationMenu.
			OnEntertainmentLibraryChangedEventArgs(EntertainmentLib.Video);
            _editLibrary = new EditLibraryController(pane);
            _editLibrary.ShowMessage += new ShowMessageDelegate(_editLibrary_ShowMessage);
            _editLibrary.ShowBusyPane += new ShowBusyPaneDelegate(_editLibrary_ShowBusyPane);
            _editLibrary.DriveRemoved += new DriveRemovedDelegate(_editLibrary_DriveRemoved);
            _editLibrary.DriveInserted += new DriveInsertedDelegate(_editLibrary_DriveInserted);
            _editLibrary.SystemBusy +=new SystemBusyDelegate(_editLibrary_SystemBusy);
			// Registers this controller with the event mediator; the library-changed handler
			// carries an event handler attribute for EntertainmentLibraryChangedEventArgs, the
			// type that _editLibrary_DriveRemoved publishes.
			EventMediatorFacade.Subscribe(this, true);
		}

        void _editLibrary_SystemBusy(object sender, SystemBusyEventArgs e)
        {
            // ShowUnavailable starts the wait display; otherwise the library is reloaded first so
            // the grid reflects the finished edit, and only then does the wait end.
            if (e.ShowUnavailable)
            {
                this._pane.DoWait();
            }
            else
            {
                this.OnEntertainmentLibraryChangedEventArgs(EntertainmentLib.Video);
                this._pane.DoEndWait();
            }
        }

        void _editLibrary_ShowMessage(object sender, ShowMessageEventArgs e)
        {
            _pane.ShowMessage(e.Message, e.Title, e.TopButtonText, e.BottomButtonText, e.Method);
        }

		private void DisplayVideoLibrary()
		{
			string[] displayArray = new string[1];
			MusicLibrary.VideoRow row;

			// The grid is cleared first so a reload replaces the list instead of appending to it.
			_pane._videoGrid.DeleteAllRows();

			// An empty filter selects every video, sorted by Title; each grid row's code is the
			// VideoID as text, which DoPlaySelectedVideo converts back to find the row.
			foreach (DataRow drow in _VideoLibrary.Video.Select(string.Empty, "Title"))
			{
				row = (MusicLibrary.VideoRow) drow;

				displayArray[0] = row.Title;

				_pane._videoGrid.AddRow(row.VideoID.ToString(), displayArray, true);
			}

			_pane._videoGrid.ScrollToTop();
		}

		private ArrayList GetApplicationMenuDelegates()
		{
			// The whole list goes to MenuController.GetMenu. It mixes three delegate types, and
			// DummyDelegate0 fills the first entry with a handler that does nothing, so keep the
			// existing entries in place when adding new ones.
			ArrayList delegateArray = new ArrayList();

			delegateArray.Add(new MultiChangedEventHandler(DummyDelegate0));
			delegateArray.Add(new MultiChangedEventHandler(DoPlay));
			delegateArray.Add(new MultiChangedEventHandler(DoStop));
			delegateArray.Add(new MultiChangedEventHandler(DoRepeat));
			delegateArray.Add(new MultiChangedEventHandler(DoFastforward));
			delegateArray.Add(new MultiChangedEventHandler(DoRewind));
			delegateArray.Add(new MultiChangedEventHandler(DoSelectVideo));
			delegateArray.Add(new MultiChangedEventHandler(DoReturnFromSelectVideo));
			delegateArray.Add(new MultiChangedEventHandler(DoPlaySelectedVideo));
			delegateArray.Add(new MultiChangedEventHandler(DoScroll));
			delegateArray.Add(new ScrollerValueChangedDelegate(DoScrollerChanged));
			delegateArray.Add(new ScrollerValueChangedCloseDelegate(DoScrollerClosed));
			delegateArray.Add(new MultiChangedEventHandler(DoFullScreen));
            delegateArray.Add(new MultiChangedEventHandler(DoEditVideoLibrary));
            delegateArray.Add(new MultiChangedEventHandler(DoEditLibrary));
            delegateArray.Add(new MultiChangedEventHandler(DoTransferPortable));
            delegateArray.Add(new MultiChangedEventHandler(DoUsePortable));
            delegateArray.Add(new MultiChangedEventHandler(DoReturnFromEdit));

			return delegateArray;
		}

		private void DummyDelegate0(object sender, MultiChangedEventArgs e)
		{
		}

		private string GetStateSetting(string stateName)
		{
			// EntertainmentState is a shared cached dataset, so the lookup runs under a lock on
			// it; a missing state row yields an empty string, which callers treat as unset.
			EntertainmentState state = DataCache.Instance.GetDataSet(typeof(EntertainmentState)) as EntertainmentState;
			lock (state)
			{
				EntertainmentState.StateRow stateRow = state.State.FindByStateName(stateName);

				if (stateRow != null)
				{
					return stateRow.StateValue;
				}
				else
				{
					return string.Empty;
				}
			}
		}

		[EventHandlerAttribute(typeof(EntertainmentLibraryChangedEventArgs))]
		public void OnEntertainmentLibraryChangedEventArgs(EntertainmentLib lib)
		{
			// With no configured video location there is nothing to load, and the current grid and
			// buttons are left as they are.
			if (_VideoLibraryLocation == string.Empty)
			{
				return;
			}

            // Library-changed notices for other libraries are ignored.
            if (lib != EntertainmentLib.Video)
            {
                return;
            }

			// Clearing before loading means a failed load leaves an empty library and grid, not
			// stale rows.
			_VideoLibrary.Clear();

			try
			{
				// Lookup order: the configured folder first. Next, only when the music library's
				// server is this machine, the first fixed drive holding Video\VideoLibrary.xml.
				// Otherwise an error is raised.
				string libraryFile = _VideoLibraryLocation + @"\VideoLibrary.xml";

				if (File.Exists(libraryFile))
				{
					_VideoLibrary.ReadXml(libraryFile);
				}
                else if (_MediaServer == Environment.MachineName)
                {
                    bool found = false;
                    ArrayList drives = RemovableDriveHelper.Instance.FixedDrives;

                    foreach (string drive in drives)
                    {
                        // The first match wins and rewrites _MediaServer and
                        // _VideoLibraryLocation, so later reloads and non-portable playback paths
                        // use that drive; for example, a D: drive holding
                        // D:\Video\VideoLibrary.xml sets the location to D:\Video.
                        if (File.Exists(drive + @"\Video\VideoLibrary.xml"))
                        {
                            _VideoLibrary.ReadXml(drive + @"\Video\VideoLibrary.xml");
                            _MediaServer = drive;
                            _VideoLibraryLocation = drive + @"\Video";
                            found = true;
                            break;
                        }
                    }

                    if (!found)
                    {
                        throw new Exception(libraryFile + " Does not exist or is not accessible.");
                    }
                }
				else
				{
					throw new Exception(libraryFile + " Does not exist or is not accessible.");
				}
			}
			catch (Exception ex)
			{
				// Load failures are published and swallowed, so the grid is still redrawn and the
				// buttons below are still updated.
				ExceptionManager.Publish(ex);
			}

			DisplayVideoLibrary();

			// The menu is null until SetUpApplicationMenu has run, as during the constructor's
			// first load.
			if (_pane.ApplicationMenu != null)
			{
				_pane.ApplicationMenu.GetButton("MainPanel","btnPlay").State = ButtonState.Normal;

				// Only the Classic product touches the scroll button: it is enabled when the grid
				// reports it can scroll, and disabled otherwise.
				if (AppSettingsHelper.Product == ProductCode.Classic)
				{
					if (_pane._videoGrid.GridIsScrollable())
					{
						_pane.ApplicationMenu.GetButton("MainPanel","btnScroll").State = ButtonState.Normal;
					}
					else
					{
						_pane.ApplicationMenu.GetButton("MainPanel","btnScroll").State = ButtonState.Disabled;
					}
				}

				// A non-empty library enables the edit library button; an empty one has nothing to edit.
				if (_pane._videoGrid.RowCount > 0)
				{
                    _pane.ApplicationMenu.GetButton("EditLibraryPanel", "btnEditLibrary").State = ButtonState.Normal;
				}
				else
				{
                    _pane.ApplicationMenu.GetButton("EditLibraryPanel", "btnEditLibrary").State = ButtonState.Disabled;
				}
			}
		}

		public override void SetUpApplicationMenu(MenuController menuController)
		{
			// Builds the hard disc video menu from the handler list and starts on the main panel.
			_pane.ApplicationMenu = menuController.GetMenu(ApplicationMenu.HardDiscVideo, GetApplicationMenuDelegates());

            _pane.ApplicationMenu.SetCurrentPanel("MainPanel");
			_pane.CurrentPanelName = "MainPanel";

			_pane.ApplicationMenu.GetButton("MainPanel","btnPlay").State = ButtonState.Normal;
			// Nothing plays yet, so there is no video to go back to.
			_pane.ApplicationMenu.GetButton("MainPanel","btnBack").State = ButtonState.Disabled;

			// Only a stored value of "On" turns repeat on; an empty or missing setting is shown as
			// "Off".
			string hdvRepeat = GetStateSetting("HDVRepeat");
			if (hdvRepeat == string.Empty)
			{
				hdvRepeat = "Off";
			}

			_repeat = (hdvRepeat == "On");
			// repeatIndex is 0 when repeat is on and 1 otherwise, and it selects that child of the
			// repeat button.
			int repeatIndex = 1;
			if (_repeat)
			{
				repeatIndex = 0;
			}

			// The pane gets the restored setting before the button shows it, so playback and label
			// agree from the start.
			_pane.DoRepeat(_repeat);
			_pane.ApplicationMenu.GetButton("PlayVideoPanel","btnRepeat").AdditionalButtonText = hdvRepeat;
			_pane.ApplicationMenu.GetButton("PlayVideoPanel","btnRepeat").CurrentSelectedChildIndex = repeatIndex;

			// These scroll and edit-library checks repeat the ones in
			// OnEntertainmentLibraryChangedEventArgs, because the constructor's load ran before
			// the menu existed.
			if (AppSettingsHelper.Product == ProductCode.Classic)
			{
				if (_pane._videoGrid.GridIsScrollable())
				{
					_pane.ApplicationMenu.GetButton("MainPanel","btnScroll").State = ButtonState.Normal;
				}
				else
				{
					_pane.ApplicationMenu.GetButton("MainPanel","btnScroll").State = ButtonState.Disabled;
				}
			}

			if (_pane._videoGrid.RowCount > 0)
			{
                _pane.ApplicationMenu.GetButton("EditLibraryPanel", "btnEditLibrary").State = ButtonState.Normal;
			}
			else
			{
                _pane.ApplicationMenu.GetButton("EditLibraryPanel", "btnEditLibrary").State = ButtonState.Disabled;
			}

            // Transfer and use-portable buttons are enabled when drives or media directories are
            // available, and disabled when there is no edit controller.
            if (_editLibrary != null)
            {
                if (_editLibrary.DrivesAvailable > 0)
                {
                    _pane.ApplicationMenu.GetButton("EditLibraryPanel", "btnTransfer").State = ButtonState.Normal;
                }
                else
                {
                    _pane.ApplicationMenu.GetButton("EditLibraryPanel", "btnTransfer").State = ButtonState.Disabled;
                }

                if (_editLibrary.MediaDirectoriesAvailable > 0)
                {
                    _pane.ApplicationMenu.GetButton("EditLibraryPanel", "btnUsePortable").State = ButtonState.Normal;
                }
                else
                {
                    _pane.ApplicationMenu.GetButton("EditLibraryPanel", "btnUsePortable").State = ButtonState.Disabled;
                }
            }
            else
            {
                _pane.ApplicationMenu.GetButton("EditLibraryPanel", "btnTransfer").State = ButtonState.Disabled;
                _pane.ApplicationMenu.GetButton("EditLibraryPanel", "btnUsePortable").State = ButtonState.Disabled;
            }

            if (!_pane.Available)
            {
                _pane.ApplicationMenu.Available = false;
            }
		}

        /// <summary>
        /// Each edit dialog is wired the same way: it gets a menu built from the edit controller's
        /// handlers and its own key, the controller initialises it, and the pane registers it so
        /// OpenDialog can open it by key.
        /// </summary>
        public override void SetUpDialogs(MenuController menuController)
        {
            //select drive 
            _editLibrary.dialogSelectDrive.DialogMenu = menuController.GetMenu(ApplicationDialogMenu.MsMusicSelectDrives, _editLibrary.GetSelectPortableDriveMenuDelegates(), _editLibrary.dialogSelectDrive.Key);
            _editLibrary.InitialiseSelectDriveDialog();
            _pane.RegisterDialog(_editLibrary.dialogSelectDrive);

            //video
            _editLibrary.dialogEditVideoLibrary.DialogMenu = menuController.GetMenu(ApplicationDialogMenu.MsMusicVideoEdit, _editLibrary.GetDialogEditVideoFileMenuDelegates(), _editLibrary.dialogEditVideoLibrary.Key);
            _editLibrary.InitialiseVideoDialog();
            _pane.RegisterDialog(_editLibrary.dialogEditVideoLibrary);

            //copy from portable
            _editLibrary.dialogCopyFromPortable.DialogMenu = menuController.GetMenu(ApplicationDialogMenu.HardDvdCopyFromPortable, _editLibrary.GetCopyFromPortableMenuDelegates(), _editLibrary.dialogCopyFromPortable.Key);
            _editLibrary.InitialisePortableDriveDialog();
            _pane.RegisterDialog(_editLibrary.dialogCopyFromPortable);

            //busy
            _editLibrary.dialogBusy.DialogTitle = LT.Get("Please Wait...");
            _pane.RegisterDialog(_editLibrary.dialogBusy);
        }

		private void DoPlay(object sender, MultiChangedEventArgs e)
		{
			// This toggles rather than sets, because the same button both plays and pauses.
			_playing = !_playing;

			_pane.DoPlayOrPause();
		}

		private void DoPlaySelectedVideo(object sender, MultiChangedEventArgs e)
		{
			// Only the first selected code is played.
			string[] selectedFiles = _pane._videoGrid.SelectedRowCodes();

			if (selectedFiles.Length > 0)
			{
				// The play/pause flag follows the video that now plays.
				_playing = true;

				// Portable-drive videos are played from their stored path as it is, while others
				// have _VideoLibraryLocation prefixed; a null bit rate is passed as 0.
				MusicLibrary.VideoRow vRow = _VideoLibrary.Video.FindByVideoID(Convert.ToInt32(selectedFiles[0]));
				if (vRow.PortableDrive)
				{
					_pane.DoPlayVideo(vRow.Path, vRow.IsBitRateNull()? 0 : vRow.BitRate);
				}
				else
				{
					_pane.DoPlayVideo(_VideoLibraryLocation + vRow.Path, vRow.IsBitRateNull()? 0 : vRow.BitRate);
				}
			}
		}
		private void DoStop(object sender, MultiChangedEventArgs e)
		{
			_playing = false;

			_pane.DoStopVideo();
		}

		private void DoRepeat(object sender, MultiChangedEventArgs e)
		{
			// Only the domain data "On" enables repeat; any other value disables it. The same
			// value is saved under HDVRepeat, which SetUpApplicationMenu reads to restore the
			// setting.
			_repeat = (e.EventTemplate.DomainData == "On");

			_pane.DoRepeat(_repeat);
			((MultiButton) sender).AdditionalButtonText = LT.Get(e.EventTemplate.DomainData);

			DataCache.Instance.AccessDataCache(new UpdateState("HDVRepeat", e.EventTemplate.DomainData ));
		}

		private void DoFastforward(object sender, MultiChangedEventArgs e)
		{
			_pane.DoFastForward();
		}

		private void DoRewind(object sender, MultiChangedEventArgs e)
		{
			_pane.DoRewind();
		}

		private void DoSelectVideo(object sender, MultiChangedEventArgs e)
		{
            // Leaves the playback panel for the video list, and the pane shows its selection view.
            _pane.ApplicationMenu.SetCurrentPanel("MainPanel");
			_pane.CurrentPanelName = "MainPanel";

			// The paused video can be gone back to.
			_pane.ApplicationMenu.GetButton("btnBack").State = ButtonState.Normal;

			_pane.DoSelectVideos();
		}

		private void DoReturnFromSelectVideo(object sender, MultiChangedEventArgs e)
		{
            _pane.ApplicationMenu.SetCurrentPanel("PlayVideoPanel");
			_pane.CurrentPanelName = "PlayVideoPanel";

			// The label follows _playing: Pause while playing, Play otherwise.
			if(_playing)
			{
				_pane.ApplicationMenu.GetButton("btnPlay").Text = LT.Get("Pause");
			}
			else
			{
				_pane.ApplicationMenu.GetButton("btnPlay").Text = LT.Get("Play");
			}

			_pane.DoReturn();
		}
		
		private void DoScrollerChanged(object sender, NavScrollerEventArgs e)
		{
			// The scroller counts from 1 and the grid from 0, so a value of 1 scrolls to row 0.
			_pane._videoGrid.ScrollToRowIndex(e.Value - 1);

		}

		private void DoScrollerClosed(object sender, NavScrollerEventArgs e)
		{
            _pane.ApplicationMenu.SetCurrentPanel("MainPanel");
			_pane.CurrentPanelName = "MainPanel";
		}

		private void DoScroll(object sender, MultiChangedEventArgs e)
		{
            _pane.ApplicationMenu.SetCurrentPanel("NavScrollBar");
			_pane.CurrentPanelName = "NavScrollBar";

            NavScroller scroller = (NavScroller) _pane.ApplicationMenu.GetControl("NavScroller");
			// LargeChange is the number of whole rows that fit in the grid: a 300-pixel grid with
			// 40-pixel rows gives 7, since the division truncates.
			scroller.LargeChange = _pane._videoGrid.Height / _pane._videoGrid.RowHeight;
			// Scroller values run from 1 up to the row count.
			scroller.Maximum = _pane._videoGrid.RowCount;
			// A top row index of -1 is treated as the first row; otherwise the 0-based index is
			// shifted to the scroller's 1-based value.
			if (_pane._videoGrid.CurrentTopRowIndex == -1)
			{
				scroller.Value = 1;
			}
			else
			{
				scroller.Value = _pane._videoGrid.CurrentTopRowIndex + 1;
			}
		}

		private void DoFullScreen(object sender, MultiChangedEventArgs e)
		{
			_pane.DoFullScreen();
		}

        private void DoEditVideoLibrary(object sender, MultiChangedEventArgs e)
        {
            // The grid and dialog text are refreshed before the dialog opens, so it shows the
            // current library.
            _editLibrary.PopulateVideoGrid();
            _editLibrary.ResetDialogText();
            _pane.OpenDialog(_editLibrary.dialogEditVideoLibrary.Key);
        }

        private void DoEditLibrary(object sender, MultiChangedEventArgs e)
        {
            _pane.ApplicationMenu.SetCurrentPanel("EditLibraryPanel");
        }

        private void DoTransferPortable(object sender, MultiChangedEventArgs e)
        {
            // Puts the edit controller in transfer mode for video before a drive is chosen.
            _editLibrary.PerformTransfer = true;
            _editLibrary.DisplayCopyFromPortable = Displaying.video;

            // With more than one drive the user picks one in the select-drive dialog; with one or
            // none, the transfer starts at once.
            if (_editLibrary.DrivesAvailable > 1)
            {
                _editLibrary.CurrentDialog = _editLibrary.dialogSelectDrive.Key;
                _editLibrary.PopulateSelectDrivesDialog(true);
                _pane.OpenDialog(_editLibrary.dialogSelectDrive.Key);
            }
            else
            {
                _editLibrary.TransferFromDrive();
            }    
        }

        private void DoUsePortable(object sender, MultiChangedEventArgs e)
        {
            // Same flow as DoTransferPortable, but in use mode and counted by media directories
            // rather than by drives.
            _editLibrary.PerformTransfer = false;

            if (_editLibrary.MediaDirectoriesAvailable > 1)
            {
                _editLibrary.CurrentDialog = _editLibrary.dialogSelectDrive.Key;
                _editLibrary.PopulateSelectDrivesDialog(false);
                _pane.OpenDialog(_editLibrary.dialogSelectDrive.Key);
            }
            else
            {
                _editLibrary.UseDrive();
            }    
        }

        private void DoReturnFromEdit(object sender, MultiChangedEventArgs e)
        {
            _pane.ApplicationMenu.SetCurrentPanel("MainPanel");
        }

		private void _videoGrid_RowSelected(object sender, GridRowSelectedEventArgs e)
		{
			// The play button is enabled when one or more rows are selected, and disabled when
			// none are.
			if ( e.NumRowsSelected > 0 )
			{
				_pane.ApplicationMenu.GetButton("MainPanel","btnPlay").State = ButtonState.Normal;
			}
			else
			{
				_pane.ApplicationMenu.GetButton("MainPanel","btnPlay").State = ButtonState.Disabled;
			}
		}
    
        private void DoWait()
        {
            _pane.DoWait();
        }

        private void DoFinishWaiting()
        {
            // Matches the non-ShowUnavailable branch of _editLibrary_SystemBusy: reload, then end
            // the wait.
            OnEntertainmentLibraryChangedEventArgs(EntertainmentLib.Video);
            _pane.DoEndWait();
        }

        void _editLibrary_ShowBusyPane(object sender, ShowBusyPaneEventArgs e)
        {
            // Any non-empty HideDialogKey closes the pane's current dialog, and the key's value
            // itself is not used; closing runs before opening, so one dialog can replace another.
            if ( e.HideDialogKey != null && e.HideDialogKey != string.Empty )
            {
                _pane.CloseDialog();
            }

            if (e.ShowDialogKey != null && e.ShowDialogKey != string.Empty)
            {
                _pane.OpenDialog(e.ShowDialogKey);
            }

            // Lets Windows Forms process pending messages, so the dialog change is painted before
            // control returns to the edit controller.
            Application.DoEvents();
        }

        void _editLibrary_DriveRemoved(object sender, DriveInsertedEventArgs e)
        {
            //if current OnDiskMediaDirectory and we are playing back a file off disk
            //reset the menu
            string machineName = Environment.MachineName;
            string shareName = "portableVideo";
            // Publishes a video library-changed event, the type the handler above is marked for,
            // so the list can be reloaded after the removal.
            EventMediatorFacade.Publish(new EntertainmentLibraryChangedEventArgs(EntertainmentLib.Video));

            // When the share is offline and the clip path starts with \\HOST\portableVideo, where
            // HOST is this machine's name, the video came from the removed share. Playback is then
            // marked stopped and the menu returns to the list with back enabled.
            if (!e.CurrentShareOnline)
            {
                if (_pane._dsController.ClipFile != null &&
                    _pane._dsController.ClipFile.StartsWith(@"\\" + machineName + @"\" + shareName))
                {
                    _playing = false;

                    _pane.ApplicationMenu.GetButton("MainPanel", "btnBack").State = ButtonState.Normal;
                    _pane.ApplicationMenu.SetCurrentPanel("MainPanel");
                    _pane.CurrentPanelName = "MainPanel";

                    _pane.DoSelectVideos();
                }
            }

            // Transfer needs at least one drive, and use-portable also needs media directories;
            // both are disabled when no drive remains.
            if (e.DrivesAvailable > 0)
            {
                _pane.ApplicationMenu.GetButton("EditLibraryPanel", "btnTransfer").State = ButtonState.Normal;

                if (e.HasMediaDirectories)
                {
                    _pane.ApplicationMenu.GetButton("EditLibraryPanel", "btnUsePortable").State = ButtonState.Normal;
                }
                else
                {
                    _pane.ApplicationMenu.GetButton("EditLibraryPanel", "btnUsePortable").State = ButtonState.Disabled;
                }
            }
            else
            {
                _pane.ApplicationMenu.GetButton("EditLibraryPanel", "btnTransfer").State = ButtonState.Disabled;
                _pane.ApplicationMenu.GetButton("EditLibraryPanel", "btnUsePortable").State = ButtonState.Disabled;
            }
        }

        /// <summary>
        /// An insert always enables transfer; use-portable depends on whether media directories
        /// exist.
        /// </summary>
        void _editLibrary_DriveInserted(object sender, DriveInsertedEventArgs e)
        {
            _pane.ApplicationMenu.GetButton("EditLibraryPanel", "btnTransfer").State = ButtonState.Normal;

            if (e.HasMediaDirectories)
            {
                _pane.ApplicationMenu.GetButton("EditLibraryPanel", "btnUsePortable").State = ButtonState.Normal;
            }
            else
            {
                _pane.ApplicationMenu.GetButton("EditLibraryPanel", "btnUsePortable").State = ButtonState.Disabled;
            }
        }
    }
}
