/*
 * Cache accessor that retitles one track in the music library data set. The constructor stores the
 * track ID and new title and names the MusicLibrary data set it needs. AccessCache finds the row
 * by that ID, sets its Name column to the title and returns null.
 */
using System;
using System.Data;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.Data.GlobalData;
using Torrimex.Obdatra.Data.LocalData;

namespace Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors
{
	/// <summary>
	/// Summary description for UpdateTrack.
	/// </summary>
    [Serializable]
    public class UpdateTrack : BaseCacheAccessor
	{
        private int     _TrackID;
        private string  _TrackTitle;

		public UpdateTrack(int trackID, string trackTitle)
		{
            _TrackID = trackID;
            _TrackTitle = trackTitle;

            _RequiredDataSetName =	"Torrimex.Obdatra.Data.GlobalData.MusicLibrary";
		}
        public override object AccessCache(DataSet dataSet)
        {
            MusicLibrary library = dataSet as MusicLibrary;

            MusicLibrary.TrackRow row = library.Track.FindByTrackID(_TrackID);

                row.Name = _TrackTitle;

            return null;
        }
	}
}
