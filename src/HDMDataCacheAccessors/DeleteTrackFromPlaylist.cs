using System;
using System.Data;
using Torrimex.Toolkit.ExceptionManagement;

using Torrimex.Obdatra.Common;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.Data.GlobalData;

namespace Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors
{
	[Serializable()]
	public class DeleteTrackFromPlaylist : BaseCacheAccessor
	{
		int _playlistTrackID;

		/// <summary>
		/// Deletes the track with the matching Playlist track ID from the playlist. Also updates the position of the tracks
        /// in the playlist above the deleted track.
		/// </summary>
		/// <param name="playlistTrackID"></param>
		public DeleteTrackFromPlaylist(int playlistTrackID)
		{
			_playlistTrackID = playlistTrackID;
			_RequiredDataSetName = "Torrimex.Obdatra.Data.GlobalData.MusicLibrary";
		}

		public override object AccessCache(DataSet dataSet)
		{
			MusicLibrary ml = dataSet as MusicLibrary;
            // The ID must exist in PlayListTrack, since Find returns null for an unknown key and
            // the next line reads from the row.
            MusicLibrary.PlayListTrackRow playlistTrackRow = ml.PlayListTrack.FindByPlayListTrackID(_playlistTrackID);

            int position = playlistTrackRow.Position;

            // The filter "Position > position - 1" also matches the row being deleted, so it is
            // decremented along with every later track. Deleting position 3 of 5 turns positions
            // 3, 4 and 5 into 2, 3 and 4, and the deleted row then drops out.
            foreach (MusicLibrary.PlayListTrackRow row in ml.PlayListTrack.Select("PlayListID=" + playlistTrackRow.PlayListID + " AND Position > " + (position - 1)))
            {
                row.Position = row.Position - 1;
            }

            // The parent row is read before Delete, because a deleted DataRow's current values and
            // relations can no longer be read.
            MusicLibrary.PlayListRow playlistRow = playlistTrackRow.PlayListRow;

            playlistTrackRow.Delete();

            // The playlist's Tracks count is kept equal to its number of track rows.
            playlistRow.Tracks = playlistRow.Tracks - 1;
            
			return null;
		}
	}
}
