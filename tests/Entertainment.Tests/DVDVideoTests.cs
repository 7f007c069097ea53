/*
 * Runs the DVD/CD pane inside the host window against folders mapped to optical drive D:, each
 * built as DVD title files or WAV audio tracks. Each test opens the pane through Open(drive),
 * which writes the OpticalDrives setting first. It then drives the pane by pressing menu buttons
 * and waits on the Windows Media Player control with Pump. The last test changes the network and
 * media-server singletons, and Dispose sets them back to available so later tests are unaffected.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AxWMPLib;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.Applications.Entertainment.EntertainmentControls;
using Torrimex.Obdatra.Common;
using Torrimex.Obdatra.Common.Enumerations;
using Torrimex.Obdatra.Common.UI;
using Torrimex.Obdatra.ServerStatusTracking;
using Torrimex.Obdatra.SetupProperties;
using Torrimex.Obdatra.StandIns;
using WMPLib;
using Xunit;

namespace Torrimex.Obdatra.Applications.Entertainment.Tests
{
    /// <summary>
    /// The DVD/CD pane as the host gives it (with autoplay), on an optical drive folder holding a DVD
    /// (VIDEO_TS), an audio CD (WAV tracks) or nothing; and the application's availability answer.
    /// </summary>
    public class DVDVideoTests : PaneTests<DVDVideoPaneForm>
    {
        /// <summary>
        /// The "dvd" key is the same one the no-drive test passes to Host.Program.CreateWindow when
        /// it rebuilds the window by hand.
        /// </summary>
        public DVDVideoTests() : base("dvd", 0.3)
        {
        }

        public override void Dispose()
        {
            base.Dispose();
            // These singletons are shared by every test, and
            // GetAppUnavailableReason_AnswersInItsOrder leaves them offline and unavailable, so
            // they are reset after each test.
            NetworkAvailabilityHandler.Instance.IsNetworkAvailable = true;
            MediaServerAvailabilityHandler.Instance.MediaServer = Environment.MachineName;
            MediaServerAvailabilityHandler.Instance.MediaServerAvailable = MediaServerStatus.Available;
        }

        #region Helpers

        /// <summary>
        /// Puts a DVD of two titles (40 s and 20 s at the DVD rate of 5 Mbit/s) in the drive folder.
        /// </summary>
        private static string Dvd(string drive)
        {
            string videoTs = Directory.CreateDirectory(Path.Combine(drive, "VIDEO_TS")).FullName;
            // Each entry is a file name and a number of seconds, split on ':'. The size is 625000
            // bytes per second, so VTS_01_1.VOB gets 25,000,000 bytes and VTS_02_1.VOB gets
            // 12,500,000.
            foreach (string title in new[] { "VTS_01_1.VOB:40", "VTS_02_1.VOB:20" })
            {
                using (FileStream file = File.Create(Path.Combine(videoTs, title.Split(':')[0])))
                {
                    file.SetLength(625000L * int.Parse(title.Split(':')[1]));
                }
            }
            return drive;
        }

        /// <summary>
        /// An audio CD of the given number of tracks (track n lasts n + 2 seconds).
        /// </summary>
        private string Cd(string name, int tracks)
        {
            string folder = _folders.Folder(name);
            for (int track = 1; track <= tracks; track++)
            {
                // Names run from Track01.wav upward, so track 4 lasts 6 seconds and is shown as
                // 00:06 in the CD grid.
                TempFolders.Wav(folder, "Track" + track.ToString("00") + ".wav", track + 2);
            }
            return folder;
        }

        /// <summary>
        /// The host's window on the DVD pane, the folder standing for drive D:.
        /// </summary>
        private void Open(string drive)
        {
            // The mapping must be in place before Open creates the pane.
            StandInSettings.Set("OpticalDrives", "D:=" + drive);
            Open();
        }

        private AxWindowsMediaPlayer Player
        {
            get { return _pane.MediaPlayer; }
        }

        private string Item
        {
            get { return Player.currentMedia == null ? null : Player.currentMedia.sourceURL; }
        }

        #endregion

        [Fact]
        public void Dvd_PlaysInThePaneWithItsTransportAndMenuButtons()
        {
            Open(Dvd(_folders.Folder("DVD")));
            // Playback starts without any button press: the pane's autoplay must reach the playing
            // state within Pump's limit.
            Assert.True(Pump(() => Player.playState == WMPPlayState.wmppsPlaying, 2));
            Assert.Equal("wmpdvd://0/0", Item);
            Assert.True(Player.Visible);
            Assert.False(Field<NavGrid>(_pane, "_cdGrid").Visible);

            Press("MainPanel/btnTransportMenu");
            Press("DVDTransportPanel/btnNext");
            // Next moves from the first title to the second, so the URL's last number goes from 0
            // to 1.
            Assert.Equal("wmpdvd://0/1", Item);
            Press("DVDTransportPanel/btnForward");
            Press("DVDTransportPanel/btnForward");
            // Two forward presses reach rate 4, which the button shows as its extra text, and Next
            // is disabled while scanning.
            Assert.Equal(4.0, Player.settings.rate);
            Assert.Equal("4", Button("DVDTransportPanel/btnForward").AdditionalButtonText);
            Assert.False(Button("DVDTransportPanel/btnNext").Enabled);

            // Play while scanning goes back to normal speed with the buttons of normal play.
            Press("DVDTransportPanel/btnPlay");
            Assert.Equal(WMPPlayState.wmppsPlaying, Player.playState);
            Assert.Equal(1.0, Player.settings.rate);
            Assert.True(Button("DVDTransportPanel/btnNext").Enabled && Button("DVDTransportPanel/btnRewind").Enabled);
            Assert.Equal("Pause", Button("DVDTransportPanel/btnPlay").Text);

            // A rewind that reaches the start plays on: the scan is over, so Play pauses.
            Press("DVDTransportPanel/btnRewind");
            // One rewind press shows 2 on the button. With only seconds played, the rewind hits
            // the start and the player resumes playing with the text cleared.
            Assert.Equal("2", Button("DVDTransportPanel/btnRewind").AdditionalButtonText);
            Assert.True(Pump(() => Player.playState == WMPPlayState.wmppsPlaying, 5));
            Assert.Equal(string.Empty, Button("DVDTransportPanel/btnRewind").AdditionalButtonText);
            Press("DVDTransportPanel/btnPlay");
            Assert.Equal(WMPPlayState.wmppsPaused, Player.playState);

            Press("DVDTransportPanel/btnStop");
            Assert.Equal(WMPPlayState.wmppsStopped, Player.playState);
            // Return goes back to the main panel, whose Menu button restarts the disc at its first
            // title and plays it, even from stopped.
            Press("DVDTransportPanel/btnReturn");
            Press("MainPanel/btnMenu");
            Assert.Equal("wmpdvd://0/0", Item);
            Assert.Equal(WMPPlayState.wmppsPlaying, Player.playState);

            Press("MainPanel/btnFullScreen");
            Assert.True(Player.fullScreen);
            // Call invokes the player's OnClick as a mouse click would, and a click on the
            // full-screen player leaves full screen.
            Call(Player, "OnClick", EventArgs.Empty);
            Assert.False(Player.fullScreen);

            // Closing the window disposes the pane and its player.
            Close();
        }

        [Fact]
        public void Cd_ListsItsTracksAndPlaysTheRowClicked()
        {
            // Twelve tracks make twelve grid rows. Row 3 is track 4, shown with its number, its
            // title and its 6-second length.
            Open(Cd("CD", 12));
            Assert.True(Pump(() => Player.playState == WMPPlayState.wmppsPlaying, 2));
            NavGrid grid = Field<NavGrid>(_pane, "_cdGrid");
            Assert.Equal("CDPanel", _pane.ApplicationMenu.CurrentPanelName);
            Assert.Equal(12, grid.RowCount);
            Assert.Equal(new[] { "4", "Track 4", "00:06" }, grid.Rows[3].Cells.Select(c => c.Text).ToArray());

            grid.SetRowSelected(5, true, true);
            Assert.Equal("wmpcd://0/6", Item);
            Press("CDPanel/btnNext");
            Assert.Equal("wmpcd://0/7", Item);
            Assert.Equal(6, grid.CurrentSelectedRowIndex);

            // Under shuffle a row still plays that track.
            Press("CDPanel/btnShuffle");
            Assert.True(Player.settings.getMode("shuffle"));
            grid.SetRowSelected(2, true, true);
            Assert.Equal("wmpcd://0/3", Item);
            // The row click does not switch shuffle off; only the second btnShuffle press clears
            // it. Repeat turns on the player's loop mode.
            Assert.True(Player.settings.getMode("shuffle"));
            Press("CDPanel/btnShuffle");
            Assert.False(Player.settings.getMode("shuffle"));
            Press("CDPanel/btnRepeat");
            Assert.True(Player.settings.getMode("loop"));

            // The progress marker follows the track and seeks where it is dropped.
            TrackProgressionMarker marker = Field<TrackProgressionMarker>(_pane, "_progressBar");
            Assert.True(Pump(() => marker.Value > 0, 2));
            // Track 3 is current and lasts 5 s, so a drop at half the marker's width lands near
            // 2.5 s. The wait before the drop makes sure the marker is already following playback.
            DragTo(marker, marker.Width / 2, marker.Height / 2);
            Assert.InRange(Player.Ctlcontrols.currentPosition, 2.0, 3.0);

            NavScrollButtons scrollButtons = Field<NavScrollButtons>(_pane, "_cdGridButtons");
            // A left click 5 pixels above the bottom edge of the scroll buttons scrolls the grid
            // down, moving its top row past 0.
            Call(scrollButtons, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 5, scrollButtons.Height - 5, 0));
            Assert.True(grid.CurrentTopRowIndex > 0);
            int bottom = grid.CurrentTopRowIndex;
            Press("CDPanel/btnScroll");
            NavScroller scroller = Scroller;
            // The scroller counts rows from 1: its Value is the grid's top row index plus one, so
            // setting Value 2 puts row 1 at the top.
            Assert.Equal(bottom + 1, scroller.Value);
            scroller.Value = 2;
            Assert.Equal(1, grid.CurrentTopRowIndex);
            scroller.Controls.OfType<System.Windows.Forms.Button>().Single(b => b.Text == "Close").PerformClick();
            Assert.Equal("CDPanel", _pane.ApplicationMenu.CurrentPanelName);
        }

        [Fact]
        public void NoDisc_AsksForOne_ADiscPutInIsFound_NoDrive_NoPlayer()
        {
            string drive = _folders.Folder("Empty");
            Open(drive);
            Label notice = Field<Label>(_pane, "labelInsertDVD");
            Assert.True(notice.Visible);
            Assert.Equal("Insert DVD or CD", notice.Text);
            Assert.False(Button("CDPanel/btnPlay").Enabled);

            // A WAV written into the empty folder counts as a CD inserted. The pane has to pick it
            // up unprompted, show the grid, hide the notice and start playing.
            TempFolders.Wav(drive, "Track01.wav", 3);
            Assert.True(Pump(() => Field<NavGrid>(_pane, "_cdGrid").Visible, 4));
            Assert.False(notice.Visible);
            Assert.True(Pump(() => Player.playState == WMPPlayState.wmppsPlaying, 2));

            // Taken out while playing: asked for again.
            File.Delete(Path.Combine(drive, "Track01.wav"));
            Assert.True(Pump(() => notice.Visible, 4));
            Assert.Equal("Insert DVD or CD", notice.Text);

            Close();
            // With no optical drive mapped, the window is rebuilt through the host so that the
            // pane's availability is decided afresh.
            StandInSettings.Set("OpticalDrives", string.Empty);
            Pump(() => false, 1.2);
            _window = Host.Program.CreateWindow("dvd");
            _window.Show();
            // The host shows the notice over the unavailable pane, or in its place with the reason.
            DVDVideoPaneForm pane = _window.Controls.OfType<DVDVideoPaneForm>().SingleOrDefault();
            Assert.True(pane == null || !pane.Available);
            // Only the start of the text is checked, so when there are several notices the first
            // one joined must carry the reason.
            string shown = pane == null ? _window.Controls.OfType<Label>().Single().Text : string.Join("|", pane.Notices);
            Assert.StartsWith("No DVD/CD Player Available", shown);
        }

        [Fact]
        public void Volumes_Mute_AndPausingForAnotherPane()
        {
            // Both volumes are global settings; they are saved here and restored in finally so
            // that other tests see the originals.
            int cdVolume = GlobalProperties.Instance.EntertainmentCDVolume, dvdVolume = GlobalProperties.Instance.EntertainmentDVDVolume;
            try
            {
                string drive = Cd("Disc", 2);
                Open(drive);
                Assert.True(Pump(() => Player.playState == WMPPlayState.wmppsPlaying, 2));
                // A setting changed during playback is applied at once: the CD gets 70, and the
                // DVD setting of 20 leaves it alone.
                GlobalProperties.Instance.EntertainmentCDVolume = 70;
                GlobalProperties.Instance.EntertainmentDVDVolume = 20;
                Assert.Equal(70, Player.settings.volume);
                // For a CD this call leaves playback running; the same call on the DVD further
                // down does pause it.
                _pane.PausePlaybackIfPlaying();
                Assert.Equal(WMPPlayState.wmppsPlaying, Player.playState);

                // The CD is changed for a DVD: it plays at the DVD volume, sound being on from the host.
                foreach (string track in Directory.GetFiles(drive))
                {
                    File.Delete(track);
                }
                Dvd(drive);
                Assert.True(Pump(() => Item == "wmpdvd://0/0", 4));
                // The DVD volume of 20 set earlier is applied on the switch, and from then on only
                // DVD volume changes reach the player.
                Assert.Equal(20, Player.settings.volume);
                GlobalProperties.Instance.EntertainmentDVDVolume = 40;
                GlobalProperties.Instance.EntertainmentCDVolume = 90;
                Assert.Equal(40, Player.settings.volume);
                _pane.SetMute(true);
                Assert.True(Player.settings.mute);

                _pane.PausePlaybackIfPlaying();
                Assert.Equal(WMPPlayState.wmppsPaused, Player.playState);
                _pane.ResumePlaybackIfPaused();
                Assert.Equal(WMPPlayState.wmppsPlaying, Player.playState);
            }
            finally
            {
                GlobalProperties.Instance.EntertainmentCDVolume = cdVolume;
                GlobalProperties.Instance.EntertainmentDVDVolume = dvdVolume;
            }
        }

        [Fact]
        public void GetAppUnavailableReason_AnswersInItsOrder()
        {
            EntertainmentApplication application = new EntertainmentApplication();
            ChangePaneContentsEventArgs music = new ChangePaneContentsEventArgs(ApplicationType.ApplicationMediaMusic);
            ChangePaneContentsEventArgs dvd = new ChangePaneContentsEventArgs(ApplicationType.ApplicationMediaDVD);
            NetworkAvailabilityHandler.Instance.IsNetworkAvailable = false;
            MediaServerAvailabilityHandler.Instance.MediaServer = "elsewhere";
            MediaServerAvailabilityHandler.Instance.MediaServerAvailable = MediaServerStatus.NotAvailable;
            // With the network down and the media server elsewhere and not available, music
            // reports the offline restriction, while the DVD pane reports the server as not
            // located.
            Assert.Equal(AppUnavailableReason.MusicAndVideoOfflineRestrictedUnavailable, application.GetAppUnavailableReason(music));
            Assert.Equal(AppUnavailableReason.MediaServerNotLocated, application.GetAppUnavailableReason(dvd));

            MediaServerAvailabilityHandler.Instance.MediaServer = Environment.MachineName;
            // Once the server name is this machine, music no longer gets the offline reason but
            // the server-not-located one.
            Assert.Equal(AppUnavailableReason.MediaServerNotLocated, application.GetAppUnavailableReason(music));

            StandInSettings.Set("OpticalDrives", string.Empty);
            // A new player is set after each change to the drive setting. With no optical drive
            // mapped, music answers NoCdromDriveAvailable.
            application.WinMediaPlayerMain = new AxWindowsMediaPlayer();
            Assert.Equal(AppUnavailableReason.NoCdromDriveAvailable, application.GetAppUnavailableReason(music));

            StandInSettings.Set("OpticalDrives", "D:=" + _folders.Folder("D"));
            application.WinMediaPlayerMain = new AxWindowsMediaPlayer();
            // With drive D: mapped, the DVD answer follows the server status: NotAvailable, then
            // Unknown, then Available, which gives the plain Unavailable.
            Assert.Equal(AppUnavailableReason.MediaServerNotLocated, application.GetAppUnavailableReason(dvd));
            MediaServerAvailabilityHandler.Instance.MediaServerAvailable = MediaServerStatus.Unknown;
            Assert.Equal(AppUnavailableReason.MediaServerStatusUnknown, application.GetAppUnavailableReason(dvd));
            MediaServerAvailabilityHandler.Instance.MediaServerAvailable = MediaServerStatus.Available;
            Assert.Equal(AppUnavailableReason.Unavailable, application.GetAppUnavailableReason(dvd));
        }
    }
}
