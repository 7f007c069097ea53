/*
 * Removes portable-drive media from the music library data set and then prunes the link and lookup
 * rows that are left without references. Portable albums go first, then genre links and genres,
 * then artist links and artists. Each pass looks at related rows only after the earlier passes
 * have run. Portable videos are removed last, and the method returns null.
 */
using System;
using Torrimex.Obdatra.DataCaching;
using System.Data;
using Torrimex.Obdatra.Data.GlobalData;

namespace Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors
{
    [Serializable()]
    public class DeleteTemporaryMedia : BaseCacheAccessor
    {
        public DeleteTemporaryMedia()
        {
            _RequiredDataSetName = "Torrimex.Obdatra.Data.GlobalData.MusicLibrary";
        }

        override public Object AccessCache(DataSet dataSet)
        {
            MusicLibrary musicLibrary = dataSet as MusicLibrary;

            // Select filters the rows on the PortableDrive column and returns them as an array, so
            // the rows can be deleted while the loop runs.
            foreach (MusicLibrary.AlbumRow albumRow in musicLibrary.Album.Select("PortableDrive=true"))
            {
                albumRow.Delete();
            }

            foreach (MusicLibrary.TrackAlbumGenreRow trackAlbumGenreRow in musicLibrary.TrackAlbumGenre)
			{
				// When AlbumGenre is 1 the link is checked against its album rows, and otherwise
				// against its track rows. A link with none left is deleted.
				if (trackAlbumGenreRow.AlbumGenre == 1)
				{
                    MusicLibrary.AlbumRow[] albumRows = trackAlbumGenreRow.GetAlbumRows();
                    if (albumRows.Length == 0)
					{
						trackAlbumGenreRow.Delete();
					}
				}
				else
				{
                    MusicLibrary.TrackRow[] trackRows = trackAlbumGenreRow.GetTrackRows();
                    if (trackRows.Length == 0)
					{
						trackAlbumGenreRow.Delete();
					}
				}
			}

            // A genre is deleted once no genre link refers to it, so this pass has to follow the
            // link pruning above.
            foreach (MusicLibrary.GenreRow genreRow in musicLibrary.Genre)
			{
                MusicLibrary.TrackAlbumGenreRow[] trackAlbumGenreRows = genreRow.GetTrackAlbumGenreRows();

                if (trackAlbumGenreRows.Length == 0)
				{
					genreRow.Delete();
				}
			}

            foreach (MusicLibrary.TrackAlbumArtistRow trackAlbumArtist in musicLibrary.TrackAlbumArtist)
			{
				// This mirrors the genre-link pass: AlbumGenre there and AlbumArtist here choose
				// between album rows and track rows in the same way.
				if (trackAlbumArtist.AlbumArtist == 1)
				{
                    MusicLibrary.AlbumRow[] albumRows = trackAlbumArtist.GetAlbumRows();

                    if (albumRows.Length == 0)
					{
						trackAlbumArtist.Delete();
					}
				}
				else
				{
                    MusicLibrary.TrackRow[] trackRows = trackAlbumArtist.GetTrackRows();
                    if (trackRows.Length == 0)
					{
						trackAlbumArtist.Delete();
					}
				}
			}

            // An artist is deleted once no artist link refers to it, which relies on the
            // artist-link pass having run first.
            foreach (MusicLibrary.ArtistRow artistRow in musicLibrary.Artist)
			{
                MusicLibrary.TrackAlbumArtistRow[] trackAlbumArtistRows = artistRow.GetTrackAlbumArtistRows();
                if (trackAlbumArtistRows.Length == 0)
				{
					artistRow.Delete();
				}
			}

			foreach (MusicLibrary.VideoRow videoRow in musicLibrary.Video.Select("PortableDrive=true"))
			{
				videoRow.Delete();
			}

            return null;
        }
    }
}
