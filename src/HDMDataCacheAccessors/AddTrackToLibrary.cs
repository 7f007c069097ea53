/*
 * Adds one track to the cached music library dataset unless a track with the same album ID and
 * track number is already there. The constructor stores the track's details and names the
 * MusicLibrary dataset. AccessCache then finds or creates the track-level genre and artist link
 * rows (flag 0), and adds a Track row that points at those link rows rather than at the raw genre
 * and artist IDs. AccessCache returns null in every case.
 */
using System;
using System.Data;
using Torrimex.Obdatra.DataCaching;

namespace Torrimex.Obdatra.Applications.Entertainment.HDMDataCacheAccessors
{
	[Serializable]
	public class AddTrackToLibrary : BaseCacheAccessor
	{
		private int _Number;
		private string _Name;
		private string _Length;
		private int _AlbumID;
		private string _URL;
		private int _GenreID;
		private int _ArtistID;
		private string _Status;
		private string _CDDBID;
		private double _Duration;
        
        public AddTrackToLibrary(int number, string name, string length, int albumID, 
						string url, int genreID, int artistID, string status,
						string cddbid, double duration) : base()
        {
			this._Name = name;
			this._Number = number;
			this._Length = length;
			this._AlbumID = albumID;
			this._URL = url;
			this._GenreID = genreID;
			this._ArtistID = artistID;
			this._Status = status;
			this._CDDBID = cddbid;
			this._Duration = duration;

			// Names the dataset this accessor works on; AccessCache casts what it receives to
			// MusicLibrary.
			this._RequiredDataSetName	= "Torrimex.Obdatra.Data.GlobalData.MusicLibrary";        
		}

		public override object AccessCache(System.Data.DataSet dataSet)
		{
			int genreTrackAlbumID = -1;
			int artistTrackAlbumID = -1;

			Torrimex.Obdatra.Data.GlobalData.MusicLibrary dgMusicLibrary = 
				dataSet as Torrimex.Obdatra.Data.GlobalData.MusicLibrary;

			Torrimex.Obdatra.Data.GlobalData.MusicLibrary.TrackDataTable dtTrack = dgMusicLibrary.Track;
			// Duplicate check: album 4, number 2 builds the filter "AlbumID=4 AND Number=2", and
			// any match means the method adds nothing.
			DataRow[] rows = dtTrack.Select("AlbumID=" + this._AlbumID + " AND Number=" + this._Number);

			if (rows.Length == 0)
			{
				// Both IDs must name existing rows, because the loops below call methods on the
				// found rows directly.
				Torrimex.Obdatra.Data.GlobalData.MusicLibrary.GenreRow drGenreRow = dgMusicLibrary.Genre.FindByGenreID(this._GenreID);
				Torrimex.Obdatra.Data.GlobalData.MusicLibrary.ArtistRow drArtistRow = dgMusicLibrary.Artist.FindByArtistID(this._ArtistID);

				bool existingAlbumArtist = false;
				bool existingAlbumGenre = false;
				
				//Work out whether the Track has existing albumArtist, albumGenre combos.
				foreach (Torrimex.Obdatra.Data.GlobalData.MusicLibrary.TrackAlbumGenreRow tagenre in drGenreRow.GetTrackAlbumGenreRows())
				{
					// Flag 0 marks a track-level link row, and the first such row under this genre
					// is reused.
					if (tagenre.AlbumGenre == 0)
					{
						genreTrackAlbumID = tagenre.TrackAlbumGenreID;
						existingAlbumGenre = true;
						break;
					}
				}

				if (!existingAlbumGenre)
				{
					//This Track has a new albumGenre combo, so need to create
					Torrimex.Obdatra.Data.GlobalData.MusicLibrary.TrackAlbumGenreRow drTrackAlbumGenre = dgMusicLibrary.TrackAlbumGenre.NewTrackAlbumGenreRow();

					drTrackAlbumGenre.GenreID = this._GenreID;
					drTrackAlbumGenre.AlbumGenre = 0;
					// The ID is taken from the new row before it is added, so the track can refer
					// to it.
					genreTrackAlbumID = drTrackAlbumGenre.TrackAlbumGenreID;
					dgMusicLibrary.TrackAlbumGenre.AddTrackAlbumGenreRow(drTrackAlbumGenre);
				}

				foreach (Torrimex.Obdatra.Data.GlobalData.MusicLibrary.TrackAlbumArtistRow taartist in drArtistRow.GetTrackAlbumArtistRows())
				{
					if (taartist.AlbumArtist == 0)
					{
						artistTrackAlbumID = taartist.TrackAlbumArtistID;
						existingAlbumArtist = true;
						break;
					}
				}	

				if (!existingAlbumArtist)
				{
					Torrimex.Obdatra.Data.GlobalData.MusicLibrary.TrackAlbumArtistRow drTrackAlbumArtist = dgMusicLibrary.TrackAlbumArtist.NewTrackAlbumArtistRow();

					drTrackAlbumArtist.ArtistID = this._ArtistID;
					drTrackAlbumArtist.AlbumArtist = 0;
					artistTrackAlbumID = drTrackAlbumArtist.TrackAlbumArtistID;
					dgMusicLibrary.TrackAlbumArtist.AddTrackAlbumArtistRow(drTrackAlbumArtist);
				}

				Torrimex.Obdatra.Data.GlobalData.MusicLibrary.TrackRow drTrack = dgMusicLibrary.Track.NewTrackRow();

				drTrack.AlbumID = this._AlbumID;
				// The track's ArtistID and GenreID hold the link row IDs found or created above,
				// not _ArtistID and _GenreID.
				drTrack.ArtistID = artistTrackAlbumID;
				drTrack.CDDBID = this._CDDBID;
				drTrack.GenreID = genreTrackAlbumID;
				drTrack.Length = this._Length;
				drTrack.Name = this._Name;
				drTrack.Number = this._Number;
				drTrack.Status = this._Status;
				drTrack.URL = this._URL;
				drTrack.Duration = this._Duration;

				dgMusicLibrary.Track.AddTrackRow(drTrack);
			}

			return null;
		}
	}
}
