/*
 * Tests the music jukebox pane end to end through the PaneTests base helpers. Each test builds a
 * library with Album and Playlist, opens the pane, presses menu buttons by "Panel/button" path and
 * checks the library grid, the library tree, the now-playing queue and the player's clip and
 * state. The helpers below read those views back as plain strings so that the asserts compare
 * arrays. Close followed by Open checks which settings the pane keeps. Timed behaviour such as
 * track ends is waited on with Pump, and the DataCache and GlobalProperties singletons carry the
 * library folder and settings between the test and the pane.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Torrimex.Obdatra.Applications.Navigation;
using Torrimex.Obdatra.Common.UI;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.SetupProperties;
using Xunit;
using static Torrimex.Obdatra.Applications.Entertainment.Tests.TempFolders;
using ButtonState = Torrimex.Obdatra.Common.UI.ButtonState;

namespace Torrimex.Obdatra.Applications.Entertainment.Tests
{
    /// <summary>
    /// The music jukebox pane as the host gives it, on a library built with the accessors (MusicLibrary.xml
    /// plus WAV files under \Artist\Album\ of the library folder, as the media server leaves them).
    /// </summary>
    public class HardDiscMusicTests : PaneTests<HardDiscMusicPaneForm>
    {
        public HardDiscMusicTests() : base("music", 0.2)
        {
        }

        #region Helpers

        /// <summary>
        /// The player and the display timer are stopped so they don't run on.
        /// </summary>
        protected override void StopPlayer()
        {
            _pane._HardDriveMusicDisplay._trackTimer.Stop();
            _pane._dsController.StopClip();
        }

        /// <summary>
        /// Clicks the library grid's row showing this text.
        /// </summary>
        private void SelectRow(string text)
        {
            // Matches column 1 text exactly; FindIndex gives -1 when no row matches, and the
            // assert then reports the missing text as its message.
            int row = _pane.LibraryGrid.Rows.ToList().FindIndex(r => r.Cells[1].Text == text);
            Assert.True(row >= 0, text);
            _pane.LibraryGrid.SetRowSelected(row, true, true);
        }

        private string[] GridRows()
        {
            // Album rows read "Name(Artist)" with no space, an album shared by several artists
            // reads "Name (Various Artists)", and playlist rows are the bare playlist name.
            return _pane.LibraryGrid.Rows.Select(r => r.Cells[1].Text).ToArray();
        }

        private string[] Branches()
        {
            // Only branches are taken: the NavImageLabel leaves that a clicked branch opens are
            // skipped, so this lists the top level of the tree.
            return _pane.LibraryTree.Controls.OfType<NavTreeBranch>().Select(b => b.Title).ToArray();
        }

        private string[] Queue()
        {
            // Joins the number cell and the title cell, so the first queued track of Purple Rain
            // reads "1 Lets Go (Prince)".
            return _pane._HardDriveMusicDisplay._tracksGrid.Rows.Select(r => r.Cells[0].Text + " " + r.Cells[1].Text).ToArray();
        }

        private string Playing()
        {
            // Backslashes become slashes first so the file name is cut out on any platform:
            // "...\Joni\Blue\River.wav" gives "River".
            return Path.GetFileNameWithoutExtension(_pane._dsController.ClipFile.Replace('\\', '/'));
        }

        /// <summary>
        /// Drags the progress marker to the percentage the way the mouse does: the bar's ends hold the
        /// marker's centre, half a marker (a quarter of the height) in from each side.
        /// </summary>
        private void DragMarkerTo(int percent)
        {
            Control marker = _pane._HardDriveMusicDisplay.trackProgressionMarker1;
            // Integer arithmetic: a marker 20 high gives Max(4, 10) / 2 = 5; a marker 6 high is
            // held at Max(4, 3) / 2 = 2.
            int half = Math.Max(4, marker.Height / 2) / 2;
            // With half = 5 and a width of 200, 50 percent lands at 5 + 190 * 50 / 100 = 100, the
            // bar's middle.
            DragTo(marker, half + (marker.Width - 2 * half) * percent / 100, 5);
        }

        #endregion

        #region Jobs

        [Fact]
        public void Browse_ViewByAndFilterRedraw_AndComeBackAtTheNextStart()
        {
            Album("Joni", "Blue", "Folk", 1, "River");
            Album("Prince", "Purple Rain", "Pop", 1, "Kiss");
            Playlist("Road", "Kiss");
            // Blue has no small image (left out of the library file): the views list it all the same.
            string file = Path.Combine(DataCache.Instance.MusicLibraryFolder, "MusicLibrary.xml");
            XDocument xml = XDocument.Load(file);
            // Compares LocalName so the removal works whatever namespace the library file uses.
            xml.Descendants().Where(e => e.Name.LocalName == "ImageURLSmall" && e.Value.Contains("Blue")).Remove();
            xml.Save(file);
            Open();
            Assert.True(_pane.LibraryGrid.Visible);
            Assert.Equal(new[] { "Blue(Joni)", "Purple Rain(Prince)" }, GridRows());

            // The view button cycles through four views: albums in the grid, artists in the tree,
            // genres in the tree, playlists in the grid.
            Press("MainPanel/btnViewBy");
            Assert.True(_pane.LibraryTree.Visible);
            Assert.False(_pane.LibraryGrid.Visible);
            Assert.Equal(new[] { "Joni", "Prince" }, Branches());
            Press("MainPanel/btnViewBy");
            Assert.Equal(new[] { "Folk", "Pop" }, Branches());
            Press("MainPanel/btnViewBy");
            Assert.True(_pane.LibraryGrid.Visible);
            Assert.Equal(new[] { "Road" }, GridRows());
            // Two more presses go round to the artist view, the view that is checked after
            // reopening.
            Press("MainPanel/btnViewBy");
            Press("MainPanel/btnViewBy");
            // The filter cycles all, A-G, H-M, N-S, T-Z, so three presses land on N-S and Joni
            // drops out.
            Press("MainPanel/btnFilterBy");
            Press("MainPanel/btnFilterBy");
            Press("MainPanel/btnFilterBy");
            Assert.Equal("N-S", Button("MainPanel/btnFilterBy").AdditionalButtonText);
            Assert.Equal(new[] { "Prince" }, Branches());

            Close();
            // After reopening, both the view and the filter are restored as they were left.
            Open();
            Assert.Equal("Artist", Button("MainPanel/btnViewBy").AdditionalButtonText);
            Assert.Equal("N-S", Button("MainPanel/btnFilterBy").AdditionalButtonText);
            Assert.True(_pane.LibraryTree.Visible);
            Assert.Equal(new[] { "Prince" }, Branches());
        }

        [Fact]
        public void Play_FillsNowPlaying_SeeksPausesSkips_AndSavesShuffleAndRepeat()
        {
            Album("Prince", "Purple Rain", "Pop", 100, "Lets Go", "Take Me");
            Open();
            // Play stays disabled until a library row is selected.
            Assert.Equal(ButtonState.Disabled, Button("MainPanel/btnPlay").State);
            SelectRow("Purple Rain(Prince)");
            Press("MainPanel/btnPlay");

            Assert.True(_pane._HardDriveMusicDisplay.Visible);
            Assert.False(_pane.LibraryGrid.Visible);
            Assert.Equal(new[] { "1 Lets Go (Prince)", "2 Take Me (Prince)" }, Queue());
            string[] header = _pane._HardDriveMusicDisplay.Controls.OfType<Label>().Select(l => l.Text).ToArray();
            Assert.Contains("Prince - Purple Rain", header);
            // The second header label combines genre, label, year and length; the 01:40 matches
            // the 100 passed to Album.
            Assert.Contains(header, text => text.Contains("Pop") && text.Contains("Sire") && text.Contains("2001") && text.Contains("01:40"));
            Assert.Equal("Lets Go", Playing());
            Assert.Equal(PlayState.Running, _pane._dsController.playState);
            Assert.Equal("Pause", Button("PlayMusicPanel/btnPlay").Text);
            Assert.True(Pump(() => _pane._HardDriveMusicDisplay.trackProgressionMarker1.Value >= 1, 3), "the marker follows");

            DragMarkerTo(50);
            // The player's position follows the dragged marker; the zoom keys then move it by 4
            // each way, 50 to 54 and back.
            Assert.Equal(50, _pane._dsController.GetPosition());
            _pane.ZoomEvent(Keys.Add);
            Assert.Equal(54, _pane._dsController.GetPosition());
            _pane.ZoomEvent(Keys.Subtract);
            Assert.Equal(50, _pane._dsController.GetPosition());

            Press("PlayMusicPanel/btnPlay");
            Assert.Equal(PlayState.Paused, _pane._dsController.playState);
            Assert.Equal("Play", Button("PlayMusicPanel/btnPlay").Text);
            Press("PlayMusicPanel/btnPlay");
            Assert.Equal(PlayState.Running, _pane._dsController.playState);
            Press("PlayMusicPanel/btnNext");
            Assert.Equal("Take Me", Playing());
            Press("PlayMusicPanel/btnPrevious");
            Assert.Equal("Lets Go", Playing());
            // Dragging to the end runs the track out, and the queue goes on to the next track
            // without a button press.
            DragMarkerTo(100);
            Assert.True(Pump(() => Playing() == "Take Me", 3), "at the end of a track the next one plays");

            Press("PlayMusicPanel/btnShuffle");
            Press("PlayMusicPanel/btnRepeat");
            Close();
            // Shuffle and repeat are both restored on reopening, in the button texts and in the
            // display's _shuffle field.
            Open();
            Assert.Equal("On", Button("PlayMusicPanel/btnShuffle").AdditionalButtonText);
            Assert.Equal("On", Button("PlayMusicPanel/btnRepeat").AdditionalButtonText);
            Assert.True(_pane._HardDriveMusicDisplay._shuffle);
        }

        [Fact]
        public void Queue_AppendsTheSelectionsTracksNotYetQueued()
        {
            Album("Joni", "Blue", "Folk", 10, "River", "Carey");
            Album("Prince", "Purple Rain", "Pop", 10, "Kiss");
            Album("Prince", "Sign", "Pop", 10, "Starfish");
            Playlist("Road", "Kiss", "River", "Starfish");
            Open();
            SelectRow("Blue(Joni)");
            Press("MainPanel/btnPlay");
            Press("PlayMusicPanel/btnSelectMusic");
            // Back in the library, Queue is disabled until a row is selected.
            Assert.Equal(ButtonState.Disabled, Button("MainPanel/btnQueue").State);
            SelectRow("Purple Rain(Prince)");
            SelectRow("Blue(Joni)");
            // Both selected albums are queued, but Blue's tracks are already in the queue, so only
            // Kiss is appended and River keeps playing.
            Press("MainPanel/btnQueue");
            Assert.Equal(new[] { "1 River (Joni)", "2 Carey (Joni)", "3 Kiss (Prince)" }, Queue());
            Assert.True(_pane._HardDriveMusicDisplay.Visible);
            Assert.Equal("River", Playing());

            Press("PlayMusicPanel/btnSelectMusic");
            // Three presses step albums, artists, genres, playlists; of Road's three tracks only
            // Starfish is not yet queued.
            Press("MainPanel/btnViewBy");
            Press("MainPanel/btnViewBy");
            Press("MainPanel/btnViewBy");
            SelectRow("Road");
            Press("MainPanel/btnQueue");
            Assert.Equal(new[] { "1 River (Joni)", "2 Carey (Joni)", "3 Kiss (Prince)", "4 Starfish (Prince)" }, Queue());
            Assert.Equal("River", Playing());
        }

        [Fact]
        public void SelectMusicAndReturn_MoveBetweenLibraryAndNowPlaying_ScrollersScrollTheGrid()
        {
            for (int i = 0; i < 12; i++)
            {
                // Twelve albums named Album00 to Album11, one track each, so the grid has twelve
                // rows.
                Album("Artist", "Album" + i.ToString("00"), "Pop", 10, "Track" + i);
            }
            Open();
            Press("MainPanel/btnScroll");
            NavScroller scroller = Scroller;
            Assert.Equal(12, scroller.Maximum);
            // Scroller values start at 1, so value 3 puts row index 2 at the top of the grid.
            scroller.Value = 3;
            Assert.Equal(2, _pane.LibraryGrid.CurrentTopRowIndex);
            scroller.Controls.OfType<System.Windows.Forms.Button>().Single(b => b.Text == "Close").PerformClick();
            Assert.Equal("MainPanel", _pane.ApplicationMenu.CurrentPanelName);
            // The on-pane scroll buttons, from the top: Top, Page Up, Up, Down, Page Down, Bottom.
            Call(_pane._scrollButtons, "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 5, 1, 0));
            Assert.Equal(0, _pane.LibraryGrid.CurrentTopRowIndex);
            Assert.Equal(1, scroller.Value);

            SelectRow("Album03(Artist)");
            Press("MainPanel/btnPlay");
            Assert.Equal("MJBTitlePlaying", _pane.PageTitle);
            Press("PlayMusicPanel/btnSelectMusic");
            Assert.False(_pane._HardDriveMusicDisplay.Visible);
            Assert.True(_pane.LibraryGrid.Visible);
            // Going back to the library clears the earlier selection, so Play needs a new choice.
            Assert.Empty(_pane.LibraryGrid.SelectedRowCodes());
            Assert.Equal("MJBTitleSelect", _pane.PageTitle);
            // Return goes back to the now-playing view without restarting the queue: Track3 is
            // still the clip.
            Press("MainPanel/btnReturn");
            Assert.True(_pane._HardDriveMusicDisplay.Visible);
            Assert.Equal("PlayMusicPanel", _pane.ApplicationMenu.CurrentPanelName);
            Assert.Equal("Track3", Playing());
        }

        [Fact]
        public void Mediator_VolumeSetsThePlayer_NewLibraryLocationIsReloaded()
        {
            Album("Joni", "Blue", "Folk", 10, "River");
            Open();
            // Setting the shared volume property reaches the open pane's player straight away.
            GlobalProperties.Instance.EntertainmentMusicVolume = 80;
            Assert.Equal(80, _pane._dsController.Volume);
            GlobalProperties.Instance.EntertainmentMusicVolume = 50;

            // The cache is pointed at a new folder before Album writes there, so the new library
            // holds only Debut.
            DataCache.Instance.MusicLibraryFolder = _folders.Folder("OtherLibrary");
            DataCache.Instance.Reset();
            Album("Bjork", "Debut", "Pop", 10, "Venus");
            // Changing the library location property makes the open pane reload its grid from the
            // new folder.
            GlobalProperties.Instance.EntertainmentMusicLibraryLocation = DataCache.Instance.MusicLibraryFolder;
            Assert.Equal(new[] { "Debut(Bjork)" }, GridRows());
            SelectRow("Debut(Bjork)");
            Press("MainPanel/btnPlay");
            Assert.Equal("Venus", Playing());
            Assert.Equal(PlayState.Running, _pane._dsController.playState);
        }

        #endregion

        #region Rules

        [Fact]
        public void LetterFilter_EachRangeTakesBothEndLetters_AlbumsByNameArtistsByArtist()
        {
            // The artists are paired so that their letter ranges differ from their albums' ranges;
            // "1999" starts with no letter and falls in no range.
            string[] albums = { "1999", "Abba", "Gold", "Help", "Moon", "Nova", "Sun", "Tide", "Zoo" };
            string[] artists = { "Zed", "Sam", "Tom", "Nat", "Hal", "Max", "Abe", "Gus", "Bo" };
            for (int i = 0; i < albums.Length; i++)
            {
                Album(artists[i], albums[i], "Pop", 1, "T" + i);
            }
            Open();
            // Unfiltered, all nine albums show, including 1999.
            Assert.Equal(9, GridRows().Length);
            string[][] expected = { new[] { "Abba", "Gold" }, new[] { "Help", "Moon" }, new[] { "Nova", "Sun" }, new[] { "Tide", "Zoo" } };
            foreach (string[] range in expected)
            {
                Press("MainPanel/btnFilterBy");
                // Cuts each row at '(' to drop the artist and compare album names alone.
                Assert.Equal(range, GridRows().Select(row => row.Substring(0, row.IndexOf('('))).ToArray());
            }
            Press("MainPanel/btnViewBy");
            // The filter stays on T-Z when the view changes, but in the artist view it is applied
            // to artist names: Tom and Zed.
            Assert.Equal(new[] { "Tom", "Zed" }, Branches());
            Press("MainPanel/btnFilterBy");
            // A fifth press goes back to showing all, here the nine artists in name order.
            Assert.Equal(artists.OrderBy(a => a).ToArray(), Branches());
            Press("MainPanel/btnFilterBy");
            Assert.Equal(new[] { "Abe", "Bo", "Gus" }, Branches());
        }

        [Fact]
        public void AlbumNameOfSeveralArtists_ShowsOnceAsVariousArtists_AndPlaysAllOfThem()
        {
            Album("Joni", "Hits", "Folk", 10, "Help Me");
            Album("Prince", "Hits", "Pop", 10, "Kiss");
            Album("Zed", "Hits", "Pop", 10, "Zap");
            Album("Prince", "Purple Rain", "Pop", 10, "Take Me");
            Open();
            // Three artists share the album name Hits, which shows as one row while Purple Rain
            // keeps its single artist.
            Assert.Equal(new[] { "Hits (Various Artists)", "Purple Rain(Prince)" }, GridRows());
            SelectRow("Hits (Various Artists)");
            Press("MainPanel/btnPlay");
            // Playing the shared name queues every artist's track under that name.
            Assert.Equal(new[] { "1 Help Me (Joni)", "2 Kiss (Prince)", "3 Zap (Zed)" }, Queue());

            Press("PlayMusicPanel/btnSelectMusic");
            Press("MainPanel/btnViewBy");
            NavTreeBranch prince = _pane.LibraryTree.Controls.OfType<NavTreeBranch>().Single(b => b.Title == "Prince");
            // Clicking a branch opens its albums as leaves placed right after it; TakeWhile stops
            // at the next control that is not a leaf.
            Call(prince, "OnClick", EventArgs.Empty);
            Control[] leaves = _pane.LibraryTree.Controls.Cast<Control>().SkipWhile(c => c != prince).Skip(1).TakeWhile(c => c is NavImageLabel).ToArray();
            Assert.Equal(new[] { "Hits", "Purple Rain" }, leaves.Select(l => l.Text).ToArray());
            // Under an artist, Hits queues only that artist's track, not the whole shared album.
            Call(leaves[0], "OnClick", EventArgs.Empty);
            Press("MainPanel/btnPlay");
            Assert.Equal(new[] { "1 Kiss (Prince)" }, Queue());
        }

        [Fact]
        public void EndOfQueue_RepeatOnStartsAgain_RepeatOffStopsAndTheButtonReadsPlay()
        {
            // One-second tracks let the queue run out within the Pump limits.
            Album("Joni", "Blue", "Folk", 1, "River", "Carey");
            Open();
            SelectRow("Blue(Joni)");
            Press("MainPanel/btnPlay");
            Press("PlayMusicPanel/btnRepeat");
            Assert.Equal("On", Button("PlayMusicPanel/btnRepeat").AdditionalButtonText);
            Assert.True(Pump(() => Playing() == "Carey", 3));
            // With repeat on, the queue starts again from River after Carey ends.
            Assert.True(Pump(() => Playing() == "River", 3), "repeat starts the queue again");

            Press("PlayMusicPanel/btnRepeat");
            // With repeat off, the player stops at the end, keeps Carey as its last clip and the
            // button text goes back to Play.
            Assert.True(Pump(() => _pane._dsController.playState == PlayState.Stopped, 4), "the queue's end stops");
            Assert.Equal("Carey", Playing());
            Assert.Equal("Play", Button("PlayMusicPanel/btnPlay").Text);
        }

        [Fact]
        public void MissingFiles_AreSkipped_AQueueOfMissingFilesEndsEvenOnRepeat()
        {
            Album("Joni", "Blue", "Folk", 10, "River", "Carey", "Case");
            Album("Prince", "Gone", "Pop", 10, "One", "Two", "Three");
            string library = DataCache.Instance.MusicLibraryFolder;
            // River's file is removed and every file of Gone goes with its artist folder, while
            // the library file still lists them.
            File.Delete(Path.Combine(library, "Joni", "Blue", "River.wav"));
            Directory.Delete(Path.Combine(library, "Prince"), true);
            Open();
            SelectRow("Blue(Joni)");
            Press("MainPanel/btnPlay");
            // Playback skips the missing River and starts at Carey.
            Assert.Equal("Carey", Playing());
            Assert.Equal(PlayState.Running, _pane._dsController.playState);

            // Repeat is turned on before Gone is played, so the check also covers a queue that
            // could go round again.
            Press("PlayMusicPanel/btnRepeat");
            Press("PlayMusicPanel/btnSelectMusic");
            SelectRow("Gone(Prince)");
            Press("MainPanel/btnPlay");
            // With no playable file in the queue, no clip is set and the player does not run, even
            // with repeat on.
            Assert.Equal(string.Empty, _pane._dsController.ClipFile);
            Assert.NotEqual(PlayState.Running, _pane._dsController.playState);
        }

        #endregion
    }
}
