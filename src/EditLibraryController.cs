using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors;
using Torrimex.Obdatra.Common.UI;
using Torrimex.Obdatra.Data.GlobalData;
using Torrimex.Obdatra.Data.LocalData;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.EventMediator;
using Torrimex.Obdatra.EventMediatorPublishableEvents;
using Torrimex.Obdatra.LogicalDiskHelpers;
using Torrimex.Obdatra.SetupProperties;
using Torrimex.Obdatra.UI;
using Torrimex.Toolkit.LanguageTranslation;

namespace Torrimex.Obdatra.Applications.Entertainment
{
    /// <summary>
    /// The library-editing dialogs of the music, video and CD panes: playlists, music file details and
    /// album images, the video library, and portable drives (transfer their media into the library, or use
    /// them from the drive while it is connected). Every change goes to the music library through the data
    /// cache, and the library-changed event is published so that the panes reload it.
    /// </summary>
    public class EditLibraryController
    {
        #region Constants

        private const string MusicFolder = "Music";
        private const string VideoFolder = "Video";
        private const string MainPanel = "MainPanel";

        /// <summary>
        /// State under which the maintain-playlist dialog's library view is saved.
        /// </summary>
        private const string ViewPlaylistByState = "HDMViewPlaylistBy";

        /// <summary>
        /// The choices (DomainData) of the maintain-playlist dialog's view-by button, in its order.
        /// </summary>
        private static readonly string[] ViewByChoices = { "Album", "Artist", "Genre" };

        private const int ListRowHeight = 40;
        private const int ScrollButtonsWidth = 40;
        private const int FieldHeight = 32;
        private const int CaptionWidth = 110;

        private static readonly string[] AudioExtensions = { ".mp3", ".wma", ".wav" };
        private static readonly string[] VideoExtensions = { ".wmv", ".avi", ".mpg", ".mpeg" };
        private static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".gif", ".png", ".bmp" };

        /// <summary>
        /// Cover art names on a portable drive's album folder, preferred in this order.
        /// </summary>
        private static readonly string[] CoverArtNames = { "folder.jpg", "albumartlarge.jpg", "albumartsmall.jpg" };

        #endregion

        #region Fields

        private PaneBaseControl2D _pane;

        /// <summary>
        /// The pane's media folder on a portable drive: "Video" for the video pane, else "Music".
        /// </summary>
        private string _mediaFolderName;

        private string _currentDialog = string.Empty;
        private bool _performTransfer;
        private Displaying _displayCopyFromPortable = Displaying.Albums;
        private bool _maintainPlayListShowSelectDialog;
        private bool _editMusicShowChooseImage;

        /// <summary>
        /// The drive chosen in the select-drive dialog, used by the next transfer or use.
        /// </summary>
        private string _selectedDrive;

        /// <summary>
        /// Roots of the drives whose media this controller added to the library as portable media.
        /// </summary>
        private List<string> _drivesInUse = new List<string>();

        // Select drive
        private NavGrid _driveGrid;

        // Maintain playlist
        private NavGrid _playlistLibraryGrid;
        private NavGrid _playlistTracksGrid;
        private TextBox _playlistName;
        private string _playlistLibraryView;
        private List<int> _playlistTrackIDs = new List<int>();
        private List<int> _playlistPositions = new List<int>();
        private int _currentPlaylistID = -1;

        // Select playlist
        private NavGrid _selectPlaylistGrid;

        // Edit music file
        private NavGrid _musicFileGrid;
        private NavScrollButtons _musicFileScrollButtons;
        private TextBox _trackTitle;
        private TextBox _trackArtist;
        private TextBox _trackGenre;
        private List<LibraryTrack> _musicFileTracks = new List<LibraryTrack>();

        // Choose image
        private NavGrid _imageGrid;
        private List<string> _imageFiles = new List<string>();
        private int _imageAlbumID = -1;
        private string _imageFolderURL = string.Empty;
        private bool _imageAlbumPortable;

        // Copy from portable
        private NavGrid _portableGrid;
        private string _portableDrive;
        private List<PortableAlbum> _portableAlbums = new List<PortableAlbum>();

        // Edit video
        private NavGrid _videoGrid;
        private TextBox _videoTitle;
        private TextBox _videoAuthor;
        private TextBox _videoDate;
        private List<int> _videoIDs = new List<int>();

        /// <summary>
        /// Select the portable drive to transfer from or to use.
        /// </summary>
        public NavDialog dialogSelectDrive;

        /// <summary>
        /// Build a playlist from the library's tracks.
        /// </summary>
        public NavDialog dialogMaintainPlaylist;

        /// <summary>
        /// Choose an existing playlist to maintain, or a new one.
        /// </summary>
        public NavDialog dialogSelectPlayList;

        /// <summary>
        /// Change a library track's title, artist or genre, delete it, or choose its album's image.
        /// </summary>
        public NavDialog dialogEditMusicLibrary;

        /// <summary>
        /// Choose the album image from the images in the album's folder.
        /// </summary>
        public NavDialog dialogChooseImage;

        /// <summary>
        /// Choose the albums (or videos) of a portable drive to copy into the library.
        /// </summary>
        public NavDialog dialogCopyFromPortable;

        /// <summary>
        /// Shown while the controller works.
        /// </summary>
        public NavDialog dialogBusy;

        /// <summary>
        /// Change a video's title, author or date, or delete it.
        /// </summary>
        public NavDialog dialogEditVideoLibrary;

        #endregion

        #region Events

        /// <summary>
        /// A question or notice for the pane to show.
        /// </summary>
        public event ShowMessageDelegate ShowMessage;

        /// <summary>
        /// A dialog to close and/or a dialog to open.
        /// </summary>
        public event ShowBusyPaneDelegate ShowBusyPane;

        /// <summary>
        /// Long work starts (ShowUnavailable) or ends.
        /// </summary>
        public event SystemBusyDelegate SystemBusy;

        /// <summary>
        /// A portable drive was removed.
        /// </summary>
        public event DriveRemovedDelegate DriveRemoved;

        /// <summary>
        /// A portable drive was inserted.
        /// </summary>
        public event DriveInsertedDelegate DriveInserted;

        /// <summary>
        /// A dialog's view-by choice changed.
        /// </summary>
        public event DialogViewByChangedDelegate DialogViewByChanged;

        #endregion

        #region Constructor

        /// <summary>
        /// Creates the dialogs (their controls are made by the Initialise methods once the pane's
        /// controller has given them their menus) and watches the portable drives.
        /// </summary>
        public EditLibraryController(PaneBaseControl2D pane)
        {
            _pane = pane;
            _mediaFolderName = (pane is HardDiscVideoPaneForm) ? VideoFolder : MusicFolder;

            dialogSelectDrive = new NavDialog("select_drive_drop_down");
            dialogMaintainPlaylist = new NavDialog("maintain_playlist");
            dialogSelectPlayList = new NavDialog("select_playlist");
            dialogEditMusicLibrary = new NavDialog("music_dialog_two_by_two");
            dialogChooseImage = new NavDialog("choose_image");
            dialogCopyFromPortable = new NavDialog("music_dialog_transfer_media");
            dialogBusy = new NavDialog("busy");
            dialogEditVideoLibrary = new NavDialog("video_dialog_edit");

            DeviceVolumeMonitorForm.Instance.OnRemovableInserted += new DeviceVolumeAction(RemovableDriveInserted);
            DeviceVolumeMonitorForm.Instance.OnRemovableRemoved += new DeviceVolumeAction(RemovableDriveRemoved);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Number of portable drives connected.
        /// </summary>
        public int DrivesAvailable
        {
            get { return ConnectedDrives().Count; }
        }

        /// <summary>
        /// Number of connected portable drives that hold the pane's media folder (Music or Video).
        /// </summary>
        public int MediaDirectoriesAvailable
        {
            get { return MediaDrives().Count; }
        }

        /// <summary>
        /// True when the select-playlist dialog was opened from the maintain-playlist dialog, so that
        /// its Return goes back there.
        /// </summary>
        public bool MaintainPlayListShowSelectDialog
        {
            set { _maintainPlayListShowSelectDialog = value; }
        }

        /// <summary>
        /// True when the choose-image dialog was opened from the edit-music dialog, so that closing it
        /// goes back there.
        /// </summary>
        public bool EditMusicShowChooseImage
        {
            set { _editMusicShowChooseImage = value; }
        }

        /// <summary>
        /// True: a drive chosen in the select-drive dialog is transferred from; false: it is used.
        /// </summary>
        public bool PerformTransfer
        {
            set { _performTransfer = value; }
        }

        /// <summary>
        /// What a transfer lists: the drive's albums (Albums) or its videos (video).
        /// </summary>
        public Displaying DisplayCopyFromPortable
        {
            set { _displayCopyFromPortable = value; }
        }

        /// <summary>
        /// The key of the dialog the pane has open (empty: none).
        /// </summary>
        public string CurrentDialog
        {
            set { _currentDialog = value; }
        }

        /// <summary>
        /// The library the dialogs show and change (callers lock it while they read it).
        /// </summary>
        private static MusicLibrary Library
        {
            get { return DataCache.Instance.GetDataSet(typeof(MusicLibrary)) as MusicLibrary; }
        }

        #endregion

        #region Menu delegate lists

        /// <summary>
        /// Select-drive dialog: 0 select the drive, 1 return.
        /// </summary>
        public ArrayList GetSelectPortableDriveMenuDelegates()
        {
            ArrayList menuDelegates = new ArrayList();

            //btnSelect
            menuDelegates.Add(new MultiChangedEventHandler(DoSelectDrive));

            //btnReturn
            menuDelegates.Add(new MultiChangedEventHandler(DoCloseDialog));

            return menuDelegates;
        }

        /// <summary>
        /// Maintain-playlist dialog: 0 view by, 1 add, 2 remove, 3 move up, 4 move down, 5 rename,
        /// 6 delete playlist, 7 choose another playlist, 8 done.
        /// </summary>
        public ArrayList GetMaintainPlayListDialogMenuDelegates()
        {
            ArrayList menuDelegates = new ArrayList();

            //btnViewBy
            menuDelegates.Add(new MultiChangedEventHandler(DoMaintainPlaylistViewBy));

            //btnAddTrack
            menuDelegates.Add(new MultiChangedEventHandler(DoAddTrackToPlaylist));

            //btnRemoveTrack
            menuDelegates.Add(new MultiChangedEventHandler(DoRemoveTrackFromPlaylist));

            //btnMoveUp
            menuDelegates.Add(new MultiChangedEventHandler(DoMovePlaylistTrackUp));

            //btnMoveDown
            menuDelegates.Add(new MultiChangedEventHandler(DoMovePlaylistTrackDown));

            //btnRename
            menuDelegates.Add(new MultiChangedEventHandler(DoRenamePlaylist));

            //btnDeletePlaylist
            menuDelegates.Add(new MultiChangedEventHandler(DoDeletePlaylist));

            //btnSelectPlaylist
            menuDelegates.Add(new MultiChangedEventHandler(DoChooseExistingPlaylist));

            //btnDone
            menuDelegates.Add(new MultiChangedEventHandler(DoCloseDialog));

            return menuDelegates;
        }

        /// <summary>
        /// Select-playlist dialog: 0 return, 1 add a new playlist, 2 select the chosen playlist.
        /// </summary>
        public ArrayList GetChoosePlayListMenuDelegates()
        {
            ArrayList menuDelegates = new ArrayList();

            //btnReturn
            menuDelegates.Add(new MultiChangedEventHandler(DoReturnFromSelectPlaylist));

            //btnAddNew
            menuDelegates.Add(new MultiChangedEventHandler(DoSelectPlaylistAddNewPlaylist));

            //btnSelectFromList
            menuDelegates.Add(new MultiChangedEventHandler(DoSelectPlaylistSelectFromList));

            return menuDelegates;
        }

        /// <summary>
        /// Edit-music dialog: 0 save the changes, 1 delete the track, 2 choose the album image, 3 return.
        /// </summary>
        public ArrayList GetDialogModifyMusicFileMenuDelegates()
        {
            ArrayList menuDelegates = new ArrayList();

            //btnSave
            menuDelegates.Add(new MultiChangedEventHandler(DoSaveMusicFile));

            //btnDeleteTrack
            menuDelegates.Add(new MultiChangedEventHandler(DoDeleteMusicFile));

            //btnChooseImage
            menuDelegates.Add(new MultiChangedEventHandler(DoChooseImage));

            //btnReturn
            menuDelegates.Add(new MultiChangedEventHandler(DoCloseDialog));

            return menuDelegates;
        }

        /// <summary>
        /// Choose-image dialog: 0 use the chosen image, 1 return.
        /// </summary>
        public ArrayList GetChooseImageMenuDelegates()
        {
            ArrayList menuDelegates = new ArrayList();

            //btnSelect
            menuDelegates.Add(new MultiChangedEventHandler(DoSelectImage));

            //btnReturn
            menuDelegates.Add(new MultiChangedEventHandler(DoReturnFromChooseImage));

            return menuDelegates;
        }

        /// <summary>
        /// Copy-from-portable dialog: 0 copy the chosen albums or videos, 1 return.
        /// </summary>
        public ArrayList GetCopyFromPortableMenuDelegates()
        {
            ArrayList menuDelegates = new ArrayList();

            //btnCopy
            menuDelegates.Add(new MultiChangedEventHandler(DoCopyFromPortable));

            //btnReturn
            menuDelegates.Add(new MultiChangedEventHandler(DoCloseDialog));

            return menuDelegates;
        }

        /// <summary>
        /// Edit-video dialog: 0 save the changes, 1 delete the video, 2 return.
        /// </summary>
        public ArrayList GetDialogEditVideoFileMenuDelegates()
        {
            ArrayList menuDelegates = new ArrayList();

            //btnSave
            menuDelegates.Add(new MultiChangedEventHandler(DoSaveVideo));

            //btnDeleteVideo
            menuDelegates.Add(new MultiChangedEventHandler(DoDeleteVideo));

            //btnReturn
            menuDelegates.Add(new MultiChangedEventHandler(DoCloseDialog));

            return menuDelegates;
        }

        #endregion

        #region Dialog initialisers

        /// <summary>
        /// The select-drive dialog: its list of drives.
        /// </summary>
        public void InitialiseSelectDriveDialog()
        {
            dialogSelectDrive.DialogTitle = LT.Get("Select Portable Drive");
            _driveGrid = AddList(dialogSelectDrive, ListRowHeight, new float[] { 1f }, false, out _);
        }

        /// <summary>
        /// The maintain-playlist dialog: the library and playlist lists, the name field, and the view-by
        /// button as last saved.
        /// </summary>
        public void InitialiseMaintainPlaylistDialog()
        {
            dialogMaintainPlaylist.DialogTitle = LT.Get("Maintain Playlist");

            TableLayoutPanel lists = new TableLayoutPanel();
            lists.Dock = DockStyle.Fill;
            lists.ColumnCount = 2;
            lists.RowCount = 1;
            lists.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            lists.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50f));
            lists.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));

            Panel libraryPanel = new Panel();
            libraryPanel.Dock = DockStyle.Fill;
            _playlistLibraryGrid = AddList(libraryPanel, ListRowHeight, new float[] { 0.45f, 0.55f }, true, out _);
            AddCaption(libraryPanel, LT.Get("Library"));
            lists.Controls.Add(libraryPanel, 0, 0);

            Panel playlistPanel = new Panel();
            playlistPanel.Dock = DockStyle.Fill;
            _playlistTracksGrid = AddList(playlistPanel, ListRowHeight, new float[] { 0.15f, 0.85f }, false, out _);
            AddCaption(playlistPanel, LT.Get("Playlist"));
            lists.Controls.Add(playlistPanel, 1, 0);

            dialogMaintainPlaylist.Controls.Add(lists);
            Panel fields = AddFieldsPanel(dialogMaintainPlaylist, 1);
            _playlistName = AddTextField(fields, LT.Get("Name"));

            // The library view starts as it was last saved (never saved: by album).
            int viewIndex = Math.Max(0, Array.IndexOf(ViewByChoices, GetStateSetting(ViewPlaylistByState)));
            _playlistLibraryView = ViewByChoices[viewIndex];
            MultiButton viewBy = dialogMaintainPlaylist.DialogMenu.GetButton(MainPanel, "btnViewBy");
            viewBy.AdditionalButtonText = LT.Get(_playlistLibraryView);
            viewBy.CurrentSelectedChildIndex = viewIndex;
        }

        /// <summary>
        /// The select-playlist dialog: its list of playlists.
        /// </summary>
        public void InitialiseSelectPlayListDialog()
        {
            dialogSelectPlayList.DialogTitle = LT.Get("Select Playlist");
            _selectPlaylistGrid = AddList(dialogSelectPlayList, ListRowHeight, new float[] { 0.75f, 0.25f }, false, out _);
        }

        /// <summary>
        /// The edit-music dialog: the library's tracks and the chosen track's title, artist and genre.
        /// </summary>
        public void InitialiseEditMusicFileDialog()
        {
            dialogEditMusicLibrary.DialogTitle = LT.Get("Edit Music Library");
            _musicFileGrid = AddList(dialogEditMusicLibrary, ListRowHeight, new float[] { 0.45f, 0.55f }, false, out _musicFileScrollButtons);
            _musicFileGrid.RowSelected += new GridRowClickedEventHandler(_musicFileGrid_RowSelected);

            Panel fields = AddFieldsPanel(dialogEditMusicLibrary, 3);
            _trackTitle = AddTextField(fields, LT.Get("Title"));
            _trackArtist = AddTextField(fields, LT.Get("Artist"));
            _trackGenre = AddTextField(fields, LT.Get("Genre"));
        }

        /// <summary>
        /// The choose-image dialog: the album folder's images.
        /// </summary>
        public void InitialiseChooseImageDialog()
        {
            dialogChooseImage.DialogTitle = LT.Get("Choose Album Image");
            _imageGrid = AddList(dialogChooseImage, ListRowHeight * 2, new float[] { 0.25f, 0.75f }, false, out _);
        }

        /// <summary>
        /// The copy-from-portable dialog: the drive's albums or videos.
        /// </summary>
        public void InitialisePortableDriveDialog()
        {
            dialogCopyFromPortable.DialogTitle = LT.Get("Transfer from Portable Drive");
            _portableGrid = AddList(dialogCopyFromPortable, ListRowHeight, new float[] { 1f }, true, out _);
        }

        /// <summary>
        /// The edit-video dialog: the video library and the chosen video's title, author and date.
        /// </summary>
        public void InitialiseVideoDialog()
        {
            dialogEditVideoLibrary.DialogTitle = LT.Get("Edit Video Library");
            _videoGrid = AddList(dialogEditVideoLibrary, ListRowHeight, new float[] { 0.5f, 0.3f, 0.2f }, false, out _);
            _videoGrid.RowSelected += new GridRowClickedEventHandler(_videoGrid_RowSelected);

            Panel fields = AddFieldsPanel(dialogEditVideoLibrary, 3);
            _videoTitle = AddTextField(fields, LT.Get("Title"));
            _videoAuthor = AddTextField(fields, LT.Get("Author"));
            _videoDate = AddTextField(fields, LT.Get("Date"));
        }

        #endregion

        #region Maintain playlist

        /// <summary>
        /// Lists the library's tracks in the maintain-playlist dialog, grouped by the dialog's view.
        /// </summary>
        public void DisplayLibraryMaintainPlayList()
        {
            _currentDialog = dialogMaintainPlaylist.Key;
            FillTrackGrid(_playlistLibraryGrid, ReadLibraryTracks(_playlistLibraryView));
        }

        /// <summary>
        /// Adds a playlist with the next free "PlaylistN" name and makes it the one maintained.
        /// </summary>
        public void CreateNewPlaylist()
        {
            DataCache.Instance.AccessDataCache(new AddPlayListToLibrary());

            MusicLibrary library = Library;
            lock (library)
            {
                // The accessor adds the new playlist as the table's last row.
                _currentPlaylistID = library.PlayList[library.PlayList.Count - 1].PlayListID;
            }

            DisplayPlaylist();
        }

        private void DoMaintainPlaylistViewBy(object sender, MultiChangedEventArgs e)
        {
            _playlistLibraryView = e.EventTemplate.DomainData;
            ((MultiButton)sender).AdditionalButtonText = LT.Get(_playlistLibraryView);

            FillTrackGrid(_playlistLibraryGrid, ReadLibraryTracks(_playlistLibraryView));

            DialogViewByChangedDelegate handler = DialogViewByChanged;
            if (handler != null)
            {
                handler(this, new DialogViewByEventArgs(ViewPlaylistByState, _playlistLibraryView));
            }
        }

        /// <summary>
        /// Appends the chosen library tracks to the end of the playlist.
        /// </summary>
        private void DoAddTrackToPlaylist(object sender, MultiChangedEventArgs e)
        {
            string[] trackIDs = _playlistLibraryGrid.SelectedRowCodes();
            if (trackIDs.Length == 0)
            {
                Notice(LT.Get("Select the tracks to add to the playlist."), dialogMaintainPlaylist.DialogTitle);
                return;
            }

            int position = 1;
            foreach (int existingPosition in _playlistPositions)
            {
                position = Math.Max(position, existingPosition + 1);
            }

            foreach (string trackID in trackIDs)
            {
                DataCache.Instance.AccessDataCache(new AddTrackToPlaylist(_currentPlaylistID, Convert.ToInt32(trackID), position));
                position++;
            }

            _playlistLibraryGrid.ClearSelectedCodes();
            DisplayPlaylist();
            _playlistTracksGrid.ScrollToBottom();
            PublishMusicLibraryChanged();
        }

        private void DoRemoveTrackFromPlaylist(object sender, MultiChangedEventArgs e)
        {
            int index = _playlistTracksGrid.CurrentSelectedRowIndex;
            if (index < 0)
            {
                Notice(LT.Get("Select the playlist track to remove."), dialogMaintainPlaylist.DialogTitle);
                return;
            }

            DataCache.Instance.AccessDataCache(new DeleteTrackFromPlaylist(_playlistTrackIDs[index]));

            DisplayPlaylist();
            _playlistTracksGrid.ScrollToRowIndex(index);
            PublishMusicLibraryChanged();
        }

        private void DoMovePlaylistTrackUp(object sender, MultiChangedEventArgs e)
        {
            MovePlaylistTrack(-1);
        }

        private void DoMovePlaylistTrackDown(object sender, MultiChangedEventArgs e)
        {
            MovePlaylistTrack(1);
        }

        /// <summary>
        /// Swaps the chosen playlist track with its neighbour above (-1) or below (+1); the chosen
        /// track stays selected at its new place.
        /// </summary>
        private void MovePlaylistTrack(int step)
        {
            int index = _playlistTracksGrid.CurrentSelectedRowIndex;
            if (index < 0)
            {
                Notice(LT.Get("Select the playlist track to move."), dialogMaintainPlaylist.DialogTitle);
                return;
            }

            int target = index + step;
            if (target < 0 || target >= _playlistTrackIDs.Count)
            {
                return;
            }

            DataCache.Instance.AccessDataCache(new UpdatePlaylistTrack(_playlistTrackIDs[index], _playlistPositions[target]));

            DisplayPlaylist();
            _playlistTracksGrid.SetRowSelected(target, true, false);
            PublishMusicLibraryChanged();
        }

        private void DoRenamePlaylist(object sender, MultiChangedEventArgs e)
        {
            string name = _playlistName.Text.Trim();
            if (name.Length == 0)
            {
                Notice(LT.Get("Enter a name for the playlist."), dialogMaintainPlaylist.DialogTitle);
                return;
            }

            DataCache.Instance.AccessDataCache(new UpdatePlaylist(_currentPlaylistID, name));

            DisplayPlaylist();
            PublishMusicLibraryChanged();
        }

        private void DoDeletePlaylist(object sender, MultiChangedEventArgs e)
        {
            string name;
            MusicLibrary library = Library;
            lock (library)
            {
                name = library.PlayList.FindByPlayListID(_currentPlaylistID).Name;
            }

            Confirm(string.Format(LT.Get("Delete the playlist {0}?"), name), dialogMaintainPlaylist.DialogTitle,
                new NavMessageResponseDelegate(DeletePlaylistAnswered));
        }

        private void DeletePlaylistAnswered(object sender, NavMessageResponseEventArgs e)
        {
            if (!e.Confirmed)
            {
                return;
            }

            DataCache.Instance.AccessDataCache(new DeletePlayListFromLibrary(_currentPlaylistID));
            _currentPlaylistID = -1;
            PublishMusicLibraryChanged();

            // Another playlist is chosen, or a new one made, in the select-playlist dialog.
            OpenSelectPlaylist();
        }

        private void DoChooseExistingPlaylist(object sender, MultiChangedEventArgs e)
        {
            OpenSelectPlaylist();
        }

        /// <summary>
        /// Shows the maintained playlist's name and its tracks in play order.
        /// </summary>
        private void DisplayPlaylist()
        {
            _playlistTracksGrid.DeleteAllRows();
            _playlistTrackIDs.Clear();
            _playlistPositions.Clear();
            _playlistName.Text = string.Empty;

            MusicLibrary library = Library;
            lock (library)
            {
                MusicLibrary.PlayListRow playListRow = library.PlayList.FindByPlayListID(_currentPlaylistID);
                if (playListRow == null)
                {
                    return;
                }
                _playlistName.Text = playListRow.Name;

                foreach (MusicLibrary.PlayListTrackRow playListTrackRow in library.PlayListTrack.Select("PlayListID=" + _currentPlaylistID, "Position"))
                {
                    MusicLibrary.TrackRow trackRow = playListTrackRow.TrackRow;
                    string text = (trackRow == null) ? string.Empty : trackRow.Name + " (" + TrackArtistName(trackRow) + ")";

                    _playlistTrackIDs.Add(playListTrackRow.PlayListTrackID);
                    _playlistPositions.Add(playListTrackRow.Position);
                    _playlistTracksGrid.AddRow(playListTrackRow.PlayListTrackID.ToString(),
                        new string[] { _playlistTrackIDs.Count.ToString(), text }, false);
                }
            }
            _playlistTracksGrid.Invalidate();
        }

        #endregion

        #region Select playlist

        /// <summary>
        /// Return: back to the maintain-playlist dialog when it opened this one and still has a
        /// playlist, else back to the pane.
        /// </summary>
        public void DoReturnFromSelectPlaylist(object sender, MultiChangedEventArgs e)
        {
            if (_maintainPlayListShowSelectDialog && _currentPlaylistID >= 0)
            {
                SwitchDialog(dialogMaintainPlaylist.Key);
            }
            else
            {
                SwitchDialog(string.Empty);
            }
            _maintainPlayListShowSelectDialog = false;
        }

        /// <summary>
        /// Maintains a new playlist.
        /// </summary>
        public void DoSelectPlaylistAddNewPlaylist(object sender, MultiChangedEventArgs e)
        {
            DisplayLibraryMaintainPlayList();
            CreateNewPlaylist();
            _maintainPlayListShowSelectDialog = false;
            SwitchDialog(dialogMaintainPlaylist.Key);
        }

        /// <summary>
        /// Maintains the playlist chosen in the list.
        /// </summary>
        public void DoSelectPlaylistSelectFromList(object sender, MultiChangedEventArgs e)
        {
            string[] playlistIDs = _selectPlaylistGrid.SelectedRowCodes();
            if (playlistIDs.Length == 0)
            {
                Notice(LT.Get("Select a playlist."), dialogSelectPlayList.DialogTitle);
                return;
            }

            _currentPlaylistID = Convert.ToInt32(playlistIDs[0]);

            DisplayLibraryMaintainPlayList();
            DisplayPlaylist();
            _maintainPlayListShowSelectDialog = false;
            SwitchDialog(dialogMaintainPlaylist.Key);
        }

        /// <summary>
        /// Opens the select-playlist dialog from the maintain-playlist dialog, listing every playlist by
        /// name with its number of tracks.
        /// </summary>
        private void OpenSelectPlaylist()
        {
            _maintainPlayListShowSelectDialog = true;
            _selectPlaylistGrid.DeleteAllRows();

            MusicLibrary library = Library;
            lock (library)
            {
                foreach (MusicLibrary.PlayListRow playListRow in library.PlayList.Select(string.Empty, "Name"))
                {
                    string tracks = playListRow.IsTracksNull() ? "0" : playListRow.Tracks.ToString();
                    _selectPlaylistGrid.AddRow(playListRow.PlayListID.ToString(), new string[] { playListRow.Name, tracks }, false);
                }
            }
            _selectPlaylistGrid.Invalidate();
            SwitchDialog(dialogSelectPlayList.Key);
        }

        #endregion

        #region Edit music file and choose image

        /// <summary>
        /// Lists the library's tracks by album in the edit-music dialog.
        /// </summary>
        public void ModifyFileDialogPopulateLibrary()
        {
            _currentDialog = dialogEditMusicLibrary.Key;
            RefreshMusicFileGrid(-1);
        }

        /// <summary>
        /// Gives the focus to the edit-music dialog's track list.
        /// </summary>
        public void InitFocus()
        {
            _pane.GetFocusManager().SetFocus(_musicFileScrollButtons);
        }

        private void _musicFileGrid_RowSelected(object sender, GridRowSelectedEventArgs e)
        {
            ShowTrackDetails(SelectedTrackID());
        }

        /// <summary>
        /// Applies the title, artist and genre that differ from the chosen track's; an empty field
        /// keeps its value.
        /// </summary>
        private void DoSaveMusicFile(object sender, MultiChangedEventArgs e)
        {
            int trackID = SelectedTrackID();
            if (trackID < 0)
            {
                Notice(LT.Get("Select the track to change."), dialogEditMusicLibrary.DialogTitle);
                return;
            }

            string title = _trackTitle.Text.Trim();
            string artist = _trackArtist.Text.Trim();
            string genre = _trackGenre.Text.Trim();

            List<BaseCacheAccessor> changes = new List<BaseCacheAccessor>();
            MusicLibrary library = Library;
            lock (library)
            {
                MusicLibrary.TrackRow trackRow = library.Track.FindByTrackID(trackID);
                MusicLibrary.TrackAlbumArtistRow artistLink = trackRow.TrackAlbumArtistRow;
                MusicLibrary.TrackAlbumGenreRow genreLink = trackRow.TrackAlbumGenreRow;
                if (title.Length > 0 && title != trackRow.Name)
                {
                    changes.Add(new UpdateTrack(trackID, title));
                }
                if (artist.Length > 0 && artistLink != null && artistLink.ArtistRow != null && artist != artistLink.ArtistRow.ArtistName)
                {
                    changes.Add(new UpdateArtist(artistLink.ArtistRow.ArtistID, artist));
                }
                if (genre.Length > 0 && genreLink != null && genreLink.GenreRow != null && genre != genreLink.GenreRow.Genre)
                {
                    changes.Add(new UpdateGenre(genreLink.GenreRow.GenreID, genre));
                }
            }

            foreach (BaseCacheAccessor change in changes)
            {
                DataCache.Instance.AccessDataCache(change);
            }
            if (changes.Count > 0)
            {
                RefreshMusicFileGrid(trackID);
                PublishMusicLibraryChanged();
            }
        }

        private void DoDeleteMusicFile(object sender, MultiChangedEventArgs e)
        {
            if (SelectedTrackID() < 0)
            {
                Notice(LT.Get("Select the track to delete."), dialogEditMusicLibrary.DialogTitle);
                return;
            }

            Confirm(string.Format(LT.Get("Delete {0} from the library?"), _trackTitle.Text), dialogEditMusicLibrary.DialogTitle,
                new NavMessageResponseDelegate(DeleteMusicFileAnswered));
        }

        /// <summary>
        /// Takes the track out of the playlists holding it, then out of the library.
        /// </summary>
        private void DeleteMusicFileAnswered(object sender, NavMessageResponseEventArgs e)
        {
            int trackID = SelectedTrackID();
            if (!e.Confirmed || trackID < 0)
            {
                return;
            }

            DeleteFromPlaylists(delegate(MusicLibrary.TrackRow trackRow) { return trackRow.TrackID == trackID; });
            DataCache.Instance.AccessDataCache(new DeleteTrack(trackID));

            RefreshMusicFileGrid(-1);
            PublishMusicLibraryChanged();
        }

        /// <summary>
        /// Lists the images in the chosen track's album folder.
        /// </summary>
        private void DoChooseImage(object sender, MultiChangedEventArgs e)
        {
            int trackID = SelectedTrackID();
            if (trackID < 0)
            {
                Notice(LT.Get("Select a track of the album."), dialogEditMusicLibrary.DialogTitle);
                return;
            }

            string trackURL;
            MusicLibrary library = Library;
            lock (library)
            {
                MusicLibrary.TrackRow trackRow = library.Track.FindByTrackID(trackID);
                _imageAlbumID = trackRow.AlbumID;
                _imageAlbumPortable = trackRow.AlbumRow.PortableDrive;
                trackURL = trackRow.URL;
            }

            int separator = trackURL.LastIndexOfAny(new char[] { '\\', '/' });
            _imageFolderURL = (separator < 0) ? string.Empty : trackURL.Substring(0, separator);
            string folder = _imageAlbumPortable ? _imageFolderURL : GlobalProperties.Instance.EntertainmentMusicLibraryLocation + _imageFolderURL;

            _imageFiles = MediaFiles(folder, ImageExtensions);
            if (_imageFiles.Count == 0)
            {
                Notice(LT.Get("The album's folder holds no images."), dialogEditMusicLibrary.DialogTitle);
                return;
            }

            _imageGrid.DeleteAllRows();
            for (int i = 0; i < _imageFiles.Count; i++)
            {
                _imageGrid.AddRow(i.ToString(), new string[] { string.Empty, Path.GetFileName(_imageFiles[i]) }, false);
                _imageGrid.SetCellImage(i, 0, _imageFiles[i], false);
            }
            _imageGrid.Invalidate();

            _editMusicShowChooseImage = true;
            SwitchDialog(dialogChooseImage.Key);
        }

        /// <summary>
        /// Makes the chosen image the album's image, small and large.
        /// </summary>
        private void DoSelectImage(object sender, MultiChangedEventArgs e)
        {
            string[] codes = _imageGrid.SelectedRowCodes();
            if (codes.Length == 0)
            {
                Notice(LT.Get("Select an image."), dialogChooseImage.DialogTitle);
                return;
            }

            string imageFile = _imageFiles[Convert.ToInt32(codes[0])];
            // Library albums keep image paths relative to the library; portable albums keep full paths.
            string imageURL = _imageAlbumPortable ? imageFile : _imageFolderURL + "\\" + Path.GetFileName(imageFile);
            DataCache.Instance.AccessDataCache(new UpdateAlbumImage(_imageAlbumID, imageURL));

            PublishMusicLibraryChanged();
            ReturnFromChooseImage();
        }

        private void DoReturnFromChooseImage(object sender, MultiChangedEventArgs e)
        {
            ReturnFromChooseImage();
        }

        private void ReturnFromChooseImage()
        {
            if (_editMusicShowChooseImage)
            {
                _editMusicShowChooseImage = false;
                SwitchDialog(dialogEditMusicLibrary.Key);
            }
            else
            {
                SwitchDialog(string.Empty);
            }
        }

        /// <summary>
        /// The track chosen in the edit-music dialog, or -1.
        /// </summary>
        private int SelectedTrackID()
        {
            int index = _musicFileGrid.CurrentSelectedRowIndex;
            return (index < 0) ? -1 : _musicFileTracks[index].TrackID;
        }

        private void ShowTrackDetails(int trackID)
        {
            _trackTitle.Text = string.Empty;
            _trackArtist.Text = string.Empty;
            _trackGenre.Text = string.Empty;
            if (trackID < 0)
            {
                return;
            }

            MusicLibrary library = Library;
            lock (library)
            {
                MusicLibrary.TrackRow trackRow = library.Track.FindByTrackID(trackID);
                if (trackRow != null)
                {
                    _trackTitle.Text = trackRow.Name;
                    _trackArtist.Text = TrackArtistName(trackRow);
                    _trackGenre.Text = TrackGenreName(trackRow);
                }
            }
        }

        /// <summary>
        /// Lists the tracks again and selects the given one (-1: none).
        /// </summary>
        private void RefreshMusicFileGrid(int trackID)
        {
            int topRow = _musicFileGrid.CurrentTopRowIndex;
            _musicFileTracks = ReadLibraryTracks("Album");
            FillTrackGrid(_musicFileGrid, _musicFileTracks);
            _musicFileGrid.ScrollToRowIndex(topRow);

            int index = _musicFileTracks.FindIndex(delegate(LibraryTrack track) { return track.TrackID == trackID; });
            if (index >= 0)
            {
                _musicFileGrid.SetRowSelected(index, true, false);
            }
            ShowTrackDetails(index < 0 ? -1 : trackID);
        }

        #endregion

        #region Portable drives

        /// <summary>
        /// Takes every portable album and video out of the playlists and the library.
        /// </summary>
        public static void DeletePortableMedia()
        {
            DeleteFromPlaylists(delegate(MusicLibrary.TrackRow trackRow) { return trackRow.AlbumRow.PortableDrive; });
            DataCache.Instance.AccessDataCache(new DeleteTemporaryMedia());
        }

        /// <summary>
        /// Lists the drives to choose from: every connected drive for a transfer, the drives holding
        /// the pane's media folder for use.
        /// </summary>
        public void PopulateSelectDrivesDialog(bool forTransfer)
        {
            _driveGrid.DeleteAllRows();
            foreach (string root in forTransfer ? ConnectedDrives() : MediaDrives())
            {
                _driveGrid.AddRow(root, new string[] { root }, false);
            }
            _driveGrid.Invalidate();
        }

        /// <summary>
        /// Lists the albums (or videos) of the chosen drive, or of the only drive, for copying into the
        /// library.
        /// </summary>
        public void TransferFromDrive()
        {
            string drive = TakeChosenDrive(ConnectedDrives());
            if (drive == null)
            {
                Notice(LT.Get("No portable drive is connected."), LT.Get("Transfer from Portable Drive"));
                return;
            }

            _portableDrive = drive;
            _portableGrid.DeleteAllRows();
            if (_displayCopyFromPortable == Displaying.video)
            {
                foreach (string video in MediaFiles(drive + "\\" + VideoFolder, VideoExtensions))
                {
                    _portableGrid.AddRow(video, new string[] { Path.GetFileName(video) }, false);
                }
            }
            else
            {
                _portableAlbums = ReadPortableAlbums(drive);
                for (int i = 0; i < _portableAlbums.Count; i++)
                {
                    _portableGrid.AddRow(i.ToString(), new string[] { _portableAlbums[i].Name + " (" + _portableAlbums[i].Artist + ")" }, false);
                }
            }
            _portableGrid.Invalidate();

            if (_portableGrid.RowCount == 0)
            {
                SwitchDialog(string.Empty);
                Notice(LT.Get(_displayCopyFromPortable == Displaying.video ? "The portable drive holds no videos." : "The portable drive holds no music."),
                    LT.Get("Transfer from Portable Drive"));
                return;
            }

            SwitchDialog(dialogCopyFromPortable.Key);
        }

        /// <summary>
        /// Adds the media of the chosen drive, or of the only drive holding the pane's media folder, to
        /// the library as portable media, played from the drive until it is removed.
        /// </summary>
        public void UseDrive()
        {
            string drive = TakeChosenDrive(MediaDrives());
            if (drive == null)
            {
                SwitchDialog(string.Empty);
                Notice(LT.Get("No portable drive with media is connected."), LT.Get("Use Portable Drive"));
                return;
            }

            SetBusy(true);
            AddDriveMedia(drive);
            if (!_drivesInUse.Contains(drive))
            {
                _drivesInUse.Add(drive);
            }
            PublishLibraryChanged();
            SetBusy(false);
        }

        private void DoSelectDrive(object sender, MultiChangedEventArgs e)
        {
            string[] drives = _driveGrid.SelectedRowCodes();
            if (drives.Length == 0)
            {
                Notice(LT.Get("Select a drive."), dialogSelectDrive.DialogTitle);
                return;
            }

            _selectedDrive = drives[0];
            if (_performTransfer)
            {
                TransferFromDrive();
            }
            else
            {
                UseDrive();
            }
        }

        /// <summary>
        /// Copies the chosen albums (or videos) from the drive into the library and adds them to it.
        /// </summary>
        private void DoCopyFromPortable(object sender, MultiChangedEventArgs e)
        {
            string[] codes = _portableGrid.SelectedRowCodes();
            if (codes.Length == 0)
            {
                Notice(LT.Get(_displayCopyFromPortable == Displaying.video ? "Select the videos to transfer." : "Select the albums to transfer."),
                    dialogCopyFromPortable.DialogTitle);
                return;
            }

            SetBusy(true);

            DataTable media = new DataTable("Media");
            foreach (string column in new string[] { "MediaType", "URL", "ImageURL", "Artist", "AlbumName", "FileName" })
            {
                media.Columns.Add(column, typeof(string));
            }
            PortableDriveController portableDrive = new PortableDriveController(_portableDrive);

            if (_displayCopyFromPortable == Displaying.video)
            {
                string videoLibrary = GlobalProperties.Instance.EntertainmentVideoLibraryLocation;
                List<MediaTags> videoTags = new List<MediaTags>();
                foreach (string video in codes)
                {
                    media.Rows.Add("video", string.Empty, string.Empty, string.Empty, string.Empty, video);
                    videoTags.Add(MediaTags.Read(video));
                }

                portableDrive.CopyMediaFileFromPortableDrive(media, videoLibrary);

                for (int i = 0; i < media.Rows.Count; i++)
                {
                    string copied = CopiedPath((string)media.Rows[i]["FileName"], videoLibrary);
                    if (copied != null)
                    {
                        DataCache.Instance.AccessDataCache(new AddVideoToLibrary(videoTags[i].Title, videoTags[i].Artist, videoTags[i].Year, copied));
                    }
                }
                PublishVideoLibraryChanged();
            }
            else
            {
                string musicLibrary = GlobalProperties.Instance.EntertainmentMusicLibraryLocation;
                foreach (string code in codes)
                {
                    PortableAlbum album = _portableAlbums[Convert.ToInt32(code)];
                    media.Rows.Clear();
                    foreach (string track in album.Tracks)
                    {
                        media.Rows.Add("music", track, album.CoverArt, album.Artist, album.Name, string.Empty);
                    }

                    portableDrive.CopyMediaFileFromPortableDrive(media, musicLibrary);

                    List<string> trackURLs = new List<string>();
                    foreach (DataRow row in media.Rows)
                    {
                        trackURLs.Add(CopiedPath((string)row["URL"], musicLibrary));
                    }
                    AddAlbumTracks(album, trackURLs, CopiedPath((string)media.Rows[0]["ImageURL"], musicLibrary) ?? string.Empty, false);
                }
                PublishMusicLibraryChanged();
            }

            SetBusy(false);
        }

        private void RemovableDriveInserted(int unitMask)
        {
            DriveInsertedDelegate handler = DriveInserted;
            if (handler != null)
            {
                handler(this, new DriveInsertedEventArgs(DrivesAvailable, MediaDirectoriesAvailable > 0, DrivesInUseOnline()));
            }
        }

        /// <summary>
        /// When a drive in use goes, its portable media leave the library (the portable media of the
        /// drives still in use are added again).
        /// </summary>
        private void RemovableDriveRemoved(int unitMask)
        {
            bool driveInUseGone = !DrivesInUseOnline();
            if (driveInUseGone)
            {
                _drivesInUse.RemoveAll(delegate(string root) { return !Directory.Exists(root); });

                DeletePortableMedia();
                foreach (string root in _drivesInUse)
                {
                    AddDriveMedia(root);
                }

                RefreshDialogLists();
                PublishMusicLibraryChanged();
                PublishVideoLibraryChanged();
            }

            DriveRemovedDelegate handler = DriveRemoved;
            if (handler != null)
            {
                handler(this, new DriveInsertedEventArgs(DrivesAvailable, MediaDirectoriesAvailable > 0, !driveInUseGone));
            }
        }

        /// <summary>
        /// Lists the library again in the dialogs that show it, after media left it.
        /// </summary>
        private void RefreshDialogLists()
        {
            if (_playlistLibraryGrid != null)
            {
                FillTrackGrid(_playlistLibraryGrid, ReadLibraryTracks(_playlistLibraryView));
                DisplayPlaylist();
            }
            if (_musicFileGrid != null)
            {
                RefreshMusicFileGrid(-1);
            }
            if (_videoGrid != null)
            {
                FillVideoGrid();
                ResetDialogText();
            }
        }

        /// <summary>
        /// Adds the drive's music albums (music pane) or videos (video pane) to the library as portable
        /// media with their full paths on the drive.
        /// </summary>
        private void AddDriveMedia(string drive)
        {
            if (_mediaFolderName == VideoFolder)
            {
                foreach (string video in MediaFiles(drive + "\\" + VideoFolder, VideoExtensions))
                {
                    MediaTags tags = MediaTags.Read(video);
                    DataCache.Instance.AccessDataCache(new AddPortableVideoToLibrary(tags.Title, tags.Artist, tags.Year, video));
                }
            }
            else
            {
                foreach (PortableAlbum album in ReadPortableAlbums(drive))
                {
                    AddAlbumTracks(album, album.Tracks, album.CoverArt, true);
                }
            }
        }

        /// <summary>
        /// Adds an album's tracks to the library with the details from their tags (title, number, length,
        /// genre, year, publisher); the album's artist and name are those of its folders. A null URL
        /// skips its track.
        /// </summary>
        private void AddAlbumTracks(PortableAlbum album, IList<string> trackURLs, string imageURL, bool portableDrive)
        {
            MediaTags albumTags = null;
            for (int i = 0; i < album.Tracks.Count; i++)
            {
                if (trackURLs[i] == null)
                {
                    continue;
                }

                MediaTags tags = MediaTags.Read(album.Tracks[i]);
                if (albumTags == null)
                {
                    albumTags = tags;
                }
                string genre = (albumTags.Genre.Length > 0) ? albumTags.Genre : LT.Get("Unknown");
                string trackGenre = (tags.Genre.Length > 0) ? tags.Genre : genre;
                string trackArtist = (tags.Artist.Length > 0) ? tags.Artist : album.Artist;
                int number = (tags.Number > 0) ? tags.Number : i + 1;

                AddTrackToMusicLibrary(album.Name, album.Artist, genre, albumTags.Publisher, albumTags.Year, trackURLs[i],
                    album.Name + "(" + album.Artist + ")", imageURL, imageURL, tags.Title, trackArtist, trackGenre, trackURLs[i],
                    FormatLength(tags.Seconds), string.Empty, string.Empty, number, tags.Seconds, portableDrive, false);
            }
        }

        /// <summary>
        /// The path, relative to the library, of a file that PortableDriveController copied into the library
        /// (it gives the copy's full path); null when the file was not copied.
        /// </summary>
        private static string CopiedPath(string path, string library)
        {
            return (path.StartsWith(library) && File.Exists(path)) ? path.Substring(library.Length) : null;
        }

        /// <summary>
        /// The drive chosen in the select-drive dialog (once), else the first of the candidates, else null.
        /// </summary>
        private string TakeChosenDrive(List<string> candidates)
        {
            string drive = _selectedDrive ?? ((candidates.Count > 0) ? candidates[0] : null);
            _selectedDrive = null;
            return drive;
        }

        private static List<string> ConnectedDrives()
        {
            List<string> drives = new List<string>();
            foreach (string root in RemovableDriveHelper.Instance.RemovableDrives)
            {
                drives.Add(root);
            }
            return drives;
        }

        private List<string> MediaDrives()
        {
            return ConnectedDrives().FindAll(delegate(string root) { return Directory.Exists(root + "\\" + _mediaFolderName); });
        }

        private bool DrivesInUseOnline()
        {
            return _drivesInUse.TrueForAll(delegate(string root) { return Directory.Exists(root); });
        }

        /// <summary>
        /// The albums of a drive laid out as Music\Artist\Album\tracks, each with its cover art.
        /// </summary>
        private static List<PortableAlbum> ReadPortableAlbums(string drive)
        {
            List<PortableAlbum> albums = new List<PortableAlbum>();
            string musicFolder = drive + "\\" + MusicFolder;
            if (!Directory.Exists(musicFolder))
            {
                return albums;
            }

            foreach (string artistFolder in SortedDirectories(musicFolder))
            {
                foreach (string albumFolder in SortedDirectories(artistFolder))
                {
                    List<string> tracks = MediaFiles(albumFolder, AudioExtensions);
                    if (tracks.Count > 0)
                    {
                        albums.Add(new PortableAlbum(Path.GetFileName(artistFolder), Path.GetFileName(albumFolder), tracks,
                            CoverArt(albumFolder)));
                    }
                }
            }
            return albums;
        }

        /// <summary>
        /// The album folder's cover art (Folder.jpg, AlbumArtLarge.jpg, AlbumArtSmall.jpg, else its first
        /// image), or "" when it has none.
        /// </summary>
        private static string CoverArt(string albumFolder)
        {
            List<string> images = MediaFiles(albumFolder, ImageExtensions);
            foreach (string name in CoverArtNames)
            {
                foreach (string image in images)
                {
                    if (Path.GetFileName(image).ToLowerInvariant() == name)
                    {
                        return image;
                    }
                }
            }
            return (images.Count > 0) ? images[0] : string.Empty;
        }

        #endregion

        #region Video library

        /// <summary>
        /// Lists the video library in the edit-video dialog, by title.
        /// </summary>
        public void PopulateVideoGrid()
        {
            _currentDialog = dialogEditVideoLibrary.Key;
            FillVideoGrid();
        }

        private void FillVideoGrid()
        {
            int topRow = _videoGrid.CurrentTopRowIndex;
            _videoGrid.DeleteAllRows();
            _videoIDs.Clear();

            MusicLibrary library = Library;
            lock (library)
            {
                foreach (MusicLibrary.VideoRow videoRow in library.Video.Select(string.Empty, "Title"))
                {
                    _videoIDs.Add(videoRow.VideoID);
                    _videoGrid.AddRow(videoRow.VideoID.ToString(), new string[] { VideoText(videoRow, "Title"), VideoText(videoRow, "Author"),
                        VideoText(videoRow, "Date") }, false);
                }
            }
            _videoGrid.ScrollToRowIndex(topRow);
            _videoGrid.Invalidate();
        }

        /// <summary>
        /// Empties the edit-video dialog's title, author and date fields.
        /// </summary>
        public void ResetDialogText()
        {
            _videoTitle.Text = string.Empty;
            _videoAuthor.Text = string.Empty;
            _videoDate.Text = string.Empty;
        }

        private void _videoGrid_RowSelected(object sender, GridRowSelectedEventArgs e)
        {
            ResetDialogText();
            int videoID = SelectedVideoID();
            if (videoID < 0)
            {
                return;
            }

            MusicLibrary library = Library;
            lock (library)
            {
                MusicLibrary.VideoRow videoRow = library.Video.FindByVideoID(videoID);
                if (videoRow != null)
                {
                    _videoTitle.Text = VideoText(videoRow, "Title");
                    _videoAuthor.Text = VideoText(videoRow, "Author");
                    _videoDate.Text = VideoText(videoRow, "Date");
                }
            }
        }

        /// <summary>
        /// Saves the chosen video's title, author and date; an empty field keeps its value.
        /// </summary>
        private void DoSaveVideo(object sender, MultiChangedEventArgs e)
        {
            int videoID = SelectedVideoID();
            if (videoID < 0)
            {
                Notice(LT.Get("Select the video to change."), dialogEditVideoLibrary.DialogTitle);
                return;
            }

            DataCache.Instance.AccessDataCache(new UpdateVideo(videoID, _videoTitle.Text.Trim(), _videoAuthor.Text.Trim(), _videoDate.Text.Trim()));

            FillVideoGrid();
            if (_videoIDs.Contains(videoID))
            {
                _videoGrid.SetRowSelected(_videoIDs.IndexOf(videoID), true, false);
            }
            PublishVideoLibraryChanged();
        }

        private void DoDeleteVideo(object sender, MultiChangedEventArgs e)
        {
            if (SelectedVideoID() < 0)
            {
                Notice(LT.Get("Select the video to delete."), dialogEditVideoLibrary.DialogTitle);
                return;
            }

            Confirm(string.Format(LT.Get("Delete {0} from the library?"), _videoTitle.Text), dialogEditVideoLibrary.DialogTitle,
                new NavMessageResponseDelegate(DeleteVideoAnswered));
        }

        private void DeleteVideoAnswered(object sender, NavMessageResponseEventArgs e)
        {
            int videoID = SelectedVideoID();
            if (!e.Confirmed || videoID < 0)
            {
                return;
            }

            DataCache.Instance.AccessDataCache(new DeleteVideo(videoID));

            FillVideoGrid();
            ResetDialogText();
            PublishVideoLibraryChanged();
        }

        private int SelectedVideoID()
        {
            int index = _videoGrid.CurrentSelectedRowIndex;
            return (index < 0) ? -1 : _videoIDs[index];
        }

        private static string VideoText(MusicLibrary.VideoRow videoRow, string column)
        {
            return videoRow.IsNull(column) ? string.Empty : (string)videoRow[column];
        }

        #endregion

        #region CD

        /// <summary>
        /// True when the library (not a portable drive) holds the artist's album; both names are given
        /// in lower case.
        /// </summary>
        public bool CDInLibrary(string artist, string album)
        {
            MusicLibrary library = Library;
            lock (library)
            {
                foreach (MusicLibrary.AlbumRow albumRow in library.Album.Select("PortableDrive=false"))
                {
                    if (albumRow.Name.ToLower() == album && albumRow.TrackAlbumArtistRow != null && albumRow.TrackAlbumArtistRow.ArtistRow != null
                        && albumRow.TrackAlbumArtistRow.ArtistRow.ArtistName.ToLower() == artist)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Adds one track, with its album, artists and genres, to the library. With publishChange the
        /// library-changed event tells the panes to reload.
        /// </summary>
        public void AddTrackToMusicLibrary(string albumName, string albumArtist, string albumGenre, string albumLabel, string albumReleaseDate,
            string rootURL, string albumDisplayName, string albumArtSmall, string albumArtLarge, string trackName, string trackArtist,
            string trackGenre, string trackURL, string trackLength, string trackStatus, string trackCDDBID, int trackNumber,
            double trackDuration, bool portableDrive, bool publishChange)
        {
            DataCache.Instance.AccessDataCache(new AddCDAlbumToLibrary(albumName, albumArtist, albumGenre, albumLabel, albumReleaseDate,
                rootURL, albumDisplayName, albumArtSmall, albumArtLarge, trackName, trackArtist, trackGenre, trackURL, trackLength,
                trackStatus, trackCDDBID, trackNumber, trackDuration, portableDrive));

            if (publishChange)
            {
                PublishMusicLibraryChanged();
            }
        }

        /// <summary>
        /// Writes one tag into the media file: "Title", "WM/AlbumTitle", "WM/AlbumArtist", "WM/Genre",
        /// "WM/Publisher" or "WM/Year".
        /// </summary>
        public void WriteHeaderInfo(string filePath, string attributeName, string value)
        {
            using (TagLib.File mediaFile = TagLib.File.Create(filePath))
            {
                switch (attributeName)
                {
                    case "Title":
                        mediaFile.Tag.Title = value;
                        break;
                    case "WM/AlbumTitle":
                        mediaFile.Tag.Album = value;
                        break;
                    case "WM/AlbumArtist":
                        mediaFile.Tag.AlbumArtists = new string[] { value };
                        break;
                    case "WM/Genre":
                        mediaFile.Tag.Genres = new string[] { value };
                        break;
                    case "WM/Publisher":
                        mediaFile.Tag.Publisher = value;
                        break;
                    case "WM/Year":
                        uint year;
                        mediaFile.Tag.Year = uint.TryParse(value, out year) ? year : 0;
                        break;
                }
                mediaFile.Save();
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Return (or Done): closes the dialog, back to the pane.
        /// </summary>
        private void DoCloseDialog(object sender, MultiChangedEventArgs e)
        {
            SwitchDialog(string.Empty);
        }

        private void RaiseShowMessage(string message, string title, string topButtonText, string bottomButtonText, NavMessageResponseDelegate method)
        {
            ShowMessageDelegate handler = ShowMessage;
            if (handler != null)
            {
                handler(this, new ShowMessageEventArgs(message, title, topButtonText, bottomButtonText, method));
            }
        }

        /// <summary>
        /// A message with one button that only closes it.
        /// </summary>
        private void Notice(string message, string title)
        {
            RaiseShowMessage(message, title, LT.Get("OK"), null, null);
        }

        /// <summary>
        /// A Yes/No question; answered calls back with the answer.
        /// </summary>
        private void Confirm(string message, string title, NavMessageResponseDelegate answered)
        {
            RaiseShowMessage(message, title, LT.Get("Yes"), LT.Get("No"), answered);
        }

        /// <summary>
        /// Closes the dialog open (if any) and opens the given one (empty: none).
        /// </summary>
        private void SwitchDialog(string showDialogKey)
        {
            string hideDialogKey = _currentDialog;
            _currentDialog = showDialogKey;

            ShowBusyPaneDelegate handler = ShowBusyPane;
            if (handler != null)
            {
                handler(this, new ShowBusyPaneEventArgs(hideDialogKey, showDialogKey));
            }
        }

        /// <summary>
        /// Shows the busy dialog and the pane as unavailable while the work runs (busy), or closes it
        /// when the work is done.
        /// </summary>
        private void SetBusy(bool busy)
        {
            SwitchDialog(busy ? dialogBusy.Key : string.Empty);

            SystemBusyDelegate handler = SystemBusy;
            if (handler != null)
            {
                handler(this, new SystemBusyEventArgs(busy));
            }
        }

        private void PublishLibraryChanged()
        {
            if (_mediaFolderName == VideoFolder)
            {
                PublishVideoLibraryChanged();
            }
            else
            {
                PublishMusicLibraryChanged();
            }
        }

        private static void PublishMusicLibraryChanged()
        {
            EventMediatorFacade.Publish(new MusicLibraryChangedEventArgs(string.Empty));
        }

        private static void PublishVideoLibraryChanged()
        {
            EventMediatorFacade.Publish(new EntertainmentLibraryChangedEventArgs(EntertainmentLib.Video));
        }

        /// <summary>
        /// Takes the tracks that leave the library out of the playlists first (renumbering them): deleting a
        /// track or album row would drop its playlist entries with it but leave the playlists' track counts.
        /// </summary>
        private static void DeleteFromPlaylists(Predicate<MusicLibrary.TrackRow> leaving)
        {
            List<int> playlistTrackIDs = new List<int>();
            MusicLibrary library = Library;
            lock (library)
            {
                foreach (MusicLibrary.PlayListTrackRow playListTrackRow in library.PlayListTrack.Select())
                {
                    if (leaving(playListTrackRow.TrackRow))
                    {
                        playlistTrackIDs.Add(playListTrackRow.PlayListTrackID);
                    }
                }
            }
            foreach (int playlistTrackID in playlistTrackIDs)
            {
                DataCache.Instance.AccessDataCache(new DeleteTrackFromPlaylist(playlistTrackID));
            }
        }

        /// <summary>
        /// A saved state value, or "" when it was never saved.
        /// </summary>
        private static string GetStateSetting(string stateName)
        {
            EntertainmentState states = DataCache.Instance.GetDataSet(typeof(EntertainmentState)) as EntertainmentState;
            lock (states)
            {
                EntertainmentState.StateRow stateRow = states.State.FindByStateName(stateName);
                return (stateRow == null) ? string.Empty : stateRow.StateValue;
            }
        }

        /// <summary>
        /// The library's tracks grouped by album, artist or genre (viewBy "Album", "Artist" or "Genre"),
        /// each group in album and track order.
        /// </summary>
        private static List<LibraryTrack> ReadLibraryTracks(string viewBy)
        {
            List<LibraryTrack> tracks = new List<LibraryTrack>();
            MusicLibrary library = Library;
            lock (library)
            {
                foreach (MusicLibrary.TrackRow trackRow in library.Track.Select())
                {
                    MusicLibrary.AlbumRow albumRow = trackRow.AlbumRow;
                    string albumName = (albumRow == null) ? string.Empty : albumRow.Name;
                    string group;
                    switch (viewBy)
                    {
                        case "Artist":
                            group = TrackArtistName(trackRow);
                            break;
                        case "Genre":
                            group = TrackGenreName(trackRow);
                            break;
                        default:
                            group = (albumRow == null || albumRow.IsPlaylistDisplayByAlbumNull()) ? albumName : albumRow.PlaylistDisplayByAlbum;
                            break;
                    }
                    tracks.Add(new LibraryTrack(trackRow.TrackID, group, albumName, trackRow.IsNumberNull() ? 0 : trackRow.Number, trackRow.Name));
                }
            }

            tracks.Sort(delegate(LibraryTrack a, LibraryTrack b)
            {
                int compare = string.Compare(a.Group, b.Group, StringComparison.CurrentCultureIgnoreCase);
                if (compare == 0)
                {
                    compare = string.Compare(a.Album, b.Album, StringComparison.CurrentCultureIgnoreCase);
                }
                if (compare == 0)
                {
                    compare = a.Number.CompareTo(b.Number);
                }
                return compare;
            });
            return tracks;
        }

        /// <summary>
        /// One row a track: its group (shown on the group's first row) and "number title".
        /// </summary>
        private static void FillTrackGrid(NavGrid grid, List<LibraryTrack> tracks)
        {
            grid.DeleteAllRows();
            string lastGroup = null;
            foreach (LibraryTrack track in tracks)
            {
                string group = (track.Group == lastGroup) ? string.Empty : track.Group;
                lastGroup = track.Group;
                grid.AddRow(track.TrackID.ToString(), new string[] { group, track.Number + "  " + track.Title }, false);
            }
            grid.Invalidate();
        }

        private static string TrackArtistName(MusicLibrary.TrackRow trackRow)
        {
            MusicLibrary.TrackAlbumArtistRow link = trackRow.TrackAlbumArtistRow;
            return (link == null || link.ArtistRow == null) ? string.Empty : link.ArtistRow.ArtistName;
        }

        private static string TrackGenreName(MusicLibrary.TrackRow trackRow)
        {
            MusicLibrary.TrackAlbumGenreRow link = trackRow.TrackAlbumGenreRow;
            return (link == null || link.GenreRow == null) ? string.Empty : link.GenreRow.Genre;
        }

        /// <summary>
        /// "m:ss" for a length in seconds.
        /// </summary>
        private static string FormatLength(double seconds)
        {
            int whole = (int)Math.Round(seconds);
            return string.Format("{0}:{1:00}", whole / 60, whole % 60);
        }

        private static List<string> SortedDirectories(string folder)
        {
            List<string> folders = new List<string>(Directory.GetDirectories(folder));
            folders.Sort(StringComparer.CurrentCultureIgnoreCase);
            return folders;
        }

        /// <summary>
        /// The folder's files with one of the extensions, by name; none when the folder is missing.
        /// </summary>
        private static List<string> MediaFiles(string folder, string[] extensions)
        {
            List<string> files = new List<string>();
            if (!Directory.Exists(folder))
            {
                return files;
            }
            foreach (string file in Directory.GetFiles(folder))
            {
                if (Array.IndexOf(extensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)
                {
                    files.Add(file);
                }
            }
            files.Sort(StringComparer.CurrentCultureIgnoreCase);
            return files;
        }

        /// <summary>
        /// Adds a list (grid filling the parent, a column for each width, its scroll buttons on the right)
        /// to a dialog or panel.
        /// </summary>
        private NavGrid AddList(Control parent, int rowHeight, float[] widths, bool multiSelect, out NavScrollButtons scrollButtons)
        {
            NavGrid grid = new NavGrid();
            grid.Dock = DockStyle.Fill;
            grid.Initialise(widths.Length, rowHeight, widths);
            grid.MultiSelect = multiSelect;
            parent.Controls.Add(grid);

            scrollButtons = new NavScrollButtons();
            scrollButtons.Dock = DockStyle.Right;
            scrollButtons.Width = ScrollButtonsWidth;
            scrollButtons.Tag = grid;
            scrollButtons.ButtonClicked += new NavScrollButtonClickedDelegate(ListScrollButtons_ButtonClicked);
            parent.Controls.Add(scrollButtons);

            return grid;
        }

        private static void AddCaption(Control parent, string text)
        {
            Label caption = new Label();
            caption.Dock = DockStyle.Top;
            caption.Height = FieldHeight;
            caption.Text = text;
            caption.TextAlign = ContentAlignment.MiddleLeft;
            caption.Font = new Font(caption.Font, FontStyle.Bold);
            parent.Controls.Add(caption);
        }

        /// <summary>
        /// A panel at the foot of the dialog for a number of text fields.
        /// </summary>
        private static Panel AddFieldsPanel(Control dialog, int fieldCount)
        {
            Panel fields = new Panel();
            fields.Dock = DockStyle.Bottom;
            fields.Height = fieldCount * FieldHeight + 8;
            fields.Padding = new Padding(4);
            dialog.Controls.Add(fields);
            return fields;
        }

        /// <summary>
        /// A captioned text box below the fields already in the panel.
        /// </summary>
        private static TextBox AddTextField(Panel fields, string caption)
        {
            Panel row = new Panel();
            row.Dock = DockStyle.Top;
            row.Height = FieldHeight;

            TextBox textBox = new TextBox();
            textBox.Dock = DockStyle.Fill;
            row.Controls.Add(textBox);

            Label label = new Label();
            label.Dock = DockStyle.Left;
            label.Width = CaptionWidth;
            label.Text = caption;
            label.TextAlign = ContentAlignment.MiddleLeft;
            row.Controls.Add(label);

            fields.Controls.Add(row);
            row.BringToFront();
            return textBox;
        }

        /// <summary>
        /// Scrolls the list the scroll buttons belong to.
        /// </summary>
        private void ListScrollButtons_ButtonClicked(object sender, NavScrollButtonClickedEventArgs e)
        {
            NavGrid grid = (NavGrid)((Control)sender).Tag;
            switch (e.Button)
            {
                case NavScrollButton.Top:
                    grid.ScrollToTop();
                    break;
                case NavScrollButton.PageUp:
                    grid.ScrollPage(ScrollDirection.Up);
                    break;
                case NavScrollButton.Up:
                    grid.Scroll(ScrollDirection.Up, 1);
                    break;
                case NavScrollButton.Down:
                    grid.Scroll(ScrollDirection.Down, 1);
                    break;
                case NavScrollButton.PageDown:
                    grid.ScrollPage(ScrollDirection.Down);
                    break;
                case NavScrollButton.Bottom:
                    grid.ScrollToBottom();
                    break;
            }
        }

        #endregion

        #region Dialog helpers

        /// <summary>
        /// A library track as the dialogs list it.
        /// </summary>
        private class LibraryTrack
        {
            public readonly int TrackID;
            public readonly string Group;
            public readonly string Album;
            public readonly int Number;
            public readonly string Title;

            public LibraryTrack(int trackID, string group, string album, int number, string title)
            {
                TrackID = trackID;
                Group = group;
                Album = album;
                Number = number;
                Title = title;
            }
        }

        /// <summary>
        /// An album folder of a portable drive: Music\Artist\Album with its tracks and cover art.
        /// </summary>
        private class PortableAlbum
        {
            public readonly string Artist;
            public readonly string Name;
            public readonly List<string> Tracks;
            public readonly string CoverArt;

            public PortableAlbum(string artist, string name, List<string> tracks, string coverArt)
            {
                Artist = artist;
                Name = name;
                Tracks = tracks;
                CoverArt = coverArt;
            }
        }

        /// <summary>
        /// The tags of a media file, read with TagLibSharp. A file without a title tag (or that can't be
        /// read) is titled by its file name.
        /// </summary>
        private class MediaTags
        {
            public string Title = string.Empty;
            public string Artist = string.Empty;
            public string Genre = string.Empty;
            public string Year = string.Empty;
            public string Publisher = string.Empty;
            public int Number;
            public double Seconds;

            public static MediaTags Read(string file)
            {
                MediaTags tags = new MediaTags();
                try
                {
                    using (TagLib.File mediaFile = TagLib.File.Create(file))
                    {
                        TagLib.Tag tag = mediaFile.Tag;
                        tags.Title = tag.Title ?? string.Empty;
                        tags.Artist = tag.FirstAlbumArtist ?? tag.FirstPerformer ?? string.Empty;
                        tags.Genre = tag.FirstGenre ?? string.Empty;
                        tags.Year = (tag.Year > 0) ? tag.Year.ToString() : string.Empty;
                        tags.Publisher = tag.Publisher ?? string.Empty;
                        tags.Number = (int)tag.Track;
                        tags.Seconds = mediaFile.Properties.Duration.TotalSeconds;
                    }
                }
                catch (TagLib.UnsupportedFormatException)
                {
                }
                catch (TagLib.CorruptFileException)
                {
                }

                if (tags.Title.Length == 0)
                {
                    tags.Title = Path.GetFileNameWithoutExtension(file);
                }
                return tags;
            }
        }

        /// <summary>
        /// Sets an album's image (small and large) in the library.
        /// </summary>
        [Serializable]
        private class UpdateAlbumImage : BaseCacheAccessor
        {
            private int _albumID;
            private string _imageURL;

            public UpdateAlbumImage(int albumID, string imageURL)
            {
                _albumID = albumID;
                _imageURL = imageURL;
                _RequiredDataSetName = "Torrimex.Obdatra.Data.GlobalData.MusicLibrary";
            }

            public override object AccessCache(DataSet dataSet)
            {
                MusicLibrary library = dataSet as MusicLibrary;
                MusicLibrary.AlbumRow albumRow = library.Album.FindByAlbumID(_albumID);
                albumRow.ImageURLSmall = _imageURL;
                albumRow.ImageURLLarge = _imageURL;
                return null;
            }
        }

        /// <summary>
        /// Adds a video copied into the video library (path relative to the library), unless a video
        /// with that path is listed already.
        /// </summary>
        [Serializable]
        private class AddVideoToLibrary : BaseCacheAccessor
        {
            private string _title;
            private string _author;
            private string _date;
            private string _path;

            public AddVideoToLibrary(string title, string author, string date, string path)
            {
                _title = title;
                _author = author;
                _date = date;
                _path = path;
                _RequiredDataSetName = "Torrimex.Obdatra.Data.GlobalData.MusicLibrary";
            }

            public override object AccessCache(DataSet dataSet)
            {
                MusicLibrary library = dataSet as MusicLibrary;
                foreach (MusicLibrary.VideoRow videoRow in library.Video.Select())
                {
                    if (!videoRow.IsPathNull() && videoRow.Path == _path)
                    {
                        return null;
                    }
                }

                MusicLibrary.VideoRow video = library.Video.NewVideoRow();
                video.Title = _title;
                video.Author = _author;
                video.Date = _date;
                video.Path = _path;
                video.PortableDrive = false;
                library.Video.AddVideoRow(video);
                return null;
            }
        }

        #endregion
    }
}
