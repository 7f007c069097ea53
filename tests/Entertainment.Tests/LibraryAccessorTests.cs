/*
 * Tests of the library data-cache accessors. Each accessor runs through DataCache.AccessDataCache,
 * and the library is then loaded again with Library(true) so the test checks what was saved to the
 * XML files, comparing columns with Column and finding rows with Id from TempFolders. AddCDTrack
 * wraps AddCDAlbumToLibrary with fixed label, year and paths, while AddVideo puts a row straight
 * into the cached data set. The tests cover adding, updating, deleting with pruning of what is
 * left empty, playlist naming and positions, portable media removal and state values saved to
 * EntertainmentState.xml.
 */
using System;
using System.IO;
using Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors;
using Torrimex.Obdatra.Data.GlobalData;
using Torrimex.Obdatra.Data.LocalData;
using Torrimex.Obdatra.DataCaching;
using Xunit;
using static Torrimex.Obdatra.Applications.Entertainment.Tests.TempFolders;

namespace Torrimex.Obdatra.Applications.Entertainment.Tests
{
    /// <summary>
    /// Each accessor runs through the data cache; what it changed is read back after a restart of the cache.
    /// </summary>
    public class LibraryAccessorTests : FolderTests
    {
        private static void Run(BaseCacheAccessor accessor)
        {
            // The cache hands the accessor its data set; any result is ignored here.
            DataCache.Instance.AccessDataCache(accessor);
        }

        /// <summary>
        /// Adds a ripped CD track, its album, artist and genre named as given.
        /// </summary>
        private static void AddCDTrack(string album, string artist, string genre, string track, int number, bool portable = false)
        {
            // Each track gets the file name track + ".mp3", length "3:00" or 180, and the given
            // number. Portable defaults to false, and portable rows are what DeleteTemporaryMedia
            // removes.
            Run(new AddCDAlbumToLibrary(album, artist, genre, "Label", "1971", "root", album, "small.jpg", "large.jpg",
                track, artist, genre, track + ".mp3", "3:00", "Ripped", "cddb", number, 180, portable));
        }

        private static void AddVideo(string title, string author, bool portable)
        {
            // The row is added directly to the cache's data set without an accessor, so the tests
            // that use this run accessors afterwards before reading the library back.
            MusicLibrary.VideoRow video = Library().Video.NewVideoRow();
            video.Title = title;
            video.Author = author;
            video.PortableDrive = portable;
            Library().Video.AddVideoRow(video);
        }

        [Fact]
        public void AddAccessors_AddRowsDownToTheTrack_SavedInMusicLibraryXml()
        {
            AddCDTrack("Blue", "Joni", "Folk", "River", 1);
            AddCDTrack("Blue", "Joni", "Folk", "California", 2);
            MusicLibrary library = Library();
            int blue = Id(library.Album, "Name='Blue'");
            // Two tracks with number 3 on the same album are added, but only "Carey" is found
            // later, so the second one is not added.
            Run(new AddTrackToLibrary(3, "Carey", "3:00", blue, "carey.mp3", library.Genre[0].GenreID, library.Artist[0].ArtistID, "", "", 200));
            Run(new AddTrackToLibrary(3, "Carey again", "3:00", blue, "carey.mp3", library.Genre[0].GenreID, library.Artist[0].ArtistID, "", "", 200));
            // Hejira reuses the existing Joni artist but brings a new Jazz genre.
            Run(new AddAlbumToLibrary("Hejira", "Joni", "Jazz", "Asylum", "1976", "C:\\Lib", "Hejira"));
            Run(new AddGenreToLibrary("Pop"));
            Run(new AddArtistToLibrary("Prince"));

            Assert.True(File.Exists(Path.Combine(DataCache.Instance.MusicLibraryFolder, "MusicLibrary.xml")));
            library = Library(true);
            Assert.Equal(new[] { "Folk", "Jazz", "Pop" }, Column(library.Genre, "Genre"));
            Assert.Equal(new[] { "Joni", "Prince" }, Column(library.Artist, "ArtistName"));
            Assert.Equal(new[] { "Blue", "Hejira" }, Column(library.Album, "Name"));
            Assert.Equal(new[] { "River", "California", "Carey" }, Column(library.Track, "Name"));
            // Joni and Folk: one album link and one track link each, shared by all tracks; Jazz: an album link.
            Assert.Equal(2, library.TrackAlbumArtist.Count);
            Assert.Equal(3, library.TrackAlbumGenre.Count);
            MusicLibrary.TrackRow carey = library.Track[2];
            Assert.Equal(library.Track[0].ArtistID, carey.ArtistID);
            Assert.Equal("Blue", carey.AlbumRow.Name);
            Assert.Equal("Joni", carey.AlbumRow.TrackAlbumArtistRow.ArtistRow.ArtistName);
            Assert.Equal("Folk", carey.TrackAlbumGenreRow.GenreRow.Genre);
            Assert.Equal("River.mp3", library.Track[0].URL);
            MusicLibrary.AlbumRow hejira = library.Album[1];
            // The second album shares the first one's ArtistID, so no second Joni row is made.
            Assert.Equal(library.Album[0].ArtistID, hejira.ArtistID);
            // The small-art path is built from the root folder and the ids; for example, ArtistID
            // 1 and AlbumID 2 would give C:\Lib\Artist1\Album2\AlbumArtSmall.jpg.
            Assert.Equal("C:\\Lib\\Artist" + hejira.ArtistID + "\\Album" + hejira.AlbumID + "\\AlbumArtSmall.jpg", hejira.ImageURLSmall);
        }

        [Fact]
        public void UpdateAccessors_ChangeTheRow_AnUnknownIdThrows()
        {
            AddCDTrack("Blue", "Joni", "Folk", "River", 1);
            MusicLibrary library = Library();
            Run(new UpdateArtist(library.Artist[0].ArtistID, "Joni Mitchell"));
            Run(new UpdateGenre(library.Genre[0].GenreID, "Folk Rock"));
            Run(new UpdateTrack(library.Track[0].TrackID, "The River"));
            // An id with no row makes the accessor throw a NullReferenceException.
            Assert.Throws<NullReferenceException>(() => Run(new UpdateTrack(99, "None")));

            library = Library(true);
            Assert.Equal("Joni Mitchell", library.Artist[0].ArtistName);
            Assert.Equal("Folk Rock", library.Genre[0].Genre);
            Assert.Equal(new[] { "The River" }, Column(library.Track, "Name"));
        }

        [Fact]
        public void DeleteTrack_PrunesTheAlbumArtistAndGenreItLeavesEmpty()
        {
            AddCDTrack("Blue", "Joni", "Folk", "River", 1);
            AddCDTrack("Blue", "Joni", "Folk", "California", 2);
            AddCDTrack("1999", "Prince", "Pop", "Delirious", 1);
            MusicLibrary library = Library();
            // Delirious is the only track of 1999, Prince and Pop, so deleting it also removes all
            // three.
            Run(new DeleteTrack(Id(library.Track, "Name='Delirious'")));
            // California stays on Blue, so Blue, Joni and Folk are kept.
            Run(new DeleteTrack(Id(library.Track, "Name='River'")));

            library = Library(true);
            Assert.Equal(new[] { "California" }, Column(library.Track, "Name"));
            Assert.Equal(new[] { "Blue" }, Column(library.Album, "Name"));
            Assert.Equal(new[] { "Joni" }, Column(library.Artist, "ArtistName"));
            Assert.Equal(new[] { "Folk" }, Column(library.Genre, "Genre"));
            Assert.Equal(2, library.TrackAlbumArtist.Count);
            Assert.Equal(2, library.TrackAlbumGenre.Count);
        }

        [Fact]
        public void PlaylistAccessors_NameNumberReorderAndDelete()
        {
            AddCDTrack("Blue", "Joni", "Folk", "River", 1);
            AddCDTrack("Blue", "Joni", "Folk", "California", 2);
            AddCDTrack("Blue", "Joni", "Folk", "Carey", 3);
            MusicLibrary library = Library();
            int river = Id(library.Track, "Name='River'"), california = Id(library.Track, "Name='California'"), carey = Id(library.Track, "Name='Carey'");
            // New playlists are named Playlist1, Playlist2 and Playlist3 in turn.
            Run(new AddPlayListToLibrary());
            Run(new AddPlayListToLibrary());
            Run(new AddPlayListToLibrary());
            Run(new DeletePlayListFromLibrary(Id(library.PlayList, "Name='Playlist2'")));
            // After Playlist2 is deleted, the next new playlist takes the name Playlist2 again but
            // is placed last.
            Run(new AddPlayListToLibrary());
            // The library variable is the cache's own data set, so it also holds rows the
            // accessors added after it was read.
            int list = Id(library.PlayList, "Name='Playlist1'");
            Run(new AddTrackToPlaylist(list, river, 1));
            Run(new AddTrackToPlaylist(list, california, 2));
            // Adding at position 1 pushes River to 2 and California to 3.
            Run(new AddTrackToPlaylist(list, carey, 1));
            // Carey, River, California; moving Carey to 3 swaps it with California; then California is taken out.
            Run(new UpdatePlaylistTrack(Id(library.PlayListTrack, "TrackID=" + carey), 3));
            // After the swap, position 1 is California; deleting it renumbers River to 1 and Carey
            // to 2, as the positions checked below show.
            Run(new DeleteTrackFromPlaylist(Id(library.PlayListTrack, "Position=1")));
            Run(new UpdatePlaylist(list, "Road"));

            library = Library(true);
            Assert.Equal(new[] { "Road", "Playlist3", "Playlist2" }, Column(library.PlayList, "Name"));
            // The playlist's Tracks count follows the adds and the delete.
            Assert.Equal(2, library.PlayList.FindByPlayListID(list).Tracks);
            Assert.Equal(new[] { river, carey }, Array.ConvertAll(library.PlayListTrack.Select("PlayListID=" + list, "Position"), row => (int)row["TrackID"]));
            Assert.Equal(new[] { "1", "2" }, Column(library.PlayListTrack, "Position"));
        }

        [Fact]
        public void VideoAccessors_AddUpdateDelete_SavedInVideoLibraryXml()
        {
            AddVideo("Alien", "Scott", false);
            Run(new AddPortableVideoToLibrary("Heat", "Mann", "1995", "E:\\Video\\Heat.wmv"));
            // A second portable video with the same title is not added, so only Mann's Heat is
            // found later.
            Run(new AddPortableVideoToLibrary("Heat", "Other", "2000", "E:\\Video\\Heat2.wmv"));
            Run(new AddPortableVideoToLibrary("Ronin", "Frankenheimer", "1998", "E:\\Video\\Ronin.wmv"));
            MusicLibrary library = Library();
            // An empty author and a null date leave those fields as they were, so the author stays
            // Mann.
            Run(new UpdateVideo(Id(library.Video, "Title='Heat'"), "Heat (1995)", string.Empty, null));
            Run(new DeleteVideo(Id(library.Video, "Title='Ronin'")));

            Assert.True(File.Exists(Path.Combine(DataCache.Instance.VideoLibraryFolder, "VideoLibrary.xml")));
            library = Library(true);
            Assert.Equal(new[] { "Alien", "Heat (1995)" }, Column(library.Video, "Title"));
            Assert.Equal(new[] { "Scott", "Mann" }, Column(library.Video, "Author"));
            Assert.True(library.Video[1].PortableDrive);
        }

        [Fact]
        public void DeleteTemporaryMedia_RemovesPortableMediaAndWhatOnlyItUsed()
        {
            AddCDTrack("Blue", "Joni", "Folk", "River", 1);
            // Hits is portable and uses Joni, who is also on Blue, and Pop, which only Hits uses.
            AddCDTrack("Hits", "Joni", "Pop", "Song", 1, true);
            AddCDTrack("Mix", "DJ", "Dance", "Beat", 1, true);
            AddVideo("Alien", "Scott", false);
            Run(new AddPortableVideoToLibrary("Heat", "Mann", "1995", "E:\\Video\\Heat.wmv"));
            // This removes the portable albums, tracks and videos, and every artist or genre only
            // they used: Joni stays because of Blue, while Pop, DJ and Dance go.
            Run(new DeleteTemporaryMedia());

            MusicLibrary library = Library(true);
            Assert.Equal(new[] { "Blue" }, Column(library.Album, "Name"));
            Assert.Equal(new[] { "River" }, Column(library.Track, "Name"));
            Assert.Equal(new[] { "Joni" }, Column(library.Artist, "ArtistName"));
            Assert.Equal(new[] { "Folk" }, Column(library.Genre, "Genre"));
            Assert.Equal(2, library.TrackAlbumArtist.Count);
            Assert.Equal(2, library.TrackAlbumGenre.Count);
            Assert.Equal(new[] { "Alien" }, Column(library.Video, "Title"));
        }

        [Fact]
        public void UpdateState_AddsOrChangesTheState_SavedInTheDataFolder()
        {
            Run(new UpdateState("HDMShuffle", "On"));
            // Updating an existing state name changes its value instead of adding a second row.
            Run(new UpdateState("HDMShuffle", "Off"));
            Run(new UpdateState("HDMViewLibraryBy", "Album"));

            Assert.True(File.Exists(Path.Combine(DataCache.Instance.DataFolder, "EntertainmentState.xml")));
            // Resetting the cache makes GetDataSet read the state back from the data folder.
            DataCache.Instance.Reset();
            EntertainmentState state = (EntertainmentState)DataCache.Instance.GetDataSet(typeof(EntertainmentState));
            Assert.Equal(new[] { "Off", "Album" }, Column(state.State, "StateValue"));
            Assert.Equal("Off", state.State.FindByStateName("HDMShuffle").StateValue);
        }
    }
}
