/*
 * Drives the CD player pane through the test host, with a temporary folder mapped as drive D:
 * whose WAV files are the disc's tracks. The tests click menu buttons, answer messages and pump
 * the message loop. They check playback, disc and drive changes, ripping to MP3 files in the music
 * library, changes to global settings, and the media player controller's library and playlist
 * calls. Most tests put the disc in the folder before Open so the pane finds it at start; the
 * insert test adds it afterwards. The rip tests assert straight after the Record click, so they
 * rely on the rip having finished within that click.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AxWMPLib;
using Torrimex.Obdatra.Applications.Entertainment.Common;
using Torrimex.Obdatra.Applications.Entertainment.EntertainmentControls;
using Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors;
using Torrimex.Obdatra.Common.UI;
using Torrimex.Obdatra.Data.GlobalData;
using Torrimex.Obdatra.Data.LocalData;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.EventMediatorPublishableEvents;
using Torrimex.Obdatra.SetupProperties;
using Torrimex.Obdatra.StandIns;
using WMPLib;
using Xunit;

namespace Torrimex.Obdatra.Applications.Entertainment.Tests
{
    /// <summary>
    /// The CD player pane as the host shows it, with a temporary folder standing for the disc in drive D:.
    /// </summary>
    public class CDMusicTests : PaneTests<CDMusicPaneForm>
    {
        /// <summary>
        /// The temporary folder that drive D: is mapped to; its files are the disc, and removing
        /// the folder itself takes the drive away.
        /// </summary>
        private readonly string _drive;

        public CDMusicTests() : base("cd", 0)
        {
            _drive = _folders.Folder("D");
            // Maps the drive letter to the folder, so a path beginning "D:" is resolved through
            // StandInSettings.MapPath to a file in it, as WMPMedia.FromURL does.
            StandInSettings.Set("OpticalDrives", "D:=" + _drive);
        }

        #region Helpers

        /// <summary>
        /// Puts a disc of silent tracks (8 kHz WAV files) in the drive.
        /// </summary>
        private void Disc(int tracks, int seconds)
        {
            for (int i = 1; i <= tracks; i++)
            {
                // The "00" format gives Track01 to Track10, so the names sort in track order; the
                // pane's grid shows them as "Track 1" and so on.
                TempFolders.Wav(_drive, "Track" + i.ToString("00") + ".wav", seconds);
            }
        }

        /// <summary>
        /// Clicks a button of the pane's menu, on whichever panel.
        /// </summary>
        private void Click(string panel, string button)
        {
            _pane.ApplicationMenu.GetButton(panel, button).PerformClick();
            // Runs the messages the click posted, so the handlers have acted before the caller
            // asserts.
            Application.DoEvents();
        }

        /// <summary>
        /// Answers the message shown over the pane.
        /// </summary>
        private void Answer(string answer)
        {
            MessageButton(answer).PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// Whether a label showing on the pane holds the text.
        /// </summary>
        private bool Showing(string text)
        {
            // A substring match over visible labels only, so a message label that is hidden does
            // not count.
            return All(_pane).Any(c => c is Label && c.Visible && c.Text.Contains(text));
        }

        /// <summary>
        /// Goes to the rip screen and fills in the album details.
        /// </summary>
        private void RipScreen(string album, string artist, string genre)
        {
            // GetButton looks the button up by panel name, so this also works while the rip panel
            // is showing, and each call reopens the rip screen before the fields are filled.
            Click("MainPanel", "btnRecordCD");
            _pane.CDRecordControl.Album = album;
            _pane.CDRecordControl.Artist = artist;
            _pane.CDRecordControl.Genre = genre;
        }

        private static string Ripped(string artist, string album, string track, string library = null)
        {
            // With no library given, the folder is read from the data cache when called; e.g.
            // ("Band", "Loud", "Track 1", library) gives library/Band/Loud/Track 1.mp3.
            return Path.Combine(library ?? DataCache.Instance.MusicLibraryFolder, artist, album, track + ".mp3");
        }

        #endregion

        [Fact]
        public void Play_ListsTheDiscAndPlaysStepsJumpsSeeksShufflesRepeatsAndScrolls()
        {
            // Ten tracks of 10 seconds each: enough rows to overflow the list, and long enough
            // that seeking to the middle can be measured.
            Disc(10, 10);
            Open();
            AxWindowsMediaPlayer player = Field<AxWindowsMediaPlayer>(_pane, "WinMediaPlayerMain");
            TrackProgressionMarker marker = Field<TrackProgressionMarker>(_pane, "trackProgressionMarker1");
            // The list shows (the player surface is hidden, not over it); a disc there at the start isn't played.
            Assert.True(_pane._CDGrid.Visible && !player.Visible);
            // A 10-second track is shown as "(00:10)", in the "mm:ss" form used below an hour.
            Assert.Equal(new[] { "1", "Track 1", "(00:10)" }, _pane._CDGrid.Rows[0].Cells.Select(c => c.Text));
            Assert.Equal(10, _pane._CDGrid.RowCount);
            Assert.NotEqual(WMPPlayState.wmppsPlaying, player.playState);

            Click("MainPanel", "btnPlay");
            // Waiting for the marker to move shows that playback is advancing, not just that the
            // state has changed.
            Pump(() => marker.Value > 0, 5);
            Assert.Equal(WMPPlayState.wmppsPlaying, player.playState);
            Assert.Equal("Pause", Button("MainPanel/btnPlay").Text);
            Assert.Equal(0, _pane._CDGrid.CurrentSelectedRowIndex);
            Click("MainPanel", "btnNext");
            Assert.Equal("Track 2", player.currentMedia.name);
            Assert.Equal(1, _pane._CDGrid.CurrentSelectedRowIndex);
            Click("MainPanel", "btnPrevious");
            Assert.Equal("Track 1", player.currentMedia.name);
            // Rows are zero-based, so selecting row 3 jumps to the fourth track.
            _pane._CDGrid.SetRowSelected(3, true, true);
            Application.DoEvents();
            Assert.Equal("Track 4", player.currentMedia.name);

            // Dragging the marker to the middle seeks there.
            DragTo(marker, marker.Width / 2, marker.Height - 2);
            // The middle of a 10-second track is 5 seconds; the range allows half a second either
            // way for the pixel the drag lands on.
            Assert.InRange(player.Ctlcontrols.currentPosition, 4.5, 5.5);

            // Play pressed again while playing pauses, as the "Pause" text above showed.
            Click("MainPanel", "btnPlay");
            Assert.Equal(WMPPlayState.wmppsPaused, player.playState);
            Click("MainPanel", "btnStop");
            Assert.Equal(WMPPlayState.wmppsStopped, player.playState);

            Click("MainPanel", "btnShuffle");
            Click("MainPanel", "btnRepeat");
            Assert.True(player.settings.getMode("shuffle") && player.settings.getMode("loop"));

            // Ten rows overflow the list: the menu scroller and the on-pane buttons scroll it.
            Click("MainPanel", "btnScroll");
            Assert.Equal("NavScrollBar", _pane.ApplicationMenu.CurrentPanelName);
            Scroller.Value = 3;
            Assert.Equal(2, _pane._CDGrid.CurrentTopRowIndex);
            // No real mouse is involved, so the handler is called directly with a left click at
            // (5, 1), near the top-left corner of the scroll buttons.
            Call(Field<NavScrollButtons>(_pane, "_scrollButtons"), "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 5, 1, 0));
            Assert.Equal(0, _pane._CDGrid.CurrentTopRowIndex);
            Close();

            // Shuffle and repeat are saved and restored at the next start.
            Open();
            // The closed pane's player is gone, so the reopened pane's player is fetched again.
            player = Field<AxWindowsMediaPlayer>(_pane, "WinMediaPlayerMain");
            Assert.Equal("On", Button("MainPanel/btnShuffle").AdditionalButtonText);
            Assert.Equal("On", Button("MainPanel/btnRepeat").AdditionalButtonText);
            Assert.True(player.settings.getMode("shuffle") && player.settings.getMode("loop"));
        }

        [Fact]
        public void DiscAndDrive_InsertAndRemovalUpdateTheListAndButtons_NoDriveMakesThePaneUnavailable()
        {
            // No disc is in the drive yet, so the pane asks for one and Play stays disabled.
            Open();
            MultiButton play = Button("MainPanel/btnPlay");
            Assert.True(Showing("Please insert a CD or DVD"));
            Assert.False(play.Enabled);

            // A disc goes in (a new one plays), is swapped for a shorter one, and is taken out.
            Disc(4, 10);
            Pump(() => _pane._CDGrid.RowCount == 4, 5);
            Assert.True(_pane._CDGrid.Visible && play.Enabled);
            // Deleting the contents and recreating the folder empties the drive without removing
            // it, which the pane sees as the disc being taken out.
            Directory.Delete(_drive, true);
            Directory.CreateDirectory(_drive);
            Pump(() => !_pane._CDGrid.Visible, 5);
            Disc(2, 10);
            Pump(() => _pane._CDGrid.Visible, 5);
            Assert.Equal(2, _pane._CDGrid.RowCount);
            // A disc inserted while the pane is open starts playing, and the player's playlist
            // holds exactly that disc's tracks.
            Pump(() => _pane.PlayerState == PlayerMode.Play, 5);
            Assert.Equal(2, Field<AxWindowsMediaPlayer>(_pane, "WinMediaPlayerMain").currentPlaylist.count);
            Directory.Delete(_drive, true);
            Directory.CreateDirectory(_drive);
            Pump(() => Showing("Please insert a CD or DVD"), 5);
            Assert.False(play.Enabled);

            // The drive goes (the player with it) and comes back (a new player in the pane).
            Directory.Delete(_drive);
            // The folder was left empty above, so the non-recursive delete succeeds; without the
            // folder the drive is gone and the pane becomes unavailable.
            Pump(() => !_pane.Available, 5);
            Assert.True(Showing("[No CD drive available]"));
            Assert.Null(Field<AxWindowsMediaPlayer>(_pane, "WinMediaPlayerMain"));
            Directory.CreateDirectory(_drive);
            Pump(() => _pane.Available, 5);
            // When the drive comes back, the pane creates a new player and places it in pnlPane.
            Assert.Contains(Field<AxWindowsMediaPlayer>(_pane, "WinMediaPlayerMain"), Field<Panel>(_pane, "pnlPane").Controls.Cast<Control>());
            Close();

            // No drive: the panes shut before are told nothing; a new one is unavailable.
            StandInSettings.Set("OpticalDrives", string.Empty);
            // A condition that never holds makes the pump simply let time pass, so the empty
            // OpticalDrives setting is noticed before the new window is made.
            Pump(() => false, 1.5);
            _window = Host.Program.CreateWindow("cd");
            Assert.Empty(_window.Controls.OfType<CDMusicPaneForm>());
            Assert.Contains("CD Player Unavailable", _window.Controls.OfType<Label>().Single().Text);
        }

        [Fact]
        public void Rip_StopsPlaybackRipsTheSelectedTracksIntoTheLibraryTagsThemAndEjects()
        {
            // Three 2-second tracks keep the rip short.
            Disc(3, 2);
            Open();
            AxWindowsMediaPlayer player = Field<AxWindowsMediaPlayer>(_pane, "WinMediaPlayerMain");
            Click("MainPanel", "btnPlay");
            Assert.Equal(WMPPlayState.wmppsPlaying, player.playState);
            RipScreen("First Album", "The Testers", "Rock");
            Assert.NotEqual(WMPPlayState.wmppsPlaying, player.playState);
            Assert.Equal("RecordCDPanel", _pane.ApplicationMenu.CurrentPanelName);
            // Every track starts out selected for ripping, and the publisher defaults to
            // "Unknown".
            Assert.Equal(3, _pane.CDRecordControl._recordGrid.SelectedRowCodes().Length);
            Assert.Equal("Unknown", _pane.CDRecordControl.Publisher);
            _pane.CDRecordControl.ReleaseYear = "2024";
            // Deselecting row 1 leaves out Track 2, so only two tracks should be ripped.
            _pane.CDRecordControl._recordGrid.SetRowSelected(1, false, true);
            int tracksFinished = 0;
            int mostProgress = 0;
            _pane.CDRecordTrackFinished += (sender, e) => tracksFinished++;
            // The marker is repainted as progress changes, so the largest value seen while it is
            // invalidated is the furthest progress shown; 100 means a track reached its end.
            _pane.CDRecordControl.trackProgressionMarker1.Invalidated += (sender, e) => mostProgress = Math.Max(mostProgress, _pane.CDRecordControl.trackProgressionMarker1.Value);

            // The rip runs to the end within this click: playback has stopped, the selected tracks
            // are written, and the disc is ejected before the assertions below.
            Click("RecordCDPanel", "btnRecord");

            Assert.Equal(2, tracksFinished);
            Assert.Equal(100, mostProgress);
            Assert.False(File.Exists(Ripped("The Testers", "First Album", "Track 2")));
            using (TagLib.File mp3 = TagLib.File.Create(Ripped("The Testers", "First Album", "Track 3")))
            {
                // TagLib's Year is unsigned, hence 2024u; the values are boxed, so an int 2024
                // would not compare equal.
                Assert.Equal(new object[] { "Track 3", "First Album", "The Testers", "Rock", 2024u },
                    new object[] { mp3.Tag.Title, mp3.Tag.Album, mp3.Tag.FirstAlbumArtist, mp3.Tag.FirstGenre, mp3.Tag.Year });
                Assert.Equal(TagLib.MediaTypes.Audio, mp3.Properties.MediaTypes);
            }
            MusicLibrary library = TempFolders.Library(true);
            int albumId = TempFolders.Id(library.Album, "Name = 'First Album'");
            // Keeps the names of the Track rows whose AlbumID is the new album's id, in table
            // order.
            Assert.Equal(new[] { "Track 1", "Track 3" }, TempFolders.Column(library.Track, "Name").Where((name, i) => (int)library.Track.Rows[i]["AlbumID"] == albumId));
            // The library lookup matches WM/AlbumTitle, so both ripped files are found under the
            // album name.
            Assert.Equal(2, player.mediaCollection.getByAlbum("First Album").count);
            // Ejecting empties the folder that stands for the drive.
            Assert.Empty(Directory.GetFileSystemEntries(_drive));
            Assert.True(Button("RecordCDPanel/btnReturn").Enabled);
        }

        [Fact]
        public void Rip_RefusesMissingDetails_AsksBeforeRecordingAnAlbumAgain_AndStops()
        {
            Disc(3, 2);
            // Records this album in the library beforehand, so a rip of the same album and artist
            // later counts as a repeat.
            DataCache.Instance.AccessDataCache(new AddCDAlbumToLibrary("Second Album", "The Testers", "Rock", "", "", @"\x.mp3", "",
                "", "", "x", "The Testers", "Rock", @"\x.mp3", "(00:02)", "", "", 1, 2, false));
            Open();
            string[][] refused =
            {
                new[] { "Unknown Album", "The Testers", "Rock", "You must enter an album name" },
                new[] { "Second Album", "", "Rock", "You must enter an artist name" },
                new[] { "Second Album", "The Testers", "Unknown", "You must enter genre" },
            };
            RipScreen("", "", "");
            foreach (string[] details in refused)
            {
                RipScreen(details[0], details[1], details[2]);
                Click("RecordCDPanel", "btnRecord");
                // The expected message is passed as the assertion text, so a failure names the
                // case that did not refuse.
                Assert.True(Showing(details[3]), details[3]);
                Answer("Return");
            }

            // The case differs from the recorded album, yet the repeat is still detected.
            RipScreen("second album", "THE TESTERS", "Rock");
            Click("RecordCDPanel", "btnRecord");
            Assert.True(Showing("Record anyway?"));
            // Answering No cancels the rip without leaving the screen, so Record asks the same
            // question again.
            Answer("No");
            Click("RecordCDPanel", "btnRecord");
            Assert.True(Showing("Record anyway?"));
            // Yes: the rip starts; Stop pressed while the first track is added ends it there.
            _pane.CDRecordTrackFinished += (sender, e) => Click("RecordCDPanel", "btnRecord");
            Answer("Yes");

            // The folders and files use the case the user typed, not the case of the earlier
            // album.
            Assert.True(File.Exists(Ripped("THE TESTERS", "second album", "Track 1")));
            Assert.False(File.Exists(Ripped("THE TESTERS", "second album", "Track 2")));
            Assert.Empty(Directory.GetFileSystemEntries(_drive));
            Assert.True(Button("RecordCDPanel/btnReturn").Enabled);
        }

        [Fact]
        public void Rip_StopPressedDuringATrack_EndsTheRipThereWithNothingOfItLeft()
        {
            // 40-second tracks take long enough to rip that the marker moves before the first
            // track is done.
            Disc(2, 40);
            Open();
            RipScreen("Long Album", "The Testers", "Rock");
            int progressAtStop = -1;
            // Stop is pressed as the user would, on the window, once the marker has moved.
            _pane.CDRecordControl.trackProgressionMarker1.Invalidated += (sender, e) =>
            {
                // The negative start value makes sure Stop is pressed only once, at the first
                // repaint that shows progress.
                if (progressAtStop < 0 && _pane.CDRecordControl.trackProgressionMarker1.Value > 0)
                {
                    progressAtStop = _pane.CDRecordControl.trackProgressionMarker1.Value;
                    // BeginInvoke posts the click to the message queue, so it is handled after the
                    // paint event, as a real click would be, and not from inside the Invalidated
                    // handler.
                    _pane.BeginInvoke((MethodInvoker)(() => Click("RecordCDPanel", "btnRecord")));
                }
            };

            Click("RecordCDPanel", "btnRecord");

            // A value strictly between 0 and 100 shows that Stop came partway through a track.
            Assert.InRange(progressAtStop, 1, 99);
            Assert.False(File.Exists(Ripped("The Testers", "Long Album", "Track 1")));
            Assert.False(File.Exists(Ripped("The Testers", "Long Album", "Track 2")));
            // Stopping during the first track leaves no album row in the library and no partial
            // file.
            Assert.Empty(TempFolders.Library(true).Album.Select("Name = 'Long Album'"));
            Assert.Empty(Directory.GetFileSystemEntries(_drive));
            Assert.True(Button("RecordCDPanel/btnReturn").Enabled);
        }

        [Fact]
        public void MediatorChanges_CDVolumeRipBitRateAndLibraryLocationTakeEffect()
        {
            // One second of CD audio: 44.1 kHz, 16-bit stereo.
            using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(_drive, "Track01.wav"))))
            {
                writer.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
                // The RIFF size counts every byte after the first eight: the 36 header bytes that
                // follow plus the 176400 data bytes.
                writer.Write(36 + 176400);
                writer.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(new int[] { 16, 0x20001, 44100, 176400, 0x100004 }.SelectMany(BitConverter.GetBytes).ToArray());
                writer.Write(System.Text.Encoding.ASCII.GetBytes("data"));
                writer.Write(176400);
                // 88200 16-bit samples are 44100 frames of two channels, i.e. 176400 bytes; i %
                // 200 * 100 rises from 0 to 19900 and repeats, so the audio is not silent and
                // stays within a short.
                writer.Write(Enumerable.Range(0, 88200).SelectMany(i => BitConverter.GetBytes((short)(i % 200 * 100))).ToArray());
            }
            // A second library folder, so the rip can be shown to land in the new location.
            string library = _folders.Folder("NewLibrary");
            Open();
            try
            {
                // The properties are changed while the pane is open, so each change must reach the
                // running pane.
                GlobalProperties.Instance.EntertainmentCDVolume = 30;
                GlobalProperties.Instance.EntertainmentRecordCDBitRate = RecordCDBitRateSetting.Kbps192;
                GlobalProperties.Instance.EntertainmentMusicLibraryLocation = library;

                Assert.Equal(30, Field<AxWindowsMediaPlayer>(_pane, "WinMediaPlayerMain").settings.volume);
                RipScreen("Loud", "Band", "Pop");
                Click("RecordCDPanel", "btnRecord");
                // The ripped file is looked up under the new library folder passed explicitly, not
                // the data cache's default.
                using (TagLib.File mp3 = TagLib.File.Create(Ripped("Band", "Loud", "Track 1", library)))
                {
                    Assert.Equal(192, mp3.Properties.AudioBitrate);
                    Assert.Equal(2, mp3.Properties.AudioChannels);
                }
            }
            finally
            {
                // Puts the volume and bit-rate settings back to 50 and 128 even when an assertion
                // fails, so later tests start from those values.
                StandInSettings.Set("CDVolume", "50");
                StandInSettings.Set("RecordCDBitRate", "128");
            }
        }

        [Fact]
        public void MediaPlayerController_LibraryAndPlaylistCallsWorkOnThePlayer()
        {
            // Ripping the disc first puts three tracks into the shared library for the controller
            // to find.
            Disc(3, 2);
            Open();
            RipScreen("Third Album", "Trio", "Folk");
            Click("RecordCDPanel", "btnRecord");
            Close();
            string[] tracks = Enumerable.Range(1, 3).Select(i => Ripped("Trio", "Third Album", "Track " + i)).ToArray();
            EntertainmentSettingsData settingsData = new EntertainmentSettingsData();
            settingsData.ConfiguredCameraURLs.AddConfiguredCameraURLsRow("Rear", "http://camera/rear");
            // The camera URL is written to the settings file in the data folder, and the cache is
            // reset after that file is written.
            settingsData.WriteXml(Path.Combine(DataCache.Instance.DataFolder, "EntertainmentSettingsData.xml"));
            DataCache.Instance.Reset();
            // 100000 zero bytes make a file that exists, so the library can add it with its name.
            File.WriteAllBytes(Path.Combine(_folders.Root, "clip.avi"), new byte[100000]);
            string portable = _folders.Folder("E");
            File.Copy(tracks[0], Path.Combine(portable, "p.mp3"));

            // The library and playlists are shared by every player, so this new player already
            // holds the pane's ripped tracks.
            using (AxWindowsMediaPlayer player = new AxWindowsMediaPlayer())
            {
                MediaPlayerController controller = new MediaPlayerController(player, null, Modes.HardDiscMusic, new Settings());
                controller.MediaPlayerPlaylistChanged += (sender, e) => { };
                controller.AddItemToMediaLibrary(Path.Combine(_folders.Root, "clip.avi"), "Director");
                EntertainmentApplicationData data = new EntertainmentApplicationData();
                controller.ReturnHardDiscMusicData(data);
                // The library knows the files by the paths the rip gave them (with the pane's backslashes).
                string[] urls = data.Track.Select("AlbumID = 'Trio - Third Album'", "URL").Select(row => (string)row["URL"]).ToArray();
                // Path.Combine built the expected paths with '/', so the library's backslashes are
                // turned into '/' before comparing.
                Assert.Equal(tracks, urls.Select(url => url.Replace('\\', '/')));

                data = new EntertainmentApplicationData();
                data.Playlist.AddPlaylistRow("Mix");
                // Mix plays the third track as number 1 and the first track as number 2.
                data.PlaylistTrack.AddPlaylistTrackRow("Mix", 1, urls[2]);
                data.PlaylistTrack.AddPlaylistTrackRow("Mix", 2, urls[0]);
                // Playlists the data no longer has leave the library, side by side ones too.
                player.playlistCollection.newPlaylist("Old One");
                player.playlistCollection.newPlaylist("Old Two");
                // The data names only Mix, so both old playlists must be removed from the library.
                controller.RefreshMediaCollectionPlaylists(data);
                Assert.Equal(0, player.playlistCollection.getByName("Old One").count + player.playlistCollection.getByName("Old Two").count);
                data = new EntertainmentApplicationData();
                controller.ReturnHDDMusicDataWithPlaylists(data);
                // Sorting by Number gives the tracks back in the playlist's order, third track
                // first.
                Assert.Equal(new[] { urls[2], urls[0] }, data.PlaylistTrack.Select("PlayListName = 'Mix'", "Number").Select(row => (string)row["URL"]));
                controller.ReturnHardDiscMusicPlayList(data = new EntertainmentApplicationData());
                Assert.Single(data.Playlist.Select("PlayListName = 'Mix'"));

                controller.PlayPlaylists(new[] { "Mix" });
                // Playing Mix starts with its first entry, the third track.
                Assert.Equal(new object[] { "Track 3", WMPPlayState.wmppsPlaying }, new object[] { player.currentMedia.name, player.playState });
                controller.PlayAlbums(new[] { "Third Album" });
                Assert.Equal(new object[] { 3, "Track 1" }, new object[] { player.currentPlaylist.count, player.currentMedia.name });
                controller.PlayHardDiscVideo(Path.Combine(_folders.Root, "clip.avi"));
                // The clip has no title tag, so its name is the file name without the extension.
                Assert.Equal("clip", player.currentMedia.name);
                controller.PlayCamera("Rear");
                // A URL containing "://" gives an item with no local file and no length, which
                // still plays.
                Assert.Equal(new object[] { "http://camera/rear", WMPPlayState.wmppsPlaying }, new object[] { player.currentMedia.sourceURL, player.playState });

                controller.ReturnHardDiscMediaData(data = new EntertainmentApplicationData());
                Assert.Single(data.Video.Select("Title = 'clip'"));
                controller.ReturnHardDiscVideoFileList(data = new EntertainmentApplicationData());
                Assert.Single(data.Video.Select("Title = 'clip'"));

                DataTable edits = new DataTable();
                foreach (string column in new[] { "URL", "FileName", "Album", "Genre", "Artist", "Title", "MediaType" })
                {
                    edits.Columns.Add(column);
                }
                // FileName and Title are left empty, while album, genre and artist are changed and
                // MediaType is "music".
                edits.Rows.Add(urls[1], "", "Renamed", "Jazz", "Duo", "", "music");
                controller.ModifyMedia(edits);
                controller.ReturnHardDiscMusicData(data = new EntertainmentApplicationData());
                DataRow renamed = data.Track.Select("URL = '" + urls[1] + "'")[0];
                Assert.Equal("Duo", renamed["Artist"]);
                DataRow renamedAlbum = data.Album.Rows.Find(renamed["AlbumID"]);
                // The album row is found by the key in the track's AlbumID, and it carries the new
                // album name and artist.
                Assert.Equal(new[] { "Renamed", "Duo" }, new[] { renamedAlbum["Name"], renamedAlbum["Artist"] });
                Assert.Equal(1, player.mediaCollection.getByAlbum("Renamed").count);
                // Deleting from the music library removes the item from the collection and deletes
                // the file itself.
                controller.DeleteMediaFromMusicLibrary(edits);
                Assert.Equal(0, player.mediaCollection.getByAttribute("SourceURL", urls[1]).count);
                Assert.False(File.Exists(tracks[1]));

                controller.AddItemToMediaLibrary(Path.Combine(portable, "p.mp3"), "Trio");
                controller.PortableDrivePath = portable;
                // Only items under the portable path leave the library; the ripped track stays,
                // and the portable file is not deleted.
                controller.RemovePortableDriveMediaFromMediaCollection();
                Assert.Equal(0, player.mediaCollection.getByAttribute("SourceURL", Path.Combine(portable, "p.mp3")).count);
                Assert.Equal(1, player.mediaCollection.getByAttribute("SourceURL", urls[0]).count);
                Assert.True(File.Exists(Path.Combine(portable, "p.mp3")));
            }
        }
    }
}
