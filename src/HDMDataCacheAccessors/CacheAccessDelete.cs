/*
 * Two serializable cache accessors that edit the MusicLibrary data set: one deletes a playlist row
 * by its ID and the other adds an artist row by name. Each names the data set it needs in its
 * constructor. AccessCache then receives that data set, changes it in place and returns null.
 */
using System;
using Torrimex.Obdatra.DataCaching;
using System.Data;
using Torrimex.Obdatra.Data.GlobalData;

namespace Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors
{
    [Serializable()]
    public class DeletePlayListFromLibrary : BaseCacheAccessor
    {
        private int _playlistID;

        public DeletePlayListFromLibrary(int playlistID)
        {
            _playlistID = playlistID;
            _RequiredDataSetName = "Torrimex.Obdatra.Data.GlobalData.MusicLibrary";
        }

        /// <summary>
        /// Looks the playlist up by its primary key and deletes that row from the data set.
        /// </summary>
        override public Object AccessCache(DataSet dataSet)
        {
            MusicLibrary musicLibrary = dataSet as MusicLibrary;
            MusicLibrary.PlayListRow playListRow = musicLibrary.PlayList.FindByPlayListID(_playlistID);

            playListRow.Delete();

            return null;
        }
    }

    [Serializable()]
    public class AddArtistToLibrary : BaseCacheAccessor
    {
        private string _Artist;

        public AddArtistToLibrary(string artist)
        {
            _Artist = artist;
            _RequiredDataSetName = "Torrimex.Obdatra.Data.GlobalData.MusicLibrary";
        }

        /// <summary>
        /// A new row is built from the table's schema and given the artist name, then appended to
        /// the table, and its other columns keep their defaults.
        /// </summary>
        override public Object AccessCache(DataSet dataSet)
        {
            MusicLibrary musicLibrary = dataSet as MusicLibrary;

            MusicLibrary.ArtistRow artistRow = musicLibrary.Artist.NewArtistRow();

            artistRow.ArtistName = _Artist;

            musicLibrary.Artist.AddArtistRow(artistRow);

            return null;
        }
    }

}
