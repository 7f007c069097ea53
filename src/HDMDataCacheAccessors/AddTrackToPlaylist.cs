/*
 * Inserts a track into a playlist at a given position in the cached music library. AccessCache
 * adds the new PlayListTrack row and moves every other row of that playlist at or after the
 * position one place down. It then raises the playlist's track count by one, starting it at 1 when
 * the count is null, and returns null.
 */
using System;
using System.Data;
using Torrimex.Obdatra.DataCaching;

namespace Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors
{
    [Serializable]
    public class AddTrackToPlaylist : BaseCacheAccessor
    {
        private int _playlistID;
        private int _trackID;
        private int _trackPosition;

        public AddTrackToPlaylist(int playlistID, int trackID, int trackPosition) : base()
        {
            _playlistID = playlistID;
            _trackID = trackID;
            _trackPosition = trackPosition;

            _RequiredDataSetName = "Torrimex.Obdatra.Data.GlobalData.MusicLibrary";
        }

        public override object AccessCache(System.Data.DataSet dataSet)
        {
            Torrimex.Obdatra.Data.GlobalData.MusicLibrary ds = dataSet
                as Torrimex.Obdatra.Data.GlobalData.MusicLibrary;

            Torrimex.Obdatra.Data.GlobalData.MusicLibrary.PlayListTrackRow drPlayListTrack = ds.PlayListTrack.NewPlayListTrackRow();
            drPlayListTrack.TrackID = _trackID;
            drPlayListTrack.PlayListID = _playlistID;
            drPlayListTrack.Position = _trackPosition;
            int playListTrackID = drPlayListTrack.PlayListTrackID;
            ds.PlayListTrack.AddPlayListTrackRow(drPlayListTrack);

            Torrimex.Obdatra.Data.GlobalData.MusicLibrary.PlayListTrackDataTable dtPlayList = ds.PlayListTrack;
            // Position > p - 1 selects positions p and later. Inserting at 2 into positions 1, 2,
            // 3 moves the old 2 and 3 to 3 and 4, while the new row, skipped by its ID, keeps 2.
            DataRow[] rows = dtPlayList.Select("PlayListID=" + _playlistID + " AND Position > " + (_trackPosition - 1));
            foreach (DataRow dr in rows)
            {
                Torrimex.Obdatra.Data.GlobalData.MusicLibrary.PlayListTrackRow playListTrackRow = (Torrimex.Obdatra.Data.GlobalData.MusicLibrary.PlayListTrackRow) dr;
                if (playListTrackRow.PlayListTrackID != playListTrackID)
                {
                    playListTrackRow.Position = playListTrackRow.Position + 1;
                }
            }

            // The playlist ID must name an existing PlayList row, as its Tracks value is read
            // straight away.
            Torrimex.Obdatra.Data.GlobalData.MusicLibrary.PlayListRow playlistRow = ds.PlayList.FindByPlayListID(_playlistID);
            if (playlistRow.IsTracksNull())
            {
                playlistRow.Tracks = 1;
            }
            else
            {
                playlistRow.Tracks = playlistRow.Tracks + 1;
            }
            
            return null;
        }
    }
}
