using System;
using System.Collections.Generic;
using System.Data;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.Data.LocalData;
using Torrimex.Obdatra.Data.GlobalData;
using Torrimex.Obdatra.Data;
using Torrimex.Obdatra.SetupProperties;
using Torrimex.Obdatra.EventMediator;
using Torrimex.Obdatra.EventMediatorPublishableEvents;

namespace Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors
{
    /// <summary>
    /// Adds a new, uniquely numbered playlist to the music library.
    /// </summary>
    [Serializable]
    public class AddPlayListToLibrary : BaseCacheAccessor
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public AddPlayListToLibrary(): base()
        {
            _RequiredDataSetName = "Torrimex.Obdatra.Data.GlobalData.MusicLibrary";
        }

        /// <summary>
        /// Creates a playlist named with the first free "PlaylistN" name.
        /// </summary>
        /// <param name="dataSet"></param>
        /// <returns></returns>
        public override object AccessCache(DataSet dataSet)
        {
            // cast to the required cache source
            MusicLibrary libraryCache = dataSet as MusicLibrary;
            // Numbering starts at 1, so the first playlist is "Playlist1".
            int num = 1;
            // LIKE 'Playlist*' also matches names such as "PlaylistA" or "Playlist10x"; they sit
            // in the list but never equal a generated name.
            DataRow[] rows = libraryCache.PlayList.Select("Name LIKE 'Playlist*'", "Name");
            List<string> names = new List<string>();
            foreach (MusicLibrary.PlayListRow plr in rows)
            {
                names.Add(plr.Name);
            }
            // Finds the lowest free number, so gaps are reused: with Playlist1 and Playlist3
            // present the new one is Playlist2.
            while (names.Contains("Playlist" + num.ToString()))
            {
                num++;
            }
            MusicLibrary.PlayListRow playlistRow;
            playlistRow = libraryCache.PlayList.NewPlayListRow();
            playlistRow.Name = "Playlist" + num.ToString();
            libraryCache.PlayList.AddPlayListRow(playlistRow);

            // Nothing is returned; the new row is only added to the cached data set.
            return null;
        }
    }
}
