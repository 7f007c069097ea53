using System;

namespace Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors
{
    [Serializable]
    public class UpdateGenre : DataCaching.BaseCacheAccessor
    {
        private int _genreID;
        private string  _genre;

        public UpdateGenre(int genreID, string genre)
        {
            _genreID = genreID;
            _genre  =   genre;
            _RequiredDataSetName = "Torrimex.Obdatra.Data.GlobalData.MusicLibrary";
        }

        #region Overrides of BaseCacheAccessor

        /// <summary>
        /// Implement this method to access the cache
        /// </summary>
        /// <param name="dataSet">The cache to use</param>
        /// <returns>Any object returned from this method will be returned from the API as a result of making the call</returns>
        public override object AccessCache(System.Data.DataSet dataSet)
        {
            // The cast yields null for any other data set type, which makes the next lookup throw.
            Data.GlobalData.MusicLibrary lm = dataSet as Data.GlobalData.MusicLibrary;

            // Returns null when no genre has this ID, so the assignment below then throws.
            Data.GlobalData.MusicLibrary.GenreRow gr = lm.Genre.FindByGenreID( _genreID );

            // Only the cached row is changed here; any write back is left to the caching layer.
            gr.Genre    =   _genre;

            return null;
        }

        #endregion
    }
}
