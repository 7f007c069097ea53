/*
 * Cache accessor that edits the title, author and date of one video in the music library data set.
 * The constructor stores the ID and the three values and names the MusicLibrary data set.
 * AccessCache finds the row by ID, writes the values and returns null.
 */
using System;
using System.Data;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.Data.GlobalData;
using Torrimex.Obdatra.Data.LocalData;

namespace Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors
{
	/// <summary>
	/// Summary description for UpdateVideo.
	/// </summary>
    [Serializable]
    public class UpdateVideo : BaseCacheAccessor
	{
        private int     _videoID;
        private string  _videoTitle;
        private string  _videoAuthor;
        private string  _videoDate;

		public UpdateVideo(int videoID, string videoTitle, string videoAuthor, string videoDate)
        {
            _videoID = videoID;
            _videoTitle = videoTitle;
            _videoAuthor = videoAuthor;
            _videoDate = videoDate;
            _RequiredDataSetName =	"Torrimex.Obdatra.Data.GlobalData.MusicLibrary";
        }

        public override object AccessCache(DataSet dataSet)
        {
            MusicLibrary library = dataSet as MusicLibrary;

            MusicLibrary.VideoRow videoRow = library.Video.FindByVideoID(_videoID);

                // Each field is written only when its value is non-null and non-empty, so callers
                // can leave a column untouched. For example, UpdateVideo(5, "Intro", null, "")
                // changes only the title of video 5.
                if( (_videoTitle != null) && (_videoTitle != string.Empty) )
                {
                    videoRow.Title = _videoTitle;
                }

                if( (_videoAuthor != null) && (_videoAuthor != string.Empty) )
                {
                    videoRow.Author = _videoAuthor;
                }

                if( (_videoDate != null) && (_videoDate != string.Empty) )
                {
                    videoRow.Date = _videoDate;
                }

            return null;
        }

	}
}
