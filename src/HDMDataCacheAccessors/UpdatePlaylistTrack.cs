/*
 * Moves a track within a playlist by swapping track IDs with the row at the target position. Both
 * rows keep their own IDs and positions; only the track each one points to changes hands.
 */
using System;
using System.Data;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.Data.GlobalData;

namespace Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors
{
    [Serializable()]
    public class UpdatePlaylistTrack : BaseCacheAccessor
    {
        private int _playlistTrackID;
        private int _position;

        public UpdatePlaylistTrack(int playlistTrackID, int newPosition)
        {
            _playlistTrackID = playlistTrackID;
            _position = newPosition;
            _RequiredDataSetName = "Torrimex.Obdatra.Data.GlobalData.MusicLibrary";
        }

        public override System.Object AccessCache(DataSet dataSet)
        {
            MusicLibrary ds = dataSet as MusicLibrary;
            MusicLibrary.PlayListTrackRow playlistTrackRow = ds.PlayListTrack.FindByPlayListTrackID(_playlistTrackID);

            // Find the playlist track that currently resides in the target position.
            MusicLibrary.PlayListTrackDataTable playListTrackTable = ds.PlayListTrack;
            // For playlist 4 and position 2 the filter is "PlayListID=4 AND Position=2"; the first
            // matching row is used, so a row must exist at that position.
            MusicLibrary.PlayListTrackRow targetPlayListTrackRow = (MusicLibrary.PlayListTrackRow)playListTrackTable.Select("PlayListID=" + playlistTrackRow.PlayListID + " AND Position=" + _position)[0];
            
            // swap the track IDs
            int tmpTrackID = targetPlayListTrackRow.TrackID;
            targetPlayListTrackRow.TrackID = playlistTrackRow.TrackID;
            playlistTrackRow.TrackID = tmpTrackID;   
    
            return null;
        }
    }
}
