/*
 * Cache accessor that adds one genre row to the music library data set. The constructor records
 * the genre and names the MusicLibrary data set it needs. AccessCache casts the given data set to
 * that type, appends a new row and returns null.
 */
using System;
using System.Data;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.Data.GlobalData;

namespace Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors
{
	/// <summary>
	/// Summary description for AddGenreToLibrary.
	/// </summary>
    [Serializable]
    public class AddGenreToLibrary : BaseCacheAccessor
	{
        private string      _Genre;

		public AddGenreToLibrary(string genre)
		{
            _Genre = genre;
            _RequiredDataSetName =	"Torrimex.Obdatra.Data.GlobalData.MusicLibrary";
		}
        public override object AccessCache(DataSet dataSet)
        {
            MusicLibrary library = dataSet as MusicLibrary;

            // Create a new genre row
            MusicLibrary.GenreRow genreRow = library.Genre.NewGenreRow();

                genreRow.Genre = _Genre;

            // Add the row to the library
            library.Genre.AddGenreRow( genreRow);

            return null;
        }
	}
}
