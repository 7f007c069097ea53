/*
 * Renames one playlist in the music library dataset. The playlist is found by its ID and only its
 * Name column changes.
 */
using System;
using System.Data;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.Data.GlobalData;

namespace Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors
{
    [Serializable()]
    public class UpdatePlaylist : BaseCacheAccessor
    {
        private int _playlistID;
        private string _playlistName;

        public UpdatePlaylist(int playlistID, string playlistName)
        {
            _playlistID = playlistID;
            _playlistName = playlistName;
            _RequiredDataSetName = "Torrimex.Obdatra.Data.GlobalData.MusicLibrary";
        }

        public override System.Object AccessCache(DataSet dataSet)
        {
            MusicLibrary ds = dataSet as MusicLibrary;
            // The lookup uses the primary key; an ID with no row gives null here.
            MusicLibrary.PlayListRow playlistRow = ds.PlayList.FindByPlayListID(_playlistID);
            playlistRow.Name = _playlistName;
 
            return null;
        }
    }
}
