/*
 * Cache accessor that renames one artist in the music library data set. The constructor stores the
 * artist ID and new name and names the MusicLibrary data set it needs. AccessCache finds the row
 * by that ID, overwrites its name and returns null.
 */
using System;
using System.Data;
using Torrimex.Obdatra.DataCaching;
using Torrimex.Obdatra.Data.GlobalData;
using Torrimex.Obdatra.Data.LocalData;

namespace Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors
{
	/// <summary>
	/// Summary description for UpdateArtist.
	/// </summary>
    [Serializable]
    public class UpdateArtist : BaseCacheAccessor
	{
        private int _artistID;
        private string _artist;

		public UpdateArtist(int artistID, string artist)
		{
            _artistID = artistID;
            _artist = artist;

            _RequiredDataSetName =	"Torrimex.Obdatra.Data.GlobalData.MusicLibrary";
		}
        public override object AccessCache(DataSet dataSet)
        {
            MusicLibrary library = dataSet as MusicLibrary;

            MusicLibrary.ArtistRow row = 	library.Artist.FindByArtistID(_artistID);

                row.ArtistName = _artist;

            return null;
        }
    }
}
