/*
 * Files one CD track, with its album, artists and genres, into the typed MusicLibrary data set,
 * adding only rows that are not already there. The constructor stores every value, and AccessCache
 * then works in a fixed order: genres and their link rows, artists and their link rows, the album,
 * and the track. Each step saves the IDs it finds or creates in instance fields, and the next step
 * reads them. Album and track rows point at TrackAlbumGenre and TrackAlbumArtist link rows rather
 * than straight at Genre and Artist rows. A link row's flag, 1 for album and 0 for track, keeps
 * the two roles apart.
 */
using System;
using System.Data;
using Torrimex.Obdatra.DataCaching;
using sdGlobalData = Torrimex.Obdatra.Data.GlobalData;

namespace Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors
{
    /// <summary>
    /// Holds the data for one track and its album; the base class's cache contract calls
    /// AccessCache with the data set named in the constructor.
    /// </summary>
    [Serializable()]
    public class AddCDAlbumToLibrary
        : BaseCacheAccessor
    {
        /// <summary>
        /// Raw values from the constructor; AccessCache reads them but never changes them.
        /// </summary>
        string _AlbumName;
        string _TrackName;
        int _TrackNumber;
        string _TrackLength;
        string _TrackURL;
        string _TrackGenre;
        string _TrackArtist;
        string _TrackStatus;
        string _TrackCDDBID;
        double _TrackDuration;
        string _AlbumLabel;
        string _AlbumReleaseDate;
        string _rootURL;
        string _AlbumDisplayName;
        string _AlbumArtist;
        string _AlbumGenre;
        string _AlbumArtSmall;
        string _AlbumArtLarge;
        /// <summary>
        /// IDs of the link rows (TrackAlbumGenreID or TrackAlbumArtistID), not of Genre or Artist
        /// rows; album and track rows store these.
        /// </summary>
        int _AlbumGenreID;
        int _TrackGenreID;
        int _AlbumArtistID;
        int _TrackArtistID;
        /// <summary>
        /// IDs of the Genre and Artist rows themselves, used only as the parent of a new link row.
        /// </summary>
        int _GenreID4Album;
        int _GenreID4Track;
        int _ArtistID4Album;
        int _ArtistID4Track;
        /// <summary>
        /// Set either by the album lookup or by the new album row, then used to find the album
        /// again and to parent the track.
        /// </summary>
        int _AlbumID;
        /// <summary>
        /// Part of the album's identity: the same album name on and off the portable drive gives
        /// two album rows.
        /// </summary>
        bool _PotableDrive;
        public AddCDAlbumToLibrary(
            string albumName,
            string albumArtist,
            string albumGenre,
            string albumLabel,
            string albumReleaseDate,
            string rootURL,
            string albumDisplayName,
            string albumArtSmall,
            string albumArtLarge,
            string trackName,
            string trackArtist,
            string trackGenre,
            string trackURL,
            string trackLength,
            string trackStatus,
            string trackCDDBID,
            int trackNumber,
            double trackDuration,
            bool portableDrive)
        {
            _AlbumArtist = albumArtist;
            _AlbumName = albumName;
            _AlbumGenre = albumGenre;
            _AlbumDisplayName = albumDisplayName;
            _rootURL = rootURL;
            _AlbumLabel = albumLabel;
            _AlbumReleaseDate = albumReleaseDate;
            _AlbumArtSmall = albumArtSmall;
            _AlbumArtLarge = albumArtLarge;
            _TrackArtist = trackArtist;
            _TrackCDDBID = trackCDDBID;
            _TrackDuration = trackDuration;
            _TrackGenre = trackGenre;
            _TrackLength = trackLength;
            _TrackName = trackName;
            _TrackNumber = trackNumber;
            _TrackStatus = trackStatus;
            _TrackURL = trackURL;
            _PotableDrive = portableDrive;

            // Names the typed data set this accessor needs, matching the cast at the top of
            // AccessCache.
            _RequiredDataSetName = "Torrimex.Obdatra.Data.GlobalData.MusicLibrary";
        }

        /// <summary>
        /// Works only by adding rows to the given data set and always returns null. Rows that
        /// already exist are reused as they are and never updated.
        /// </summary>
        public override object AccessCache(DataSet dataSet)
        {
            // A data set of another type makes the cast yield null, and the first table access
            // below then throws NullReferenceException.
            sdGlobalData.MusicLibrary dsMusicLibrary = dataSet as sdGlobalData.MusicLibrary;
            sdGlobalData.MusicLibrary.GenreRow genreRow;
            sdGlobalData.MusicLibrary.ArtistRow artistRow;
            sdGlobalData.MusicLibrary.AlbumRow albumRow;
            sdGlobalData.MusicLibrary.TrackAlbumArtistRow trackAlbumArtistRow;
            sdGlobalData.MusicLibrary.TrackAlbumGenreRow trackAlbumGenreRow;
            sdGlobalData.MusicLibrary.TrackRow trackRow;
            // Each flag records whether a row was found, so the blocks after each scan know which
            // rows to create.
            bool isAlbumArtistExist = false;
            bool isTrackArtistExist = false;
            bool isAlbumArtistTrackOfAlbumExist = false;
            bool isTrackArtistTrackExist = false;
            bool isAlbumGenreExist = false;
            bool isTrackGenreExist = false;
            bool isAlbumGenreTrackOfAlbumExist = false;
            bool isTrackGenreTrackExist = false;
            // One pass checks each genre against both names. When album and track genre match, one
            // row sets both sets of flags. The loop does not break, so if two rows share a name
            // the last one wins.
            foreach (sdGlobalData.MusicLibrary.GenreRow aGenreRow in dsMusicLibrary.Genre.Rows)
            {
                if (aGenreRow.Genre == _AlbumGenre)
                {

                    _GenreID4Album = aGenreRow.GenreID;
                    isAlbumGenreExist = true;
                    foreach (sdGlobalData.MusicLibrary.TrackAlbumGenreRow aTrackAlbumGenreRow in aGenreRow.GetTrackAlbumGenreRows())
                    {
                        // Only a link row flagged 1 serves the album role; the first one found
                        // under this genre is taken.
                        if (aTrackAlbumGenreRow.AlbumGenre == 1)
                        {
                            _AlbumGenreID = aTrackAlbumGenreRow.TrackAlbumGenreID;
                            isAlbumGenreTrackOfAlbumExist = true;
                            break;
                        }

                    }

                }
                if (aGenreRow.Genre == _TrackGenre)
                {

                    _GenreID4Track = aGenreRow.GenreID;
                    isTrackGenreExist = true;
                    foreach (sdGlobalData.MusicLibrary.TrackAlbumGenreRow aTrackAlbumGenreRow in aGenreRow.GetTrackAlbumGenreRows())
                    {
                        // A track-role link row carries flag 0.
                        if (aTrackAlbumGenreRow.AlbumGenre == 0)
                        {
                            _TrackGenreID = aTrackAlbumGenreRow.TrackAlbumGenreID;
                            isTrackGenreTrackExist = true;
                            break;
                        }
                    }
                }

            }
            // The new row's GenreID is read before the row is added to the table.
            if (!isAlbumGenreExist)
            {
                genreRow = dsMusicLibrary.Genre.NewGenreRow();
                genreRow.Genre = _AlbumGenre;
                _GenreID4Album = genreRow.GenreID;
                dsMusicLibrary.Genre.AddGenreRow(genreRow);
                // Example: album and track genre are both "Rock" and not yet present. One Genre
                // row is added here, its ID is copied to the track, and the block below is
                // skipped.
                if (_AlbumGenre == _TrackGenre)
                {
                    _GenreID4Track = _GenreID4Album;
                }
            }
            // The inequality check stops a second row being added for a name this run has just
            // created.
            if (!isTrackGenreExist && (_AlbumGenre != _TrackGenre))
            {
                genreRow = dsMusicLibrary.Genre.NewGenreRow();
                genreRow.Genre = _TrackGenre;
                _GenreID4Track = genreRow.GenreID;
                dsMusicLibrary.Genre.AddGenreRow(genreRow);
            }
            // A new genre never has link rows, so a link row is always added for it; an existing
            // genre gets one only if it lacks this role.
            if (!isAlbumGenreTrackOfAlbumExist)
            {
                trackAlbumGenreRow = dsMusicLibrary.TrackAlbumGenre.NewTrackAlbumGenreRow();
                trackAlbumGenreRow.GenreID = _GenreID4Album;
                trackAlbumGenreRow.AlbumGenre = 1;
                _AlbumGenreID = trackAlbumGenreRow.TrackAlbumGenreID;
                dsMusicLibrary.TrackAlbumGenre.AddTrackAlbumGenreRow(trackAlbumGenreRow);
            }
            // Given one genre for both, this adds a second link row to the same Genre row, flagged
            // 0, next to the album's row flagged 1.
            if (!isTrackGenreTrackExist)
            {
                trackAlbumGenreRow = dsMusicLibrary.TrackAlbumGenre.NewTrackAlbumGenreRow();
                trackAlbumGenreRow.GenreID = _GenreID4Track;
                trackAlbumGenreRow.AlbumGenre = 0;
                _TrackGenreID = trackAlbumGenreRow.TrackAlbumGenreID;
                dsMusicLibrary.TrackAlbumGenre.AddTrackAlbumGenreRow(trackAlbumGenreRow);
            }

            // Artists are resolved the same way as genres: one pass matches both names, then any
            // missing Artist and link rows are created.
            foreach (sdGlobalData.MusicLibrary.ArtistRow aArtistRow in dsMusicLibrary.Artist.Rows)
            {
                if (aArtistRow.ArtistName == _AlbumArtist)
                {
                    _ArtistID4Album = aArtistRow.ArtistID;
                    isAlbumArtistExist = true;
                    foreach (sdGlobalData.MusicLibrary.TrackAlbumArtistRow aTrackAlbumArtistRow in aArtistRow.GetTrackAlbumArtistRows())
                    {
                        if (aTrackAlbumArtistRow.AlbumArtist == 1)
                        {
                            _AlbumArtistID = aTrackAlbumArtistRow.TrackAlbumArtistID;
                            isAlbumArtistTrackOfAlbumExist = true;
                            break;
                        }
                    }
                }
                if (aArtistRow.ArtistName == _TrackArtist)
                {
                    _ArtistID4Track = aArtistRow.ArtistID;
                    isTrackArtistExist = true;
                    foreach (sdGlobalData.MusicLibrary.TrackAlbumArtistRow aTrackAlbumArtistRow in aArtistRow.GetTrackAlbumArtistRows())
                    {
                        if (aTrackAlbumArtistRow.AlbumArtist == 0)
                        {
                            _TrackArtistID = aTrackAlbumArtistRow.TrackAlbumArtistID;
                            isTrackArtistTrackExist = true;
                            break;
                        }
                    }
                }
            }

            if (!isAlbumArtistExist)
            {
                artistRow = dsMusicLibrary.Artist.NewArtistRow();
                artistRow.ArtistName = _AlbumArtist;
                _ArtistID4Album = artistRow.ArtistID;
                dsMusicLibrary.Artist.AddArtistRow(artistRow);
                if (_AlbumArtist == _TrackArtist)
                {
                    _ArtistID4Track = _ArtistID4Album;
                }
            }
            // As with genres, this skips an artist row already created above for the same name.
            if (!isTrackArtistExist && (_AlbumArtist != _TrackArtist))
            {
                artistRow = dsMusicLibrary.Artist.NewArtistRow();
                artistRow.ArtistName = _TrackArtist;
                _ArtistID4Track = artistRow.ArtistID;
                dsMusicLibrary.Artist.AddArtistRow(artistRow);
            }
            if (!isAlbumArtistTrackOfAlbumExist)
            {
                trackAlbumArtistRow = dsMusicLibrary.TrackAlbumArtist.NewTrackAlbumArtistRow();
                trackAlbumArtistRow.ArtistID = _ArtistID4Album;
                trackAlbumArtistRow.AlbumArtist = 1;
                _AlbumArtistID = trackAlbumArtistRow.TrackAlbumArtistID;
                dsMusicLibrary.TrackAlbumArtist.AddTrackAlbumArtistRow(trackAlbumArtistRow);
            }
            if (!isTrackArtistTrackExist)
            {
                trackAlbumArtistRow = dsMusicLibrary.TrackAlbumArtist.NewTrackAlbumArtistRow();
                trackAlbumArtistRow.ArtistID = _ArtistID4Track;
                trackAlbumArtistRow.AlbumArtist = 0;
                _TrackArtistID = trackAlbumArtistRow.TrackAlbumArtistID;
                dsMusicLibrary.TrackAlbumArtist.AddTrackAlbumArtistRow(trackAlbumArtistRow);
            }

            // Albums are children of the album-role artist link row, so the search is limited to
            // albums under that artist.
            trackAlbumArtistRow = dsMusicLibrary.TrackAlbumArtist.FindByTrackAlbumArtistID(_AlbumArtistID);

            bool isAlbumExisted = false;
            foreach (sdGlobalData.MusicLibrary.AlbumRow aAlbumRow in trackAlbumArtistRow.GetAlbumRows())
            {
                // Both name and PortableDrive must match. A name match with a different drive flag
                // leads to a new album.
                if (aAlbumRow.Name == _AlbumName && aAlbumRow.PortableDrive == _PotableDrive)
                {
                    _AlbumID = aAlbumRow.AlbumID;
                    isAlbumExisted = true;
                    break;
                }
            }
            if (!isAlbumExisted)
            {
                albumRow = dsMusicLibrary.Album.NewAlbumRow();
                _AlbumID = albumRow.AlbumID;
                // ArtistID and GenreID get the link-row IDs from above, so the album joins the
                // album-role links.
                albumRow.ArtistID = _AlbumArtistID;
                albumRow.GenreID = _AlbumGenreID;
                albumRow.ImageURLSmall = _AlbumArtSmall;
                albumRow.ImageURLLarge = _AlbumArtLarge;
                albumRow.Label = _AlbumLabel;
                albumRow.Name = _AlbumName;
                albumRow.PlaylistDisplayByAlbum = _AlbumDisplayName;
                albumRow.ReleaseDate = _AlbumReleaseDate;
                albumRow.PortableDrive = _PotableDrive;
                dsMusicLibrary.Album.AddAlbumRow(albumRow);
            }
            bool isTrackExisted = false;

            // Looked up again by ID, so the same code handles both a found album and one just
            // added.
            albumRow = dsMusicLibrary.Album.FindByAlbumID(_AlbumID);
            foreach (sdGlobalData.MusicLibrary.TrackRow aTrackRow in albumRow.GetTrackRows())
            {
                // Tracks are matched by name within this album only. Number, URL and the other
                // values are not compared, and a track that is found is left unchanged.
                if (aTrackRow.Name == _TrackName)
                {
                    isTrackExisted = true;
                    break;
                }
            }

            if (!isTrackExisted)
            {
                trackRow = dsMusicLibrary.Track.NewTrackRow();
                trackRow.Name = _TrackName;
                trackRow.AlbumID = _AlbumID;
                // The track points at the track-role link rows (flag 0), which can differ from the
                // album's when track artist or genre differ.
                trackRow.ArtistID = _TrackArtistID;
                trackRow.CDDBID = _TrackCDDBID;
                trackRow.Duration = _TrackDuration;
                trackRow.GenreID = _TrackGenreID;
                trackRow.Length = _TrackLength;
                trackRow.Number = _TrackNumber;
                trackRow.Status = _TrackStatus;
                trackRow.URL = _TrackURL;
                dsMusicLibrary.Track.AddTrackRow(trackRow);
            }
            
            // Callers get no result value; all effects are the rows added to the data set.
            return null;
        }
    }
}
