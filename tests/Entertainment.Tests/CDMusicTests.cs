using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using AxWMPLib;
using Torrimex.Obdatra.Applications.Common;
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
    public class CDMusicTests : IDisposable
    {
        private readonly TempFolders _folders = new TempFolders();
        private readonly string _drive;

        public CDMusicTests()
        {
            _drive = _folders.Folder("D");
            StandInSettings.Set("OpticalDrives", "D:=" + _drive);
        }

        public void Dispose()
        {
            StandInSettings.Set("OpticalDrives", string.Empty);
            _folders.Dispose();
        }

        #region Helpers

        /// <summary>
        /// Puts a disc of silent tracks (8 kHz WAV files) in the drive.
        /// </summary>
        private void Disc(int tracks, int seconds)
        {
            for (int i = 1; i <= tracks; i++)
            {
                TempFolders.Wav(_drive, "Track" + i.ToString("00") + ".wav", seconds);
            }
        }

        private static void Pump(Func<bool> until, double seconds = 5)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            do
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            while (!until() && DateTime.Now < end);
        }

        private static CDMusicPaneForm Open(out Form window)
        {
            window = Host.Program.CreateWindow("cd");
            window.Show();
            Application.DoEvents();
            return window.Controls.OfType<CDMusicPaneForm>().Single();
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static void Click(CDMusicPaneForm pane, string panel, string button)
        {
            pane.ApplicationMenu.GetButton(panel, button).PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// The texts of the pane's visible labels and buttons (the message shown over it, its answers).
        /// </summary>
        private static List<Control> Shown(Control parent)
        {
            List<Control> shown = new List<Control>();
            foreach (Control child in parent.Controls)
            {
                if (child.Visible)
                {
                    shown.Add(child);
                    shown.AddRange(Shown(child));
                }
            }
            return shown;
        }

        private static void Answer(CDMusicPaneForm pane, string answer)
        {
            ((Button)Shown(pane).First(c => c is Button && !(c is MultiButton) && c.Text == answer)).PerformClick();
            Application.DoEvents();
        }

        private static bool Showing(CDMusicPaneForm pane, string text)
        {
            return Shown(pane).Any(c => c is Label && c.Text.Contains(text));
        }

        private static void Mouse(Control control, string handler, int x)
        {
            control.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, x, control.Height - 2, 0) });
        }

        /// <summary>
        /// Goes to the rip screen and fills in the album details.
        /// </summary>
        private static void RipScreen(CDMusicPaneForm pane, string album, string artist, string genre)
        {
            Click(pane, "MainPanel", "btnRecordCD");
            pane.CDRecordControl.Album = album;
            pane.CDRecordControl.Artist = artist;
            pane.CDRecordControl.Genre = genre;
        }

        private string Ripped(string artist, string album, string track, string library = null)
        {
            return Path.Combine(library ?? DataCache.Instance.MusicLibraryFolder, artist, album, track + ".mp3");
        }

        #endregion

        [Fact]
        public void Play_ListsTheDiscAndPlaysStepsJumpsSeeksShufflesRepeatsAndScrolls()
        {
            Disc(10, 10);
            Form window;
            CDMusicPaneForm pane = Open(out window);
            using (window)
            {
                AxWindowsMediaPlayer player = Field<AxWindowsMediaPlayer>(pane, "WinMediaPlayerMain");
                TrackProgressionMarker marker = Field<TrackProgressionMarker>(pane, "trackProgressionMarker1");
                // The list shows (the player surface is hidden, not over it); a disc there at the start isn't played.
                Assert.True(pane._CDGrid.Visible && !player.Visible);
                Assert.Equal(new[] { "1", "Track 1", "(00:10)" }, pane._CDGrid.Rows[0].Cells.Select(c => c.Text));
                Assert.Equal(10, pane._CDGrid.RowCount);
                Assert.NotEqual(WMPPlayState.wmppsPlaying, player.playState);

                Click(pane, "MainPanel", "btnPlay");
                Pump(() => marker.Value > 0);
                Assert.Equal(WMPPlayState.wmppsPlaying, player.playState);
                Assert.Equal("Pause", pane.ApplicationMenu.GetButton("MainPanel", "btnPlay").Text);
                Assert.Equal(0, pane._CDGrid.CurrentSelectedRowIndex);
                Click(pane, "MainPanel", "btnNext");
                Assert.Equal("Track 2", player.currentMedia.name);
                Assert.Equal(1, pane._CDGrid.CurrentSelectedRowIndex);
                Click(pane, "MainPanel", "btnPrevious");
                Assert.Equal("Track 1", player.currentMedia.name);
                pane._CDGrid.SetRowSelected(3, true, true);
                Application.DoEvents();
                Assert.Equal("Track 4", player.currentMedia.name);

                // Dragging the marker to the middle seeks there.
                Mouse(marker, "OnMouseDown", marker.Width / 2);
                Mouse(marker, "OnMouseUp", marker.Width / 2);
                Assert.InRange(player.Ctlcontrols.currentPosition, 4.5, 5.5);

                Click(pane, "MainPanel", "btnPlay");
                Assert.Equal(WMPPlayState.wmppsPaused, player.playState);
                Click(pane, "MainPanel", "btnStop");
                Assert.Equal(WMPPlayState.wmppsStopped, player.playState);

                Click(pane, "MainPanel", "btnShuffle");
                Click(pane, "MainPanel", "btnRepeat");
                Assert.True(player.settings.getMode("shuffle") && player.settings.getMode("loop"));

                // Ten rows overflow the list: the menu scroller and the on-pane buttons scroll it.
                Click(pane, "MainPanel", "btnScroll");
                Assert.Equal("NavScrollBar", pane.ApplicationMenu.CurrentPanelName);
                ((NavScroller)pane.ApplicationMenu.GetControl("NavScrollBar", "NavScroller")).Value = 3;
                Assert.Equal(2, pane._CDGrid.CurrentTopRowIndex);
                NavScrollButtons buttons = Field<NavScrollButtons>(pane, "_scrollButtons");
                buttons.GetType().GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(buttons, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 1, 0) });
                Assert.Equal(0, pane._CDGrid.CurrentTopRowIndex);
            }

            // Shuffle and repeat are saved and restored at the next start.
            pane = Open(out window);
            using (window)
            {
                AxWindowsMediaPlayer player = Field<AxWindowsMediaPlayer>(pane, "WinMediaPlayerMain");
                Assert.Equal("On", pane.ApplicationMenu.GetButton("MainPanel", "btnShuffle").AdditionalButtonText);
                Assert.Equal("On", pane.ApplicationMenu.GetButton("MainPanel", "btnRepeat").AdditionalButtonText);
                Assert.True(player.settings.getMode("shuffle") && player.settings.getMode("loop"));
            }
        }

        [Fact]
        public void DiscAndDrive_InsertAndRemovalUpdateTheListAndButtons_NoDriveMakesThePaneUnavailable()
        {
            Form window;
            CDMusicPaneForm pane = Open(out window);
            using (window)
            {
                MultiButton play = pane.ApplicationMenu.GetButton("MainPanel", "btnPlay");
                Assert.True(Showing(pane, "Please insert a CD or DVD"));
                Assert.False(play.Enabled);

                // A disc goes in (a new one plays), is swapped for a shorter one, and is taken out.
                Disc(4, 10);
                Pump(() => pane._CDGrid.RowCount == 4);
                Assert.True(pane._CDGrid.Visible && play.Enabled);
                Directory.Delete(_drive, true);
                Directory.CreateDirectory(_drive);
                Pump(() => !pane._CDGrid.Visible);
                Disc(2, 10);
                Pump(() => pane._CDGrid.Visible);
                Assert.Equal(2, pane._CDGrid.RowCount);
                Pump(() => pane.PlayerState == PlayerMode.Play);
                Assert.Equal(2, Field<AxWindowsMediaPlayer>(pane, "WinMediaPlayerMain").currentPlaylist.count);
                Directory.Delete(_drive, true);
                Directory.CreateDirectory(_drive);
                Pump(() => Showing(pane, "Please insert a CD or DVD"));
                Assert.False(play.Enabled);

                // The drive goes (the player with it) and comes back (a new player in the pane).
                Directory.Delete(_drive);
                Pump(() => !pane.Available);
                Assert.True(Showing(pane, "[No CD drive available]"));
                Assert.Null(Field<AxWindowsMediaPlayer>(pane, "WinMediaPlayerMain"));
                Directory.CreateDirectory(_drive);
                Pump(() => pane.Available);
                Assert.Contains(Field<AxWindowsMediaPlayer>(pane, "WinMediaPlayerMain"), Field<Panel>(pane, "pnlPane").Controls.Cast<Control>());
            }

            // No drive: the panes shut before are told nothing; a new one is unavailable.
            StandInSettings.Set("OpticalDrives", string.Empty);
            Pump(() => false, 1.5);
            using (window = Host.Program.CreateWindow("cd"))
            {
                Assert.Empty(window.Controls.OfType<CDMusicPaneForm>());
                Assert.Contains("CD Player Unavailable", window.Controls.OfType<Label>().Single().Text);
            }
        }

        [Fact]
        public void Rip_StopsPlaybackRipsTheSelectedTracksIntoTheLibraryTagsThemAndEjects()
        {
            Disc(3, 2);
            Form window;
            CDMusicPaneForm pane = Open(out window);
            using (window)
            {
                AxWindowsMediaPlayer player = Field<AxWindowsMediaPlayer>(pane, "WinMediaPlayerMain");
                Click(pane, "MainPanel", "btnPlay");
                Assert.Equal(WMPPlayState.wmppsPlaying, player.playState);
                RipScreen(pane, "First Album", "The Testers", "Rock");
                Assert.NotEqual(WMPPlayState.wmppsPlaying, player.playState);
                Assert.Equal("RecordCDPanel", pane.ApplicationMenu.CurrentPanelName);
                Assert.Equal(3, pane.CDRecordControl._recordGrid.SelectedRowCodes().Length);
                Assert.Equal("Unknown", pane.CDRecordControl.Publisher);
                pane.CDRecordControl.ReleaseYear = "2024";
                pane.CDRecordControl._recordGrid.SetRowSelected(1, false, true);
                int tracksFinished = 0;
                int mostProgress = 0;
                pane.CDRecordTrackFinished += (sender, e) => tracksFinished++;
                pane.CDRecordControl.trackProgressionMarker1.Invalidated += (sender, e) => mostProgress = Math.Max(mostProgress, pane.CDRecordControl.trackProgressionMarker1.Value);

                Click(pane, "RecordCDPanel", "btnRecord");

                Assert.Equal(2, tracksFinished);
                Assert.Equal(100, mostProgress);
                Assert.False(File.Exists(Ripped("The Testers", "First Album", "Track 2")));
                using (TagLib.File mp3 = TagLib.File.Create(Ripped("The Testers", "First Album", "Track 3")))
                {
                    Assert.Equal(new object[] { "Track 3", "First Album", "The Testers", "Rock", 2024u },
                        new object[] { mp3.Tag.Title, mp3.Tag.Album, mp3.Tag.FirstAlbumArtist, mp3.Tag.FirstGenre, mp3.Tag.Year });
                    Assert.Equal(TagLib.MediaTypes.Audio, mp3.Properties.MediaTypes);
                }
                MusicLibrary library = TempFolders.Library(true);
                int albumId = TempFolders.Id(library.Album, "Name = 'First Album'");
                Assert.Equal(new[] { "Track 1", "Track 3" }, TempFolders.Column(library.Track, "Name").Where((name, i) => (int)library.Track.Rows[i]["AlbumID"] == albumId));
                Assert.Equal(2, player.mediaCollection.getByAlbum("First Album").count);
                Assert.Empty(Directory.GetFileSystemEntries(_drive));
                Assert.True(pane.ApplicationMenu.GetButton("RecordCDPanel", "btnReturn").Enabled);
            }
        }

        [Fact]
        public void Rip_RefusesMissingDetails_AsksBeforeRecordingAnAlbumAgain_AndStops()
        {
            Disc(3, 2);
            DataCache.Instance.AccessDataCache(new AddCDAlbumToLibrary("Second Album", "The Testers", "Rock", "", "", @"\x.mp3", "",
                "", "", "x", "The Testers", "Rock", @"\x.mp3", "(00:02)", "", "", 1, 2, false));
            Form window;
            CDMusicPaneForm pane = Open(out window);
            using (window)
            {
                string[][] refused =
                {
                    new[] { "Unknown Album", "The Testers", "Rock", "You must enter an album name" },
                    new[] { "Second Album", "", "Rock", "You must enter an artist name" },
                    new[] { "Second Album", "The Testers", "Unknown", "You must enter genre" },
                };
                RipScreen(pane, "", "", "");
                foreach (string[] details in refused)
                {
                    RipScreen(pane, details[0], details[1], details[2]);
                    Click(pane, "RecordCDPanel", "btnRecord");
                    Assert.True(Showing(pane, details[3]), details[3]);
                    Answer(pane, "Return");
                }

                RipScreen(pane, "second album", "THE TESTERS", "Rock");
                Click(pane, "RecordCDPanel", "btnRecord");
                Assert.True(Showing(pane, "Record anyway?"));
                Answer(pane, "No");
                Click(pane, "RecordCDPanel", "btnRecord");
                Assert.True(Showing(pane, "Record anyway?"));
                // Yes: the rip starts; Stop pressed while the first track is added ends it there.
                pane.CDRecordTrackFinished += (sender, e) => Click(pane, "RecordCDPanel", "btnRecord");
                Answer(pane, "Yes");

                Assert.True(File.Exists(Ripped("THE TESTERS", "second album", "Track 1")));
                Assert.False(File.Exists(Ripped("THE TESTERS", "second album", "Track 2")));
                Assert.Empty(Directory.GetFileSystemEntries(_drive));
                Assert.True(pane.ApplicationMenu.GetButton("RecordCDPanel", "btnReturn").Enabled);
            }
        }

        [Fact]
        public void MediatorChanges_CDVolumeRipBitRateAndLibraryLocationTakeEffect()
        {
            // One second of CD audio: 44.1 kHz, 16-bit stereo.
            using (BinaryWriter writer = new BinaryWriter(File.Create(Path.Combine(_drive, "Track01.wav"))))
            {
                writer.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
                writer.Write(36 + 176400);
                writer.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(new int[] { 16, 0x20001, 44100, 176400, 0x100004 }.SelectMany(BitConverter.GetBytes).ToArray());
                writer.Write(System.Text.Encoding.ASCII.GetBytes("data"));
                writer.Write(176400);
                writer.Write(Enumerable.Range(0, 88200).SelectMany(i => BitConverter.GetBytes((short)(i % 200 * 100))).ToArray());
            }
            string library = _folders.Folder("NewLibrary");
            Form window;
            CDMusicPaneForm pane = Open(out window);
            using (window)
            {
                try
                {
                    GlobalProperties.Instance.EntertainmentCDVolume = 30;
                    GlobalProperties.Instance.EntertainmentRecordCDBitRate = RecordCDBitRateSetting.Kbps192;
                    GlobalProperties.Instance.EntertainmentMusicLibraryLocation = library;

                    Assert.Equal(30, Field<AxWindowsMediaPlayer>(pane, "WinMediaPlayerMain").settings.volume);
                    RipScreen(pane, "Loud", "Band", "Pop");
                    Click(pane, "RecordCDPanel", "btnRecord");
                    using (TagLib.File mp3 = TagLib.File.Create(Ripped("Band", "Loud", "Track 1", library)))
                    {
                        Assert.Equal(192, mp3.Properties.AudioBitrate);
                        Assert.Equal(2, mp3.Properties.AudioChannels);
                    }
                }
                finally
                {
                    StandInSettings.Set("CDVolume", "50");
                    StandInSettings.Set("RecordCDBitRate", "128");
                }
            }
        }

        [Fact]
        public void MediaPlayerController_LibraryAndPlaylistCallsWorkOnThePlayer()
        {
            Disc(3, 2);
            Form window;
            CDMusicPaneForm pane = Open(out window);
            using (window)
            {
                RipScreen(pane, "Third Album", "Trio", "Folk");
                Click(pane, "RecordCDPanel", "btnRecord");
            }
            string[] tracks = Enumerable.Range(1, 3).Select(i => Ripped("Trio", "Third Album", "Track " + i)).ToArray();
            EntertainmentSettingsData settingsData = new EntertainmentSettingsData();
            settingsData.ConfiguredCameraURLs.AddConfiguredCameraURLsRow("Rear", "http://camera/rear");
            settingsData.WriteXml(Path.Combine(DataCache.Instance.DataFolder, "EntertainmentSettingsData.xml"));
            DataCache.Instance.Reset();
            File.WriteAllBytes(Path.Combine(_folders.Root, "clip.avi"), new byte[100000]);
            string portable = _folders.Folder("E");
            File.Copy(tracks[0], Path.Combine(portable, "p.mp3"));

            using (AxWindowsMediaPlayer player = new AxWindowsMediaPlayer())
            {
                MediaPlayerController controller = new MediaPlayerController(player, null, Modes.HardDiscMusic, new Settings());
                controller.MediaPlayerPlaylistChanged += (sender, e) => { };
                controller.AddItemToMediaLibrary(Path.Combine(_folders.Root, "clip.avi"), "Director");
                EntertainmentApplicationData data = new EntertainmentApplicationData();
                controller.ReturnHardDiscMusicData(data);
                // The library knows the files by the paths the rip gave them (with the pane's backslashes).
                string[] urls = data.Track.Select("AlbumID = 'Trio - Third Album'", "URL").Select(row => (string)row["URL"]).ToArray();
                Assert.Equal(tracks, urls.Select(url => url.Replace('\\', '/')));

                data = new EntertainmentApplicationData();
                data.Playlist.AddPlaylistRow("Mix");
                data.PlaylistTrack.AddPlaylistTrackRow("Mix", 1, urls[2]);
                data.PlaylistTrack.AddPlaylistTrackRow("Mix", 2, urls[0]);
                controller.RefreshMediaCollectionPlaylists(data);
                data = new EntertainmentApplicationData();
                controller.ReturnHDDMusicDataWithPlaylists(data);
                Assert.Equal(new[] { urls[2], urls[0] }, data.PlaylistTrack.Select("PlayListName = 'Mix'", "Number").Select(row => (string)row["URL"]));
                controller.ReturnHardDiscMusicPlayList(data = new EntertainmentApplicationData());
                Assert.Single(data.Playlist.Select("PlayListName = 'Mix'"));

                controller.PlayPlaylists(new[] { "Mix" });
                Assert.Equal(new object[] { "Track 3", WMPPlayState.wmppsPlaying }, new object[] { player.currentMedia.name, player.playState });
                controller.PlayAlbums(new[] { "Third Album" });
                Assert.Equal(new object[] { 3, "Track 1" }, new object[] { player.currentPlaylist.count, player.currentMedia.name });
                controller.PlayHardDiscVideo(Path.Combine(_folders.Root, "clip.avi"));
                Assert.Equal("clip", player.currentMedia.name);
                controller.PlayCamera("Rear");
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
                edits.Rows.Add(urls[1], "", "Renamed", "Jazz", "Duo", "", "music");
                controller.ModifyMedia(edits);
                controller.ReturnHardDiscMusicData(data = new EntertainmentApplicationData());
                Assert.Equal("Duo", data.Track.Select("URL = '" + urls[1] + "'")[0]["Artist"]);
                Assert.Equal(1, player.mediaCollection.getByAlbum("Renamed").count);
                controller.DeleteMediaFromMusicLibrary(edits);
                Assert.Equal(0, player.mediaCollection.getByAttribute("SourceURL", urls[1]).count);
                Assert.False(File.Exists(tracks[1]));

                controller.AddItemToMediaLibrary(Path.Combine(portable, "p.mp3"), "Trio");
                controller.PortableDrivePath = portable;
                controller.RemovePortableDriveMediaFromMediaCollection();
                Assert.Equal(0, player.mediaCollection.getByAttribute("SourceURL", Path.Combine(portable, "p.mp3")).count);
                Assert.Equal(1, player.mediaCollection.getByAttribute("SourceURL", urls[0]).count);
                Assert.True(File.Exists(Path.Combine(portable, "p.mp3")));
            }
        }
    }
}
