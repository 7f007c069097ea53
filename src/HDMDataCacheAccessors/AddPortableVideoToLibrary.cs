/*
 * Adds a video from a portable drive to the library dataset unless a video with the same title is
 * already there. Only the title is checked, so a second file whose title matches is skipped even
 * when its path differs.
 */
using System;
using System.Data;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.Data.GlobalData;

namespace Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors
{
    [Serializable()]
    public class AddPortableVideoToLibrary : BaseCacheAccessor
    {
        private string _Title;
        private string _Author;
        private string _Date;
        private string _Path;

        // Constructor
        public AddPortableVideoToLibrary(string title, string author, string date, string path)
        {
            _Title = title;
            _Author = author;
            _Date = date;
            _Path = path;
            _RequiredDataSetName = "Torrimex.Obdatra.Data.GlobalData.MusicLibrary";
        }

        public override System.Object AccessCache(DataSet dataSet)
        {
            MusicLibrary ds = dataSet as MusicLibrary;

            bool rowAlreadyExists = false;

            // Exact, case-sensitive title comparison; the loop stops at the first match.
            foreach (MusicLibrary.VideoRow rowTitle in ds.Video.Rows)
            {
                if (rowTitle.Title == _Title)
                {
                    rowAlreadyExists = true;
                    break;
                }
            }

            if (!rowAlreadyExists)
            {
                // New video doesn't already exist.
                // Create a video row and add it to the table.
                MusicLibrary.VideoRow video = ds.Video.NewVideoRow();
                video.Title = _Title;
                video.Author = _Author;
                video.Date = _Date;
                video.Path = _Path;
                // Flags the row as coming from a portable drive, setting it apart from other video
                // rows in the same table.
                video.PortableDrive = true;
                ds.Video.AddVideoRow(video);
            }

            // No result value; the only effect is the row added to the dataset.
            return null;
        }
    }
}
