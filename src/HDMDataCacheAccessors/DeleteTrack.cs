/*
 * Deletes one track and then removes each parent row that the deletion leaves without children.
 * The track's own artist and genre links go first, then the album, then the album's artist and
 * genre links, and finally the artist and genre rows themselves. Every related row is fetched
 * before anything is deleted, because a deleted row's data can no longer be read.
 */
using System;
using System.Data;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.Data.GlobalData;

namespace Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors
{
    [Serializable()]
    public class DeleteTrack : BaseCacheAccessor
    {
        int _trackID;

        public DeleteTrack(int trackID)
        {
            _trackID = trackID;
            _RequiredDataSetName = "Torrimex.Obdatra.Data.GlobalData.MusicLibrary";
        }

        public override object AccessCache(DataSet dataSet)
        {
            MusicLibrary musicLibrary = dataSet as MusicLibrary;
            MusicLibrary.TrackRow trackRow = musicLibrary.Track.FindByTrackID(_trackID);
            //names for the row
            MusicLibrary.TrackAlbumArtistRow trackAlbumArtistRow = trackRow.TrackAlbumArtistRow;
            MusicLibrary.TrackAlbumGenreRow trackAlbumGenreRow = trackRow.TrackAlbumGenreRow;
            MusicLibrary.AlbumRow albumRow = trackRow.AlbumRow;
            MusicLibrary.TrackAlbumArtistRow albumTrackAlbumArtistRow = albumRow.TrackAlbumArtistRow;
            MusicLibrary.TrackAlbumGenreRow albumTrackAlbumGenreRow = albumRow.TrackAlbumGenreRow;
            MusicLibrary.ArtistRow albumArtistRow = albumTrackAlbumArtistRow.ArtistRow;
            MusicLibrary.ArtistRow artistRow = trackAlbumArtistRow.ArtistRow;
            MusicLibrary.GenreRow albumGenreRow = albumTrackAlbumGenreRow.GenreRow;
            MusicLibrary.GenreRow genreRow = trackAlbumGenreRow.GenreRow;
            //delete tracks row
            trackRow.Delete();
            // The deleted track no longer counts, so a link with no other tracks is removed.
            if (trackAlbumArtistRow.GetTrackRows().Length == 0)
                trackAlbumArtistRow.Delete();
            if (trackAlbumGenreRow.GetTrackRows().Length == 0)
                trackAlbumGenreRow.Delete();
            //delete album row
            if (albumRow.GetTrackRows().Length == 0)
                albumRow.Delete();
            //delete album artist and genre rows
            if (albumTrackAlbumArtistRow.GetAlbumRows().Length == 0)
                albumTrackAlbumArtistRow.Delete();
            if (albumTrackAlbumGenreRow.GetAlbumRows().Length == 0)
                albumTrackAlbumGenreRow.Delete();
            //delete artist row
            //note that AlbumArtist = Artist is a possible (and probable) condition
            if (albumArtistRow.ArtistID != artistRow.ArtistID
            && artistRow.GetTrackAlbumArtistRows().Length == 0)
                artistRow.Delete();
            // Reached for both cases: a separate album artist, or the shared row skipped above.
            if (albumArtistRow.GetTrackAlbumArtistRows().Length == 0)
                albumArtistRow.Delete();
            //delete gente row
            //note that AlbumGenre = Genre is a possible (and probable) condition 
            if (albumGenreRow.GenreID != genreRow.GenreID
            && genreRow.GetTrackAlbumGenreRows().Length == 0)
                genreRow.Delete();
            if (albumGenreRow.GetTrackAlbumGenreRows().Length == 0)
                albumGenreRow.Delete();
            return null;
        }
    }
}
