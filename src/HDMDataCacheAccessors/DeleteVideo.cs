/*
 * Deletes one video row from the music library dataset, looked up by its ID. No other rows are
 * touched.
 */
using System;
using System.Data;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.Data.GlobalData;

namespace Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors
{
    [Serializable()]
    public class DeleteVideo : BaseCacheAccessor
    {
        int _videoID;

        public DeleteVideo(int videoID)
        {
            _videoID = videoID;
            _RequiredDataSetName = "Torrimex.Obdatra.Data.GlobalData.MusicLibrary";
        }

        public override object AccessCache(DataSet dataSet)
        {
            MusicLibrary musicLibrary = dataSet as MusicLibrary;
            // FindByVideoID looks the video up by primary key and returns null when no row has
            // this ID.
            MusicLibrary.VideoRow videoRow = musicLibrary.Video.FindByVideoID(_videoID);

            //delete the video row
            videoRow.Delete();

            return null;
        }
    }
}
