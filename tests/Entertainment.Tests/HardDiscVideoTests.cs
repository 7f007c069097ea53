/*
 * Tests of the hard-disc video pane, each shown in the host's window through the base class. A
 * test first writes video files and their library rows with Videos, then opens the pane, then
 * drives it by pressing menu buttons as a user would. It checks the player's playState, the titles
 * in the video grid and the states of the buttons. The rows must exist before Open, because the
 * list is read when the pane opens and only reloads on a library-changed event, as the last test
 * shows. Dispose puts the bit-rate limit back after the base has closed the window.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Torrimex.Obdatra.Applications.Entertainment.EntertainmentControls;
using Torrimex.Obdatra.Common;
using Torrimex.Obdatra.Common.UI;
using Torrimex.Obdatra.Data.GlobalData;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.EventMediator;
using Torrimex.Obdatra.EventMediatorPublishableEvents;
using Torrimex.Obdatra.StandIns;
using Torrimex.Obdatra.UI;
using Xunit;
using ButtonState = Torrimex.Obdatra.Common.UI.ButtonState;

namespace Torrimex.Obdatra.Applications.Entertainment.Tests
{
    /// <summary>
    /// The hard-disc video pane as the host gives it, on a video library written by the data cache
    /// (VideoLibrary.xml plus video files in the library folder) and a portable drive folder.
    /// </summary>
    public class HardDiscVideoTests : PaneTests<HardDiscVideoPaneForm>
    {
        /// <summary>
        /// The pane is the host's "video" pane, and the message loop runs for 0.2 seconds after its
        /// window shows so the grid and menu can settle.
        /// </summary>
        public HardDiscVideoTests() : base("video", 0.2)
        {
        }

        public override void Dispose()
        {
            base.Dispose();
            // The limit is set to the largest int so that no video's bit rate is above it in the
            // next test; the bit-rate test lowers it to 1000.
            StandInSettings.Set("MaxVideoBitRate", int.MaxValue.ToString());
        }

        /// <summary>
        /// The player is stopped so it doesn't run on.
        /// </summary>
        protected override void StopPlayer()
        {
            // Close calls this before disposing the window, so the clip does not keep playing once
            // its window is gone.
            _pane._dsController.StopClip();
        }

        #region Helpers

        /// <summary>
        /// Changes the library through the data cache, which writes VideoLibrary.xml.
        /// </summary>
        private sealed class Change : BaseCacheAccessor
        {
            private readonly Action<MusicLibrary> _change;

            public Change(Action<MusicLibrary> change)
            {
                _change = change;
                // This names the data set the cache passes to AccessCache; the video rows live in
                // the MusicLibrary data set's Video table.
                _RequiredDataSetName = typeof(MusicLibrary).FullName;
            }

            public override object AccessCache(DataSet dataSet)
            {
                _change((MusicLibrary)dataSet);
                // The change needs no result, so null is returned.
                return null;
            }
        }

        /// <summary>
        /// A video file the DirectShow stand-in can't read: its length comes from its size (1 Mbit/s).
        /// </summary>
        private static string VideoFile(string folder, string name, int seconds)
        {
            string path = Path.Combine(folder, name + ".avi");
            using (FileStream file = File.Create(path))
            {
                // The file length is 125000 bytes per second of play. For example, 30 seconds
                // gives 3,750,000 bytes, and the 3600 seconds of the long clip gives 450,000,000
                // bytes.
                file.SetLength(125000L * seconds);
            }
            return path;
        }

        /// <summary>
        /// Video files in the library folder, listed as the media server lists them: path relative to
        /// the library, with a bit rate.
        /// </summary>
        private static void Videos(int seconds, int bitRate, params string[] titles)
        {
            foreach (string title in titles)
            {
                VideoFile(DataCache.Instance.VideoLibraryFolder, title, seconds);
                // The row's URL is relative to the library folder: "Harbour" becomes
                // "\Harbour.avi". The bit rate is stored on the row and is compared with
                // MaxVideoBitRate when the video is played.
                DataCache.Instance.AccessDataCache(new Change(library => library.Video.AddVideoRow(title, "Author", "2004", "\\" + title + ".avi", bitRate, false)));
            }
        }

        private static void PressDialog(NavDialog dialog, string button)
        {
            // The assertion's message is the dialog's key, so a failure names the dialog that was
            // not showing.
            Assert.True(dialog.Visible, dialog.Key);
            dialog.DialogMenu.GetButton("MainPanel", button).PerformClick();
            // Pumping messages lets the click's effects happen before the test asserts on them.
            Application.DoEvents();
        }

        private void Select(string title)
        {
            // The selection is cleared first so that only the named row ends up selected.
            _pane._videoGrid.SetRowSelectedAll(false, false);
            // The index comes from the grid's own sorted order, not from the order in which Videos
            // added the titles.
            _pane._videoGrid.SetRowSelected(Titles().ToList().IndexOf(title), true, true);
        }

        private string[] Titles()
        {
            // The first cell of each row holds the title.
            return _pane._videoGrid.Rows.Select(r => r.Cells[0].Text).ToArray();
        }

        private PlayState State
        {
            get { return _pane._dsController.playState; }
        }

        #endregion

        [Fact]
        public void PlaySelected_PlaysInThePane_SelectVideoPausesIt_NowPlayingGoesBack_RepeatIsKept()
        {
            Videos(30, 500, "Marsh Birds", "Alpine Crossing", "Harbour");
            Open();
            // The grid sorts by title, not by the order in which the rows were added.
            Assert.Equal(new[] { "Alpine Crossing", "Harbour", "Marsh Birds" }, Titles());
            Assert.Equal(ButtonState.Normal, Button("EditLibraryPanel/btnEditLibrary").State);
            // Back starts disabled; further on it is pressed after Select Video to return to the
            // playing panel.
            Assert.Equal(ButtonState.Disabled, Button("MainPanel/btnBack").State);

            Select("Harbour");
            Assert.Equal(ButtonState.Normal, Button("MainPanel/btnPlay").State);
            Rectangle placed = Rectangle.Empty;
            // The handler records the rectangle the controller asks the video window to take, so
            // it can be compared with the play surface's bounds.
            _pane._dsController.ChangeVideoWindowSize += (sender, e) => placed = new Rectangle(e.Location, new Size(e.Width, e.Height));
            Press("MainPanel/btnPlay");

            Assert.Equal(PlayState.Running, State);
            Assert.EndsWith("Harbour.avi", _pane._dsController.ClipFile);
            // A duration of 30 follows from the file size: 3,750,000 bytes at 125,000 bytes a
            // second.
            Assert.Equal(30, _pane._dsController.GetDuration());
            HDVPlay surface = All(_pane).OfType<HDVPlay>().Single();
            Assert.True(surface.Visible);
            Assert.Equal(placed, surface.Bounds);
            Assert.Equal(_pane.AvailableRegion.Width, placed.Width);
            // The test waits up to 3 seconds for the position to move off zero, which shows the
            // clip is advancing.
            Assert.True(Pump(() => _pane._dsController.GetPosition() > 0, 3));

            // Select Video brings the grid back and pauses the clip rather than stopping it.
            Press("PlayVideoPanel/btnSelectVideo");
            Assert.Equal(PlayState.Paused, State);
            Assert.True(_pane._videoGrid.Visible);
            Press("MainPanel/btnBack");
            Assert.Equal("PlayVideoPanel", _pane.ApplicationMenu.CurrentPanelName);
            // Going back to the play panel resumes the paused clip.
            Assert.Equal(PlayState.Running, State);

            Press("PlayVideoPanel/btnRepeat");
            Assert.True(_pane._dsController.Repeat);
            Press("PlayVideoPanel/btnStop");
            Assert.Equal(PlayState.Stopped, State);
            // Once the clip is stopped, fast forward cannot be pressed.
            Assert.Equal(ButtonState.Disabled, Button("PlayVideoPanel/btnFForward").State);

            Close();
            // A new window on the pane still has repeat on, so the setting outlives the window it
            // was set in.
            Open();
            Assert.Equal("On", Button("PlayVideoPanel/btnRepeat").AdditionalButtonText);
            Assert.True(_pane._dsController.Repeat);
        }

        [Fact]
        public void FullScreen_EscapeInTheHostBringsTheVideoWindowBack()
        {
            Videos(30, 500, "Harbour");
            Open();
            Select("Harbour");
            Press("MainPanel/btnPlay");
            // The controller's private video window is read so that full-screen mode can be
            // queried directly.
            DShowNET.IVideoWindow videoWindow = Field<DShowNET.IVideoWindow>(_pane._dsController, "videoWin");
            int fullScreen;

            Press("PlayVideoPanel/btnFullScreen");
            videoWindow.get_FullScreenMode(out fullScreen);
            Assert.Equal((int)DShowNET.OABool.True, fullScreen);
            // Escape goes to the host window's key handler, not to the pane, and that alone must
            // leave full screen.
            Call(_window, "OnKeyDown", new KeyEventArgs(Keys.Escape));
            videoWindow.get_FullScreenMode(out fullScreen);
            Assert.Equal((int)DShowNET.OABool.False, fullScreen);
            Assert.False(_pane.IsFullScreen());
            Press("PlayVideoPanel/btnStop");
            Assert.Equal(PlayState.Stopped, State);
        }

        [Fact]
        public void FastForwardAndRewind_DoubleTheSpeedTo64_ThenGoBackToNormal()
        {
            // An hour-long clip keeps the fast-forward and seek steps from reaching its end.
            Videos(3600, 500, "Long Voyage");
            Open();
            Select("Long Voyage");
            Press("MainPanel/btnPlay");

            // Each press doubles the speed from X2 to X64; the seventh press goes past 64 and
            // clears the text, which means normal speed.
            foreach (string speed in new[] { "X2", "X4", "X8", "X16", "X32", "X64", "" })
            {
                Press("PlayVideoPanel/btnFForward");
                Assert.Equal(speed, Button("PlayVideoPanel/btnFForward").AdditionalButtonText);
            }
            Assert.Equal(PlayState.Running, State);
            // While the clip runs, the play button reads "Pause".
            Assert.Equal("Pause", Button("PlayVideoPanel/btnPlay").Text);

            // The + key seeks 4 % on (and leaves room to rewind).
            int position = _pane._dsController.GetPosition();
            _pane.ZoomEvent(Keys.Add);
            Assert.Equal(position + 4, _pane._dsController.GetPosition());

            // Rewinding moves the clip back while it is paused; Fast Forward then cancels the rewind.
            Press("PlayVideoPanel/btnRewind");
            Press("PlayVideoPanel/btnRewind");
            // Two presses of rewind give X2 and then X4.
            Assert.Equal("X4", Button("PlayVideoPanel/btnRewind").AdditionalButtonText);
            // While rewinding the clip is paused, so the play button reads "Play".
            Assert.Equal("Play", Button("PlayVideoPanel/btnPlay").Text);
            Press("PlayVideoPanel/btnFForward");
            Assert.Equal("", Button("PlayVideoPanel/btnRewind").AdditionalButtonText);
            Assert.Equal("", Button("PlayVideoPanel/btnFForward").AdditionalButtonText);
            Assert.Equal(PlayState.Running, State);

            // Play during fast forward returns to normal speed, still playing.
            Press("PlayVideoPanel/btnFForward");
            // While fast forwarding, playState reads Paused; the test waits up to 2 seconds for
            // it.
            Assert.True(Pump(() => State == PlayState.Paused, 2));
            Press("PlayVideoPanel/btnPlay");
            Assert.Equal("", Button("PlayVideoPanel/btnFForward").AdditionalButtonText);
            Assert.Equal(PlayState.Running, State);
        }

        [Fact]
        public void PlaySelected_AboveTheMaximumBitRate_PlaysOnlyOnceTheWarningIsConfirmed()
        {
            // The limit is 1000, and a video at exactly 1000 plays without a question, as checked
            // further on.
            AppSettingsHelper.MaxVideoBitRate = 1000;
            Videos(30, 1000, "Standard");
            Videos(30, 1001, "High Definition");
            Open();

            Select("High Definition");
            Press("MainPanel/btnPlay");
            // Above the limit, Play shows a question and the player stays in Init until it is
            // answered.
            Assert.Equal(PlayState.Init, State);
            MessageButton("No").PerformClick();
            Assert.Equal(PlayState.Init, State);
            // Answering No leaves the menu on the main panel.
            Assert.Equal("MainPanel", _pane.ApplicationMenu.CurrentPanelName);

            Press("MainPanel/btnPlay");
            MessageButton("Yes").PerformClick();
            Assert.Equal(PlayState.Running, State);
            Assert.EndsWith("High Definition.avi", _pane._dsController.ClipFile);

            Press("PlayVideoPanel/btnSelectVideo");
            Select("Standard");
            Press("MainPanel/btnPlay");
            // No question appears for the 1000 video, so a bit rate equal to the limit is allowed.
            Assert.Null(MessageButton("Yes"));
            Assert.Equal(PlayState.Running, State);
            Assert.EndsWith("Standard.avi", _pane._dsController.ClipFile);
        }

        [Fact]
        public void EditVideoLibrary_ChangesAndDeletesVideos_AndTheListFollows()
        {
            Videos(30, 500, "Alpine Crossing", "Harbour", "Marsh Birds");
            Open();
            Press("MainPanel/btnLibrary");
            Press("EditLibraryPanel/btnEditLibrary");
            // The dialog is a field of the controller's library editor, reached through reflection
            // in the base class.
            NavDialog dialog = EditLibrary.dialogEditVideoLibrary;
            NavGrid videos = All(dialog).OfType<NavGrid>().Single();
            Assert.Equal(3, videos.RowCount);

            // Row 1 is Harbour because the dialog's grid uses the same title order; selecting it
            // fills the Title field.
            videos.SetRowSelected(1, true, true);
            Assert.Equal("Harbour", Field(dialog, "Title").Text);
            Field(dialog, "Title").Text = "Harbour at Dawn";
            Field(dialog, "Date").Text = "1998";
            PressDialog(dialog, "btnSave");
            Assert.Equal(new[] { "Alpine Crossing", "Harbour at Dawn", "Marsh Birds" }, Titles());
            // The saved date is read back from a freshly loaded library, not from the pane.
            Assert.Equal("1998", TempFolders.Library(true).Video.Select("Title='Harbour at Dawn'")[0]["Date"]);

            videos.SetRowSelected(0, true, true);
            PressDialog(dialog, "btnDeleteVideo");
            // Deleting asks for confirmation, and Yes carries it out.
            MessageButton("Yes").PerformClick();
            Assert.Equal(new[] { "Harbour at Dawn", "Marsh Birds" }, Titles());
            PressDialog(dialog, "btnReturn");
            Assert.False(dialog.Visible);
        }

        [Fact]
        public void TransferAndUsePortable_TakeTheDrivesVideos_UntilTheDriveGoes()
        {
            // This folder stands in for drive E once the RemovableDrives setting maps E: to it.
            string drive = _folders.Folder("E");
            string driveVideos = Directory.CreateDirectory(Path.Combine(drive, "Video")).FullName;
            // Three 2-second files, 250,000 bytes each, are written in the drive's Video folder.
            VideoFile(driveVideos, "Canal", 2);
            VideoFile(driveVideos, "Dunes", 2);
            VideoFile(driveVideos, "Bridges", 2);
            StandInSettings.Set("RemovableDrives", "E:=" + drive);
            // The drive monitor looks at the drives each second.
            Pump(() => false, 1.2);
            Open();
            Assert.Empty(Titles());
            // With nothing in the library, Edit Library is disabled.
            Assert.Equal(ButtonState.Disabled, Button("EditLibraryPanel/btnEditLibrary").State);

            Press("MainPanel/btnLibrary");
            // Transfer opens the copy dialog, which lists the drive's three videos.
            Press("EditLibraryPanel/btnTransfer");
            NavDialog dialog = EditLibrary.dialogCopyFromPortable;
            NavGrid driveGrid = All(dialog).OfType<NavGrid>().Single();
            Assert.Equal(3, driveGrid.RowCount);
            driveGrid.SetRowSelectedAll(true, true);
            PressDialog(dialog, "btnCopy");
            Assert.Equal(new[] { "Bridges", "Canal", "Dunes" }, Titles());
            // The files are counted at any depth under the library folder, so copies in subfolders
            // count too.
            Assert.Equal(3, Directory.GetFiles(DataCache.Instance.VideoLibraryFolder, "*.avi", SearchOption.AllDirectories).Length);
            Assert.Equal(ButtonState.Normal, Button("EditLibraryPanel/btnEditLibrary").State);

            // A video only on the drive is listed while the drive is used, and leaves with the drive.
            VideoFile(driveVideos, "Aqueduct", 2);
            // Use Portable lists the library's videos together with those that exist only on the
            // drive.
            Press("EditLibraryPanel/btnUsePortable");
            Assert.Equal(new[] { "Aqueduct", "Bridges", "Canal", "Dunes" }, Titles());
            // Moving the folder away makes the drive vanish; the monitor notices within about a
            // second and the list drops back to the three copied videos.
            Directory.Move(drive, drive + ".out");
            Assert.True(Pump(() => Titles().Length == 3, 3), string.Join(",", Titles()));
            Assert.Equal(ButtonState.Disabled, Button("EditLibraryPanel/btnTransfer").State);
            Assert.Equal(ButtonState.Disabled, Button("EditLibraryPanel/btnUsePortable").State);
            Directory.Move(drive + ".out", drive);
            // Once the folder is moved back, the drive buttons are enabled again within 3 seconds.
            Assert.True(Pump(() => Button("EditLibraryPanel/btnTransfer").State == ButtonState.Normal, 3), "plug");
            Assert.Equal(ButtonState.Normal, Button("EditLibraryPanel/btnUsePortable").State);
        }

        [Fact]
        public void VideoVolumeAndLibraryChanges_FromTheMediator_ReachThePlayerAndTheList()
        {
            Videos(30, 500, "Harbour");
            Open();
            EventMediatorFacade.Publish(new EntertainmentVideoVolumeChangedEventArgs(30));
            // The volume reaches the controller as soon as Publish returns.
            Assert.Equal(30, _pane._dsController.Volume);

            Videos(30, 500, "Canal");
            // Rows added after the pane opened do not show until a library-changed event arrives.
            Assert.Equal(new[] { "Harbour" }, Titles());
            EventMediatorFacade.Publish(new EntertainmentLibraryChangedEventArgs(EntertainmentLib.Video));
            // The reload keeps the title order, so Canal comes before Harbour.
            Assert.Equal(new[] { "Canal", "Harbour" }, Titles());
        }
    }
}
