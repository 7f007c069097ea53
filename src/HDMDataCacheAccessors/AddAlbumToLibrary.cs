/*
 * Adds an album to the music library dataset while reusing any genre, artist and album rows that
 * already match by name. The genre is resolved first, then its album-type genre link, then the
 * artist and its album-type artist link. Only then is the album searched for under that artist
 * link and created if absent. Each step stores the found or new ID in a field that later steps
 * read, so the order cannot change.
 */
using System;
using System.Data;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.Data.GlobalData;

namespace Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors
{
    [Serializable()]
    public class AddAlbumToLibrary : BaseCacheAccessor
    {
        private string _AlbumName;
        private string _Label;
        private string _ReleaseDate;
        private string _rootURL;
        private string _DisplayName;
        private string _Artist;
        private string _Genre;
        
        /// <summary>
        /// IDs resolved during AccessCache; each path through the method sets them before they are
        /// read.
        /// </summary>
        private int _GenreID = 0;
        private int _ArtistID = 0;
        private int _AlbumID;
        private int _AlbumGenreID = 0;
        private int _AlbumArtistID = 0;

        // Constructor
        public AddAlbumToLibrary(string albumName, string artist, string genre, string label, string releaseDate, string rootURL, string displayName)
        {
            _Artist = artist;
            _AlbumName = albumName;
            _Genre = genre;
            _DisplayName = displayName;
            _rootURL = rootURL;
            _Label = label;
            _ReleaseDate = releaseDate;
            // Names the typed dataset the cache must pass in; it matches the cast to MusicLibrary
            // in AccessCache.
            _RequiredDataSetName = "Torrimex.Obdatra.Data.GlobalData.MusicLibrary";
        }

        /// <summary>
        /// Returns null; the only effect is the rows added to the dataset passed in.
        /// </summary>
        public override System.Object AccessCache(DataSet dataSet)
        {
            MusicLibrary ds = dataSet as MusicLibrary;
           
            bool rowExists = false;
            bool albumTypeRowExists = false;

            // Genre names are compared with ordinal, case-sensitive equality, and the first match
            // wins.
            foreach (MusicLibrary.GenreRow genreRow in ds.Genre.Rows)
            {
                if (genreRow.Genre == _Genre)
                {
                    _GenreID = genreRow.GenreID;
                    rowExists = true;

                    foreach(MusicLibrary.TrackAlbumGenreRow trackAlbumGenreRow in genreRow.GetTrackAlbumGenreRows())
                    {
                        // An AlbumGenre flag of 1 marks the link row used for albums, as opposed
                        // to links used by single tracks.
                        if (trackAlbumGenreRow.AlbumGenre == 1)
                        {
                            _AlbumGenreID = trackAlbumGenreRow.TrackAlbumGenreID;
                            albumTypeRowExists = true;
                            break;
                        }
                    }
                    break;
                }
            }
            
            if (!rowExists)
            {                
                //genre doesn't exist. Need to Create a new folder to hold the genre          
                MusicLibrary.GenreRow genreRow = ds.Genre.NewGenreRow();
                genreRow.Genre = _Genre;
                _GenreID = genreRow.GenreID;
                ds.Genre.AddGenreRow(genreRow);
            }
            // Also runs when the genre existed but had no album-type link yet, so an existing
            // genre can gain its first album link here.
            if (!albumTypeRowExists)
            {
                MusicLibrary.TrackAlbumGenreRow trackAlbumGenreRow = ds.TrackAlbumGenre.NewTrackAlbumGenreRow();               
                trackAlbumGenreRow.GenreID = _GenreID;
                trackAlbumGenreRow.AlbumGenre = 1; 
                _AlbumGenreID = trackAlbumGenreRow.TrackAlbumGenreID;
                ds.TrackAlbumGenre.AddTrackAlbumGenreRow(trackAlbumGenreRow);
            }
            
               
            // The flags are reset so the artist lookup starts fresh instead of inheriting the
            // genre results.
            rowExists = false;
            albumTypeRowExists = false;
            
            foreach (MusicLibrary.ArtistRow artistRow in ds.Artist.Rows)
            {
                if (artistRow.ArtistName == _Artist)
                {
                    _ArtistID = artistRow.ArtistID;
                    rowExists = true;

                    foreach (MusicLibrary.TrackAlbumArtistRow trackAlbumArtistRow in artistRow.GetTrackAlbumArtistRows())
                    {
                        if (trackAlbumArtistRow.AlbumArtist == 1)
                        {
                            _AlbumArtistID = trackAlbumArtistRow.TrackAlbumArtistID;
                            albumTypeRowExists = true;
                            break;
                        }
                    }
                    break;
                }
            }
            
               
            // Mirrors the genre step: the artist row and the album-type artist link are each
            // created only when missing.
            if (!rowExists)
            {                
                //artist doesn't exist. Need to Create a new folder to hold the artist          
                MusicLibrary.ArtistRow artistRow = ds.Artist.NewArtistRow();
                artistRow.ArtistName = _Artist;
                _ArtistID = artistRow.ArtistID;
                ds.Artist.AddArtistRow(artistRow);
            }
            if (!albumTypeRowExists)
            {
                MusicLibrary.TrackAlbumArtistRow albumArtistRow = ds.TrackAlbumArtist.NewTrackAlbumArtistRow();
                albumArtistRow.ArtistID = _ArtistID;
                albumArtistRow.AlbumArtist = 1;
                _AlbumArtistID = albumArtistRow.TrackAlbumArtistID;
                ds.TrackAlbumArtist.AddTrackAlbumArtistRow(albumArtistRow);
            }
            

            // Finds the link row by its ID, whether it was found or just created above, so albums
            // are looked up under this artist's album link.
            MusicLibrary.TrackAlbumArtistRow artistRow2 = ds.TrackAlbumArtist.FindByTrackAlbumArtistID(_AlbumArtistID);
            
            rowExists = false;

            // An album counts as existing only when its name matches under this artist link; the
            // same name under another artist gives a new album.
            foreach (MusicLibrary.AlbumRow rowTitle in artistRow2.GetAlbumRows())
            {
                if (rowTitle.Name == _AlbumName)
                {
                    // Album exists, dont create a new row for it.
                    _AlbumID = rowTitle.AlbumID;
                    rowExists = true;
                    break;
                }
            }

            if (!rowExists)
            {
                // Album doesn't exist. 
                // Create a new folder to hold the album                                               
                MusicLibrary.AlbumRow album = ds.Album.NewAlbumRow();
                
                // The new album's ID is read first because the image path below embeds it.
                _AlbumID = album.AlbumID;

                // ArtistID and GenreID take the link row IDs, not the plain artist and genre IDs.
                album.ArtistID = _AlbumArtistID;
                album.GenreID = _AlbumGenreID;
                // For example, root C:\Lib, artist link 3 and album 7 give
                // C:\Lib\Artist3\Album7\AlbumArtSmall.jpg.
                album.ImageURLSmall = _rootURL + "\\Artist" + _AlbumArtistID + "\\Album" + _AlbumID + "\\AlbumArtSmall.jpg";
                album.Label = _Label;
                album.Name = _AlbumName;
                album.PlaylistDisplayByAlbum = _DisplayName;
                album.ReleaseDate = _ReleaseDate;            
                ds.Album.AddAlbumRow(album);
                           
            }

            return null;
        }
    }
}
