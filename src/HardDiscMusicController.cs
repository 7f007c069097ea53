/*
 * Loads a music library from MusicLibrary.xml into the MusicLibrary dataset and shows it either as
 * a grid of albums or playlists or as a tree of artists or genres. It turns the user's selection
 * into a numbered track list and drives playback through the pane. Pane events and
 * application-menu button delegates land in the Do* and *_Handler methods, which update the screen
 * state (_screen, _playing, _trackChanged) and call back into the pane. View, filter, shuffle and
 * repeat choices are read lazily from the shared EntertainmentState cache and written back through
 * UpdateState. Edit-library dialogs belong to EditLibraryController, whose events are relayed to
 * the pane. The constructor must run before SetUpApplicationMenu and SetUpDialogs, because both
 * use the pane wiring and the edit controller it creates.
 */
using System;
using System.Collections;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using Torrimex.Obdatra.Common;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.Common.UI;
using Torrimex.Toolkit.ExceptionManagement;
using Torrimex.Toolkit.LanguageTranslation;
using Torrimex.Obdatra.Data.GlobalData;
using Torrimex.Obdatra.Data.LocalData;
using Torrimex.Obdatra.UI;
using System.IO;
using Torrimex.Obdatra.LogicalDiskHelpers;
using Torrimex.Obdatra.SetupProperties;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.Applications.Entertainment.EntertainmentControls;
using Torrimex.Obdatra.EventMediator;
using Torrimex.Obdatra.EventMediatorInterface;
using Torrimex.Obdatra.EventMediatorPublishableEvents;
using Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors;
using ButtonState = Torrimex.Obdatra.Common.UI.ButtonState;

namespace Torrimex.Obdatra.Applications.Entertainment
{
   /// <summary>
   /// Controller
   /// </summary>
   public sealed class HardDiscMusicController : ControllerBase
   {
      private HardDiscMusicPaneForm _pane;		// UI used for interaction with the user
      private EntertainmentApplication _app;	// Used for the main Controller
      private bool _playing;					// True if the current playlist is playing
      private bool _trackChanged;				// True if the current track has changed but may not be playing
      private bool _repeat;					// True if currently repeating Albums/Artists
      private bool _shuffle;					// True if Shuffling an Album/Artist
      private bool _addToList;				// true if adding a new album to the current playlist
      /// <summary>
      /// Scroll bar control from the NavScrollBar panel, fetched in SetUpApplicationMenu. It counts
      /// from 1, so its Value is always a 0-based top row index plus one.
      /// </summary>
      private NavScroller _scroller;
      private bool _tracksCanQueue;         // false if the SelectMusic button cannot be selected
      private int _failedTracks;			   // ammount of failed tracks, selection wise. After 3 goes to a full success
      private EditLibraryController _editLibrary;
      /// <summary>
      /// Set when a track change moves the scroller on the play screen. While the list screen is
      /// shown, DoScrollerChanged swallows one change and clears this flag instead of scrolling the
      /// library.
      /// </summary>
      private bool _trackSelected;
      /// <summary>
      /// Backing field for _nowDisplaying. DoNotDisplay marks it as not yet read from the stored
      /// state.
      /// </summary>
      private Displaying nowDisplaying = Displaying.DoNotDisplay;
      /// <summary>
      /// Current library view. The first read maps the stored HDMViewLibraryBy text to a view. Any
      /// unknown or missing value (GetStateSetting gives an empty string) falls back to Albums.
      /// Later reads return the cached value until the setter or a Display method changes it.
      /// </summary>
      private Displaying _nowDisplaying
      {
         get
         {
            if (nowDisplaying == Displaying.DoNotDisplay)
            {
               switch (GetStateSetting("HDMViewLibraryBy"))
               {
                  case "Album":
                     nowDisplaying = Displaying.Albums;
                     break;
                  case "Artist":
                     nowDisplaying = Displaying.Artists;
                     break;
                  case "Genre":
                     nowDisplaying = Displaying.Genres;
                     break;
                  case "Playlist":
                     nowDisplaying = Displaying.PlayLists;
                     break;
                  default:
                     nowDisplaying = Displaying.Albums;
                     break;
               }
            }

            return nowDisplaying;
         }
         set
         {
            nowDisplaying = value;
         }
      }

      private Displaying displayDialogBy = Displaying.DoNotDisplay;
      /// <summary>
      /// Same lazy lookup as _nowDisplaying, but it reads the HDMViewPlaylistBy setting and keeps
      /// its own field, so it can differ from the library view.
      /// </summary>
      private Displaying _DisplayDialogBy
      {
         get
         {
            if (displayDialogBy == Displaying.DoNotDisplay)
            {
               switch (GetStateSetting("HDMViewPlaylistBy"))
               {
                  case "Album":
                     displayDialogBy = Displaying.Albums;
                     break;
                  case "Artist":
                     displayDialogBy = Displaying.Artists;
                     break;
                  case "Genre":
                     displayDialogBy = Displaying.Genres;
                     break;
                  case "Playlist":
                     displayDialogBy = Displaying.PlayLists;
                     break;
                  default:
                     displayDialogBy = Displaying.Albums;
                     break;
               }
            }

            return displayDialogBy;
         }
         set
         {
            displayDialogBy = value;
         }
      }

      private AlphabeticFilter _AlphabeticFilter = AlphabeticFilter.UNDEFINED;
      /// <summary>
      /// Active letter range. The first read picks the range from HDMFilterBy and, as a side
      /// effect, builds the _Alphabetic*Filter strings. Those strings stay empty (no filtering)
      /// until this getter or DoFilterBy has run. The setter changes only the enum, not the filter
      /// strings.
      /// </summary>
      private AlphabeticFilter AlphabeticFilter
      {
         get
         {
            if (_AlphabeticFilter == AlphabeticFilter.UNDEFINED)
            {
               string filter = GetStateSetting("HDMFilterBy");

               switch (filter)
               {
                  case "A-G":
                     _AlphabeticFilter = AlphabeticFilter.AG;
                     SetFilterString(new char[] { 'A', 'B', 'C', 'D', 'E', 'F', 'G' });
                     break;
                  case "H-M":
                     _AlphabeticFilter = AlphabeticFilter.HM;
                     SetFilterString(new char[] { 'H', 'I', 'J', 'K', 'L', 'M' });
                     break;
                  case "N-S":
                     _AlphabeticFilter = AlphabeticFilter.NS;
                     SetFilterString(new char[] { 'N', 'O', 'P', 'Q', 'R', 'S' });
                     break;
                  case "T-Z":
                     _AlphabeticFilter = AlphabeticFilter.TZ;
                     SetFilterString(new char[] { 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' });
                     break;
                  default:
                     _AlphabeticFilter = AlphabeticFilter.ALL;
                     SetFilterStringsEmpty();
                     break;
               }
            }

            return _AlphabeticFilter;
         }
         set
         {
            _AlphabeticFilter = value;
         }
      }

      #region Constants
      /// <summary>
      /// Row filter expressions for DataTable.Select, one per view; an empty string selects every
      /// row. SetFilterString builds them and SetFilterStringsEmpty clears them.
      /// </summary>
      private string _AlphabeticAlbumFilter = string.Empty;
      private string _AlphabeticArtistFilter = string.Empty;
      private string _AlphabeticGenreFilter = string.Empty;
      private string _AlphabeticPlaylistFilter = string.Empty;

      /// <summary>
      /// The whole library held in memory. Every view, track lookup and edit reads or changes this
      /// one dataset; RefreshData reloads it and WriteMusicToXML saves it.
      /// </summary>
      private MusicLibrary _AlbumData = new MusicLibrary();
      /// <summary>
      /// Which screen is showing: the library list or the playing track list. ChangeScreen toggles
      /// it together with the pane, and DoSelectMusic sets it back to DisplayList directly.
      /// </summary>
      private DisplayScreen _screen = DisplayScreen.DisplayList;
      /// <summary>
      /// How many missing track files TrackSelected_Handler skips past in a row.
      /// AddTracksToPlaylist resets it to the track count, capped at 3.
      /// </summary>
      private int _failedTracksThreshold = 1;

      // Defaults setup for a Pocket
      private string _MusicLibraryLocation = string.Empty;
      /// <summary>
      /// Host part of the library path or, after the fallback in RefreshData, the drive that held
      /// the library. It is compared with the local machine name to decide whether to search local
      /// drives.
      /// </summary>
      private string _MediaServer = string.Empty;
      /// <summary>
      /// Prefix of embedded image resource names. The default cover is this prefix plus
      /// .Entertainment.DefaultImageSmall.jpg, passed with true, where a real file path is passed
      /// with false.
      /// </summary>
      private string _imagePathBase;

      #endregion	// Constants

      /// <summary>
      /// Wires the pane events first, then derives the media server and loads the library without
      /// drawing it, since the menu does not exist yet. Next it creates the EditLibraryController
      /// and relays its events, and last it subscribes to the event mediator so
      /// OnMusicLibraryChanged can be reached.
      /// </summary>
      public HardDiscMusicController(HardDiscMusicPaneForm pane, EntertainmentApplication app)
      {
         //Setup up the controller fields.
         _pane = pane;
         _imagePathBase = AppSettingsHelper.ImageResourceBasePath;

         //Wire up the pane UI events to the controller.
         _pane._HardDriveMusicDisplay.AlbumFinished += new AlbumCompletedDelegate(AlbumFinished_Handler);
         // In this controller the clip file is set only in TrackSelected_Handler, so every track
         // change the display makes passes through it.
         _pane._HardDriveMusicDisplay.TrackSelected += new TrackSelectedDelegate(TrackSelected_Handler);
         _pane._scrollButtons.ButtonClicked += new NavScrollButtonClickedDelegate(_scrollButtons_ButtonClicked);

         // Wire up the Controller to the application
         _app = app;

         //Connect to the layout detection to refresh the data if it changes
         _pane.GridSizeChanged += new GridSizeChangedDelegate(_pane_GridSizeChanged);

         // Get the music library location and machine name of the media server
         _MusicLibraryLocation = GlobalProperties.Instance.EntertainmentMusicLibraryLocation;
         // The server name is the third piece of a UNC path. Splitting two backslashes, host,
         // backslash, Music on the backslash gives an empty string, an empty string, the host and
         // Music, so index 2 is the host. A drive-letter path splits into only two pieces and
         // leaves _MediaServer empty.
         if (_MusicLibraryLocation != null && _MusicLibraryLocation != string.Empty)
         {
            string[] locationParts = _MusicLibraryLocation.Split('\\');
            if (locationParts != null && locationParts.Length > 2)
            {
               _MediaServer = locationParts[2];
            }
         }
         
         // populate the AlbumDataset
         RefreshData(false);

         // Wire up the controller to the EditLibraryController
         _editLibrary = new EditLibraryController(_pane);
         // Edit controller events are relayed so it can show messages, the busy dialog and the
         // wait state through this pane, and so drive changes update the transfer buttons.
         _editLibrary.ShowMessage += new ShowMessageDelegate(_editLibrary_ShowMessage);
         _editLibrary.ShowBusyPane += new ShowBusyPaneDelegate(_editLibrary_ShowBusyPane);
         _editLibrary.SystemBusy += new SystemBusyDelegate(_editLibrary_SystemBusy);
         _editLibrary.DriveRemoved += new DriveRemovedDelegate(_editLibrary_DriveRemoved);
         _editLibrary.DriveInserted += new DriveInsertedDelegate(_editLibrary_DriveInserted);
         _editLibrary.DialogViewByChanged += new DialogViewByChangedDelegate(_editLibrary_DialogViewByChanged);


         //Register for the messaging framework.
         EventMediatorFacade.Subscribe(this, true);
      }
      
      /// <summary>
      /// Passes the edit controller's message request to the pane unchanged, including the callback
      /// method it carries.
      /// </summary>
      private void _editLibrary_ShowMessage(object sender, ShowMessageEventArgs e)
      {
         _pane.ShowMessage(e.Message, e.Title, e.TopButtonText, e.BottomButtonText, e.Method);
      }

      /// <summary>
      /// Builds the main application menu and sets every button to match the stored state. Play,
      /// Queue and Return start disabled until music is chosen or playing. The view, filter,
      /// shuffle and repeat buttons show their stored text and child index. Scroll, Transfer and
      /// Use Portable are enabled only when there is something to scroll or a drive to use.
      /// </summary>
      public override void SetUpApplicationMenu(MenuController menuController)
      {
         // Get the app menu
         _pane.ApplicationMenu = menuController.GetMenu(ApplicationMenu.HardDiscMusic, GetApplicationMenuDelegates());

         // Connect to the Value changed event for the scroll button
         _scroller = (NavScroller)_pane.ApplicationMenu.GetControl("NavScrollBar", "NavScroller");
         // Hides the scroller's own buttons; the pane's _scrollButtons, handled in
         // _scrollButtons_ButtonClicked, move the lists and then update the scroller.
         _scroller.ShowButtons = false;

         // set the current panel the app menu to the "MainPanel"
         _pane.ApplicationMenu.SetCurrentPanel("MainPanel");
         _pane.CurrentPanelName = "MainPanel";

         // disable the return button until we start the playlist
         _pane.ApplicationMenu.GetButton("MainPanel", "btnReturn").State = ButtonState.Disabled;

         // disable the play button until we select tracks
         _pane.ApplicationMenu.GetButton("MainPanel", "btnPlay").State = ButtonState.Disabled;

         // disable the queue button until we select albums/artists
         _pane.ApplicationMenu.GetButton("MainPanel", "btnQueue").State = ButtonState.Disabled;

         // setup the view by button
         string viewBy = string.Empty;
         // Child index of the view-by button follows the order Album 0, Artist 1, Genre 2,
         // Playlist 3. The same variable is reused for the filter, shuffle and repeat buttons
         // below.
         int currentIndex = 0;
         switch (_nowDisplaying)
         {
            case Displaying.Albums:
               viewBy = "Album";
               currentIndex = 0;
               break;
            case Displaying.Artists:
               viewBy = "Artist";
               currentIndex = 1;
               break;
            case Displaying.Genres:
               viewBy = "Genre";
               currentIndex = 2;
               break;
            case Displaying.PlayLists:
               viewBy = "Playlist";
               currentIndex = 3;
               break;
         }
         _pane.ApplicationMenu.GetButton("MainPanel", "btnViewBy").AdditionalButtonText = viewBy;
         _pane.ApplicationMenu.GetButton("MainPanel", "btnViewBy").CurrentSelectedChildIndex = currentIndex;

         // setup the filter button
         string filterBy = string.Empty;
         // Reading AlphabeticFilter here also builds the filter strings the display methods use.
         // Child indexes are All 0, A-G 1, H-M 2, N-S 3, T-Z 4.
         switch (AlphabeticFilter)
         {
            case AlphabeticFilter.AG:
               filterBy = "A-G";
               currentIndex = 1;
               break;
            case AlphabeticFilter.HM:
               filterBy = "H-M";
               currentIndex = 2;
               break;
            case AlphabeticFilter.NS:
               filterBy = "N-S";
               currentIndex = 3;
               break;
            case AlphabeticFilter.TZ:
               filterBy = "T-Z";
               currentIndex = 4;
               break;
            case AlphabeticFilter.ALL:
            default:
               filterBy = "All";
               currentIndex = 0;
               break;
         }
         _pane.ApplicationMenu.GetButton("MainPanel", "btnFilterBy").AdditionalButtonText = filterBy;
         _pane.ApplicationMenu.GetButton("MainPanel", "btnFilterBy").CurrentSelectedChildIndex = currentIndex;

         // Setup the shuffle button
         string shuffle = string.Empty;
         // A missing HDMShuffle setting counts as Off. On maps to child index 0 and Off to 1. The
         // pane is told the mode with false as the second argument, where DoShuffle passes true on
         // a button press.
         shuffle = GetStateSetting("HDMShuffle");

         if (shuffle == string.Empty)
         {
            shuffle = "Off";
         }
         _shuffle = (shuffle == "On");

         if (_shuffle)
            currentIndex = 0;
         else
            currentIndex = 1;

         _pane.DoShuffle(_shuffle, false);
         _pane.ApplicationMenu.GetButton("PlayMusicPanel", "btnShuffle").AdditionalButtonText = shuffle;
         _pane.ApplicationMenu.GetButton("PlayMusicPanel", "btnShuffle").CurrentSelectedChildIndex = currentIndex;

         // Setup the repeat button
         string repeat = string.Empty;
         // Repeat uses the same On/Off mapping. The flag is only read in AlbumFinished_Handler
         // when the list ends, so no pane call is made here.
         repeat = GetStateSetting("HDMRepeat");

         if (repeat == string.Empty)
         {
            repeat = "Off";
         }
         _repeat = (repeat == "On");

         if (_repeat)
            currentIndex = 0;
         else
            currentIndex = 1;

         _pane.ApplicationMenu.GetButton("PlayMusicPanel", "btnRepeat").AdditionalButtonText = repeat;
         _pane.ApplicationMenu.GetButton("PlayMusicPanel", "btnRepeat").CurrentSelectedChildIndex = currentIndex;

         // Setup the album grid and tree delegates
         _pane.LibraryGrid.RowSelected += new GridRowClickedEventHandler(_libraryGrid_RowSelected);
         _pane.LibraryTree.TreeNodeExpanded += new NodeExpanded(_libraryTree_ConfigurationChanged);
         _pane.LibraryTree.TreeNodeSelected += new NodeClicked(_libraryTree_NodeClicked);

         // decide on whether to show the scroll/tree or scroll/grid button
         if (AppSettingsHelper.Product == ProductCode.Pocket)
         {
            if (_pane.LibraryGrid.Visible)
            {
               if (_pane.LibraryGrid.Visible && _pane.LibraryGrid.GridIsScrollable())
               {
                  _pane.ApplicationMenu.GetButton("btnScroll").State = ButtonState.Enabled;
               }
               else
               {
                  _pane.ApplicationMenu.GetButton("btnScroll").State = ButtonState.Disabled;
               }
            }
            else if (_pane.AvailableRegion != Rectangle.Empty)
            {
               if (_pane.LibraryTree.TreeCanScroll)
               {
                  _pane.ApplicationMenu.GetButton("btnScroll").State = ButtonState.Enabled;
               }
               else
               {
                  _pane.ApplicationMenu.GetButton("btnScroll").State = ButtonState.Disabled;
               }
            }
         }

         // Transfer needs at least one drive and Use Portable at least one media directory; both
         // stay disabled if there is no edit controller.
         if (_editLibrary != null)
         {
            if (_editLibrary.DrivesAvailable > 0)
            {
               _pane.ApplicationMenu.GetButton("PlaylistLibraryPanel", "btnTransfer").State = ButtonState.Enabled;
            }
            else
            {
               _pane.ApplicationMenu.GetButton("PlaylistLibraryPanel", "btnTransfer").State = ButtonState.Disabled;
            }

            if (_editLibrary.MediaDirectoriesAvailable > 0)
            {
               _pane.ApplicationMenu.GetButton("PlaylistLibraryPanel", "btnUsePortable").State = ButtonState.Enabled;
            }
            else
            {
               _pane.ApplicationMenu.GetButton("PlaylistLibraryPanel", "btnUsePortable").State = ButtonState.Disabled;
            }
         }
         else
         {
            _pane.ApplicationMenu.GetButton("PlaylistLibraryPanel", "btnTransfer").State = ButtonState.Disabled;
            _pane.ApplicationMenu.GetButton("PlaylistLibraryPanel", "btnUsePortable").State = ButtonState.Disabled;
         }

         // An unavailable pane also hides its menu.
         if (!_pane.Available)
         {
            _pane.ApplicationMenu.Available = false;
         }
      }

      /// <summary>
      /// Each dialog gets its menu, built from the edit controller's delegates and the dialog's
      /// key, before its Initialise call and before it is registered with the pane. This relies on
      /// the _editLibrary created in the constructor.
      /// </summary>
      public override void SetUpDialogs(MenuController menuController)
      {
         //////////////////////////////////////////////////////////////////////////
         //	Initialise all of the dialogs
         //	Register the dialogs and set up the key delegates
         //	The key delegates are used if we have a keyboard
         //////////////////////////////////////////////////////////////////////////	
         // select_drive_drop_down
         _editLibrary.dialogSelectDrive.DialogMenu = menuController.GetMenu(ApplicationDialogMenu.SelectDriveDropdown, _editLibrary.GetSelectPortableDriveMenuDelegates(), _editLibrary.dialogSelectDrive.Key);
         _editLibrary.InitialiseSelectDriveDialog();
         _pane.RegisterDialog(_editLibrary.dialogSelectDrive);

         // maintain_playlist
         _editLibrary.dialogMaintainPlaylist.DialogMenu = menuController.GetMenu(ApplicationDialogMenu.MaintainPlaylist, _editLibrary.GetMaintainPlayListDialogMenuDelegates(), _editLibrary.dialogMaintainPlaylist.Key);
         _editLibrary.InitialiseMaintainPlaylistDialog();
         _pane.RegisterDialog(_editLibrary.dialogMaintainPlaylist);

         // select_playlist
         _editLibrary.dialogSelectPlayList.DialogMenu = menuController.GetMenu(ApplicationDialogMenu.SelectPlaylist, _editLibrary.GetChoosePlayListMenuDelegates(), _editLibrary.dialogSelectPlayList.Key);
         _editLibrary.InitialiseSelectPlayListDialog();
         _pane.RegisterDialog(_editLibrary.dialogSelectPlayList);

         // music_dialog_two_by_two
         _editLibrary.dialogEditMusicLibrary.DialogMenu = menuController.GetMenu(ApplicationDialogMenu.EditMusicFile, _editLibrary.GetDialogModifyMusicFileMenuDelegates(), _editLibrary.dialogEditMusicLibrary.Key);
         _editLibrary.InitialiseEditMusicFileDialog();
         _pane.RegisterDialog(_editLibrary.dialogEditMusicLibrary);

         // choose_image
         _editLibrary.dialogChooseImage.DialogMenu = menuController.GetMenu(ApplicationDialogMenu.ChooseImage, _editLibrary.GetChooseImageMenuDelegates(), _editLibrary.dialogChooseImage.Key);
         _editLibrary.InitialiseChooseImageDialog();
         _pane.RegisterDialog(_editLibrary.dialogChooseImage);

         // music_dialog_transfer_media
         _editLibrary.dialogCopyFromPortable.DialogMenu = menuController.GetMenu(ApplicationDialogMenu.MusicPortableDrive, _editLibrary.GetCopyFromPortableMenuDelegates(), _editLibrary.dialogCopyFromPortable.Key);
         _editLibrary.InitialisePortableDriveDialog();
         _pane.RegisterDialog(_editLibrary.dialogCopyFromPortable);

         // busy dialog
         _editLibrary.dialogBusy.DialogTitle = LT.Get("Please Wait...");
         _pane.RegisterDialog(_editLibrary.dialogBusy);
      }

      #region Application Menu delegates

      /// <summary>
      /// This function returns a list of delegates for use with the Application Menu
      /// Some of the ordering is important
      /// </summary>
      /// <returns></returns>
      private ArrayList GetApplicationMenuDelegates()
      {
         // Entries pair with the buttons named in the comments by their position, so a new handler
         // goes in its button's slot. NavScrollBar takes two slots: the value-changed handler,
         // then the close handler.
         ArrayList menuDelegates = new ArrayList();

         //btnReturn
         menuDelegates.Add(new MultiChangedEventHandler(DummyDelegate0));

         //btnPlay
         menuDelegates.Add(new MultiChangedEventHandler(DoPlay));

         //btnScroll
         menuDelegates.Add(new MultiChangedEventHandler(DoScroll));

         //btnNextTrack
         menuDelegates.Add(new MultiChangedEventHandler(DoNext));

         //btnPreviousTrack
         menuDelegates.Add(new MultiChangedEventHandler(DoPrevious));

         //btnShuffle
         menuDelegates.Add(new MultiChangedEventHandler(DoShuffle));

         //btnRepeat
         menuDelegates.Add(new MultiChangedEventHandler(DoRepeat));

         //btnViewBy
         menuDelegates.Add(new MultiChangedEventHandler(DoViewBy));

         //btnFilterBy
         menuDelegates.Add(new MultiChangedEventHandler(DoFilterBy));

         //btnSelectMusic
         menuDelegates.Add(new MultiChangedEventHandler(DoSelectMusic));

         //btnReturnToSeePlaying
         menuDelegates.Add(new MultiChangedEventHandler(DoReturnFromSelectMusic));

         //btnLibraryTransfer
         menuDelegates.Add(new MultiChangedEventHandler(DoPlaylistLibrary));

         //NavScrollBar
         menuDelegates.Add(new ScrollerValueChangedDelegate(DoScrollerChanged));

         //NavScrollBar
         menuDelegates.Add(new ScrollerValueChangedCloseDelegate(DoScrollerClosed));

         //btnAlbumQueue
         menuDelegates.Add(new MultiChangedEventHandler(DoQueueAlbums));

         //btnMaintainPlaylist
         menuDelegates.Add(new MultiChangedEventHandler(DoMaintainPlayList));

         //btnModifyPlaylist
         menuDelegates.Add(new MultiChangedEventHandler(DoModifyLibraryFile));

         //btnTransfer
         menuDelegates.Add(new MultiChangedEventHandler(DoTransferFromPortable));

         //btnCancelLibraryTransfer
         menuDelegates.Add(new MultiChangedEventHandler(DoReturnFromPlaylistLibrary));

         //btnUsePortable
         menuDelegates.Add(new MultiChangedEventHandler(DoUsePortableDrive));

         return menuDelegates;
      }
      /// <summary>
      /// Delegate list for the choose-playlist dialog, in the order Return, Add New, Select From
      /// List; every entry points at a handler on the edit controller.
      /// </summary>
      private ArrayList GetChoosePlayListMenuDelegates()
      {
         ArrayList chooseDialogDelegates = new ArrayList();

         //btnReturn
         chooseDialogDelegates.Add(new MultiChangedEventHandler(_editLibrary.DoReturnFromSelectPlaylist));

         //btnAddNew
         chooseDialogDelegates.Add(new MultiChangedEventHandler(_editLibrary.DoSelectPlaylistAddNewPlaylist));

         //btnSelectFromList
         chooseDialogDelegates.Add(new MultiChangedEventHandler(_editLibrary.DoSelectPlaylistSelectFromList));

         return chooseDialogDelegates;
      }

      #endregion Application Menu delegates

      // This will grab a new dataset and refresh the instance
      private void RefreshData(bool refreshList)
      {
         // Reloads _AlbumData from MusicLibrary.xml in the library folder and redraws the current
         // view when refreshList is true. An empty location does nothing. The dataset is cleared
         // before loading, so if no file is found the views show an empty library. The failure is
         // published to ExceptionManager and not rethrown, so the redraw still happens.
         if (_MusicLibraryLocation == string.Empty)
         {
            return;
         }

         _AlbumData.Clear();

         try
         {
            // First place tried: the XML file directly under the configured library folder.
            string filename = _MusicLibraryLocation + "\\MusicLibrary.xml";
            if (File.Exists(filename))
            {
               _AlbumData.ReadXml(filename);
            }
            else
            {
               // File could not be found.
               // Only search for this file if we are logged in to a pocket and the file is not on the media server.
               // This stops accidental selections of removable disks.
               if (_MediaServer == Environment.MachineName)
               {
                  bool success = false;

                  foreach (string drive in RemovableDriveHelper.Instance.FixedDrives)
                  {
                     if (File.Exists(drive + "\\Music\\MusicLibrary.xml"))
                     {
                        _AlbumData.ReadXml(drive + "\\Music\\MusicLibrary.xml");
                        _MediaServer = drive;
                        _MusicLibraryLocation = drive + "\\Music";

                        success = true;
                        break;
                     }
                  }

                  if (!success)
                  {
                     // Tell the world that something went wrong.
                     throw new Exception(filename + " Does not exist or is not accessible.");
                  }
               }
               else
               {
                  // Tell the world that something went wrong.
                  throw new Exception(filename + " Does not exist or is not accessible.");
               }
            }
         }
         catch (Exception e)
         {
            // Publish the exception for these will be picked up by the top level application, and info transmitted to the user.
            ExceptionManager.Publish(e);
         }

         if (refreshList)
         {
            DisplayData();
         }
      }

      // Created because the Panel does not respond to key presses correctly if only changed once in the constructor.
      private void SetFocusManagement(IFocusTransferPolicy policy)
      {
         // Saves the focused control, installs the new policy and registers the pane and menu
         // again as focus targets. It then gives focus back to the same control, so switching
         // between grid and tree views does not move focus.
         FocusManager focusManager = _pane.GetFocusManager();
         IFocusable currentFocus = focusManager.GetFocus();

         focusManager.SetPolicy(policy);
         focusManager.SetFocusableControls(true, _pane, _pane.ApplicationMenu);

         focusManager.SetFocus(currentFocus);
      }

      //////////////////////////////////////////////////////////////////////////
      //	Configuration changing methods, for use with the pane.
      //	Order is important.  Make sure the dataset has the correct information.
      //////////////////////////////////////////////////////////////////////////

      // For displaying the album dataset
      private void DisplayAlbums()
      {
         // Fills the grid with one row per album name in the current filter, sorted by name.
         // Albums that share a name are collapsed into one row whose text ends in (Various
         // Artists). That row's code is the AlbumID of the first such album.
         _nowDisplaying = Displaying.Albums;

         // Make sure the tree is hidden and that we cleared it of any data
         if (_pane.LibraryTree.Visible)
         {
            _pane.TreeClearAll();
            _pane.LibraryTree.Visible = false;
         }
         _pane.LibraryGrid.Visible = true;
         
         // stop the Grid from drawing until we finish
         _pane.LibraryGrid.SuspendLayout();
         _pane.LibraryGrid.DeleteAllRows();

         // this array is used to add a new row
         string[] subItems = new string[2];
         FileInfo fileInfo;

         // Makes sure the data is correctly sorted
         DataRow[] rows = _AlbumData.Album.Select(_AlphabeticAlbumFilter, "Name");

         // We need to keep track of any rows that aren't unique
         System.Collections.ArrayList alreadySeen = new System.Collections.ArrayList();
         // Rows are sorted by Name, so equal names sit next to each other, and comparing each row
         // with the one before finds every repeated name. For names A, B, B, C only B is marked.
         // With zero or one row the loop does nothing.
         for (int i = 1; i < rows.Length; i++)
         {
            MusicLibrary.AlbumRow row = (MusicLibrary.AlbumRow)rows[i];
            MusicLibrary.AlbumRow lastRow = (MusicLibrary.AlbumRow)rows[i - 1];

            if (row.Name == lastRow.Name)
            {
               if (!alreadySeen.Contains(row.Name))
               {
                  alreadySeen.Add(row.Name);
               }
            }
         }

         int index = 0;
         // loop through all the rows in the dataset and add them
         foreach (DataRow dr in rows)
         {
            MusicLibrary.AlbumRow alr = (MusicLibrary.AlbumRow)dr;

            bool showAlbum = true;

            // If we find a result add "Various" to the end of the string.
            if (alreadySeen.Contains(alr.Name))
            {
               subItems[0] = "";
               subItems[1] = alr.Name + ' ' + LT.Get("(Various Artists)");

               foreach (NavGridRow grid in _pane.LibraryGrid.Rows)
               {
                  if (grid.Cells.Length > 1 && grid.Cells[1].Text == subItems[1])
                  {
                     showAlbum = false;
                     break;
                  }
               }
            }
            else
            {
               subItems[0] = "";
               subItems[1] = alr.PlaylistDisplayByAlbum;
            }

            // index counts only rows actually added, so it stays equal to the grid row that
            // SetCellImage targets even when duplicates are skipped.
            if (showAlbum)
            {
               _pane.LibraryGrid.AddRow(alr.AlbumID.ToString(), subItems, true);

               try
               {
                  // Portable albums store an absolute image path, library albums a path relative
                  // to the library folder. A missing file, or a path FileInfo rejects, falls back
                  // to the default cover.
                  if (alr.PortableDrive)
                  {
                     fileInfo = new FileInfo(alr.ImageURLSmall);
                  }
                  else
                  {
                     fileInfo = new FileInfo(_MusicLibraryLocation + alr.ImageURLSmall);
                  }

                  if (fileInfo.Exists)
                  {
                     _pane.LibraryGrid.SetCellImage(index, 0, fileInfo.FullName, false);
                  }
                  else
                  {
                     _pane.LibraryGrid.SetCellImage(index, 0, _imagePathBase + ".Entertainment.DefaultImageSmall.jpg", true);
                  }
               }
               catch
               {
                  //default album icon
                  _pane.LibraryGrid.SetCellImage(index, 0, _imagePathBase + ".Entertainment.DefaultImageSmall.jpg", true);
               }

               index++;
            }   
         }

         _pane.LibraryGrid.ResumeLayout();
         _pane.LibraryGrid.ScrollToTop();

         // Pocket enables scrolling when the rows are taller than the free area. For example, 12
         // rows of 40 pixels give 480, more than a 400-pixel region, so btnScroll is enabled.
         if (AppSettingsHelper.Product == ProductCode.Pocket)
         {
            if (_pane.LibraryGrid.RowCount * _pane.LibraryGrid.RowHeight > _pane.AvailableRegion.Height)
            {
               if (_pane.ApplicationMenu != null)
               {
                  _pane.ApplicationMenu.GetButton("MainPanel", "btnScroll").State = ButtonState.Enabled;
               }
            }
            else
            {
               if (_pane.ApplicationMenu != null)
               {
                  _pane.ApplicationMenu.GetButton("MainPanel", "btnScroll").State = ButtonState.Disabled;
               }
            }
         }

         SetFocusManagement(new FocusPolicy2D());
      }

      // To display the artist dataset
      private void DisplayArtists()
      {
         // Builds the tree with one branch per artist in the filter, sorted by name. Each branch's
         // leaves are the albums linked through that artist's album-artist row.
         _nowDisplaying = Displaying.Artists;

         // hide the grid, we're displaying & the tree
         if (_pane.LibraryGrid.Visible)
         {
            _pane.LibraryGrid.DeleteAllRows();
            _pane.LibraryGrid.Visible = false;
         }
         _pane.LibraryTree.Visible = true;

         // this array is used to add a new row
         FileInfo fileInfo = null;

         // clear whats in the tree
         _pane.LibraryTree.ClearAll();
         int branchIndex = 0;

         // Makes sure the data is correctly sorted
         DataRow[] artistRows = _AlbumData.Artist.Select(_AlphabeticArtistFilter, "ArtistName");

         // loop through all the rows in the dataset and add them
         foreach (DataRow drArist in artistRows)
         {
            MusicLibrary.ArtistRow artistRow = (MusicLibrary.ArtistRow)drArist;

            foreach (MusicLibrary.TrackAlbumArtistRow taaRow in artistRow.GetTrackAlbumArtistRows())
            {
               // Only an artist with an album-artist link (AlbumArtist == 1) gets a branch, and
               // the break stops at the first such link, so each artist appears once. Artists
               // known only as track artists are left out.
               if (taaRow.AlbumArtist == 1)
               {
                  _pane.LibraryTree.AddBranch(artistRow.ArtistID.ToString(), artistRow.ArtistName);
                  foreach (MusicLibrary.AlbumRow alr in taaRow.GetAlbumRows())
                  {
                     try
                     {
                        if (alr.PortableDrive)
                        {
                           fileInfo = new FileInfo(alr.ImageURLSmall);
                        }
                        else
                        {
                           fileInfo = new FileInfo(_MusicLibraryLocation + alr.ImageURLSmall);
                        }
                     }
                     catch
                     {
                        fileInfo = null;
                     }

                     // An album whose image path cannot be built gets a leaf with no image.
                     _pane.LibraryTree.AddLeafToBranch(branchIndex, alr.AlbumID.ToString(), alr.Name, 0.2f, fileInfo == null ? string.Empty : fileInfo.FullName);
                  }
                  // branchIndex advances only when a branch is added, so it always matches the
                  // position AddLeafToBranch expects.
                  branchIndex++;
                  break;
               }
            }
         }

         // Tree scrolling is judged by the tree itself rather than by row height as for the grid.
         // Tree views use the focus policy that handles both tree and two-dimensional movement.
         _pane.LibraryTree.SetControlsForTree();
         if (AppSettingsHelper.Product == ProductCode.Pocket)
         {
            if (_pane.LibraryTree.TreeCanScroll)
            {
               if (_pane.ApplicationMenu != null)
               {
                  _pane.ApplicationMenu.GetButton("MainPanel", "btnScroll").State = ButtonState.Enabled;
               }
            }
            else
            {
               if (_pane.ApplicationMenu != null)
               {
                  _pane.ApplicationMenu.GetButton("MainPanel", "btnScroll").State = ButtonState.Disabled;
               }
            }
         }

         SetFocusManagement(new FocusPolicyTreeAnd2D());
      }

      // To display the playlist dataset
      private void DisplayPlayList()
      {
         // Fills the grid with the playlists that hold at least one track, filtered by first
         // letter and sorted by name. Every row gets the default cover, since playlists carry no
         // image.
         _nowDisplaying = Displaying.PlayLists;

         // Make sure the tree is hidden and that we cleared it of any data
         if (_pane.LibraryTree.Visible)
         {
            _pane.TreeClearAll();
            _pane.LibraryTree.Visible = false;
         }
         _pane.LibraryGrid.Visible = true;
         
         // stop the Grid from drawing until we finish
         _pane.LibraryGrid.SuspendLayout();
         _pane.LibraryGrid.DeleteAllRows();

         // this array is used to add a new row
         string[] subItems = new string[2];

         // Makes sure the data is correctly sorted
         string filter = string.Empty;
         // The letter filter is a chain of ORs, so it is wrapped in parentheses before the track
         // condition is added. With A-G it becomes ((Name LIKE 'A*') or ... (Name LIKE 'G*')) AND
         // Tracks > 0; without the outer parentheses the AND would bind only to the last letter.
         if (_AlphabeticPlaylistFilter == string.Empty)
         {
            filter = "Tracks > 0";
         }
         else
         {
            filter = "(" + _AlphabeticPlaylistFilter + ") AND Tracks > 0";
         }

         DataRow[] rows = _AlbumData.PlayList.Select(filter, "Name");

         // loop through all the rows in the dataset and add them
         if (rows.Length > 0)
         {
            for (int i = 0; i < rows.Length; i++)
            {
               MusicLibrary.PlayListRow plr = (MusicLibrary.PlayListRow)rows[i];

               subItems[0] = "";
               subItems[1] = plr.Name;
               // Each row's code is the PlayListID that AddTracksToPlaylist looks up while this
               // view is active.
               _pane.LibraryGrid.AddRow(plr.PlayListID.ToString(), subItems, true);

               //load the default album icon
               _pane.LibraryGrid.SetCellImage(i, 0, _imagePathBase + ".Entertainment.DefaultImageSmall.jpg", true);
            }
         }

         // this will trigger the grid to draw
         _pane.LibraryGrid.ResumeLayout();
         // Checks the menu once up front, then applies the same rows-times-row-height rule as the
         // album view.
         if (_pane.ApplicationMenu != null && AppSettingsHelper.Product == ProductCode.Pocket)
         {
            bool mustBeAbleToScroll = _pane.LibraryGrid.RowCount * _pane.LibraryGrid.RowHeight > _pane.AvailableRegion.Height;
            _pane.ApplicationMenu.GetButton("MainPanel", "btnScroll").State = mustBeAbleToScroll ? ButtonState.Enabled : ButtonState.Disabled;
         }

         SetFocusManagement(new FocusPolicy2D());
      }

      // For displaying the genre dataset
      private void DisplayGenre()
      {
         // Same tree as DisplayArtists, but grouped by genre through album-genre links (AlbumGenre
         // == 1) and sorted by genre name. Leaves show the album's PlaylistDisplayByAlbum text
         // instead of its bare name.
         _nowDisplaying = Displaying.Genres;

         // hide the grid, we're displaying the tree
         if (_pane.LibraryGrid.Visible)
         {
            _pane.LibraryGrid.DeleteAllRows();
            _pane.LibraryGrid.Visible = false;
         }
         _pane.LibraryTree.Visible = true;

         // this array is used to add a new row
         FileInfo fileInfo = null;

         // clear whats in the tree
         _pane.LibraryTree.ClearAll();
         int branchIndex = 0;

         // Makes sure the data is correctly sorted
         DataRow[] genreRows = _AlbumData.Genre.Select(_AlphabeticGenreFilter, "Genre");

         // loop through all the rows in the dataset and add them
         foreach (DataRow drGenre in genreRows)
         {
            MusicLibrary.GenreRow genreRow = (MusicLibrary.GenreRow)drGenre;

            foreach (MusicLibrary.TrackAlbumGenreRow tagRow in genreRow.GetTrackAlbumGenreRows())
            {
               // As in the artist view, only the first album-genre link gives a genre its branch;
               // genres used only by tracks get none.
               if (tagRow.AlbumGenre == 1)
               {
                  _pane.LibraryTree.AddBranch(genreRow.GenreID.ToString(), genreRow.Genre);
                  foreach (MusicLibrary.AlbumRow alr in tagRow.GetAlbumRows())
                  {
                     try
                     {
                        if (alr.PortableDrive)
                        {
                           fileInfo = new FileInfo(alr.ImageURLSmall);
                        }
                        else
                        {
                           fileInfo = new FileInfo(_MusicLibraryLocation + alr.ImageURLSmall);
                        }
                     }
                     catch
                     {
                        fileInfo = null;
                     }

                     _pane.LibraryTree.AddLeafToBranch(branchIndex, alr.AlbumID.ToString(), alr.PlaylistDisplayByAlbum, 0.2f, fileInfo == null ? string.Empty : fileInfo.FullName);
                  }
                  branchIndex++;
                  break;
               }
            }
         }

         _pane.LibraryTree.SetControlsForTree();
         if (AppSettingsHelper.Product == ProductCode.Pocket)
         {
            if (_pane.LibraryTree.TreeCanScroll)
            {
               if (_pane.ApplicationMenu != null)
               {
                  _pane.ApplicationMenu.GetButton("MainPanel", "btnScroll").State = ButtonState.Enabled;
               }
            }
            else
            {
               if (_pane.ApplicationMenu != null)
               {
                  _pane.ApplicationMenu.GetButton("MainPanel", "btnScroll").State = ButtonState.Disabled;
               }
            }
         }

         SetFocusManagement(new FocusPolicyTreeAnd2D());
      }


      // Note: Each of the set filter functions are almost the same.
      private void SetFilterString(char[] firstCharacters)
      {
         // A filter is built for each view: albums, artists, genres and playlists.
         DisplayMode[] modes = { DisplayMode.ByAlbum, DisplayMode.ByArtist, DisplayMode.ByGenre, DisplayMode.ByPlaylist };

         // Builds one LIKE expression per view from the given letters, joins them with or, and
         // stores the result in that view's filter field. For letters A and B in the album view
         // the result is (Name LIKE 'A*') or (Name LIKE 'B*'). Artists match ArtistName, genres
         // match Genre and playlists match Name. An empty array leaves every filter empty.
         foreach (DisplayMode mode in modes)
         {
            string filter = string.Empty;
            string col = string.Empty;
            bool first = true;

            switch (mode)
            {
               case DisplayMode.ByAlbum:
                  col = "Name";
                  break;
               case DisplayMode.ByArtist:
                  col = "ArtistName";
                  break;
               case DisplayMode.ByGenre:
                  col = "Genre";
                  break;
               case DisplayMode.ByPlaylist:
                  col = "Name";
                  break;
            }

            foreach (char letter in firstCharacters)
            {
               if (!first)
               {
                  filter += " or ";
               }
               else
               {
                  first = false;
               }
               // In a DataTable expression a trailing * is a wildcard, so each term matches names
               // that start with that letter.
               filter += "(" + col + " LIKE '" + letter + "*')";
            }

            switch (mode)
            {
               case DisplayMode.ByArtist:
                  _AlphabeticArtistFilter = filter;
                  break;
               case DisplayMode.ByGenre:
                  _AlphabeticGenreFilter = filter;
                  break;
               case DisplayMode.ByPlaylist:
                  _AlphabeticPlaylistFilter = filter;
                  break;
               case DisplayMode.ByAlbum:
                  _AlphabeticAlbumFilter = filter;
                  break;
            }
         }
      }

      /// <summary>
      /// Redraws whichever view _nowDisplaying names, reading the stored setting first if it has
      /// not been read yet.
      /// </summary>
      private void DisplayData()
      {
         // displays the data in the correct panel by checking the _nowDisplaying member
         switch (_nowDisplaying)
         {
            case Displaying.Albums:
               DisplayAlbums();
               break;
            case Displaying.Artists:
               DisplayArtists();
               break;
            case Displaying.Genres:
               DisplayGenre();
               break;
            case Displaying.PlayLists:
               DisplayPlayList();
               break;
         }
      }

      private void GetAlbums()
      {
         // Takes the selected codes from whichever of tree or grid is visible and switches to the
         // play screen if needed. It then fills the track list, replacing or appending according
         // to _addToList, and marks playback as on. A null selection skips the track list but
         // still switches the screen and menu panel.
         string[] albumID;

         if (_pane.LibraryTree.Visible)
         {
            albumID = _pane.LibraryTree.GetSelectedItems();
         }
         else
         {
            albumID = _pane.LibraryGrid.SelectedRowCodes();
         }

         if (_screen != DisplayScreen.PlayMusic)
         {
            ChangeScreen();
         }

         if (albumID != null)
         {
            AddTracksToPlaylist(albumID, _addToList);
            _playing = true;
         }

         _pane.ApplicationMenu.SetCurrentPanel("PlayMusicPanel");
         _pane.CurrentPanelName = "PlayMusicPanel";
      }

      private string FormatDuration(int seconds)
      {
         // Turns seconds into a zero-padded mm:ss string using whole-minute division. 125 gives
         // 02:05, and 3725 gives 62:05 because minutes are never split into hours.
         int mins = seconds / 60;
         seconds -= mins * 60;

         string minsString = mins.ToString("00");
         string secsString = seconds.ToString("00");

         return minsString + ":" + secsString;
      }

      private void CloseScroller()
      {
         // Leaves the scroll panel for the panel that fits the current screen, the same choice
         // DoScrollerClosed makes.
         if (_screen == DisplayScreen.DisplayList)
         {
            _pane.ApplicationMenu.SetCurrentPanel("MainPanel");
            _pane.CurrentPanelName = "MainPanel";
         }
         else
         {
            _pane.ApplicationMenu.SetCurrentPanel("PlayMusicPanel");
            _pane.CurrentPanelName = "PlayMusicPanel";
         }
      }

      private void AddTracksToPlaylist(string[] albumIDs, bool addToList)
      {
         // Turns selected codes into rows in the pane's track grid. Codes are PlayListIDs in the
         // playlist view and AlbumIDs otherwise, matching what the display methods put in row
         // codes, so the view must not change between selection and this call. A new list also
         // restarts the missing-file count used by TrackSelected_Handler.
         _failedTracks = 0;

         // This is used to add a track to the grid in the UI
         string[] subItems = new string[3];

         // Are we just clearing the old grid or adding to it
         string[] selectedRowCode = null;
         int index = 1;

         if (!addToList)
         {
            // A new list drops both the rows and the selected codes, so no earlier track is
            // treated as already added.
            _pane._HardDriveMusicDisplay._tracksGrid.DeleteAllRows();
            _pane._HardDriveMusicDisplay._tracksGrid.ClearSelectedCodes();
         }
         else
         {
            // Appending reads the grid's selected codes first; any track whose ID is among them is
            // not added again.
            selectedRowCode = _pane._HardDriveMusicDisplay._tracksGrid.SelectedRowCodes();
            // Row numbers in the first column continue after the existing rows; with 5 rows the
            // next track is numbered 6.
            index = _pane._HardDriveMusicDisplay._tracksGrid.RowCount + 1;
         }

         bool addTrack = true;
         foreach (string album in albumIDs)
         {
            // Playlist tracks are added in their stored Position order, with the artist taken from
            // each track's artist link.
            if (_nowDisplaying == Displaying.PlayLists)
            {
               // The user has selected a playlist
               // Loop through all the tracks
               MusicLibrary.PlayListRow plRow = _AlbumData.PlayList.FindByPlayListID(Convert.ToInt32(album));
               foreach (DataRow drtemp in _AlbumData.PlayListTrack.Select("PlayListID=" + plRow.PlayListID, "Position"))
               {
                  MusicLibrary.PlayListTrackRow playRow = (MusicLibrary.PlayListTrackRow)drtemp;

                  // Assume we want to add the track
                  addTrack = true;

                  // Make sure we do not add already added tracks.
                  if (selectedRowCode != null)
                  {
                     foreach (string code in selectedRowCode)
                     {
                        if (code == playRow.TrackRow.TrackID.ToString())
                        {
                           addTrack = false;
                           break;
                        }
                     }
                  }

                  // Add the track to the list of tracks to play.
                  if (addTrack)
                  {
                     subItems[0] = index.ToString();
                     subItems[1] = playRow.TrackRow.Name + " (" + playRow.TrackRow.TrackAlbumArtistRow.ArtistRow.ArtistName + ")";
                     subItems[2] = playRow.TrackRow.Length;
                     _pane._HardDriveMusicDisplay._tracksGrid.AddRow(playRow.TrackID.ToString(), subItems, true);

                     index++;
                  }
               }
            }
            else if (_nowDisplaying == Displaying.Albums)
            {
               // The user has selected an album
               // Loop through all the tracks
               MusicLibrary.AlbumRow alRow = _AlbumData.Album.FindByAlbumID(Convert.ToInt32(album));

               // escape the first letter so it is read literally by the filter
               string firstLetter = alRow.Name.Substring(0, 1);
               // The first letter narrows the search to albums that can share this name. A quote
               // is doubled, and *, %, [ or ] is put in brackets so the LIKE pattern reads it
               // literally; an album starting with * searches Name LIKE '[*]*'.
               if (firstLetter == "'")
               {
                  firstLetter = "''";
               }
               else if ("*%[]".IndexOf(firstLetter) >= 0)
               {
                  firstLetter = "[" + firstLetter + "]";
               }

               // get all the albums of this type
               foreach (DataRow drtemp2 in _AlbumData.Album.Select("Name LIKE '" + firstLetter + "*'"))
               {
                  // The exact Name comparison keeps only albums with this same title. A title
                  // grouped as (Various Artists) therefore adds the tracks of every album row with
                  // that title, each album in track Number order.
                  MusicLibrary.AlbumRow alRow2 = (MusicLibrary.AlbumRow)drtemp2;

                  // only add the correct album name. This will include multiple album artists (Various Artists)
                  if (alRow2.Name == alRow.Name)
                  {
                     // Loop through all the tracks
                     foreach (DataRow drtemp in _AlbumData.Track.Select("AlbumID=" + alRow2.AlbumID, "Number"))
                     {
                        MusicLibrary.TrackRow trRow = (MusicLibrary.TrackRow)drtemp;

                        // Assume we want to add the track
                        addTrack = true;

                        // Make sure we do not add already added tracks.
                        if (selectedRowCode != null)
                        {
                           foreach (string code in selectedRowCode)
                           {
                              if (code == trRow.TrackID.ToString())
                              {
                                 addTrack = false;
                                 break;
                              }
                           }
                        }

                        // Add the track to the list of tracks to play.
                        if (addTrack)
                        {
                           subItems[0] = index.ToString();
                           subItems[1] = trRow.Name + " (" + trRow.TrackAlbumArtistRow.ArtistRow.ArtistName + ")";
                           subItems[2] = trRow.Length;
                           _pane._HardDriveMusicDisplay._tracksGrid.AddRow(trRow.TrackID.ToString(), subItems, true);

                           index++;
                        }
                     }
                  }
               }
            }
            else
            {
               // The user has selected an artist or genre
               // Loop through the tracks
               MusicLibrary.AlbumRow alRow = _AlbumData.Album.FindByAlbumID(Convert.ToInt32(album));
               // Artist and genre leaves carry a single AlbumID, so only that album's tracks are
               // added, in track Number order.
               foreach (DataRow drtemp in _AlbumData.Track.Select("AlbumID=" + alRow.AlbumID, "Number"))
               {
                  MusicLibrary.TrackRow trRow = (MusicLibrary.TrackRow)drtemp;

                  // Assume we want to add the track
                  addTrack = true;

                  // Make sure we do not add already added tracks.
                  if (selectedRowCode != null)
                  {
                     foreach (string code in selectedRowCode)
                     {
                        if (code == trRow.TrackID.ToString())
                        {
                           addTrack = false;
                           break;
                        }
                     }
                  }

                  // Add the track to the list of tracks to play.
                  if (addTrack)
                  {
                     subItems[0] = index.ToString();
                     subItems[1] = trRow.Name + " (" + trRow.TrackAlbumArtistRow.ArtistRow.ArtistName + ")";
                     subItems[2] = trRow.Length;
                     _pane._HardDriveMusicDisplay._tracksGrid.AddRow(trRow.TrackID.ToString(), subItems, true);
                     index++;
                  }
               }
            }
         }

         // The skip threshold is the track count capped at 3: a 2-track list allows 2 skips, a
         // 10-track list 3.
         if (_pane._HardDriveMusicDisplay._tracksGrid.RowCount < 3)
         {
            _failedTracksThreshold = _pane._HardDriveMusicDisplay._tracksGrid.RowCount;
         }
         else
         {
            _failedTracksThreshold = 3;
         }

         // Only a new list is started; appended tracks join the list already playing. With shuffle
         // on, the tracks are shuffled and addToList is passed through.
         if (!addToList)
         {
            _pane._HardDriveMusicDisplay.StartTracks();
         }
         if (_pane._HardDriveMusicDisplay._shuffle)
         {
            _pane._HardDriveMusicDisplay.ShuffleTracks(true,addToList);
         }
      }

      private void SetFilterStringsEmpty()
      {
         // Clears all four filters so every view shows every row, which is what the All setting
         // means.
         _AlphabeticAlbumFilter = string.Empty;
         _AlphabeticArtistFilter = string.Empty;
         _AlphabeticGenreFilter = string.Empty;
         _AlphabeticPlaylistFilter = string.Empty;
      }

      // Adds a cd album to the accessDatabase
      private void AddCDAlbumToLibrary(string albumName, string albumArtist, string albumGenre, string albumLabel, string albumReleaseDate, string rootURL, string albumDisplayName, string albumArtSmall, string albumArtLarge, string trackName, string trackArtist, string trackGenre, string trackURL, string trackLength, string trackStatus, string trackCDDBID, int trackNumber, double trackDuration, bool portableDrive)
      {
         // Records one track in the dataset, creating any genre, artist, link, album or track row
         // it does not find. Matching is by exact name, and the album also by PortableDrive under
         // its album-artist link, so repeating a call adds nothing. -1 marks an ID not yet found.
         // Album and track rows keep link-row IDs in their ArtistID and GenreID columns.
         int trackAlbumGenreID = -1, albumTrackGenreID = -1, trackArtistID = -1, albumArtistID = -1, albumGenreID = -1, trackGenreID = -1, albumArtID = -1, trackArtID = -1, addedAlbumID = -1;
         bool alreadyCatalogedAlbumGenre = false, alreadyCatalogedTrackGenre = false, alreadyCatalogedAlbumArtist = false, alreadyCatalogedTrackArtist = false;
         bool albumGenreLinked = false, trackGenreLinked = false, albumArtistLinked = false, trackArtistLinked = false;

         #region Genres
         //do Genres
         foreach (MusicLibrary.GenreRow gr in _AlbumData.Genre)
         {
            // add the album genre if not
            if (gr.Genre == albumGenre)
            {
               // A genre may be both the album genre and the track genre. It is linked for the
               // album through a row with AlbumGenre 1 and for tracks through a row with
               // AlbumGenre 0, and the first link of each kind is reused.
               albumGenreID = gr.GenreID;
               alreadyCatalogedAlbumGenre = true;
               //has it a taaid
               foreach (MusicLibrary.TrackAlbumGenreRow taag in gr.GetTrackAlbumGenreRows())
               {
                  if (taag.AlbumGenre == 1)
                  {
                     albumTrackGenreID = taag.TrackAlbumGenreID;
                     albumGenreLinked = true;
                     break;
                  }
               }
            }

            //add the track genre if not
            if (gr.Genre == trackGenre)
            {
               trackGenreID = gr.GenreID;
               alreadyCatalogedTrackGenre = true;
               //has it a taaid
               foreach (MusicLibrary.TrackAlbumGenreRow taag in gr.GetTrackAlbumGenreRows())
               {
                  if (taag.AlbumGenre == 0)
                  {
                     trackAlbumGenreID = taag.TrackAlbumGenreID;
                     trackGenreLinked = true;
                     break;
                  }
               }
            }
         }

         // A new genre row's ID is read before the row is added, so the row must carry its key
         // from creation. When album and track genres are the same text, only this one row is made
         // and the track takes its ID.
         if (alreadyCatalogedAlbumGenre == false)
         {
            MusicLibrary.GenreRow grTemp = _AlbumData.Genre.NewGenreRow();
            grTemp.Genre = albumGenre;
            albumGenreID = grTemp.GenreID;
            _AlbumData.Genre.AddGenreRow(grTemp);
            _AlbumData.Genre.AcceptChanges();
            if (albumGenre == trackGenre)
            {
               trackGenreID = albumGenreID;
            }
         }

         // Skipped when the names match, since the row above already serves both.
         if (alreadyCatalogedTrackGenre == false && albumGenre != trackGenre)
         {
            MusicLibrary.GenreRow grTemp = _AlbumData.Genre.NewGenreRow();
            grTemp.Genre = trackGenre;
            trackGenreID = grTemp.GenreID;
            _AlbumData.Genre.AddGenreRow(grTemp);
            _AlbumData.Genre.AcceptChanges();
         }

         // Each missing link row is created with AlbumGenre 1 for the album or 0 for tracks, and
         // its ID is kept for the album and track rows below.
         if (albumGenreLinked == false)
         {
            MusicLibrary.TrackAlbumGenreRow tagrTemp = _AlbumData.TrackAlbumGenre.NewTrackAlbumGenreRow();
            tagrTemp.GenreID = albumGenreID;
            tagrTemp.AlbumGenre = 1;
            albumTrackGenreID = tagrTemp.TrackAlbumGenreID;
            _AlbumData.TrackAlbumGenre.AddTrackAlbumGenreRow(tagrTemp);
            _AlbumData.TrackAlbumGenre.AcceptChanges();
         }

         if (trackGenreLinked == false)
         {
            MusicLibrary.TrackAlbumGenreRow tagrTemp = _AlbumData.TrackAlbumGenre.NewTrackAlbumGenreRow();
            tagrTemp.GenreID = trackGenreID;
            tagrTemp.AlbumGenre = 0;
            trackAlbumGenreID = tagrTemp.TrackAlbumGenreID;
            _AlbumData.TrackAlbumGenre.AddTrackAlbumGenreRow(tagrTemp);
            _AlbumData.TrackAlbumGenre.AcceptChanges();
         }

         #endregion // Genres

         #region Artist

         // Artists follow the same pattern as genres: match by name and reuse the first link with
         // AlbumArtist 1 for the album artist and 0 for the track artist; otherwise create the
         // artist and link rows.
         foreach (MusicLibrary.ArtistRow ar in _AlbumData.Artist)
         {
            // add the album artist if not
            if (ar.ArtistName == albumArtist)
            {
               albumArtistID = ar.ArtistID;
               alreadyCatalogedAlbumArtist = true;
               //has it a taaid
               foreach (MusicLibrary.TrackAlbumArtistRow taar in ar.GetTrackAlbumArtistRows())
               {
                  if (taar.AlbumArtist == 1)
                  {
                     albumArtID = taar.TrackAlbumArtistID;
                     albumArtistLinked = true;
                     break;
                  }
               }
            }

            //add the track artist if not
            if (ar.ArtistName == trackArtist)
            {
               trackArtistID = ar.ArtistID;
               alreadyCatalogedTrackArtist = true;
               //has it a taaid
               foreach (MusicLibrary.TrackAlbumArtistRow taar in ar.GetTrackAlbumArtistRows())
               {
                  if (taar.AlbumArtist == 0)
                  {
                     trackArtID = taar.TrackAlbumArtistID;
                     trackArtistLinked = true;
                     break;
                  }
               }
            }
         }

         if (alreadyCatalogedAlbumArtist == false)
         {
            MusicLibrary.ArtistRow arTemp = _AlbumData.Artist.NewArtistRow();
            arTemp.ArtistName = albumArtist;
            albumArtistID = arTemp.ArtistID;
            _AlbumData.Artist.AddArtistRow(arTemp);
            _AlbumData.Artist.AcceptChanges();
            if (albumArtist == trackArtist)
            {
               trackArtistID = albumArtistID;
            }
         }

         if (alreadyCatalogedTrackArtist == false && albumArtist != trackArtist)
         {
            MusicLibrary.ArtistRow arTemp = _AlbumData.Artist.NewArtistRow();
            arTemp.ArtistName = trackArtist;
            trackArtistID = arTemp.ArtistID;
            _AlbumData.Artist.AddArtistRow(arTemp);
            _AlbumData.Artist.AcceptChanges();
         }

         if (albumArtistLinked == false)
         {
            MusicLibrary.TrackAlbumArtistRow taarTemp = _AlbumData.TrackAlbumArtist.NewTrackAlbumArtistRow();
            taarTemp.ArtistID = albumArtistID;
            taarTemp.AlbumArtist = 1;
            albumArtID = taarTemp.TrackAlbumArtistID;
            _AlbumData.TrackAlbumArtist.AddTrackAlbumArtistRow(taarTemp);
            _AlbumData.TrackAlbumArtist.AcceptChanges();
         }

         if (trackArtistLinked == false)
         {
            MusicLibrary.TrackAlbumArtistRow taarTemp = _AlbumData.TrackAlbumArtist.NewTrackAlbumArtistRow();
            taarTemp.ArtistID = trackArtistID;
            taarTemp.AlbumArtist = 0;
            trackArtID = taarTemp.TrackAlbumArtistID;
            _AlbumData.TrackAlbumArtist.AddTrackAlbumArtistRow(taarTemp);
            _AlbumData.TrackAlbumArtist.AcceptChanges();
         }
         #endregion // Artist

         #region Album

         // Albums are looked for only among those attached to the album-artist link. The same
         // title by another album artist, or from the other source (portable or not), becomes a
         // new album row.
         MusicLibrary.TrackAlbumArtistRow taarRow = _AlbumData.TrackAlbumArtist.FindByTrackAlbumArtistID(albumArtID);

         bool alreadyCatalogedAlbum = false;
         foreach (MusicLibrary.AlbumRow alRow in taarRow.GetAlbumRows())
         {
            if (alRow.Name == albumName && alRow.PortableDrive == portableDrive)
            {
               addedAlbumID = alRow.AlbumID;
               alreadyCatalogedAlbum = true;
               break;
            }
         }

         if (!alreadyCatalogedAlbum)
         {
            MusicLibrary.AlbumRow alRow = _AlbumData.Album.NewAlbumRow();
            addedAlbumID = alRow.AlbumID;
            alRow.ArtistID = albumArtID;
            alRow.GenreID = albumTrackGenreID;
            alRow.ImageURLSmall = albumArtSmall;
            alRow.ImageURLLarge = albumArtLarge;
            alRow.Label = albumLabel;
            alRow.Name = albumName;
            alRow.PlaylistDisplayByAlbum = albumDisplayName;
            alRow.ReleaseDate = albumReleaseDate;
            alRow.PortableDrive = portableDrive;
            _AlbumData.Album.AddAlbumRow(alRow);
            _AlbumData.Album.AcceptChanges();
         }

         bool alreadyCatalogedTrack = false;
         // addedAlbumID now names either the found album or the new one; a track with the same
         // name on it is not added twice.
         MusicLibrary.AlbumRow alRow2 = _AlbumData.Album.FindByAlbumID(addedAlbumID);

         foreach (MusicLibrary.TrackRow trRow in alRow2.GetTrackRows())
         {
            if (trRow.Name == trackName)
            {
               alreadyCatalogedTrack = true;
               break;
            }
         }

         if (!alreadyCatalogedTrack)
         {
            MusicLibrary.TrackRow trRow2 = _AlbumData.Track.NewTrackRow();
            trRow2.Name = trackName;
            trRow2.AlbumID = addedAlbumID;
            trRow2.ArtistID = trackArtID;
            trRow2.CDDBID = trackCDDBID;
            trRow2.Duration = trackDuration;
            trRow2.GenreID = trackAlbumGenreID;
            trRow2.Length = trackLength;
            trRow2.Number = trackNumber;
            trRow2.Status = trackStatus;
            trRow2.URL = trackURL;
            _AlbumData.Track.AddTrackRow(trRow2);
            _AlbumData.Track.AcceptChanges();
         }

         #endregion // Album
      }
      #region Music Transfer
      private void DeleteTemporaryMedia()
      {
         // Removes every album marked PortableDrive, then everything left unused in dependency
         // order: links with no albums or tracks, genres without links, artist links, then artists
         // without links. It then accepts the deletions and saves. Each step must follow the one
         // before, since a row only becomes unused once its dependants are gone.
         DataRow[] findRow = _AlbumData.Album.Select("PortableDrive=true");
         foreach (DataRow dr0 in findRow)
         {
            MusicLibrary.AlbumRow alr = (MusicLibrary.AlbumRow)dr0;
            alr.Delete();
         }

         findRow = _AlbumData.TrackAlbumGenre.Select();
         foreach (DataRow dr1 in findRow)
         {
            MusicLibrary.TrackAlbumGenreRow taggr = (MusicLibrary.TrackAlbumGenreRow)dr1;

            // Album links (AlbumGenre 1) are judged by their albums and track links by their
            // tracks.
            if (taggr.AlbumGenre == 1)
            {
               if (taggr.GetAlbumRows().Length == 0)
               {
                  taggr.Delete();
               }
            }
            else
            {
               if (taggr.GetTrackRows().Length == 0)
               {
                  taggr.Delete();
               }
            }
         }

         findRow = _AlbumData.Genre.Select();
         foreach (DataRow dr2 in findRow)
         {
            MusicLibrary.GenreRow gr = (MusicLibrary.GenreRow)dr2;
            if (gr.GetTrackAlbumGenreRows().Length == 0)
            {
               gr.Delete();
            }
         }

         findRow = _AlbumData.TrackAlbumArtist.Select();
         foreach (DataRow dr3 in findRow)
         {
            MusicLibrary.TrackAlbumArtistRow taarr = (MusicLibrary.TrackAlbumArtistRow)dr3;

            if (taarr.AlbumArtist == 1)
            {
               if (taarr.GetAlbumRows().Length == 0)
               {
                  taarr.Delete();
               }
            }
            else
            {
               if (taarr.GetTrackRows().Length == 0)
               {
                  taarr.Delete();
               }
            }
         }

         findRow = _AlbumData.Artist.Select();
         foreach (DataRow dr4 in findRow)
         {
            MusicLibrary.ArtistRow ar = (MusicLibrary.ArtistRow)dr4;
            if (ar.GetTrackAlbumArtistRows().Length == 0)
            {
               ar.Delete();
            }
         }

         // Commits all deletions at once so the saved XML holds no deleted rows.
         if (_AlbumData.HasChanges())
         {
            _AlbumData.AcceptChanges();
         }

         // Saving also publishes MusicLibraryChangedEventArgs with an empty location.
         WriteMusicToXML();
      }
      #endregion

      #region Get State Settings
      private string GetStateSetting(string stateName)
      {
         // Looks up a named setting in the shared EntertainmentState dataset; a missing setting
         // yields an empty string, which every caller here treats as its default.
         EntertainmentState accessStates = DataCache.Instance.GetDataSet(typeof(EntertainmentState)) as EntertainmentState;

         // The dataset instance comes from the shared DataCache, so the lock stops this lookup
         // from overlapping other code locking the same instance.
         lock (accessStates)
         {
            EntertainmentState.StateRow stateRow = accessStates.State.FindByStateName(stateName);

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
      #endregion Get State Settings

      #region Button click methods for the pane
      private void DoWait()
      {
         // Thin wrapper that shows the pane's wait indicator; DoFinishWaiting below hides it
         // again.
         _pane.DoWait();
      }

      private void DoFinishWaiting()
      {
         _pane.DoEndWait();
      }

      // Dummy delegate test
      private void DummyDelegate0(object sender, MultiChangedEventArgs e)
      {
         MessageBox.Show("Not Implemented Yet");
      }

      private void DoPlay(object sender, MultiChangedEventArgs e)
      {
         // On the list screen the Play button always starts a new list: it stops the preview clip,
         // sets playback on, switches to the play panel showing Pause, and loads the selection
         // through GetAlbums. It also sets _tracksCanQueue, so Queue becomes available on later
         // selections. On the play screen it toggles play and pause, and the button text follows
         // the new _playing value.
         _playing = !_playing;

         // If not pullingInTracks play
         if (_screen == DisplayScreen.DisplayList)
         {
            if (!_tracksCanQueue)
            {
               _tracksCanQueue = true;
            }
            _pane._dsController.StopClip();
            _playing = true;
            _pane.ApplicationMenu.GetButton("MainPanel", "btnReturn").State = ButtonState.Disabled;
            _pane.ApplicationMenu.SetCurrentPanel("PlayMusicPanel");
            _pane.CurrentPanelName = "PlayMusicPanel";
            _pane.ApplicationMenu.GetButton("btnPlay").Text = LT.Get("Pause");

            GetAlbums();

            // On Pocket the scroll button then follows whether the new track list can scroll.
            if (AppSettingsHelper.Product == ProductCode.Pocket)
            {
               if (_pane._HardDriveMusicDisplay._tracksGrid.GridIsScrollable())
               {
                  _pane.ApplicationMenu.GetButton("btnScroll").State = ButtonState.Enabled;
               }
               else
               {
                  _pane.ApplicationMenu.GetButton("btnScroll").State = ButtonState.Disabled;
               }
            }
         }
         else
         {
            // We are already playing something
            if (_playing)
            {
               _pane.ApplicationMenu.GetButton("btnPlay").Text = LT.Get("Pause");
            }
            else
            {
               _pane.ApplicationMenu.GetButton("btnPlay").Text = LT.Get("Play");
            }

            // TrackSelected_Handler sets _trackChanged when a track was loaded while paused;
            // PlayFile starts that new clip instead of resuming the old one.
            if (_trackChanged)
            {
               _trackChanged = false;
               _pane.PlayFile();
            }
            else
            {
               _pane.DoPlayPause();
            }
         }
      }

      private void DoScroll(object sender, MultiChangedEventArgs e)
      {
         // Opens the scroll panel and sizes the scroller to the visible list. A grid's page is its
         // height over its row height (300 over 40 gives 7 rows), its maximum is the row count,
         // and its value is the top row plus one because the scroller counts from 1. The tree
         // supplies its own page size and visible item count; its value is kept, or raised to 1 if
         // lower.
         _pane.ApplicationMenu.SetCurrentPanel("NavScrollBar");
         _pane.CurrentPanelName = "NavScrollBar";

         if (_screen == DisplayScreen.DisplayList)
         {
            if (_pane.LibraryGrid.Visible)
            {
               _scroller.LargeChange = _pane.LibraryGrid.Height / _pane.LibraryGrid.RowHeight;
               _scroller.Maximum = _pane.LibraryGrid.RowCount;
               _scroller.Value = _pane.LibraryGrid.CurrentTopRowIndex + 1;
            }
            else if (_pane.LibraryTree.Visible)
            {
               _scroller.LargeChange = _pane.LibraryTree.RowsInPage;
               _scroller.Maximum = _pane.LibraryTree.CountItemsVisible();
               if (_scroller.Value < 1)
               {
                  _scroller.Value = 1;
               }
               else
               {
                  _scroller.Value = _scroller.Value;
               }
            }
         }
         else
         {
            _scroller.LargeChange = _pane._HardDriveMusicDisplay._tracksGrid.Height / _pane._HardDriveMusicDisplay._tracksGrid.RowHeight;
            _scroller.Maximum = _pane._HardDriveMusicDisplay._tracksGrid.RowCount;
            _scroller.Value = _pane._HardDriveMusicDisplay._tracksGrid.CurrentTopRowIndex + 1;
         }
      }

      private void DoNext(object sender, MultiChangedEventArgs e)
      {
         _pane.DoNext();
      }

      private void DoPrevious(object sender, MultiChangedEventArgs e)
      {
         _pane.DoPrevious();
      }

      private void DoShuffle(object sender, MultiChangedEventArgs e)
      {
         // DomainData carries the chosen child's text, On or Off; it is applied to the pane, shown
         // on the button and stored as HDMShuffle.
         _shuffle = (e.EventTemplate.DomainData == "On");
         _pane.DoShuffle(_shuffle, true);
         ((MultiButton)sender).AdditionalButtonText = e.EventTemplate.DomainData;
         DataCache.Instance.AccessDataCache(new UpdateState("HDMShuffle", e.EventTemplate.DomainData));
      }

      private void DoRepeat(object sender, MultiChangedEventArgs e)
      {
         // Repeat only changes the flag AlbumFinished_Handler checks; its text is shown on the
         // button and stored as HDMRepeat.
         _repeat = (e.EventTemplate.DomainData == "On");
         ((MultiButton)sender).AdditionalButtonText = e.EventTemplate.DomainData;
         DataCache.Instance.AccessDataCache(new UpdateState("HDMRepeat", e.EventTemplate.DomainData));
      }

      private void DoViewBy(object sender, MultiChangedEventArgs e)
      {
         // Switches the library view and stores the chosen text as HDMViewLibraryBy, the same text
         // the _nowDisplaying getter reads back; any unknown text falls through to the album view.
         switch (e.EventTemplate.DomainData)
         {
            default:
            case "Album":
               _nowDisplaying = Displaying.Albums;
               DisplayAlbums();
               break;
            case "Artist":
               _nowDisplaying = Displaying.Artists;
               DisplayArtists();
               break;
            case "Playlist":
               _nowDisplaying = Displaying.PlayLists;
               DisplayPlayList();
               break;
            case "Genre":
               _nowDisplaying = Displaying.Genres;
               DisplayGenre();
               break;
         }

         DataCache.Instance.AccessDataCache(new UpdateState("HDMViewLibraryBy", e.EventTemplate.DomainData));
         ((MultiButton)sender).AdditionalButtonText = e.EventTemplate.DomainData;
      }

      private void DoFilterBy(object sender, MultiChangedEventArgs e)
      {
         // Sets the letter range and its filter strings the same way the AlphabeticFilter getter
         // does, with unknown text meaning All. It then stores the text as HDMFilterBy and redraws
         // the current view with the new filter.
         switch (e.EventTemplate.DomainData)
         {
            case "All":
            default:
               _AlphabeticFilter = AlphabeticFilter.ALL;
               SetFilterStringsEmpty();
               break;
            case "A-G":
               _AlphabeticFilter = AlphabeticFilter.AG;
               SetFilterString(new char[] { 'A', 'B', 'C', 'D', 'E', 'F', 'G' });
               break;
            case "H-M":
               _AlphabeticFilter = AlphabeticFilter.HM;
               SetFilterString(new char[] { 'H', 'I', 'J', 'K', 'L', 'M' });
               break;
            case "N-S":
               _AlphabeticFilter = AlphabeticFilter.NS;
               SetFilterString(new char[] { 'N', 'O', 'P', 'Q', 'R', 'S' });
               break;
            case "T-Z":
               _AlphabeticFilter = AlphabeticFilter.TZ;
               SetFilterString(new char[] { 'T', 'U', 'V', 'W', 'X', 'Y', 'Z' });
               break;
         }

         DataCache.Instance.AccessDataCache(new UpdateState("HDMFilterBy", e.EventTemplate.DomainData));

         DisplayData();

         // This is necessary to make sure the App menu does not get removed.
         ((MultiButton)sender).AdditionalButtonText = e.EventTemplate.DomainData;
      }

      private void DoSelectMusic(object sender, MultiChangedEventArgs e)
      {
         // don't display the tree or the list, show what we are playing now
         _pane.ApplicationMenu.SetCurrentPanel("MainPanel");
         // Returns from the playing list to the library for a new choice. Play and Queue stay
         // disabled until something is selected again, and Return is enabled only while music
         // plays. The screen flag is set directly and the track display hidden; the current view
         // is shown with all selections cleared and the title changed.
         _pane.CurrentPanelName = "MainPanel";

         _pane.ApplicationMenu.GetButton("MainPanel", "btnQueue").State = ButtonState.Disabled;
         _pane.ApplicationMenu.GetButton("MainPanel", "btnPlay").State = ButtonState.Disabled;

         if (_playing)
            _pane.ApplicationMenu.GetButton("MainPanel", "btnReturn").State = ButtonState.Enabled;

         if (_screen != DisplayScreen.DisplayList)
         {
            // Sets the hard disc specific "Playing Album Form so it disappears"
            _screen = DisplayScreen.DisplayList;
            _pane._HardDriveMusicDisplay.Visible = false;

            // Deselects the selected rows.
            switch (_nowDisplaying)
            {
               // Albums and playlists live in the grid, artists and genres in the tree.
               case Displaying.Albums:
               case Displaying.PlayLists:
                  _pane.LibraryGrid.Visible = true;
                  _pane.LibraryGrid.SetRowSelectedAll(false, true);
                  break;
               case Displaying.Artists:
               case Displaying.Genres:
                  _pane.LibraryTree.Visible = true;
                  _pane.LibraryTree.DeselectAllItems();
                  break;
            }

            _pane.PageTitle = LT.Get("MJBTitleSelect");
         }
      }

      private void DoReturnFromSelectMusic(object sender, MultiChangedEventArgs e)
      {
         // Goes back to the play panel and screen, and disables Return again, since it only
         // applies while choosing music.
         _pane.ApplicationMenu.SetCurrentPanel("PlayMusicPanel");
         _pane.CurrentPanelName = "PlayMusicPanel";

         if (_screen != DisplayScreen.PlayMusic)
         {
            ChangeScreen();
         }

         _pane.ApplicationMenu.GetButton("MainPanel", "btnReturn").State = ButtonState.Disabled;
      }

      private void DoMaintainPlayList(object sender, MultiChangedEventArgs e)
      {
         // Opens the maintain-playlist dialog on a newly created playlist, without showing the
         // select-playlist dialog first.
         _editLibrary.MaintainPlayListShowSelectDialog = false;
         _editLibrary.DisplayLibraryMaintainPlayList();
         _editLibrary.CreateNewPlaylist();
         _pane.OpenDialog(_editLibrary.dialogMaintainPlaylist.Key);
      }

      private void DoScrollerChanged(object sender, NavScrollerEventArgs e)
      {
         // Scroller values count from 1, so each one is turned back into a 0-based row index. On
         // the play screen it scrolls the track grid. On the list screen it scrolls the visible
         // grid or tree, unless _trackSelected is set; in that case one change is used up and the
         // flag cleared.
         if (_screen == DisplayScreen.PlayMusic)
         {
            _pane._HardDriveMusicDisplay._tracksGrid.ScrollToRowIndex(e.Value - 1);
         }
         else
         {
            if (!_trackSelected)
            {
               if (_pane.LibraryGrid.Visible)
               {
                  _pane.LibraryGrid.ScrollToRowIndex(e.Value - 1);
               }
               else if (_pane.LibraryTree.Visible)
               {
                  _pane.LibraryTree.ScrollToIndex(e.Value - 1);
               }
            }
            else
            {
               _trackSelected = false;
            }
         }
      }

      private void DoScrollerClosed(object sender, NavScrollerEventArgs e)
      {
         // Returns to the panel for the current screen when the scroller closes.
         if (_screen == DisplayScreen.DisplayList)
         {
            _pane.ApplicationMenu.SetCurrentPanel("MainPanel");
            _pane.CurrentPanelName = "MainPanel";
         }
         else
         {
            _pane.ApplicationMenu.SetCurrentPanel("PlayMusicPanel");
            _pane.CurrentPanelName = "PlayMusicPanel";
         }
      }

      private void DoQueueAlbums(object sender, MultiChangedEventArgs e)
      {
         // Appends the tracks of the selected albums, playlists or leaves to the current list
         // without restarting playback. It then shows the play screen and scrolls the track grid
         // to its selected row.
         string[] albumID;

         if (_pane.LibraryGrid.Visible)
         {
            albumID = _pane.LibraryGrid.SelectedRowCodes();
         }
         else
         {
            albumID = _pane.LibraryTree.GetSelectedItems();
         }


         AddTracksToPlaylist(albumID, true);

         if (_screen != DisplayScreen.PlayMusic)
         {
            ChangeScreen();
         }

         _pane._HardDriveMusicDisplay._tracksGrid.ScrollToRowIndex(_pane._HardDriveMusicDisplay._tracksGrid.CurrentSelectedRowIndex);
         _pane.ApplicationMenu.SetCurrentPanel("PlayMusicPanel");
         _pane.CurrentPanelName = "PlayMusicPanel";
      }

      private void DoPlaylistLibrary(object sender, MultiChangedEventArgs e)
      {
         // Switches to the playlist-library panel that holds the transfer, portable-drive and
         // playlist buttons.
         _pane.ApplicationMenu.SetCurrentPanel("PlaylistLibraryPanel");
         _pane.CurrentPanelName = "PlaylistLibraryPanel";
      }

      private void DoReturnFromPlaylistLibrary(object sender, MultiChangedEventArgs e)
      {
         _pane.ApplicationMenu.SetCurrentPanel("MainPanel");
         _pane.CurrentPanelName = "MainPanel";
      }

      private void DoModifyLibraryFile(object sender, MultiChangedEventArgs e)
      {
         // Fills the edit dialog from the library, skipping the choose-image step, opens it and
         // then sets its initial focus.
         _editLibrary.EditMusicShowChooseImage = false;
         _editLibrary.ModifyFileDialogPopulateLibrary();
         _pane.OpenDialog(_editLibrary.dialogEditMusicLibrary.Key);
         _editLibrary.InitFocus();
      }

      private void DoTransferFromPortable(object sender, MultiChangedEventArgs e)
      {
         // With more than one drive the user picks one in the select-drive dialog; otherwise the
         // transfer runs straight away. DoEvents then processes pending window messages so the
         // screen updates.
         _editLibrary.PerformTransfer = true;
         _editLibrary.DisplayCopyFromPortable = Displaying.Albums;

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

         // Process the screen changes
         Application.DoEvents();
      }

      private void DoUsePortableDrive(object sender, MultiChangedEventArgs e)
      {
         // Same drive choice as the transfer, but with PerformTransfer false, counting media
         // directories, and calling UseDrive when there is at most one.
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
      #endregion

      #region Various Event Handlers
      // Gets called when the album finishes - only needed when dynamic Albums/Artists 
      private void AlbumFinished_Handler(object sender, EventArgs e)
      {
         // When the list ends, repeat restarts it. Otherwise playback stops, _playing is cleared
         // and the button reads Play again.
         if (_repeat)
         {
            _pane.RepeatList();
         }
         else
         {
            _playing = false;
            _pane.DoStop();
            _pane.ApplicationMenu.GetButton("PlayMusicPanel", "btnPlay").Text = LT.Get("Play");
         }
      }
      private void TrackSelected_Handler(object sender, TrackSelectedEventArgs e)
      {
         // Runs whenever the pane moves to a track. On the play screen it first lines the scroller
         // up with the track grid and sets _trackSelected. It then walks from the track to its
         // album, album artist and album genre, stopping silently if any is missing, shows the
         // header and loads the file. The file plays at once if playback is on; otherwise it is
         // held for DoPlay.
         if (_screen == DisplayScreen.PlayMusic)
         {
            _trackSelected = true;
            ((NavScroller)_pane.ApplicationMenu.GetControl("NavScrollBar", "NavScroller")).Value = _pane._HardDriveMusicDisplay._tracksGrid.CurrentTopRowIndex + 1;
         }
         // sets all the text once the track has been changed.
         MusicLibrary.AlbumRow alRow;
         MusicLibrary.ArtistRow arRow;
         MusicLibrary.GenreRow grRow;

         // A track ID missing from the dataset, for example after the library was reloaded, leaves
         // the header and clip untouched.
         MusicLibrary.TrackRow trRow = _AlbumData.Track.FindByTrackID(e.TrackID);
         if (trRow != null)
         {
            alRow = trRow.AlbumRow;
            if (alRow != null)
            {
               arRow = alRow.TrackAlbumArtistRow.ArtistRow;
               if (arRow != null)
               {
                  grRow = alRow.TrackAlbumGenreRow.GenreRow;
                  if (grRow != null)
                  {
                     string imageURLLarge;
                     string trURL;

                     // Portable albums hold absolute paths; others are relative to the library
                     // folder, so the folder is prefixed.
                     if (alRow.PortableDrive)
                     {
                        trURL = trRow.URL;
                        imageURLLarge = alRow.ImageURLLarge;
                     }
                     else
                     {
                        trURL = _MusicLibraryLocation + trRow.URL;
                        imageURLLarge = _MusicLibraryLocation + alRow.ImageURLLarge;
                     }

                     _pane.DisplayHeaderInfo(arRow.ArtistName, alRow.Name, grRow.Genre, imageURLLarge, alRow.Label, alRow.ReleaseDate, trRow.Duration);

                     if (File.Exists(trURL))
                     {
                        _pane._dsController.ClipFile = trURL;
                        if (_playing)
                        {
                           _trackChanged = false;
                           _pane.PlayFile();
                        }
                        else
                        {
                           _trackChanged = true;
                        }
                     }
                     else
                     {
                        // A missing file clears the clip. The count is compared before it grows,
                        // so with threshold 3 failures one to three each skip to the next track,
                        // and the fourth stops with no clip loaded.
                        _pane._dsController.ClipFile = string.Empty;
                        // Skip to the next track until the number of failed tracks reaches the threshold
                        if (_failedTracks++ < _failedTracksThreshold)
                        {
                           _pane.DoNext();
                        }
                     }
                  }
               }
            }
         }
      }

      private void _libraryGrid_RowSelected(object sender, GridRowSelectedEventArgs e)
      {
         // Play needs at least one selected row; Queue also needs _tracksCanQueue, which DoPlay
         // sets once a list has been started.
         if (e.NumRowsSelected == 0)
         {
            _pane.ApplicationMenu.GetButton("MainPanel", "btnQueue").State = ButtonState.Disabled;
            _pane.ApplicationMenu.GetButton("MainPanel", "btnPlay").State = ButtonState.Disabled;
         }
         else
         {
            if (_tracksCanQueue)
            {
               _pane.ApplicationMenu.GetButton("MainPanel", "btnQueue").State = ButtonState.Enabled;
            }
            _pane.ApplicationMenu.GetButton("MainPanel", "btnPlay").State = ButtonState.Enabled;
         }
      }

      private void _libraryTree_ConfigurationChanged(object sender, NodeExpandedEventArgs e)
      {
         // Opening or closing a branch changes the number of visible rows, so the scroller's range
         // and position are refreshed. If the tree no longer scrolls, the menu leaves the scroll
         // panel and btnScroll is disabled.
         _scroller.Maximum = _pane.LibraryTree.CountItemsVisible();
         _scroller.Value = _pane.LibraryTree.TopRowIndex + 1;
         if (AppSettingsHelper.Product == ProductCode.Pocket)
         {
            if (_pane.LibraryTree.TreeCanScroll)
            {
               _pane.ApplicationMenu.GetButton("MainPanel", "btnScroll").State = ButtonState.Enabled;
            }
            else
            {
               _pane.ApplicationMenu.SetCurrentPanel("MainPanel");
               _pane.CurrentPanelName = "MainPanel";

               _pane.ApplicationMenu.GetButton("MainPanel", "btnScroll").State = ButtonState.Disabled;
            }
         }
      }

      private void _libraryTree_NodeClicked(object sender, NodeClickedEventArgs e)
      {
         // Same rule as the grid: Play when anything is selected, and Queue only once
         // _tracksCanQueue is set.
         if (_pane.LibraryTree.GetSelectedItems().Length == 0)
         {
            _pane.ApplicationMenu.GetButton("MainPanel", "btnPlay").State = ButtonState.Disabled;
            _pane.ApplicationMenu.GetButton("MainPanel", "btnQueue").State = ButtonState.Disabled;
         }
         else
         {
            _pane.ApplicationMenu.GetButton("MainPanel", "btnPlay").State = ButtonState.Enabled;

            if (_tracksCanQueue)
            {
               _pane.ApplicationMenu.GetButton("MainPanel", "btnQueue").State = ButtonState.Enabled;
            }
         }
      }
      private void _scrollButtons_ButtonClicked(object sender, NavScrollButtonClickedEventArgs e)
      {
         // Moves whichever list is visible, checking tree, library grid, then track grid, and
         // copies its new top row plus one into the scroller. selectedRow stays -1 when nothing
         // scrolled (an empty grid or no visible list), and then the scroller is left alone. The
         // grid branches also reset the scroller maximum to the row count.
         int selectedRow = -1;
         NavScroller scroller = (NavScroller)_pane.ApplicationMenu.GetControl("NavScrollBar", "NavScroller");
         if (_pane.LibraryTree.Visible)
         {
            // 1 = Page Up, 2 = Up, 4 = Down, 3 = Page Down, 0 = Top, 5 = Bottom
            switch (e.Button)
            {
               case NavScrollButton.Top:
                  _pane.LibraryTree.ScrollTop();
                  break;
               case NavScrollButton.PageUp:
                  _pane.LibraryTree.ScrollUpPage();
                  break;
               case NavScrollButton.Up:
                  _pane.LibraryTree.ScrollUpRow();
                  break;
               case NavScrollButton.Down:
                  _pane.LibraryTree.ScrollDownRow();
                  break;
               case NavScrollButton.PageDown:
                  _pane.LibraryTree.ScrollDownPage();
                  break;
               case NavScrollButton.Bottom:
                  _pane.LibraryTree.ScrollBottom();
                  break;
               // Any other button sends the tree to the top.
               default:
                  _pane.LibraryTree.ScrollTop();
                  break;
            }
            selectedRow = _pane.LibraryTree.TopRowIndex + 1;
         }
         else if (_pane.LibraryGrid.Visible)
         {
            // An empty grid is neither scrolled nor used to update the scroller.
            if (_pane.LibraryGrid.RowCount > 0)
            {
               scroller.Maximum = _pane.LibraryGrid.RowCount;
               switch (e.Button)
               {
                  case NavScrollButton.Top:
                     _pane.LibraryGrid.ScrollToTop();
                     break;
                  case NavScrollButton.PageUp:
                     _pane.LibraryGrid.ScrollPage(ScrollDirection.Up);
                     break;
                  case NavScrollButton.Up:
                     _pane.LibraryGrid.Scroll(ScrollDirection.Up, 1);
                     break;
                  case NavScrollButton.Down:
                     _pane.LibraryGrid.Scroll(ScrollDirection.Down, 1);
                     break;
                  case NavScrollButton.PageDown:
                     _pane.LibraryGrid.ScrollPage(ScrollDirection.Down);
                     break;
                  case NavScrollButton.Bottom:
                     _pane.LibraryGrid.ScrollToBottom();
                     break;
               }
               selectedRow = _pane.LibraryGrid.CurrentTopRowIndex + 1;
            }
         }
         else if (_pane._HardDriveMusicDisplay.Visible && _pane._HardDriveMusicDisplay._tracksGrid.RowCount > 0)
         {
            scroller.Maximum = _pane._HardDriveMusicDisplay._tracksGrid.RowCount;
            switch (e.Button)
            {
               case NavScrollButton.Top:
                  _pane._HardDriveMusicDisplay._tracksGrid.ScrollToTop();
                  break;
               case NavScrollButton.PageUp:
                  _pane._HardDriveMusicDisplay._tracksGrid.ScrollPage(ScrollDirection.Up);
                  break;
               case NavScrollButton.Up:
                  _pane._HardDriveMusicDisplay._tracksGrid.Scroll(ScrollDirection.Up, 1);
                  break;
               case NavScrollButton.Down:
                  _pane._HardDriveMusicDisplay._tracksGrid.Scroll(ScrollDirection.Down, 1);
                  break;
               case NavScrollButton.PageDown:
                  _pane._HardDriveMusicDisplay._tracksGrid.ScrollPage(ScrollDirection.Down);
                  break;
               case NavScrollButton.Bottom:
                  _pane._HardDriveMusicDisplay._tracksGrid.ScrollToBottom();
                  break;
            }
            selectedRow = _pane._HardDriveMusicDisplay._tracksGrid.CurrentTopRowIndex + 1;
         }
         if (selectedRow != -1)
         {
            scroller.Value = selectedRow;
         }

         // Move the focus, because otherwise the MultiButton grabs it.
         FocusManager focusManager = _pane.GetFocusManager();
         focusManager.SetFocus(sender as IFocusable);
      }

      #endregion

      /////////////////////////////////////////////////////////////////////////
      //
      //	Events
      //	This application uses the EventMediatorFacade for its events to EventMediator
      //
      //
      /////////////////////////////////////////////////////////////////////////

      [EventHandlerAttribute(typeof(MusicLibraryChangedEventArgs))]
      private void OnMusicLibraryChanged(string newMusicLocation)
      {
         // This will only be the primary music interface if the music library has changed
         if (newMusicLocation != string.Empty)
         {
            // Get the music library location and machine name of the media server
            _MusicLibraryLocation = newMusicLocation;
            // Same host extraction as the constructor. An empty location, as WriteMusicToXML
            // publishes, keeps the current location, and the library is then reloaded and redrawn.
            string[] locationParts = _MusicLibraryLocation.Split('\\');
            if (locationParts != null && locationParts.Length > 2)
            {
               _MediaServer = locationParts[2];
            }
         }

         // populate the AlbumDataset
         RefreshData(true);
      }
      #region Write To xml

      private void WriteMusicToXML()
      {
         // Overwrites MusicLibrary.xml in the current library folder with the whole dataset. It
         // then announces the change with an empty location, which OnMusicLibraryChanged treats as
         // a reload from the same place.
         _AlbumData.WriteXml(_MusicLibraryLocation + "\\MusicLibrary.xml");

         // fire the music library changed event
         EventMediatorFacade.Publish(new MusicLibraryChangedEventArgs(string.Empty));
      }
      #endregion // Write To xml
      //////////////////////////////////////////////////////////////////////////
      //	Cross Dialog Methods and Handlers
      //////////////////////////////////////////////////////////////////////////
      private void _editLibrary_DialogViewByChanged(object sender, DialogViewByEventArgs e)
      {
         // Stores the dialog's view choice under the dialog's own name as the state key, so each
         // dialog keeps its own setting.
         DataCache.Instance.AccessDataCache(new UpdateState(e.DialogName, e.DialogViewBy));
      }

      private void _pane_GridSizeChanged(object sender, EventArgs e)
      {
         // A size change redraws the library so its rows and scroll state fit the new size, but
         // not while the track display covers it.
         if (!_pane._HardDriveMusicDisplay.Visible)
         {
            DisplayData();
         }
      }

      //////////////////////////////////////////////////////////////////////////
      //	Below here is used only by the child classes
      //////////////////////////////////////////////////////////////////////////

      private void _editLibrary_ShowBusyPane(object sender, ShowBusyPaneEventArgs e)
      {
         // see if we need to close the last open dialog
         if (e.HideDialogKey != null && e.HideDialogKey != string.Empty)
         {
            // Closing comes before opening, so the new dialog replaces the last open one. The hide
            // key only decides whether CloseDialog is called; it is not passed on.
            _pane.CloseDialog();
         }
         // see if we need to show the dialog
         if (e.ShowDialogKey != null && e.ShowDialogKey != string.Empty)
         {
            _pane.OpenDialog(e.ShowDialogKey);
         }
      }

      private void _editLibrary_SystemBusy(object sender, SystemBusyEventArgs e)
      {
         // done to fix a display bug when we are in the connection manager
         if (e.ShowUnavailable)
         {
            // ShowUnavailable turns the pane's wait state on; otherwise it is turned off.
            _pane.DoWait();
         }
         else
         {
            _pane.DoEndWait();
         }
      }

      private void _editLibrary_DriveRemoved(object sender, DriveInsertedEventArgs e)
      {
         // A removed drive may have held portable albums, so the library is redrawn. Transfer
         // stays enabled while any drive remains, and Use Portable only if a drive still has media
         // directories.
         DisplayData();

         // Only enable if there are drives available
         if (e.DrivesAvailable > 0)
         {
            _pane.ApplicationMenu.GetButton("PlaylistLibraryPanel", "btnTransfer").State = ButtonState.Enabled;
            if (e.HasMediaDirectories)
            {
               _pane.ApplicationMenu.GetButton("PlaylistLibraryPanel", "btnUsePortable").State = ButtonState.Enabled;
            }
            else
            {
               _pane.ApplicationMenu.GetButton("PlaylistLibraryPanel", "btnUsePortable").State = ButtonState.Disabled;
            }
         }
         else
         {
            _pane.ApplicationMenu.GetButton("PlaylistLibraryPanel", "btnTransfer").State = ButtonState.Disabled;
            _pane.ApplicationMenu.GetButton("PlaylistLibraryPanel", "btnUsePortable").State = ButtonState.Disabled;
         }
      }

      private void _editLibrary_DriveInserted(object sender, DriveInsertedEventArgs e)
      {
         // A new drive always makes Transfer available; Use Portable depends on the drive having
         // media directories.
         _pane.ApplicationMenu.GetButton("PlaylistLibraryPanel", "btnTransfer").State = ButtonState.Enabled;

         if (e.HasMediaDirectories)
         {
            _pane.ApplicationMenu.GetButton("PlaylistLibraryPanel", "btnUsePortable").State = ButtonState.Enabled;
         }
         else
         {
            _pane.ApplicationMenu.GetButton("PlaylistLibraryPanel", "btnUsePortable").State = ButtonState.Disabled;
         }
      }

      public void ChangeScreen()
      {
         // Toggles between the list and play screens and has the pane swap its display. Callers
         // check _screen first, since calling it when already on the target screen would flip back
         // to the other one.
         if (_screen == DisplayScreen.DisplayList)
         {
            _screen = DisplayScreen.PlayMusic;
         }
         else
         {
            _screen = DisplayScreen.DisplayList;
         }

         _pane.ChangeScreen();
      }
   }
}
