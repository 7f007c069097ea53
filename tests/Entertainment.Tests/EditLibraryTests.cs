/*
 * Drives the music pane's library dialogs through the host. Each step presses a button by name on
 * whichever menu is showing (the open dialog's, else the pane's), answers the pane's prompt boxes
 * and reads dialog lists back as text rows. Library content is seeded and read through the shared
 * DataCache and its MusicLibrary data set. Folders under _folders.Root act as removable drives
 * through the RemovableDrives setting. Portable-drive tests depend on the drive monitor's polling,
 * so they wait with Pump, and Restart resets both the monitor and the cache to mimic a fresh run.
 * The last test calls EditLibraryController directly, without the pane.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.Common.UI;
using Torrimex.Obdatra.Data.GlobalData;
using Torrimex.Obdatra.Data.LocalData;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.StandIns;
using Torrimex.Obdatra.UI;
using Xunit;
using static Torrimex.Obdatra.Applications.Entertainment.Tests.TempFolders;

namespace Torrimex.Obdatra.Applications.Entertainment.Tests
{
    /// <summary>
    /// The library-editing dialogs as the music pane opens them (host -> pane -> its menu -> the dialogs' menus),
    /// and the EditLibraryController calls of the CD pane.
    /// </summary>
    public class EditLibraryTests : PaneTests<HardDiscMusicPaneForm>
    {
        public EditLibraryTests() : base("music", 0.2)
        {
        }

        #region Helpers

        /// <summary>
        /// The display timer is stopped so it doesn't run on.
        /// </summary>
        protected override void StopPlayer()
        {
            _pane._HardDriveMusicDisplay._trackTimer.Stop();
        }

        /// <summary>
        /// A portable drive folder laid out as PortableDriveController does: Music\Artist\Album\tracks with
        /// Folder.jpg; drive is "E:=folder;..." for the RemovableDrives setting.
        /// </summary>
        private string Drive(string name, string artist, string album, params string[] tracks)
        {
            // The album folder is created along with any missing parents, and each track is a
            // one-second WAV. The drive root is returned, so a second call with the same name adds
            // another album to the same drive.
            string folder = Directory.CreateDirectory(Path.Combine(_folders.Root, name, "Music", artist, album)).FullName;
            foreach (string track in tracks)
            {
                Wav(folder, track + ".wav", 1);
            }
            Jpeg(Path.Combine(folder, "Folder.jpg"));
            return Path.Combine(_folders.Root, name);
        }

        private static void Jpeg(string file)
        {
            // An 8x8 blank bitmap is enough to give the folder a real JPEG file for the image
            // lists.
            using (Bitmap image = new Bitmap(8, 8))
            {
                image.Save(file, ImageFormat.Jpeg);
            }
        }

        /// <summary>
        /// The key of the dialog showing, or null.
        /// </summary>
        private string OpenDialog()
        {
            // Only the first visible dialog is taken here, while Dialog below requires exactly one
            // and throws otherwise.
            NavDialog dialog = All(_pane).OfType<NavDialog>().FirstOrDefault(d => d.Visible);
            return (dialog == null) ? null : dialog.Key;
        }

        private NavDialog Dialog()
        {
            return All(_pane).OfType<NavDialog>().Single(d => d.Visible);
        }

        /// <summary>
        /// Presses a button of the menu showing: the open dialog's, else the pane's current panel.
        /// </summary>
        private new void Press(string button)
        {
            // Hides the base Press and takes a bare button name, looked up on whichever panel the
            // chosen menu currently shows. The name becomes the assertion message when the button
            // is missing or disabled.
            NavMenu menu = (OpenDialog() == null) ? _pane.ApplicationMenu : Dialog().DialogMenu;
            MultiButton pressed = menu.GetButton(menu.CurrentPanelName, button);
            Assert.True(pressed != null && pressed.Enabled, button);
            pressed.PerformClick();
            // DoEvents lets the click's queued window messages run before the next step reads the
            // UI.
            Application.DoEvents();
        }

        /// <summary>
        /// The rows of the open dialog's list (0: first, 1: second) as their cells' text.
        /// </summary>
        private string[] Rows(int list = 0)
        {
            // Cell texts are joined by single spaces and trimmed, so a playlist selector row
            // reads, for example, "Playlist1 0" for a name with 0 tracks.
            return List(list).Rows.Select(r => string.Join(" ", r.Cells.Select(c => c.Text)).Trim()).ToArray();
        }

        private NavGrid List(int list)
        {
            // The list number picks a grid by its order among the dialog's NavGrid controls as
            // they are enumerated.
            return All(Dialog()).OfType<NavGrid>().ElementAt(list);
        }

        /// <summary>
        /// Clicks the rows of the open dialog's list that end with the given texts.
        /// </summary>
        private void Select(int list, params string[] texts)
        {
            foreach (string text in texts)
            {
                // The first row ending with the text is clicked, so each text must end only one
                // row. A missing row fails with the text as the message.
                int row = Array.FindIndex(Rows(list), r => r.EndsWith(text));
                Assert.True(row >= 0, text);
                List(list).SetRowSelected(row, true, true);
            }
        }

        private TextBox Field(string caption)
        {
            return Field(Dialog(), caption);
        }

        /// <summary>
        /// Checks the pane's message and presses its button.
        /// </summary>
        private void Answer(string message, string button)
        {
            // Exactly one visible label with exactly this text must show inside a visible parent,
            // and exactly one visible button with the given caption must sit under that same
            // parent.
            Label text = All(_pane).OfType<Label>().Single(l => l.Visible && l.Parent.Visible && l.Text == message);
            All(text.Parent).OfType<Button>().Single(b => b.Visible && b.Text == button).PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// Shows the pane as a new run of the program does: the data cache read afresh from its files, no
        /// handlers of closed panes on the drive monitor.
        /// </summary>
        private void Restart()
        {
            ResetDriveMonitor();
            DataCache.Instance.Reset();
            Open();
        }

        private static string[] PlaylistTracks(string playlist)
        {
            MusicLibrary library = Library();
            // The playlist is found by name, then its track rows are sorted by Position and
            // printed as "position name", for example "1 One".
            int id = Id(library.PlayList, "Name='" + playlist + "'");
            return library.PlayListTrack.Select("PlayListID=" + id, "Position")
                .Select(r => ((MusicLibrary.PlayListTrackRow)r).Position + " " + ((MusicLibrary.PlayListTrackRow)r).TrackRow.Name).ToArray();
        }

        #endregion

        [Fact]
        public void MaintainPlaylist_BuildsAPlaylistThePaneLists()
        {
            // The library is seeded with one album of three tracks before the pane opens.
            Album("Artist A", "Album One", "Rock", 1, "One", "Two", "Three");
            Open();
            Press("btnLibrary");
            Press("btnMaintainPlaylist");
            Assert.Equal("maintain_playlist", OpenDialog());
            Assert.Equal("Playlist1", Field("Name").Text);

            // Add with nothing chosen only raises a prompt. The second press, after One and Three
            // are chosen in the library list, appends them to the playlist list in that order.
            Press("btnAddTrack");
            Answer("Select the tracks to add to the playlist.", "OK");
            Select(0, "One", "Three");
            Press("btnAddTrack");
            Assert.Equal(new[] { "1 One (Artist A)", "2 Three (Artist A)" }, Rows(1));
            Select(1, "One (Artist A)");
            // Move down swaps the selected row with the next one and Move up swaps it back,
            // renumbering the positions each time.
            Press("btnMoveDown");
            Assert.Equal(new[] { "1 Three (Artist A)", "2 One (Artist A)" }, Rows(1));
            Press("btnMoveUp");
            Assert.Equal(new[] { "1 One (Artist A)", "2 Three (Artist A)" }, Rows(1));
            Select(0, "Two");
            Press("btnAddTrack");
            Select(1, "Three (Artist A)");
            // Removing Three after Two was added leaves positions 1 and 2 with no gap.
            Press("btnRemoveTrack");
            Assert.Equal(new[] { "1 One (Artist A)", "2 Two (Artist A)" }, Rows(1));
            // A name of a single space is refused with a prompt, and the rename succeeds once a
            // real name is entered.
            Field("Name").Text = " ";
            Press("btnRename");
            Answer("Enter a name for the playlist.", "OK");
            Field("Name").Text = "Road Trip";
            Press("btnRename");
            // The view-by choice is saved as the dialog's state.
            Press("btnViewBy");
            Assert.Equal("Artist", ((EntertainmentState)DataCache.Instance.GetDataSet(typeof(EntertainmentState))).State.FindByStateName("HDMViewPlaylistBy").StateValue);
            Press("btnDone");
            Assert.Null(OpenDialog());

            // The saved playlist holds the tracks in their final order, and its Tracks column
            // counts them.
            Assert.Equal(new[] { "1 One", "2 Two" }, PlaylistTracks("Road Trip"));
            Assert.Equal(2, ((MusicLibrary.PlayListRow)Library().PlayList.Select("Name='Road Trip'")[0]).Tracks);
            Press("btnReturn");
            // The pane's view changes on each press. The loop stops when the button's extra text
            // reads Playlist, and the grid then lists playlists by name.
            while (_pane.ApplicationMenu.GetButton("MainPanel", "btnViewBy").AdditionalButtonText != "Playlist")
            {
                Press("btnViewBy");
            }
            Assert.Equal(new[] { "Road Trip" }, _pane.LibraryGrid.Rows.Select(r => r.Cells[1].Text).ToArray());
        }

        [Fact]
        public void MaintainPlaylist_NamesNewOnesByTheLowestFreeNumberAndChoosesOrDeletesExistingOnes()
        {
            Album("Artist A", "Album One", "Rock", 1, "One");
            Open();
            Press("btnLibrary");
            Press("btnMaintainPlaylist");
            // Renaming the first new playlist to Playlist2 frees the number 1, so the next new one
            // is Playlist1 and the one after that is Playlist3.
            Field("Name").Text = "Playlist2";
            Press("btnRename");
            Press("btnDone");
            Press("btnMaintainPlaylist");
            Assert.Equal("Playlist1", Field("Name").Text);
            Press("btnDone");
            Press("btnMaintainPlaylist");
            Assert.Equal("Playlist3", Field("Name").Text);

            Press("btnSelectPlaylist");
            Assert.Equal("select_playlist", OpenDialog());
            // Each Done keeps the new playlist even when it is empty, as the 0 counts show.
            Assert.Equal(new[] { "Playlist1 0", "Playlist2 0", "Playlist3 0" }, Rows());
            Press("btnSelectFromList");
            Answer("Select a playlist.", "OK");
            Select(0, "Playlist2 0");
            Press("btnSelectFromList");
            Assert.Equal("Playlist2", Field("Name").Text);
            Press("btnDeletePlaylist");
            // No returns to the playlist being edited. Yes deletes it and falls back to the
            // selector, which no longer lists it.
            Answer("Delete the playlist Playlist2?", "No");
            Assert.Equal("maintain_playlist", OpenDialog());
            Press("btnDeletePlaylist");
            Answer("Delete the playlist Playlist2?", "Yes");
            Assert.Equal("select_playlist", OpenDialog());
            Assert.Equal(new[] { "Playlist1 0", "Playlist3 0" }, Rows());
            Press("btnReturn");
            Assert.Null(OpenDialog());
            Assert.Equal(new[] { "Playlist1", "Playlist3" }, Column(Library(true).PlayList, "Name"));
        }

        [Fact]
        public void ModifyLibraryFile_ChangesATrackChoosesTheAlbumImageAndDeletesATrack()
        {
            Album("Artist A", "Album One", "Rock", 1, "One", "Two");
            // Two extra images go into the album's folder under the library, giving choose_image
            // something to list.
            string albumFolder = Path.Combine(DataCache.Instance.MusicLibraryFolder, "Artist A", "Album One");
            Jpeg(Path.Combine(albumFolder, "Cover.jpg"));
            Jpeg(Path.Combine(albumFolder, "Back.jpg"));
            Playlist("Playlist1", "One", "Two");
            Open();
            Press("btnLibrary");
            Press("btnModifyLibrary");
            Assert.Equal("music_dialog_two_by_two", OpenDialog());
            // Save with no track chosen only prompts.
            Press("btnSave");
            Answer("Select the track to change.", "OK");

            // Selecting track 1 fills the Title, Artist and Genre boxes from the library. Save
            // then writes the edited values, which are read back through the track's artist and
            // genre rows.
            Select(0, "1  One");
            Assert.Equal(new[] { "One", "Artist A", "Rock" }, new[] { Field("Title").Text, Field("Artist").Text, Field("Genre").Text });
            Field("Title").Text = "Uno";
            Field("Artist").Text = "Artista";
            Field("Genre").Text = "Pop";
            Press("btnSave");
            MusicLibrary library = Library(true);
            MusicLibrary.TrackRow uno = (MusicLibrary.TrackRow)library.Track.Select("Name='Uno'").Single();
            Assert.Equal("Artista", uno.TrackAlbumArtistRow.ArtistRow.ArtistName);
            Assert.Equal("Pop", uno.TrackAlbumGenreRow.GenreRow.Genre);
            // The list row reads the album with its artist, then the track number and title.
            Assert.Contains("Album One(Artist A) 1  Uno", Rows());

            Press("btnChooseImage");
            Assert.Equal("choose_image", OpenDialog());
            Assert.Equal(new[] { "Back.jpg", "Cover.jpg" }, Rows());
            Select(0, "Cover.jpg");
            Press("btnSelect");
            Assert.Equal("music_dialog_two_by_two", OpenDialog());
            MusicLibrary.AlbumRow album = Library(true).Album[0];
            // Choosing an image sets both the small and large image URLs to the file's path under
            // the library folder, starting with a backslash.
            Assert.Equal("\\Artist A\\Album One\\Cover.jpg", album.ImageURLSmall);
            Assert.Equal(album.ImageURLSmall, album.ImageURLLarge);

            // A deleted track leaves its playlists, which stay numbered and counted.
            Press("btnDeleteTrack");
            Answer("Delete Uno from the library?", "Yes");
            // Playlist1 held Uno and Two. After the delete, Two is renumbered 1 and Tracks drops
            // from 2 to 1.
            Assert.Equal(new[] { "Album One(Artist A) 2  Two" }, Rows());
            Assert.Equal(new[] { "1 Two" }, PlaylistTracks("Playlist1"));
            Assert.Equal(1, Library(true).PlayList[0].Tracks);
            Press("btnReturn");
            Assert.Null(OpenDialog());
        }

        [Fact]
        public void TransferFromPortable_CopiesTheChosenAlbumsIntoTheLibrary()
        {
            // Both albums go under the same folder E, whose root is mapped to E:.
            StandInSettings.Set("RemovableDrives", "E:=" + Drive("E", "Artist A", "Album One", "01 Intro"));
            Drive("E", "Artist B", "Album Two", "01 Alpha", "02 Beta");
            Open();
            List<bool> busy = new List<bool>();
            // SystemBusy is static, so the handler sees every busy notice raised during the copy:
            // one showing the unavailable screen, then one clearing it.
            EditLibrary.SystemBusy += delegate(object sender, SystemBusyEventArgs e) { busy.Add(e.ShowUnavailable); };
            Press("btnLibrary");
            Press("btnTransfer");
            Assert.Equal("music_dialog_transfer_media", OpenDialog());
            Assert.Equal(new[] { "Album One (Artist A)", "Album Two (Artist B)" }, Rows());
            Press("btnCopy");
            Answer("Select the albums to transfer.", "OK");
            Select(0, "Album Two (Artist B)");
            // After the prompt, only the chosen album is copied, and the dialog closes when the
            // copy ends.
            Press("btnCopy");

            Assert.Null(OpenDialog());
            Assert.Equal(new[] { true, false }, busy);
            string copied = Path.Combine(DataCache.Instance.MusicLibraryFolder, "Artist B", "Album Two");
            // The copy lands in the library under artist and album folders, tracks and Folder.jpg
            // alike. The album is recorded as not portable, with URLs relative to the library
            // folder.
            Assert.True(File.Exists(Path.Combine(copied, "02 Beta.wav")) && File.Exists(Path.Combine(copied, "Folder.jpg")));
            MusicLibrary library = Library(true);
            MusicLibrary.AlbumRow album = library.Album[0];
            Assert.Equal(1, library.Album.Count);
            Assert.False(album.PortableDrive);
            Assert.Equal("\\Artist B\\Album Two\\Folder.jpg", album.ImageURLSmall);
            Assert.Equal(new[] { "\\Artist B\\Album Two\\01 Alpha.wav", "\\Artist B\\Album Two\\02 Beta.wav" }, Column(library.Track, "URL"));
            Assert.Equal(new[] { "Album Two(Artist B)" }, _pane.LibraryGrid.Rows.Select(r => r.Cells[1].Text).ToArray());
        }

        [Fact]
        public void TransferFromPortable_AsksForTheDriveWhenThereAreTwo()
        {
            string e = Drive("E", "Artist A", "Album One", "01 Intro"), f = Drive("F", "Artist F", "Album Eff", "01 Eff");
            StandInSettings.Set("RemovableDrives", "E:=" + e + ";F:=" + f);
            Open();
            Press("btnLibrary");
            Press("btnTransfer");
            // With two removable drives the transfer first asks for one. Rows end with the drive
            // folder paths, so the F folder path selects F.
            Assert.Equal("select_drive_drop_down", OpenDialog());
            Assert.Equal(2, Rows().Length);
            Press("btnSelect");
            Answer("Select a drive.", "OK");
            Select(0, f);
            Press("btnSelect");
            Assert.Equal("music_dialog_transfer_media", OpenDialog());
            Assert.Equal(new[] { "Album Eff (Artist F)" }, Rows());
        }

        [Fact]
        public void UsePortableDrive_AddsTheDrivesMusicUntilTheDriveIsRemoved()
        {
            string drive = Path.Combine(_folders.Root, "E");
            StandInSettings.Set("RemovableDrives", "E:=" + drive);
            Album("Artist A", "Album One", "Rock", 1, "One");
            Open();
            Press("btnLibrary");
            // The drive folder does not exist yet, so both drive buttons start disabled.
            Assert.False(Button("PlaylistLibraryPanel/btnTransfer").Enabled || Button("PlaylistLibraryPanel/btnUsePortable").Enabled);
            // The monitor looks at the drives each second: it sees the drive missing, then inserted.
            Pump(() => false, 1.2);
            // Creating the folder counts as the drive being inserted, and the monitor must enable
            // Use Portable within the wait.
            Drive("E", "Artist C", "Album Three", "01 Drive Song");
            Assert.True(Pump(() => Button("PlaylistLibraryPanel/btnUsePortable").Enabled, 5));
            Assert.True(Button("PlaylistLibraryPanel/btnTransfer").Enabled);
            Press("btnUsePortable");
            MusicLibrary library = Library(true);
            MusicLibrary.AlbumRow portable = (MusicLibrary.AlbumRow)library.Album.Select("Name='Album Three'").Single();
            // The album stays marked portable, and its track keeps an absolute path on the drive
            // instead of being copied.
            Assert.True(portable.PortableDrive);
            string url = portable.GetTrackRows().Single().URL;
            Assert.Equal(Path.Combine(drive, "Music", "Artist C", "Album Three", "01 Drive Song.wav"), url.Replace('\\', '/'));
            Assert.Contains("Album Three(Artist C)", _pane.LibraryGrid.Rows.Select(r => r.Cells[1].Text));
            // A playlist holding the drive song shows that the removal also reaches playlists.
            Playlist("Playlist1", "01 Drive Song");

            // Renaming the folder away counts as the drive being removed. The buttons are disabled
            // again, the portable album leaves the library and the playlist is left with 0 tracks.
            Directory.Move(drive, drive + "-out");
            Assert.True(Pump(() => !Button("PlaylistLibraryPanel/btnTransfer").Enabled, 5));
            Assert.False(Button("PlaylistLibraryPanel/btnUsePortable").Enabled);
            library = Library(true);
            Assert.Equal(new[] { "Album One" }, Column(library.Album, "Name"));
            Assert.Equal(0, library.PlayList[0].Tracks);
            Assert.Equal(new[] { "Album One(Artist A)" }, _pane.LibraryGrid.Rows.Select(r => r.Cells[1].Text).ToArray());
        }

        [Fact]
        public void UsePortableDrive_MediaLeftByAnEarlierRun_LeaveTheLibraryAtTheNextStart()
        {
            string drive = Drive("E", "Artist C", "Album Three", "01 Drive Song");
            StandInSettings.Set("RemovableDrives", "E:=" + drive);
            Album("Artist A", "Album One", "Rock", 1, "One");
            // The drive exists before the pane opens, and the wait lets the monitor see it so that
            // Use Portable can be enabled.
            Pump(() => false, 1.2);
            Open();
            Press("btnLibrary");
            Assert.True(Pump(() => Button("PlaylistLibraryPanel/btnUsePortable").Enabled, 5));
            Press("btnUsePortable");
            // A portable video is added directly through the cache, so the next start has both
            // portable music and portable video to drop.
            DataCache.Instance.AccessDataCache(new HDMDataCacheAccessors.AddPortableVideoToLibrary("Canal", "Author", "2004", Path.Combine(drive, "Video", "Canal.avi")));

            // Quit, the drive removed, start again.
            Close();
            // The drive is taken away while the program is closed, and Restart must then drop both
            // the portable album and the video.
            Directory.Move(drive, drive + "-out");
            Restart();
            MusicLibrary library = Library(true);
            Assert.Equal(new[] { "Album One" }, Column(library.Album, "Name"));
            Assert.Empty(library.Video);
            Assert.Equal(new[] { "Album One(Artist A)" }, _pane.LibraryGrid.Rows.Select(r => r.Cells[1].Text).ToArray());

            // A library with no portable media is left as it is.
            string file = Path.Combine(DataCache.Instance.MusicLibraryFolder, "MusicLibrary.xml");
            // The library file is given a fixed write time; the second restart, with no portable
            // media left, must not rewrite it.
            File.SetLastWriteTimeUtc(file, new DateTime(2020, 1, 1));
            Close();
            Restart();
            Assert.Equal(new DateTime(2020, 1, 1), File.GetLastWriteTimeUtc(file));
        }

        [Fact]
        public void CD_AddsRippedTracksTellsWhetherTheAlbumIsInTheLibraryAndTagsTheFile()
        {
            // The controller runs on a bare pane control, outside the host window.
            EditLibraryController controller = new EditLibraryController(new PaneBaseControl2D());
            // The album check ignores letter case: lowercase names find the album stored as Artist
            // C and Album Three.
            Assert.False(controller.CDInLibrary("artist c", "album three"));
            controller.AddTrackToMusicLibrary("Album Three", "Artist C", "Jazz", "Label", "1999", "\\Artist C\\Album Three\\01.wav",
                "Album Three(Artist C)", "", "", "Song", "Artist C", "Jazz", "\\Artist C\\Album Three\\01.wav", "0:01", "", "", 1, 1, false, true);
            // Album Four, added with a drive path and with the next-to-last flag set, is not
            // reported as in the library, even though its track is stored.
            controller.AddTrackToMusicLibrary("Album Four", "Artist C", "Jazz", "", "", "E:\\Music\\01.wav", "Album Four(Artist C)", "", "",
                "Other", "Artist C", "Jazz", "E:\\Music\\01.wav", "0:01", "", "", 1, 1, true, true);
            Assert.True(controller.CDInLibrary("artist c", "album three"));
            Assert.False(controller.CDInLibrary("artist c", "album four"));
            Assert.Equal(new[] { "Song", "Other" }, Column(Library(true).Track, "Name"));

            string file = Wav(_folders.Folder("Rip"), "01.wav", 1);
            string[] values = { "Song", "Album Three", "Artist C", "Jazz", "Label", "1999" };
            string[] attributes = { "Title", "WM/AlbumTitle", "WM/AlbumArtist", "WM/Genre", "WM/Publisher", "WM/Year" };
            // The attribute names follow Windows Media naming. TagLib reading back the title,
            // album, album artist, genre, publisher and year shows that each one was written to
            // the WAV.
            for (int i = 0; i < attributes.Length; i++)
            {
                controller.WriteHeaderInfo(file, attributes[i], values[i]);
            }
            using (TagLib.File tagged = TagLib.File.Create(file))
            {
                TagLib.Tag tag = tagged.Tag;
                Assert.Equal(values, new[] { tag.Title, tag.Album, tag.FirstAlbumArtist, tag.FirstGenre, tag.Publisher, tag.Year.ToString() });
                // The one-second length survives the tagging.
                Assert.Equal(1, (int)Math.Round(tagged.Properties.Duration.TotalSeconds));
            }
        }
    }
}
