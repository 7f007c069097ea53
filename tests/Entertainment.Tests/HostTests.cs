/*
 * Checks that the host can create each of its four panes, music, video, cd and dvd, with its menu
 * buttons working. For each pane the OpticalDrives setting points drive D at a folder holding a
 * 2-second wav track or a DVD VIDEO_TS folder. Then the window is created and shown, its single
 * PaneBaseControl2D must be available, and a main-panel button must switch the menu to the panel
 * it leads to.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.StandIns;
using Xunit;

namespace Torrimex.Obdatra.Applications.Entertainment.Tests
{
    public class HostTests
    {
        [Fact]
        public void Host_GivesEachPaneWithItsMenuButtonsBound()
        {
            using (TempFolders folders = new TempFolders())
            {
                string cd = folders.Folder("CD");
                TempFolders.Wav(cd, "Track01.wav", 2);
                string dvd = folders.Folder("DVD/VIDEO_TS");
                File.WriteAllBytes(Path.Combine(dvd, "VTS_01_1.VOB"), new byte[300000]);
                // pane, optical drive, a button of the main panel that goes to another panel, that panel
                string[][] panes =
                {
                    new[] { "music", cd, "btnLibrary", "PlaylistLibraryPanel" },
                    new[] { "video", cd, "btnLibrary", "EditLibraryPanel" },
                    new[] { "cd", cd, "btnRecordCD", "RecordCDPanel" },
                    new[] { "dvd", Path.GetDirectoryName(dvd), "btnTransportMenu", "DVDTransportPanel" },
                };
                foreach (string[] pane in panes)
                {
                    // The drive is set before the window is created, so the pane sees this folder
                    // as the disc in drive D.
                    StandInSettings.Set("OpticalDrives", "D:=" + pane[1]);
                    using (Form window = Host.Program.CreateWindow(pane[0]))
                    {
                        window.Show();
                        Application.DoEvents();
                        PaneBaseControl2D shown = window.Controls.OfType<PaneBaseControl2D>().Single();
                        Assert.True(shown.Available, pane[0]);
                        // Starting from MainPanel means the button is looked up on the panel that
                        // is showing, whatever panel the pane opened on.
                        shown.ApplicationMenu.SetCurrentPanel("MainPanel");
                        shown.ApplicationMenu.GetButton("MainPanel", pane[2]).PerformClick();
                        Application.DoEvents();
                        Assert.Equal(pane[3], shown.ApplicationMenu.CurrentPanelName);
                    }
                }
                // The setting is cleared so that later tests see no optical drive.
                StandInSettings.Set("OpticalDrives", string.Empty);
            }
        }
    }
}
