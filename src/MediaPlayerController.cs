using System;
using System.IO;
using System.Collections;
using System.Data;
using System.Diagnostics;

using Torrimex.Obdatra.LogicalDiskHelpers;
using Torrimex.Obdatra.Data.LocalData;

using Key = Torrimex.Obdatra.Applications.Common.Key;
using ErrorMessage = Torrimex.Obdatra.Applications.Common.ErrorMessage;
using Command = Torrimex.Obdatra.Applications.Common.Command;
using audioClass = Torrimex.Obdatra.Applications.Common.AudioClass;
using ErrorMessages = Torrimex.Obdatra.Applications.Common.ErrorMessages;
using DriveType = Torrimex.Obdatra.LogicalDiskHelpers.DriveType;

using WMPLib;
using AxWMPLib;
using Torrimex.Toolkit.ExceptionManagement;
using Torrimex.Obdatra.Logging;
using System.Windows.Forms;
using Torrimex.Obdatra.Applications.Entertainment.Common;
using Torrimex.Obdatra.Applications.Entertainment.Command;

namespace Torrimex.Obdatra.Applications.Entertainment
{
    public class MediaPlayerController
    {
        /// <summary>
        /// Last value set by a Mute command; HandlesMediaPlayerCurrentItemChange reads it to mute
        /// the player again when the current item changes.
        /// </summary>
        private bool _isMute;
        private bool _mediaError;
        public bool WrongMediaType;

        /// <summary>
        /// Raised after the current playlist is replaced by PlayCDRom, PlayAlbums or PlayPlaylists,
        /// and by CheckUnknownTracksAndFireEvent to trigger a reload once untitled CD tracks were
        /// seen.
        /// </summary>
        public event EventHandler MediaPlayerPlaylistChanged;
        /// <summary>
        /// Carries the text that ErrorMessages.ReturnErrorText gives for an ErrorMessage value;
        /// raised only through SendUserErrorMessage.
        /// </summary>
        public event ErrorMessageEventHandler MediaPlayerUserErrorMessageSent;
        /// <summary>
        /// Raised from the control's CD-ROM media change handler, which is attached only when the
        /// starting mode is CDMusic or DVD.
        /// </summary>
        public event EventHandler MediaPlayerCDRomChanged;

        AxWindowsMediaPlayer _mediaPlayer;
        string[] _HDDMusicDirectoryPaths;
        Settings _appSettings;

        /// <summary>
        /// Drive specifier of the optical drive in use, as returned by LogicalDriveHelper; empty
        /// until IsPlayCDROMAvailable or IsPlayDVDAvailable finds a drive with a disc, and read by
        /// every CD and DVD method after that.
        /// </summary>
        string _cdDirectoryPath = string.Empty;
        /// <summary>
        /// Null means no portable drive, which makes PortableDriveMedia return false for every
        /// item, so all library media count as hard-disk media.
        /// </summary>
        string _portableDrivePath;
        /// <summary>
        /// Set to true by the CD-ROM change handler; this class never resets it, so clearing it is
        /// up to callers through IsNewMediaPresent.
        /// </summary>
        bool _isNewMediaPresent;

        /// <summary>
        /// Created on first read by the CommandCache property; holds commands that were not
        /// available in the play state at the time they were issued.
        /// </summary>
        Commands _commandCache;

        /// <summary>
        /// Volume from 0 to 100 that the user last asked for; kept apart from the control's own
        /// volume so it survives muting and can be restored on unmute.
        /// </summary>
        int _volumeLevelPersist = 30;

        RequestedPaneSetting _paneToControl = RequestedPaneSetting.Music;

        public event DVDPlayBackRateChangedDelegate DVDPlayBackRateChanged;    
        /// <summary>
        /// Raises DVDPlayBackRateChanged with the rate just applied, and only when someone
        /// subscribes; virtual so a subclass can override the notification.
        /// </summary>
        public virtual void OnDVDPlayBackRateChanged(double rate) { if(DVDPlayBackRateChanged!=null) DVDPlayBackRateChanged(this, rate); }  


        public MediaPlayerController(AxWindowsMediaPlayer windowsMediaPlayerInitialise, string[] mediaDirectoryPathsIntitialise, Torrimex.Obdatra.Applications.Entertainment.Common.Modes playerStartingMode, Settings applicationSettings)
        {
            _HDDMusicDirectoryPaths = mediaDirectoryPathsIntitialise;
            _mediaPlayer = windowsMediaPlayerInitialise;
            _appSettings = applicationSettings;

            // Only the CDMusic and DVD starting modes listen for disc changes, so in other modes a
            // disc swap never sets IsNewMediaPresent or raises MediaPlayerCDRomChanged.
            if(playerStartingMode == Common.Modes.CDMusic || playerStartingMode == Common.Modes.DVD)
			    _mediaPlayer.CdromMediaChange += new _WMPOCXEvents_CdromMediaChangeEventHandler(HandlesCDRomMediaChange);
            // Item-change handling is attached in every mode because it keeps a muted player muted
            // across track changes.
            _mediaPlayer.CurrentItemChange += new _WMPOCXEvents_CurrentItemChangeEventHandler(HandlesMediaPlayerCurrentItemChange);
            _mediaPlayer.MediaError += new _WMPOCXEvents_MediaErrorEventHandler(_mediaPlayer_MediaError);
        }

        /// <summary>
        /// Converts the enum to display text only when there is a subscriber; with no listener the
        /// lookup is skipped and the message goes nowhere.
        /// </summary>
        void SendUserErrorMessage(ErrorMessage errorMessage)
        {
            if (MediaPlayerUserErrorMessageSent != null)
            {
                string errorMessageContents = Torrimex.Obdatra.Applications.Common.ErrorMessages.ReturnErrorText(errorMessage);
                MediaPlayerUserErrorMessageSent(this, new ErrorMessageEventArgs(errorMessageContents));
            }
        }

        /// <summary>
        /// Reads the control directly, unlike ReturnMediaPlayerState, so a failing read throws to
        /// the caller instead of giving wmppsUndefined.
        /// </summary>
        public WMPPlayState PlayerState
        {
            get
            {
                return _mediaPlayer.playState;
            }
        }

        /// <summary>
        /// Returns the first character of the selected drive specifier; indexing the empty initial
        /// path throws IndexOutOfRangeException, so a drive must have been chosen first by
        /// IsPlayCDROMAvailable or IsPlayDVDAvailable.
        /// </summary>
        public char CDDrivePath
        {
            get
            {
                return _cdDirectoryPath[0];
            }
        }

        /// <summary>
        /// Root path compared segment by segment in PortableDriveMedia; changing it changes which
        /// library items the portable and hard-disk fills pick up.
        /// </summary>
        public string PortableDrivePath
        {
            get { return _portableDrivePath; }
            set { _portableDrivePath = value; }
        }

        private void HandlesFileSystemWatcherChanged(object sender, FileSystemEventArgs e)
        {
        }

        public bool IsNewMediaPresent
        {
            get { return _isNewMediaPresent; }
            set { _isNewMediaPresent = value; }
        }

        /// <summary>
        /// Flags new media and notifies listeners; any exception, including one thrown by a
        /// listener, is published rather than passed back into the control's event.
        /// </summary>
        private void HandlesCDRomMediaChange(object sender, _WMPOCXEvents_CdromMediaChangeEvent e)
        {
            try
            {
                IsNewMediaPresent = true;

                MediaPlayerCDRomChanged(this, new EventArgs());
            }
            catch(Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Builds a watcher on path that reports name, attribute, size, write, access and security
        /// changes and starts raising events at once; the FileSystemWatcher constructor throws for
        /// a path that does not exist.
        /// </summary>
        FileSystemWatcher ReturnFileWatcher(string path)
        {
            FileSystemWatcher FileWatcher = new FileSystemWatcher(path);
            FileWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.Attributes | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.LastAccess | NotifyFilters.Security;
            FileWatcher.EnableRaisingEvents = true;
            return FileWatcher;
        }

        /// <summary>
        /// Routes Changed, Created and Deleted to one handler; Renamed is left unattached.
        /// </summary>
        private void AddFileSystemWatcherEvents(FileSystemWatcher fileSystemWatcherAttach)
        {
            fileSystemWatcherAttach.Changed += new FileSystemEventHandler(HandlesFileSystemWatcherChanged);
            fileSystemWatcherAttach.Created += new FileSystemEventHandler(HandlesFileSystemWatcherChanged);
            fileSystemWatcherAttach.Deleted += new FileSystemEventHandler(HandlesFileSystemWatcherChanged);
        }

        /// <summary>
        /// Re-runs drive detection so _cdDirectoryPath points at a drive holding a non-DVD disc,
        /// then makes that disc's playlist current; when detection finds no such drive nothing else
        /// happens.
        /// </summary>
        public void PlayCDRom()
        {
            try
            {
                if (IsPlayCDROMAvailable())
                {
                    IWMPPlaylist selectedCdromPlaylist = _mediaPlayer.cdromCollection.getByDriveSpecifier(_cdDirectoryPath).Playlist;
                    SetCurrentPlaylist(selectedCdromPlaylist);

                    MediaPlayerPlaylistChanged(this, new EventArgs());
                    Application.DoEvents();
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Same detection and playlist switch as PlayCDRom, but instead of raising the playlist
        /// event it clears enrtertainmentData and fills it with the disc's tracks.
        /// </summary>
        public void DisplayCDRomContents(EntertainmentApplicationData enrtertainmentData)
        {
            try
            {
                if (IsPlayCDROMAvailable())
                {
                    IWMPPlaylist selectedCdromPlaylist = _mediaPlayer.cdromCollection.getByDriveSpecifier(_cdDirectoryPath).Playlist;
                    SetCurrentPlaylist(selectedCdromPlaylist);
                    ReturnEntertainmentDataForCurrentPlaylist(selectedCdromPlaylist, enrtertainmentData);
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Scans the CD-ROM drives after C and collects those that hold a non-DVD disc; the first
        /// candidate replaces _cdDirectoryPath unless the current value is already among them. With
        /// D: empty and E: holding a CD, D: sends CDRomNoDiscInDrive and E: is selected. Error
        /// messages are sent for each drive even when another drive qualifies, and a drive whose
        /// query throws is skipped silently.
        /// </summary>
        public bool IsPlayCDROMAvailable()
        {
            bool CDRomIsAvailable = false;
            
            try
            {
                string driveSpecifier = "D:";

                ArrayList CDMediaPaths = new ArrayList();

                LogicalDriveInfo[] deviceTypes = LogicalDriveHelper.GetLogicalDriveTypes();

                foreach(LogicalDriveInfo logicalDrive in deviceTypes)
                {
                    // Lowercasing lets the comparison with 'c' treat 'D:' and 'd:' alike; the test
                    // leaves out a, b and c.
                    char driveLetter = logicalDrive.LogicalDrive.ToLower().ToCharArray()[0];

                    if (driveLetter > 'c')
                    {
                        if (logicalDrive.DriveType == DriveType.CDRom)
                        {
                            try
                            {
                                driveSpecifier = logicalDrive.LogicalDrive;
                                
                                IWMPPlaylist cdromPlaylist = _mediaPlayer.cdromCollection.getByDriveSpecifier(driveSpecifier).Playlist;

                                // A playlist named 'No Disc in Drive' is treated as an empty
                                // drive; any other name, including a disc title, counts as a disc
                                // being present. The comparison is case-sensitive.
                                if (String.Compare(cdromPlaylist.name, "No Disc in Drive") != 0)
                                {
                                    if (!IsDVDinDrive(driveSpecifier))
                                    {
                                        CDMediaPaths.Add(driveSpecifier);
                                    }
                                    else
                                    {
                                        SendUserErrorMessage(ErrorMessage.DiscInDriveIsNotCD);
                                    }
                                }
                                else
                                {
                                    SendUserErrorMessage(ErrorMessage.CDRomNoDiscInDrive);
                                }
                            }
                            catch
                            {
                            }
                        }
                    }
                }

                if (CDMediaPaths.Count > 0)
                {
                    // Keeping the previous drive when it still qualifies stops another drive from
                    // taking over between calls; ArrayList.Contains compares the strings by
                    // equality, so the stored specifier must match the helper's text exactly.
                    if (!CDMediaPaths.Contains(_cdDirectoryPath))
                    {
                        _cdDirectoryPath = CDMediaPaths[0].ToString();
                    }

                    CDRomIsAvailable = true;
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
            
            return CDRomIsAvailable;
        }

        /// <summary>
        /// Unlike the CD check, every CD-ROM drive is considered, including letters up to C, and
        /// discs are not filtered by type while collecting. After choosing the drive the same way,
        /// it requires a DVD decoder and then a DVD in that chosen drive only, sending
        /// DVDDecoderNotAvailable or DVDRomNoDiscInDrive otherwise. With a CD in D: and a DVD in
        /// E:, the result is false whenever D: is the drive kept.
        /// </summary>
        public bool IsPlayDVDAvailable()
        {
            bool DVDIsAvailable = false;

            string driveSpecifier = "D:";

            ArrayList DriveSpecifiers = new ArrayList();

            try
            {
                LogicalDriveInfo[] deviceTypes = LogicalDriveHelper.GetLogicalDriveTypes();

                foreach (LogicalDriveInfo logicalDrive in deviceTypes)
                {
                    char driveLetter = logicalDrive.LogicalDrive.ToLower().ToCharArray()[0];

                    if (logicalDrive.DriveType == DriveType.CDRom)
                    {
                        try
                        {
                            driveSpecifier = logicalDrive.LogicalDrive;

                            IWMPPlaylist cdromPlaylist = _mediaPlayer.cdromCollection.getByDriveSpecifier(driveSpecifier).Playlist;

                            if (String.Compare(cdromPlaylist.name, "No Disc in Drive") != 0)
                            {
                                DriveSpecifiers.Add(driveSpecifier);
                            }
                            else
                            {
                                SendUserErrorMessage(ErrorMessage.DVDRomNoDiscInDrive);
                            }
                        }
                        catch
                        {
                        }
                    }
                }

                if (DriveSpecifiers.Count > 0)
                {
                    if (!DriveSpecifiers.Contains(_cdDirectoryPath))
                    {
                        _cdDirectoryPath = DriveSpecifiers[0].ToString();
                    }

                    if (IsDVDDecoderAvailable())
                    {
                        if (IsDVDinDrive(_cdDirectoryPath))
                        {
                            IWMPPlaylist dvdPlayList = _mediaPlayer.cdromCollection.getByDriveSpecifier(_cdDirectoryPath).Playlist;
                            IWMPMedia dvdMedia = dvdPlayList[1];
                            
                            DVDIsAvailable = true;
                        }
                        else
                        {
                            SendUserErrorMessage(ErrorMessage.DVDRomNoDiscInDrive);
                        }
                    }
                    else
                    {
                        SendUserErrorMessage(ErrorMessage.DVDDecoderNotAvailable);
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }

            return DVDIsAvailable;
        }

        /// <summary>
        /// Passing "CD" returns true when the disc present is not a DVD; any other argument returns
        /// true when it is a DVD. With no disc at _cdDirectoryPath the answer is false either way.
        /// </summary>
        public bool IsWrongMediaInserted(string wrongMedia)
        {
            if (IsDiscInDrive())
            {
                bool dvdInDrive = IsDVDinDrive(_cdDirectoryPath);

                if (wrongMedia == "CD")
                {
                    return !dvdInDrive;
                }
                else
                {
                    return dvdInDrive;
                }
            }

            return false;
        }

        /// <summary>
        /// After detection succeeds the disc playlist becomes current and a DVDMenu command is
        /// issued; if the play state does not yet allow that command, IssueCommand caches it for
        /// IssueCachedCommands.
        /// </summary>
        public void PlayDVD()
        {
            try
            {
                if (IsPlayDVDAvailable())
                {
                    IWMPPlaylist selectedDVDPlaylist = _mediaPlayer.cdromCollection.getByDriveSpecifier(_cdDirectoryPath).Playlist;

                    SetCurrentPlaylist(selectedDVDPlaylist);

                    IssueCommand(new DVDMenu());
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Music rows are identified by their URL column and all other rows by FileName, both later
        /// matched against each library item's SourceURL; the array keeps the row order and length.
        /// </summary>
        public void DeleteMediaFromMusicLibrary(DataTable tracksToDelete)
        {
            string[] trackURLs = new string[tracksToDelete.Rows.Count];
            
            for (int returnItemCount = 0; returnItemCount < tracksToDelete.Rows.Count; returnItemCount++)
            {
                if (tracksToDelete.Rows[returnItemCount]["MediaType"].ToString() == "music")
                {
                    trackURLs[returnItemCount] = tracksToDelete.Rows[returnItemCount]["URL"].ToString();
                }
                else
                {
                    trackURLs[returnItemCount] = tracksToDelete.Rows[returnItemCount]["FileName"].ToString();
                }
            }

            RemoveMediaCollectionFromURLs(_mediaPlayer.mediaCollection, trackURLs);
        }

        string ReturnMusicTrackImageURLFromTrackURL(string trackURL)
        {
            string musicPath = string.Empty;

            if (!IsCDURLTest(trackURL ))
            {
                // get the path from the trackURL - check source url of track row
                musicPath = Path.GetDirectoryName(trackURL);
                musicPath+= "\\AlbumArtSmall.jpg";
            }
            else
            {
                musicPath = System.AppDomain.CurrentDomain.BaseDirectory + "\\unknown.jpg";
            }

            return musicPath;
        }

        bool IsCDURLTest(string trackURL)
        {
            bool checkCDURLTest = false;
            if (trackURL.IndexOf("wmpcd://") != -1)
            {
                checkCDURLTest = true;
            }
            return checkCDURLTest;
        }

        /// <summary>
        /// Same mapping as the small-image variant but to Folder.jpg, falling back to
        /// unknownlarge.jpg; here the file name is appended to BaseDirectory with no separator
        /// added.
        /// </summary>
        string ReturnMusicNowPlayingImageURLFromTrackURL(string trackURL)
        {
            string musicPath = string.Empty;

            if (!IsCDURLTest(trackURL))
            {
                // get the path from the trackURL - check source url of track row
                musicPath = Path.GetDirectoryName(trackURL);
                musicPath+= "\\Folder.jpg";
            }
            else
            {
                musicPath = System.AppDomain.CurrentDomain.BaseDirectory + "unknownlarge.jpg";
            }

            return musicPath;
        }

        /// <summary>
        /// Concatenates the library items of each named album, in the order given, into one fresh
        /// playlist named Temp and makes it current. An album name with no library items adds
        /// nothing, and an empty array leaves an empty playlist current.
        /// </summary>
        public void PlayAlbums(string[] albumNames)
        {
            try
            {
                IWMPPlaylist currentAlbum;
                IWMPPlaylist newAlbumPlaylist = null;

                // Attempt to create a new play list

                newAlbumPlaylist = _mediaPlayer.newPlaylist("Temp", string.Empty);

                foreach (string albumName in albumNames)
                {
                    currentAlbum = _mediaPlayer.mediaCollection.getByAlbum(albumName);

                    // Add the album to the mediaPlayer as the current play list.

                    for (int itemCount = 0; itemCount < currentAlbum.count; itemCount++)
                    {
                        newAlbumPlaylist.appendItem(currentAlbum[itemCount]);
                    }
                }

                _mediaPlayer.currentPlaylist = newAlbumPlaylist;

                MediaPlayerPlaylistChanged(this, new EventArgs());
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Starts the first named playlist at its first track.
        /// </summary>
        public void PlayPlaylists(string[] playLists)
        {
            PlayPlaylists(playLists, 1);
        }

        /// <summary>
        /// Only the first name in playLists is used. The Select command steps forward from the
        /// first item to track trackNumber (FastForward makes it an increment, so NewPosition is
        /// not used).
        /// </summary>
        public void PlayPlaylists(string[] playLists, int trackNumber)
        {
            try
            {
                // The library playlist of that name becomes the current playlist.
                _mediaPlayer.currentPlaylist = _mediaPlayer.playlistCollection.getByName(playLists.GetValue(0).ToString()).Item(0);

                Command.Select selectCommand = new Select();

                // Track 1 is the first item, so it takes no step forward.
                selectCommand.IncrementNumber = trackNumber - 1;
                selectCommand.FastForward = true;
                selectCommand.NewPosition = trackNumber;

                // If the current play state makes Select unavailable, IssueCommand caches it, so
                // the jump to the track happens only on a later IssueCachedCommands.
                IssueCommand( selectCommand );

                MediaPlayerPlaylistChanged(this, new EventArgs());
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Logs both names, then switches only when the names differ, so a new playlist object
        /// carrying the current playlist's name leaves the current one in place.
        /// </summary>
        void SetCurrentPlaylist(IWMPPlaylist newPlaylist)
        {
            TraceLogFilter.Default.WriteLine(TraceLevel.Info, "Set Current Media. Current Media: " + _mediaPlayer.currentPlaylist.name + ". New Media: " + newPlaylist.name);
            
            if(_mediaPlayer.currentPlaylist.name != newPlaylist.name)
            {
                _mediaPlayer.currentPlaylist = newPlaylist;
            }
        }

        /// <summary>
        /// Adds a PlaylistTrack row for each .wma or .mp3 item, with Number taken from the item's
        /// position in the whole playlist, so skipped items leave gaps: items a.mp3, b.wmv, c.wma
        /// give numbers 1 and 3. The suffix test is case-sensitive, and a failure ends the loop
        /// silently, keeping rows added so far.
        /// </summary>
        private void FillPlaylistTrackInfoFromPlaylist(IWMPPlaylist fillFromPlaylist, EntertainmentApplicationData entertainmentDataFill)
        {
            try
            {
                for (int returnItemCount = 0; returnItemCount < fillFromPlaylist.count; returnItemCount++)
                {
                    DateTime dt = new DateTime();

                    EntertainmentApplicationData.PlaylistTrackRow newPlayListTrackInfoRow = entertainmentDataFill.PlaylistTrack.NewPlaylistTrackRow();
                    IWMPMedia currentMedia = fillFromPlaylist[returnItemCount];


                    if (((currentMedia.sourceURL.EndsWith(".wma")) || (currentMedia.sourceURL.EndsWith(".mp3"))))
                    {
                        newPlayListTrackInfoRow.URL = currentMedia.sourceURL;
                        newPlayListTrackInfoRow.Number = returnItemCount + 1; // Because arrays start at zero
                        newPlayListTrackInfoRow.PlayListName = fillFromPlaylist.name;
                        entertainmentDataFill.PlaylistTrack.AddPlaylistTrackRow(newPlayListTrackInfoRow);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Asks the control for the playlist of the drive at _cdDirectoryPath and treats the name
        /// 'No Disc in Drive' as an empty drive.
        /// </summary>
        public bool IsDiscInDrive()
        {
            IWMPPlaylist CDPlayList = _mediaPlayer.cdromCollection.getByDriveSpecifier(_cdDirectoryPath).Playlist;
            string CDDiscName = CDPlayList.name;

            if (String.Compare(CDDiscName, "No Disc in Drive") != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Asks the control whether a DVD decoder is available for playback.
        /// </summary>
        bool IsDVDDecoderAvailable()
        {
            return _mediaPlayer.dvd.get_isAvailable("dvdDecoder");
        }

        bool IsDVDinDrive(string driveSpecifier)
        {
            IWMPPlaylist DVDPlayList = _mediaPlayer.cdromCollection.getByDriveSpecifier(driveSpecifier).Playlist;
            return CheckForDVD(DVDPlayList);
        }

        /// <summary>
        /// Looks only at the item at index 1, the second entry in zero-based indexing, so a
        /// playlist of one item is never taken as a DVD; the disc counts as a DVD when that item's
        /// source URL starts with 'wmpdvd'. Errors are published and yield false.
        /// </summary>
        private bool CheckForDVD(IWMPPlaylist playList)
        {
            string CDDiscName = playList.name;

            try
            {
                if (playList.count > 1)
                {
                    IWMPMedia firstTrack = playList[1];
                    if (firstTrack.sourceURL.IndexOf("wmpdvd", 0) == 0)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }

            return false;
        }

        /// <summary>
        /// Makes the library's playlists match the dataset, first their names and then their
        /// contents. An exception in either step is published and ends the refresh, leaving later
        /// playlists as they were.
        /// </summary>
        public void RefreshMediaCollectionPlaylists(EntertainmentApplicationData entertainmentDataSet)
        {
            try
            {
                RefreshPlayLists(entertainmentDataSet.Playlist);

                RefreshPlayListTracks(entertainmentDataSet);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Deletes library playlists whose names are missing from playListsData, then creates an
        /// empty library playlist for each data row that has no library match, so a name listed
        /// twice in the data still yields only one new playlist.
        /// </summary>
        private void RefreshPlayLists(EntertainmentApplicationData.PlaylistDataTable playListsData)
        {
            for (int itemCount = _mediaPlayer.playlistCollection.getAll().count - 1; itemCount >= 0; itemCount--)
            {
                IWMPPlaylist plList = _mediaPlayer.playlistCollection.getAll().Item(itemCount);
                if (!PlayListExistsInData(playListsData, plList.name))
                {
                    // The list is walked from its end, so a removal moves none of the playlists
                    // still to be checked.
                    _mediaPlayer.playlistCollection.remove(plList);
                }
            }

            foreach (EntertainmentApplicationData.PlaylistRow playListRow in playListsData.Rows)
            {
                // getByName returns an array, so a count of zero means no library playlist carries
                // that name.
                if (_mediaPlayer.playlistCollection.getByName(playListRow.PlayListName).count == 0)
                {
                    _mediaPlayer.playlistCollection.newPlaylist(playListRow.PlayListName);
                }
            }
        }

        /// <summary>
        /// The name goes into a DataTable filter expression, so it is quoted through
        /// EscapeFilterValue: "Rock 'n' Roll" becomes PlayListName = 'Rock ''n'' Roll'.
        /// </summary>
        private bool PlayListExistsInData(EntertainmentApplicationData.PlaylistDataTable playListData, string playListName)
        {
            EntertainmentApplicationData.PlaylistRow[] checkPlayLists = (EntertainmentApplicationData.PlaylistRow[])playListData.Select("PlayListName = '" + EscapeFilterValue(playListName) + "'");
            if (checkPlayLists.Length >= 1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted filter literal; null is
        /// returned as it is and then concatenates as an empty string.
        /// </summary>
        string EscapeFilterValue(string filterValue)
        {
            if (filterValue == null)
            {
                return filterValue;
            }

            return filterValue.Replace("'", "''");
        }

        /// <summary>
        /// Rebuilds the tracks of every playlist named in the dataset; names with no library
        /// playlist are skipped by the inner overload.
        /// </summary>
        private void RefreshPlayListTracks(EntertainmentApplicationData entertainmentData)
        {
            //Make Sure all playlists have the correct tracks
            foreach (EntertainmentApplicationData.PlaylistRow playListRow in entertainmentData.Playlist.Rows)
            {
                RefreshPlayListTracks(entertainmentData.PlaylistTrack, playListRow.PlayListName);
            }

        }

        /// <summary>
        /// Clears the library playlist and reinserts its data rows in Number order, looking each
        /// URL up in the library by SourceURL. Only numbers 1 to n, where n is that playlist's row
        /// count, are placed: rows numbered 1 and 3 (n = 2) put track 1 at index 0 and leave track
        /// 3 out.
        /// </summary>
        private void RefreshPlayListTracks(EntertainmentApplicationData.PlaylistTrackDataTable playListTracksData, string playListName)
        {
            if (_mediaPlayer.playlistCollection.getByName(playListName).count > 0)
            {
                IWMPPlaylist playList = _mediaPlayer.playlistCollection.getByName(playListName).Item(0);
                playList.clear();
                IWMPMedia mediaTrack;

                EntertainmentApplicationData.PlaylistTrackRow[] currentPlayListTrackRow = (EntertainmentApplicationData.PlaylistTrackRow[])playListTracksData.Select("PlayListName = '" + EscapeFilterValue(playListName) + "'");
                if (playList != null)
                {
                    for (int itemCount = 0; itemCount < currentPlayListTrackRow.Length; itemCount++)
                    {
                        foreach (EntertainmentApplicationData.PlaylistTrackRow trackRow in currentPlayListTrackRow)
                        {
                            // The inner scan finds the row whose Number is the next position, so
                            // rows may be stored in any order; two rows with the same Number are
                            // both inserted at that index, the later one ending up first.
                            if (trackRow.Number == itemCount + 1)
                            {
                                mediaTrack = _mediaPlayer.mediaCollection.getByAttribute("SourceURL", trackRow.URL)[0];
                                playList.insertItem(itemCount, mediaTrack);
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Gives wmppsUndefined when there is no control or reading the state throws, so callers
        /// such as IsCommandAvailable always receive a value.
        /// </summary>
        public WMPPlayState ReturnMediaPlayerState()
        {
            WMPPlayState playerState = WMPPlayState.wmppsUndefined;
            if (_mediaPlayer != null)
            {
                try
                {
                    playerState = _mediaPlayer.playState;
                }
                catch
                {
                }
            }

            return playerState;
        }

        /// <summary>
        /// The requested level, not the control's current one; SetPlayerVolume updates it even
        /// while the player is muted.
        /// </summary>
        public int CurrentVolume
        {
            get { return _volumeLevelPersist; }
        }

        /// <summary>
        /// Reads the control's own setting, not _isMute, so it reflects mutes made outside Mute
        /// commands.
        /// </summary>
        public bool Mute
        {
            get 
            {
                if(_mediaPlayer != null)
                {
                    return _mediaPlayer.settings.mute;
                }

                return false;
            }
        }

        /// <summary>
        /// Replays cached commands in the order they were cached, each checked against the play
        /// state at that moment, then empties the cache, so a command still unavailable is dropped
        /// rather than kept. Replays pass commandAlreadyCached so an unavailable command is not
        /// added back to the cache during the loop. Any exception ends the replay silently before
        /// the Clear runs.
        /// </summary>
        public void IssueCachedCommands()
        {
            try
            {
                if (CommandCache != null)
                {
                    if (CommandCache.Count > 0)
                    {
                        foreach (EntertainmentCommand command in CommandCache)
                        {
                            if (command.IsCommandAvailable(ReturnMediaPlayerState()))
                            {
                                IssueCommand(command, true);
                                TraceLogFilter.Default.WriteLine(TraceLevel.Info, "Issued Cached Command");
                            }
                        }

                        CommandCache.Clear();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Creates the cache on first read, so the null check in IssueCachedCommands never sees
        /// null through this property.
        /// </summary>
        private Commands CommandCache
        {
            get
            {
                if (_commandCache == null)
                {
                    _commandCache = new Obdatra.Applications.Entertainment.Commands();
                }

                return (_commandCache);
            }
            set
            {
                _commandCache = value;
            }
        }

        /// <summary>
        /// Issues a command that is not a replay, so an unavailable one is cached.
        /// </summary>
        public void IssueCommand( EntertainmentCommand commandIssued )
        {
            IssueCommand(commandIssued, false);
        }

        /// <summary>
        /// Checks availability against the current play state, then dispatches on the exact runtime
        /// type; a subclass of one of these command types, or any other type, matches no branch and
        /// does nothing although it was available. Unavailable commands are cached unless
        /// commandAlreadyCached is true.
        /// </summary>
        public void IssueCommand( EntertainmentCommand commandIssued, bool commandAlreadyCached )
        {
            if (commandIssued.IsCommandAvailable(ReturnMediaPlayerState()))
            {
                Type current = commandIssued.GetType();

                if (current == typeof(Play))
                {
                    SetPlayerPlay((Play)commandIssued);
                }
                else if (current == typeof(Shuffle))
                {
                    SetPlayerShuffle((Shuffle)commandIssued);
                }
                else if (current == typeof(Mute))
                {
                    SetPlayerMute((Mute)commandIssued);
                }
                else if (current == typeof(Pause))
                {
                    SetPlayerPause((Pause)commandIssued);
                }
                else if (current == typeof(Select))
                {
                    SetPlayerSelectTrack((Select)commandIssued);
                }
                else if (current == typeof(Volume))
                {
                    SetPlayerVolume((Volume)commandIssued);
                }
                else if (current == typeof(Stop))
                {
                    SetPlayerStop((Stop)commandIssued);
                }
                else if (current == typeof(Repeat))
                {
                    SetPlayerRepeat((Repeat)commandIssued);
                }
                else if (current == typeof(Position))
                {
                    SetPlayerPosition((Position)commandIssued);
                }
                else if (current == typeof(DVDMenu))
                {
                    SetPlayerDVDMenu((DVDMenu)commandIssued);
                }
                else if (current == typeof(FastForwardReverse))
                {
                    SetFastForwardReverse((FastForwardReverse)commandIssued);
                }
            }
            else
            {
                if (!commandAlreadyCached)
                {
                    CommandCache.Add(commandIssued);
                }
            }
        }

        /// <summary>
        /// Loads the file or URL as the control's current media.
        /// </summary>
        public void PlayHardDiscVideo(string fileURL)
        {
            _mediaPlayer.currentMedia = _mediaPlayer.newMedia(fileURL);
        }

        /// <summary>
        /// Steps the playback rate through a cycle: fast forward goes 1, 2, 4, 8, 16, 32, 64 and
        /// back to 1, fast reverse goes 1, -2, -4, -8, -16, -32, -64 and back to 1. Any rate
        /// outside the chosen cycle, such as -4 when fast forward is asked, resets to 1, as does a
        /// command with neither flag set. It acts only when a DVD is in the selected drive and
        /// reports each new rate through OnDVDPlayBackRateChanged.
        /// </summary>
        void SetFastForwardReverse(FastForwardReverse commandFastForwardReverse)
        {
            try
            {
                if (IsDVDinDrive(_cdDirectoryPath))
                {
                    double currentRate = _mediaPlayer.settings.rate;
                    double newRate = 1;

                    if (commandFastForwardReverse.FastForward)
                    {
                        if (currentRate == 1)
                        {
                            newRate = 2;
                        }
                        else if (currentRate == 2)
                        {
                            newRate = 4;
                        }
                        else if (currentRate == 4)
                        {
                            newRate = 8;
                        }
                        else if (currentRate == 8)
                        {
                            newRate = 16;
                        }
                        else if (currentRate == 16)
                        {
                            newRate = 32;
                        }
                        else if (currentRate == 32)
                        {
                            newRate = 64;
                        }
                        else if (currentRate == 64)
                        {
                            newRate = 1;
                        }
                    }
                    else if (commandFastForwardReverse.FastReverse)
                    {
                        if (currentRate == 1)
                        {
                            newRate = -2;
                        }
                        else if (currentRate == -2)
                        {
                            newRate = -4;
                        }
                        else if (currentRate == -4)
                        {
                            newRate = -8;
                        }
                        else if (currentRate == -8)
                        {
                            newRate = -16;
                        }
                        else if (currentRate == -16)
                        {
                            newRate = -32;
                        }
                        else if (currentRate == -32)
                        {
                            newRate = -64;
                        }
                        else if (currentRate == -64)
                        {
                            newRate = 1;
                        }
                    }

                    _mediaPlayer.settings.rate = newRate;
                    OnDVDPlayBackRateChanged(newRate);
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        public RequestedPaneSetting PaneToControl
        {
            get { return _paneToControl; }
            set { _paneToControl = value; }
        }

        /// <summary>
        /// The Play command carries no data, so it defers to the parameterless overload.
        /// </summary>
        void SetPlayerPlay(Play play)
        {
            SetPlayerPlay();
        }

        /// <summary>
        /// Opens the DVD top menu only while playing, paused or stopped; in any other state the
        /// request is ignored, not cached, because IssueCommand has already accepted it.
        /// </summary>
        void SetPlayerDVDMenu(DVDMenu dvdMenu)
        {
            try
            {
                if (_mediaPlayer.playState == WMPPlayState.wmppsPlaying || _mediaPlayer.playState == WMPPlayState.wmppsPaused || _mediaPlayer.playState == WMPPlayState.wmppsStopped)
                {
                    _mediaPlayer.dvd.topMenu();
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Skips the call while already playing and also in the media-ended state.
        /// </summary>
        void SetPlayerPlay()
        {
            try
            {
                if(_mediaPlayer.playState != WMPPlayState.wmppsPlaying && _mediaPlayer.playState != WMPPlayState.wmppsMediaEnded)
                {
                    _mediaPlayer.Ctlcontrols.play();
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Pauses only from the playing state, so a pause while already paused does not resume
        /// playback.
        /// </summary>
        void SetPlayerPause(Pause pause)
        {
            if (_mediaPlayer.playState == WMPPlayState.wmppsPlaying)
            {
                _mediaPlayer.Ctlcontrols.pause();
            }
        }

        /// <summary>
        /// Disposes the control passed to the constructor; no member that touches the player may be
        /// used afterwards.
        /// </summary>
        public void Dispose()
        {
            _mediaPlayer.Dispose();
        }

        /// <summary>
        /// Converts the command's percentage into seconds and seeks there.
        /// </summary>
        void SetPlayerPosition(Position position)
        {
            _mediaPlayer.Ctlcontrols.currentPosition = CalculateCurrentMediaPositionBasedOnPercentage(position.NewPositionPercentage);
        }

        /// <summary>
        /// Scales the current item's duration: 240 s at 25 gives (240 / 100) * 25 = 60 s. Without a
        /// control or current item the result is 0; the percentage is not clamped, so 150 gives 360
        /// s for that item.
        /// </summary>
        private double CalculateCurrentMediaPositionBasedOnPercentage(int percentPlayed)
        {
            double newPosition = 0;

            if (_mediaPlayer != null)
            {
                if ((_mediaPlayer.Ctlcontrols.currentItem) != null)
                {
                    newPosition = (_mediaPlayer.Ctlcontrols.currentItem.duration / 100) * percentPlayed;
                }
            }

            return newPosition;
        }

        //The volume will always be between 0 and 100
        void SetPlayerVolume(Volume volume)
        {
            // While muted, a quieter request is only remembered and the player stays silent; a
            // request at or above the remembered level is applied and unmutes. With 30 remembered
            // and muted, 20 keeps mute and stores 20, while 40 sets volume 40 and unmutes.
            if (_mediaPlayer.settings.mute == false || volume.VolumeSetting >= _volumeLevelPersist)
            {
                _mediaPlayer.settings.volume = volume.VolumeSetting;
                _mediaPlayer.settings.mute = false;
            }

            _volumeLevelPersist = volume.VolumeSetting;
        }

        void SetPlayerStop(Stop stop)
        {
            try
            {
                try
                {
                    WMPPlayState currentState = _mediaPlayer.playState;
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(ex);
                }

                // Both branches stop; only when stopping from a scan state is the position left
                // alone instead of being reset to 0 percent.
                if (_mediaPlayer.playState == WMPPlayState.wmppsScanForward || _mediaPlayer.playState == WMPPlayState.wmppsScanReverse)
                {
                    _mediaPlayer.Ctlcontrols.stop();
                }
                else
                {
                    _mediaPlayer.Ctlcontrols.stop();
                    SetPlayerPosition(new Position(0));
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }

        }

        //Shuffle should either be On or off.
        void SetPlayerShuffle(Shuffle shuffle)
        {
            _mediaPlayer.settings.setMode("shuffle", shuffle.On);
        }

        /// <summary>
        /// Repeat maps to the control's loop mode.
        /// </summary>
        void SetPlayerRepeat(Repeat repeat)
        {
            _mediaPlayer.settings.setMode("loop", repeat.On);
        }

        //Mute should either be On or off.
        void SetPlayerMute(Mute mute)
        {
            // Stores the state in _isMute so item changes can mute again; on unmute the remembered
            // volume is restored, which also applies any level requested while muted.
            _mediaPlayer.settings.mute = mute.On;
            _isMute = mute.On;

            if (!mute.On)
            {
                _mediaPlayer.settings.volume = _volumeLevelPersist;
            }
        }

        /// <summary>
        /// Incremental selects call next or previous IncrementNumber times, so 0 or less means no
        /// step; otherwise NewPosition is a zero-based index and is ignored when outside the
        /// playlist. The mute state read before stepping is passed back through SetPlayerMute
        /// afterwards, which also syncs _isMute and, when not muted, restores the remembered
        /// volume.
        /// </summary>
        void SetPlayerSelectTrack(Select select)
        {
            try
            {
                if (select.IsIncrement)
                {
                    Mute mute = new Mute();
                    mute.On = _mediaPlayer.settings.mute;

                    if (select.FastForward)
                    {
                        for(int i = 1; i <= select.IncrementNumber; i++)
                        {
                            _mediaPlayer.Ctlcontrols.next();
                        }
                    }
                    else if(select.Rewind)
                    {
                        for (int i = 1; i <= select.IncrementNumber; i++)
                        {
                            _mediaPlayer.Ctlcontrols.previous();
                        }
                    }

                    SetPlayerMute(mute);
                }
                else
                {
                    // With 5 items, NewPosition 0 to 4 is accepted and 5 selects nothing.
                    if (select.NewPosition >= 0 && select.NewPosition < _mediaPlayer.currentPlaylist.count)
                    {
                        _mediaPlayer.Ctlcontrols.currentItem = _mediaPlayer.currentPlaylist[select.NewPosition];
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Fills a state row for display. Mute, repeat, shuffle and the remembered volume are read
        /// first; each media field then has its own try, so one missing attribute leaves only that
        /// column unset, and a missing track number becomes "0".
        /// </summary>
        public void ReturnPlayerState(EntertainmentApplicationData.PlayerStateRow stateRowFill)
        {
            try
            {
                stateRowFill.Mute = _mediaPlayer.settings.mute;
                stateRowFill.Repeat = _mediaPlayer.settings.getMode("loop");
                stateRowFill.Shuffle = _mediaPlayer.settings.getMode("shuffle");
                stateRowFill.VolumePercent = _volumeLevelPersist;

                if (_mediaPlayer != null)
                {
                    if(_mediaPlayer.currentMedia != null)
                    {
                        try
                        {
                            stateRowFill.MediaDuration = _mediaPlayer.currentMedia.duration;
                        }
                        catch
                        {
                        }

                        try
                        {
                            stateRowFill.MediaCurrentPosition = _mediaPlayer.Ctlcontrols.currentPosition;
                        }
                        catch
                        {
                        }

                        try
                        {
                            stateRowFill.CurrentArtistName = _mediaPlayer.currentMedia.getItemInfo("WM/AlbumArtist");
                        }
                        catch
                        {
                        }

                        try
                        {
                            stateRowFill.CurrentAlbumName = _mediaPlayer.currentMedia.getItemInfo("WM/AlbumTitle");
                        }
                        catch
                        {
                        }

                        try
                        {
                            stateRowFill.CurrentGenre = _mediaPlayer.currentMedia.getItemInfo("WM/Genre");
                        }
                        catch
                        {
                        }

                        try
                        {
                            stateRowFill.CurrentLabel = _mediaPlayer.currentMedia.getItemInfo("WM/Publisher");
                        }
                        catch
                        {
                        }

                        try
                        {
                            stateRowFill.CurrentReleaseDate = _mediaPlayer.currentMedia.getItemInfo("ReleaseDate");
                        }
                        catch
                        {
                        }

                        try
                        {
                            stateRowFill.CurrentTrackName = _mediaPlayer.currentMedia.name;
                        }
                        catch
                        {
                        }

                        try
                        {
                            stateRowFill.NowPlayingImageURL = ReturnMusicNowPlayingImageURLFromTrackURL(_mediaPlayer.currentMedia.sourceURL);
                        }
                        catch
                        {
                        }

                        try
                        {
                            stateRowFill.CurrentTrackNumber = _mediaPlayer.currentMedia.getItemInfo("WM/TrackNumber");
                        }
                        catch
                        {
                            stateRowFill.CurrentTrackNumber = "0";
                        }
                    }
                    else
                    {
                        // With no current media the row gets placeholder text and zeros, and
                        // _cdAlbumNameFound is reset so the next untitled CD starts a fresh
                        // allowance of refreshes.
                        stateRowFill.CurrentGenre = string.Empty;
                        stateRowFill.CurrentLabel = string.Empty;
                        stateRowFill.CurrentReleaseDate = string.Empty;
                        stateRowFill.CurrentTrackName = string.Empty;
                        stateRowFill.MediaDuration = 0.0;
                        stateRowFill.MediaCurrentPosition = 0.0;
                        stateRowFill.CurrentAlbumName = "No Media Selected";
                        stateRowFill.CurrentTrackName = "No Media Selected";
                        stateRowFill.CurrentArtistName = string.Empty;
                        stateRowFill.NowPlayingImageURL = string.Empty;
                        stateRowFill.NowPlayingImageURLSmall = string.Empty;
                        _cdAlbumNameFound = false;
                        stateRowFill.CurrentTrackNumber = "0";
                    }
                }

                // PlayState holds the PlayerMode value as an int.
                stateRowFill.PlayState = (int)ReturnCurrentPlayerMode();

                // Every call advances the untitled-track counter while detection is pending.
                CheckUnknownTracksAndFireEvent();
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Counts calls after untitled tracks were seen and, on the 16th call, raises
        /// MediaPlayerPlaylistChanged to trigger a reload. At most 3 refreshes are raised, since
        /// counts 0, 1 and 2 pass the test, until _unknownTracksRefreshedCount is reset; with no
        /// subscriber the flag is still cleared but no refresh is counted.
        /// </summary>
        private void CheckUnknownTracksAndFireEvent()
        {
            if (_unknownTracksDetected)
            {
                _countToUpdateTracks++;
                if (_countToUpdateTracks > 15 && _unknownTracksRefreshedCount <= 2)
                {
                    _unknownTracksDetected = false;
                    if (MediaPlayerPlaylistChanged != null)
                    {
                        _unknownTracksRefreshedCount++;
                        MediaPlayerPlaylistChanged(this, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Set when an untitled first track opens a refresh allowance; cleared when
        /// ReturnPlayerState finds no current media.
        /// </summary>
        bool _cdAlbumNameFound = false;
        /// <summary>
        /// True from detection of an untitled first track until a refresh event is attempted.
        /// </summary>
        bool _unknownTracksDetected = false;
        /// <summary>
        /// Refresh events raised in the current allowance; only values 0 to 2 permit another one.
        /// </summary>
        int _unknownTracksRefreshedCount = 0;
        /// <summary>
        /// ReturnPlayerState calls since the untitled track was last seen; each new detection
        /// restarts it at 0.
        /// </summary>
        int _countToUpdateTracks = 0;

        /// <summary>
        /// Collapses the control's play states into five modes: buffering, ready and media-ended
        /// read as Stop, and waiting and transitioning as Play. Any state not listed, and any
        /// failure to read it, gives Stop.
        /// </summary>
        public PlayerMode ReturnCurrentPlayerMode()
        {
            PlayerMode currentPlayerMode = PlayerMode.Stop;

            try
            {
                if (_mediaPlayer != null)
                {
                    switch (_mediaPlayer.playState)
                    {
                        case WMPPlayState.wmppsUndefined:
                        case WMPPlayState.wmppsStopped:
                        case WMPPlayState.wmppsBuffering:
                        case WMPPlayState.wmppsMediaEnded:
                        case WMPPlayState.wmppsReady:
                            currentPlayerMode = PlayerMode.Stop;
                            break;
                        case WMPPlayState.wmppsPaused:
                            currentPlayerMode = PlayerMode.Pause;
                            break;
                        case WMPPlayState.wmppsPlaying:
                        case WMPPlayState.wmppsWaiting:
                        case WMPPlayState.wmppsTransitioning:
                            currentPlayerMode = PlayerMode.Play;
                            break;
                        case WMPPlayState.wmppsScanForward:
                            currentPlayerMode = PlayerMode.FastForward;
                            break;
                        case WMPPlayState.wmppsScanReverse:
                            currentPlayerMode = PlayerMode.Rewind;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }

            return currentPlayerMode;
        }

        /// <summary>
        /// Clears every table in the dataset, not only Track, before filling it from the control's
        /// current playlist.
        /// </summary>
        public void ReturnEntertainmentDataForCurrentPlaylist(EntertainmentApplicationData entertainmentDataFill)
        {
            entertainmentDataFill.Clear();

            FillEntertainmentDataFromPlaylist(_mediaPlayer.currentPlaylist, entertainmentDataFill);
        }

        /// <summary>
        /// Same as the other overload but fills from the given playlist instead of the current one.
        /// </summary>
        public void ReturnEntertainmentDataForCurrentPlaylist(IWMPPlaylist playlist, EntertainmentApplicationData entertainmentDataFill)
        {
            entertainmentDataFill.Clear();

            FillEntertainmentDataFromPlaylist(playlist, entertainmentDataFill);
        }

        /// <summary>
        /// Fills music and then library videos into the caller's dataset without clearing it, so
        /// rows already present are reused by key. Turning EnforceConstraints on validates the
        /// result and throws ConstraintException if a constraint is broken; AcceptChanges then
        /// marks all rows unchanged.
        /// </summary>
        public void ReturnHardDiscMediaData(EntertainmentApplicationData entertainmentApplicationDataFill)
        {
            FillEntertainmentDataForHardDriveMusic(_mediaPlayer.mediaCollection, entertainmentApplicationDataFill);
            FillVideoInfoForMusicLibrary(_mediaPlayer.mediaCollection, entertainmentApplicationDataFill);

            entertainmentApplicationDataFill.EnforceConstraints = true;
            entertainmentApplicationDataFill.AcceptChanges();
        }

        public void ReturnHardDiscVideoFileList(EntertainmentApplicationData entertainmentApplicationDataFill)
        {
            // Constraints are suspended while videos are added so rows may arrive in any order,
            // then checked again when switched back on.
            entertainmentApplicationDataFill.EnforceConstraints = false;
            FillVideoInfoForMusicLibrary(_mediaPlayer.mediaCollection, entertainmentApplicationDataFill);
            entertainmentApplicationDataFill.EnforceConstraints = true;
            entertainmentApplicationDataFill.AcceptChanges();
        }

        /// <summary>
        /// Music only; unlike ReturnHardDiscVideoFileList it does not suspend constraints, so they
        /// apply as each row is added if they were already on.
        /// </summary>
        public void ReturnHardDiscMusicData(EntertainmentApplicationData entertainmentApplicationDataFill)
        {
            IWMPPlaylist allLibraryPlaylists = _mediaPlayer.mediaCollection.getAll();
            FillEntertainmentDataForHardDriveMusic(_mediaPlayer.mediaCollection, entertainmentApplicationDataFill);

            entertainmentApplicationDataFill.EnforceConstraints = true;
            entertainmentApplicationDataFill.AcceptChanges();
        }

        public void ReturnHDDMusicDataWithPlaylists(EntertainmentApplicationData entertainmentApplicationDataFill)
        {
            // Music first, so the playlist fill runs on a dataset that already holds the library
            // tracks.
            ReturnHardDiscMusicData(entertainmentApplicationDataFill);
            ReturnHardDiscMusicPlayList(entertainmentApplicationDataFill);
        }

        public void ReturnHardDiscMusicPlayList(EntertainmentApplicationData entertainmentApplicationDataFill)
        {
            // Constraints are off here because each playlist's track rows are added before its
            // Playlist row.
            entertainmentApplicationDataFill.EnforceConstraints = false;
            FillDataForPlayListMusic(_mediaPlayer.playlistCollection.getAll(), entertainmentApplicationDataFill);
            entertainmentApplicationDataFill.EnforceConstraints = true;
            entertainmentApplicationDataFill.AcceptChanges();
        }

        /// <summary>
        /// Adds one Track row per playlist item, numbered by position, creating or reusing the
        /// Genre, Artist and Album rows it refers to.
        /// </summary>
        void FillEntertainmentDataFromPlaylist(IWMPPlaylist fillFromPlaylist, EntertainmentApplicationData entertainmentDataFill)
        {
            if (entertainmentDataFill == null) entertainmentDataFill = new EntertainmentApplicationData();

            for (int returnItemCount = 0; returnItemCount < fillFromPlaylist.count; returnItemCount++)
            {
                DateTime dt = new DateTime();

                EntertainmentApplicationData.TrackRow row;
                IWMPMedia currentMedia = fillFromPlaylist[returnItemCount];

                row = entertainmentDataFill.Track.NewTrackRow();

                row.Name = currentMedia.name;
                row.Duration = currentMedia.duration;
                dt = dt.AddSeconds(currentMedia.duration);

                // The duration in seconds is added to DateTime's minimum value and shown as
                // minutes and seconds: 245.6 s gives "(04:05)". The format drops hours, so 3725 s
                // also gives "(02:05)".
                row.Length = "(" + dt.ToString("mm:ss") + ")";

                //Flag is Track 1, track one will only be the circumstance, where track information is not found.
                if (returnItemCount == 0 && row.Name == "Track 1")
                {
                    // Detection restarts the call counter that CheckUnknownTracksAndFireEvent uses
                    // before raising its refresh.
                    _unknownTracksDetected = true;
                    _countToUpdateTracks = 0;

                    //If first time track 1 is found then make sure we refresh tracks. Currently publish and browse can leave no album name in track.
                    if (_cdAlbumNameFound == false)
                    {
                        _unknownTracksRefreshedCount = 0;
                        _cdAlbumNameFound = true;
                    }
                }

                row.Number = returnItemCount + 1;
                string trackGenre = currentMedia.getItemInfo("WM/Genre");

                // AddGenre turns an empty genre into "Unknown", so Genre is never empty here.
                row.Genre = AddGenre(entertainmentDataFill.Genre, trackGenre);
                row.Artist = AddNewArtist(entertainmentDataFill.Artist, currentMedia).Name;
                row.AlbumID = AddNewAlbum(entertainmentDataFill, currentMedia).AlbumID;

                entertainmentDataFill.Track.AddTrackRow(row);
            }
        }

        /// <summary>
        /// Adds Video rows only for library videos under PortableDrivePath; any failure ends the
        /// loop silently, keeping rows already added.
        /// </summary>
        void FillVideoInfoForPortableDrive(IWMPMediaCollection mediaCollectionFill, EntertainmentApplicationData entertainmentDataToFill)
        {
            try
            {
                IWMPPlaylist videoplaylist = mediaCollectionFill.getByAttribute("MediaType", "video");

                if (videoplaylist.count >= 1)
                {
                    for (int itemCount = 0; itemCount < videoplaylist.count; itemCount++)
                    {
                        if (PortableDriveMedia(videoplaylist[itemCount]))
                        {
                            FillVideoInformation(videoplaylist[itemCount], entertainmentDataToFill);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Counterpart of the portable variant: videos not under PortableDrivePath, which with no
        /// portable path set means every library video.
        /// </summary>
        void FillVideoInfoForMusicLibrary(IWMPMediaCollection mediaCollectionFill, EntertainmentApplicationData entertainmentDataToFill)
        {
            try
            {
                IWMPPlaylist videoplaylist = mediaCollectionFill.getByAttribute("MediaType", "video");

                if (videoplaylist.count >= 1)
                {
                    for (int itemCount = 0; itemCount < videoplaylist.count; itemCount++)
                    {
                        if (!PortableDriveMedia(videoplaylist[itemCount]))
                        {
                            FillVideoInformation(videoplaylist[itemCount], entertainmentDataToFill);
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Builds a Video row linked to shared lookup rows: the artist comes from the
        /// WM/AlbumArtist attribute through AddNewArtist, and the album from the AlbumID attribute.
        /// The GenreArtistAlbum link uses the album row's genre, which is the genre of the item
        /// that first created that album, not necessarily this video's.
        /// </summary>
        void FillVideoInformation(IWMPMedia currentVideo, EntertainmentApplicationData entertainmentDataToFill)
        {
            string directors = currentVideo.getItemInfo("WM/Director");
            string genre = currentVideo.getItemInfo("WM/Genre");
            EntertainmentApplicationData.VideoRow videoFileRow = entertainmentDataToFill.Video.NewVideoRow();
            videoFileRow.FileName = currentVideo.sourceURL;
            videoFileRow.Title = currentVideo.getItemInfo("Title");
            videoFileRow.Genre = AddGenre(entertainmentDataToFill.Genre, genre);
            EntertainmentApplicationData.ArtistRow newArtist = AddNewArtist(entertainmentDataToFill.Artist, currentVideo);
            videoFileRow.Artist = newArtist.Name;

            EntertainmentApplicationData.AlbumRow newAlbumRow = AddNewAlbum(entertainmentDataToFill, currentVideo);
            videoFileRow.AlbumID = newAlbumRow.AlbumID;

            AddGenreArtistAlbum(entertainmentDataToFill.GenreArtistAlbum, newAlbumRow, newAlbumRow.Genre);

            entertainmentDataToFill.Video.AddVideoRow(videoFileRow);
        }

        /// <summary>
        /// Walks the audio album titles and adds a Track row for each file of that album on the
        /// portable drive. Track numbers count only the files kept, so an album whose first and
        /// third files are on the drive gives numbers 1 and 2.
        /// </summary>
        void FillEntertainmentDataForPortableMusic(IWMPMediaCollection mediaCollectionFill, EntertainmentApplicationData entertainmentDataToFill)
        {
            try
            {
                IWMPStringCollection albums = mediaCollectionFill.getAttributeStringCollection("WM/AlbumTitle", "audio");

                for (int returnItemCount = 0; returnItemCount < albums.count; returnItemCount++)
                {
                    //Get the album name
                    string albumreturned = albums.Item(returnItemCount);
                    //Get the list of files related to this album
                    IWMPPlaylist albumFiles = mediaCollectionFill.getByAlbum(albumreturned);

                    int trackNumber = 1;

                    if (albumFiles.count >= 1)
                    {
                        for (int fileCount = 0; fileCount < albumFiles.count; fileCount++)
                        {
                            if (PortableDriveMedia(albumFiles[fileCount]))
                            {
                                EntertainmentApplicationData.ArtistRow newArtistRow = AddNewArtist(entertainmentDataToFill.Artist, albumFiles[fileCount]);
                                // Album details come from the album's first file at index 0 for
                                // every track, while the artist comes from each track's own file.
                                EntertainmentApplicationData.AlbumRow newAlbumRow = AddNewAlbum(entertainmentDataToFill, albumFiles[0]);
                                string trackGenre = albumFiles[fileCount].getItemInfo("WM/Genre");
                                AddGenreArtistAlbum(entertainmentDataToFill.GenreArtistAlbum,newAlbumRow,  newAlbumRow.Genre);

                                DateTime dt = new DateTime();

                                EntertainmentApplicationData.TrackRow newTrack = entertainmentDataToFill.Track.NewTrackRow();
                                IWMPMedia temp = albumFiles[fileCount];
                                newTrack.Name = temp.name;
                                newTrack.Number = trackNumber;
                                trackNumber++;
                                // Length here is the raw duration in seconds as text, not the
                                // "(mm:ss)" form used for playlist tracks.
                                newTrack.Length = temp.duration.ToString();
                                newTrack.AlbumID = newAlbumRow.AlbumID;
                                newTrack.URL = temp.sourceURL;
                                // The track genre is the album's genre, not the file's own
                                // WM/Genre value.
                                newTrack.Genre = newAlbumRow.Genre;
                                newTrack.Artist = newArtistRow.Name;

                                entertainmentDataToFill.Track.AddTrackRow(newTrack);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Hard-disk counterpart: the same walk and numbering, keeping files not under
        /// PortableDrivePath; an exception is published and ends the whole fill.
        /// </summary>
        void FillEntertainmentDataForHardDriveMusic(IWMPMediaCollection mediaCollectionFill, EntertainmentApplicationData entertainmentDataToFill)
        {
            try
            {
                IWMPStringCollection albums = mediaCollectionFill.getAttributeStringCollection("WM/AlbumTitle", "audio");

                for (int returnItemCount = 0; returnItemCount < albums.count; returnItemCount++)
                {
                    //Get the album name
                    string albumreturned = albums.Item(returnItemCount);

                    //Get the list of files related to this album
                    IWMPPlaylist albumFiles = mediaCollectionFill.getByAlbum(albumreturned);

                    int trackNumber = 1;

                    if (albumFiles.count >= 1)
                    {
                        for (int fileCount = 0; fileCount < albumFiles.count; fileCount++)
                        {
                            if (!PortableDriveMedia(albumFiles[fileCount]))
                            {
                                EntertainmentApplicationData.ArtistRow newArtistRow = AddNewArtist(entertainmentDataToFill.Artist, albumFiles[fileCount]);
                                EntertainmentApplicationData.AlbumRow newAlbumRow = AddNewAlbum(entertainmentDataToFill,    albumFiles[0]);
                                string trackGenre = albumFiles[fileCount].getItemInfo("WM/Genre");
                                AddGenreArtistAlbum(entertainmentDataToFill.GenreArtistAlbum, newAlbumRow, newAlbumRow.Genre);

                                DateTime dt = new DateTime();

                                EntertainmentApplicationData.TrackRow newTrack = entertainmentDataToFill.Track.NewTrackRow();
                                IWMPMedia temp = albumFiles[fileCount];
                                newTrack.Name = temp.name;
                                newTrack.Number = trackNumber;
                                trackNumber++;
                                newTrack.Length = temp.duration.ToString();
                                newTrack.AlbumID = newAlbumRow.AlbumID;
                                newTrack.URL =temp.sourceURL;
                                newTrack.Genre = newAlbumRow.Genre;
                                newTrack.Artist = newArtistRow.Name;

                                entertainmentDataToFill.Track.AddTrackRow(newTrack);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// For each library playlist, adds its audio tracks and then a Playlist row with its name;
        /// a failure is published and leaves earlier playlists in place.
        /// </summary>
        void FillDataForPlayListMusic(IWMPPlaylistArray playListArrayFill, EntertainmentApplicationData entertainmentDataToFill)
        {
            try
            {
                for (int returnItemCount = 0; returnItemCount < playListArrayFill.count; returnItemCount++)
                {
                    EntertainmentApplicationData.PlaylistRow newPlayList = entertainmentDataToFill.Playlist.NewPlaylistRow();
                    newPlayList.PlayListName = playListArrayFill.Item(returnItemCount).name;
                    FillPlaylistTrackInfoFromPlaylist(playListArrayFill.Item(returnItemCount), entertainmentDataToFill);
                    entertainmentDataToFill.Playlist.AddPlaylistRow(newPlayList);
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Looks the artist up by primary key and adds a row only when missing, so each name
        /// appears once; an empty WM/AlbumArtist becomes "Unknown". DataRowCollection.Find needs a
        /// primary key on the Artist table and throws without one.
        /// </summary>
        EntertainmentApplicationData.ArtistRow AddNewArtist(EntertainmentApplicationData.ArtistDataTable artistDataToFill, IWMPMedia currentMedia)
        {
            string tempArtist = "";
            tempArtist = currentMedia.getItemInfo("WM/AlbumArtist");
            if (tempArtist == "")
            {
                tempArtist = "Unknown";
            }

            EntertainmentApplicationData.ArtistRow artistRow = (EntertainmentApplicationData.ArtistRow)artistDataToFill.Rows.Find(tempArtist);

            if (artistRow == null)
            {
                artistRow = artistDataToFill.NewArtistRow();
                artistRow.Name = tempArtist;
                artistDataToFill.AddArtistRow(artistRow);
                return artistRow;
            }
            else
            {
                return artistRow;
            }
        }

        /// <summary>
        /// Returns the Album row keyed by the item's AlbumID attribute, creating it from this
        /// item's metadata when absent. Items without an AlbumID share the single "Unknown" album,
        /// whose name, art, label and genre come from whichever item created it first. The artist
        /// row is ensured on every call, even when the album already exists.
        /// </summary>
        EntertainmentApplicationData.AlbumRow AddNewAlbum(EntertainmentApplicationData entertainmentDataTable, IWMPMedia currentMedia)
        {
            EntertainmentApplicationData.AlbumRow newAlbumRow;
            string tempAlbumId = currentMedia.getItemInfo("AlbumID");
            if (tempAlbumId == "")
            {
                tempAlbumId = "Unknown";
            }
            string tempAlbumName = currentMedia.getItemInfo("WM/AlbumTitle");
            if (tempAlbumName == "")
            {
                tempAlbumName = "Unknown";
            }
            string tempImageURL = ReturnMusicTrackImageURLFromTrackURL(currentMedia.getItemInfo("SourceURL"));
            string tempGenre = currentMedia.getItemInfo("WM/Genre");
            string tempLabel = currentMedia.getItemInfo("WM/Publisher");
            if (tempLabel == "")
            {
                tempLabel = "Unknown";
            }
            string tempReleaseDate = currentMedia.getItemInfo("ReleaseDate");
            if (tempReleaseDate == "")
            {
                tempReleaseDate = "Unknown";
            }

            EntertainmentApplicationData.ArtistRow artistRow = AddNewArtist(entertainmentDataTable.Artist, currentMedia);
            newAlbumRow = (EntertainmentApplicationData.AlbumRow)entertainmentDataTable.Album.Rows.Find(tempAlbumId);

            if (newAlbumRow == null)
            {
                //Create a new Album Row
                newAlbumRow = entertainmentDataTable.Album.NewAlbumRow();
                newAlbumRow.Artist = artistRow.Name;
                newAlbumRow.Name = tempAlbumName;
                newAlbumRow.AlbumID = tempAlbumId;
                newAlbumRow.ImageURL = tempImageURL;
                newAlbumRow.Label = tempLabel;
                newAlbumRow.ReleaseDate = tempReleaseDate;
                newAlbumRow.Genre = AddGenre(entertainmentDataTable.Genre, tempGenre);
                entertainmentDataTable.Album.AddAlbumRow(newAlbumRow);

                return newAlbumRow;
            }
            else
            {
                return newAlbumRow;
            }
        }

        /// <summary>
        /// Adds one GenreArtistAlbum row per album name and genre pair, taking Artist and AlbumID
        /// from the album row; when a matching row exists nothing is added.
        /// </summary>
        void AddGenreArtistAlbum(EntertainmentApplicationData.GenreArtistAlbumDataTable genreArtistTableToFill, EntertainmentApplicationData.AlbumRow albumData, string Genre)
        {
            string albumDataName = albumData["Name"].ToString();
            string selectQuery = BuildAlbumSelectQuery(albumDataName);
            selectQuery += " and Genre = '" + EscapeFilterValue(Genre) + "'";

            EntertainmentApplicationData.GenreArtistAlbumRow[] genreAlbumRow = (EntertainmentApplicationData.GenreArtistAlbumRow[])genreArtistTableToFill.Select(selectQuery);
            if (genreAlbumRow.Length == 0)
            {
                //Create a new Album Row
                EntertainmentApplicationData.GenreArtistAlbumRow newGenreArtistAlbumRow = genreArtistTableToFill.NewGenreArtistAlbumRow();
                newGenreArtistAlbumRow.Artist = (string)albumData["Artist"];
                newGenreArtistAlbumRow.Genre = Genre;
                newGenreArtistAlbumRow.AlbumID = (string)albumData["AlbumID"];
                newGenreArtistAlbumRow.Album = albumDataName;
                genreArtistTableToFill.AddGenreArtistAlbumRow(newGenreArtistAlbumRow);
            }
        }

        /// <summary>
        /// Without an apostrophe the filter is an equality test. With apostrophes the name is split
        /// on them and matched by patterns: "Don't Stop" gives Album LIKE 'Don*' AND Album LIKE '*t
        /// Stop*'. These patterns also accept other names of that shape, such as "Donut Stop".
        /// </summary>
        string BuildAlbumSelectQuery(string albumDataName)
        {
            // MUST handle apostrophes otherwise LIKE Queries shit themselves
            string selectQuery = "Album ";

            char[] seperator = new char[1];
            seperator[0] = '\'';

            string[] splitNames = albumDataName.Split(seperator);

            if (splitNames.Length == 1)
            {
                selectQuery += "= '" + splitNames[0] + "'";
            }
            else
            {
                // first part
                selectQuery += "LIKE '" + splitNames[0] + "*'";

                for (int i = 1; i < splitNames.Length; i++)
                {
                    selectQuery += " AND Album LIKE '*" + splitNames[i] + "*'";
                }
            }

            return selectQuery;
        }

        /// <summary>
        /// Ensures a Genre row exists for the value, with an empty string becoming "Unknown", and
        /// returns the stored name, which callers put in their own Genre columns.
        /// </summary>
        string AddGenre(EntertainmentApplicationData.GenreDataTable genreData, string newGenre)
        {
            if (newGenre == "")
            {
                newGenre = "Unknown";
            }

            EntertainmentApplicationData.GenreRow genreRow = genreData.FindByGenre(newGenre);
            if (genreRow == null)
            {
                genreRow = genreData.NewGenreRow();
                genreRow.Genre = newGenre;
                genreData.AddGenreRow(genreRow);
            }

            return genreRow.Genre;
        }

        /// <summary>
        /// Drops library audio items, reached through their album titles, and library videos whose
        /// paths lie under PortableDrivePath, passing false as remove's second argument; with no
        /// portable path set nothing matches.
        /// </summary>
        public void RemovePortableDriveMediaFromMediaCollection()
        {
            IWMPStringCollection albums = _mediaPlayer.mediaCollection.getAttributeStringCollection("WM/AlbumTitle", "audio");

            // Albums and their items are walked from the end, so an album or item that a removal
            // shifts has been checked already.
            for (int returnItemCount = albums.count - 1; returnItemCount >= 0; returnItemCount--)
            {
                //Get the album name
                string albumreturned = albums.Item(returnItemCount);
                //Get the list of files related to this album
                IWMPPlaylist albumFiles = _mediaPlayer.mediaCollection.getByAlbum(albumreturned);

                if (albumFiles.count >= 1)
                {
                    for (int fileCount = albumFiles.count - 1; fileCount >= 0; fileCount--)
                    {
                        if (PortableDriveMedia(albumFiles[fileCount]))
                        {
                            _mediaPlayer.mediaCollection.remove(albumFiles[fileCount], false);
                        }
                    }
                }
            }

            IWMPPlaylist videoplaylist = _mediaPlayer.mediaCollection.getByAttribute("MediaType", "video");

            if (videoplaylist.count >= 1)
            {
                for (int itemCount = videoplaylist.count - 1; itemCount >= 0; itemCount--)
                {
                    if (PortableDriveMedia(videoplaylist[itemCount]))
                    {
                        _mediaPlayer.mediaCollection.remove(videoplaylist[itemCount], false);
                    }
                }
            }
        }

        /// <summary>
        /// True when every segment (separated by a backslash or this machine's separator) of
        /// PortableDrivePath equals the segment at
        /// the same index of the media's full path. For example, "E:\Music" matches
        /// "E:\Music\a.mp3". Returns false when no portable path is set. A media path with fewer
        /// segments than the portable path throws inside the try, which also yields false. The
        /// comparison is case-sensitive.
        /// </summary>
        bool PortableDriveMedia(IWMPMedia currentMedia)
        {
            bool isPortable;
            try
            {
                if (PortableDrivePath == null) return false;
                isPortable = true;

                string[] hddDirs = (Path.GetFullPath(currentMedia.sourceURL)).Split(Convert.ToChar(@"\"), Path.DirectorySeparatorChar);
                string[] portDirs = PortableDrivePath.Split(Convert.ToChar(@"\"), Path.DirectorySeparatorChar);

                // The loop keeps going after a mismatch but the result stays false; a trailing
                // separator in PortableDrivePath adds an empty last segment, so "E:\Music\" does
                // not match "E:\Music\a.mp3".
                for (int count = 0; count < portDirs.Length; count++)
                {
                    if (portDirs[count] != hddDirs[count])
                    {
                        isPortable = false;
                    }
                }
            }
            catch
            {
                isPortable = false;
            }

            return isPortable;
        }

        /// <summary>
        /// The matching items are removed from the last, so a removal that shrinks the result list
        /// moves none still to be removed. A URL that fails is skipped so the rest are still removed.
        /// </summary>
        void RemoveMediaCollectionFromURLs(IWMPMediaCollection mediaCollectionFill, String[] fileUrls)
        {
            foreach (string fileUrl in fileUrls)
            {
                try
                {
                    // Matches are looked up in the player's library while removal goes through
                    // mediaCollectionFill; DeleteMediaFromMusicLibrary passes that same library.
                    IWMPPlaylist albumFiles = _mediaPlayer.mediaCollection.getByAttribute("SourceURL", fileUrl);

                    for (int itemCount = albumFiles.count - 1; itemCount >= 0; itemCount--)
                    {
                        IWMPMedia currentVideo = albumFiles[itemCount];
                        mediaCollectionFill.remove(currentVideo, true);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Adds the file to the library and writes the artist to the "Artist" attribute, while the
        /// read paths here take artists from WM/AlbumArtist.
        /// </summary>
        public void AddItemToMediaLibrary(string filePath, string artist)
        {
            IWMPMedia newMedia = _mediaPlayer.mediaCollection.add(filePath);
            newMedia.setItemInfo("Artist", artist);
        }

        public void InternetUpdate(DataRow mediaDataToUpdate)
        {
        }

        /// <summary>
        /// Rows with a URL update album, genre and album artist on library items with that
        /// SourceURL; rows without one but with a FileName update video director and title. Rows
        /// with neither are skipped, and an exception is published and stops the remaining rows.
        /// </summary>
        public void ModifyMedia(DataTable modifiedMediaTable)
        {
            try
            {
                foreach (DataRow mediaToUpdate in modifiedMediaTable.Rows)
                {
                    if (mediaToUpdate["URL"].ToString() != "")
                    {
                        IWMPPlaylist mediaPlaylist = _mediaPlayer.mediaCollection.getByAttribute("SourceURL", mediaToUpdate["URL"].ToString());
                        for (int itemCount = 0; itemCount < mediaPlaylist.count; itemCount++)
                        {
                            IWMPMedia currentAudioTrack = mediaPlaylist[0];
                            currentAudioTrack.setItemInfo("WM/AlbumTitle", mediaToUpdate["Album"].ToString());
                            currentAudioTrack.setItemInfo("WM/Genre", mediaToUpdate["Genre"].ToString());
                            currentAudioTrack.setItemInfo("WM/AlbumArtist", mediaToUpdate["Artist"].ToString());
                        }
                    }
                    else if (mediaToUpdate["FileName"].ToString() != "")
                    {
                        IWMPPlaylist mediaPlaylist = _mediaPlayer.mediaCollection.getByAttribute("SourceURL", mediaToUpdate["FileName"].ToString());
                        for (int itemCount = 0; itemCount < mediaPlaylist.count; itemCount++)
                        {
                            IWMPMedia currentVideoTrack = mediaPlaylist[0];
                            currentVideoTrack.setItemInfo("WM/Director", mediaToUpdate["Artist"].ToString());
                            currentVideoTrack.setItemInfo("Title", mediaToUpdate["Title"].ToString());
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);
            }
        }

        /// <summary>
        /// Resolves the friendly name to a stream address through the application settings and
        /// loads it as the current media.
        /// </summary>
        public void PlayCamera(string CameraFriendlyName)
        {
            
            string CameraIPAddress = _appSettings.ReturnURLForCameraFriendlyName(CameraFriendlyName);

            _mediaPlayer.currentMedia = _mediaPlayer.newMedia(CameraIPAddress);
        }

        //if mute was set on, overrides wmp settings and then mutes again
        private void HandlesMediaPlayerCurrentItemChange(object sender, _WMPOCXEvents_CurrentItemChangeEvent e)
        {
            if (_isMute)
            {
                _mediaPlayer.settings.mute = true;
            }
        }      
        
        private void _mediaPlayer_MediaError(object sender, _WMPOCXEvents_MediaErrorEvent e)
        {
        }

        public bool MediaError
        {
            get
            {
                return _mediaError;
            }            
        }
    }
}
