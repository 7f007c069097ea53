// Stand-in for the platform's data cache accessor base (Torrimex.Obdatra.DataCaching.BaseCacheAccessor):
// an accessor names the data set it works on and does its work on that set when the data cache runs it.
using System;
using System.Data;

namespace Torrimex.Obdatra.DataCaching
{
    /// <summary>
    /// A unit of work on one cached data set, handed to <see cref="DataCache.AccessDataCache"/>.
    /// </summary>
    [Serializable]
    public abstract class BaseCacheAccessor
    {
        #region Fields

        /// <summary>
        /// Full type name of the data set this accessor works on, e.g.
        /// "Torrimex.Obdatra.Data.GlobalData.MusicLibrary". Set by each accessor's constructor.
        /// </summary>
        protected internal string _RequiredDataSetName;

        #endregion

        #region Methods

        /// <summary>
        /// Does the accessor's work on the cached data set named by _RequiredDataSetName.
        /// </summary>
        /// <param name="dataSet">The cached data set, locked by the cache while this runs.</param>
        /// <returns>The result handed back to the caller of AccessDataCache.</returns>
        public abstract object AccessCache(DataSet dataSet);

        #endregion
    }
}
