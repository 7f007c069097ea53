using System;
using System.Data;
using System.IO;

namespace Torrimex.Obdatra.Applications.Entertainment{    //PortableDriveController class - handles methods for controlling music-music copying/deleting to/from Portable Drives / HDD / Cd /Flash Cards.
	public class PortableDriveController    {
		private string _portableDrivePath;
		private string _portableDriveMusicPath;
		private string _portableDriveVideoPath;

		/// <summary>
		/// The portable root should have no trailing separator, because the subfolders are joined
		/// with a backslash. For example, "E:" gives "E:\Music" and "E:\Video".
		/// </summary>
		public PortableDriveController(string portableDrivePath)
		{
			_portableDrivePath = portableDrivePath;
			_portableDriveMusicPath = _portableDrivePath + "\\Music";
			_portableDriveVideoPath = _portableDrivePath + "\\Video";
		}

		private void CopyMusicFileToPortableDrive(DataRow trackToCopyData)
		{
			if (trackToCopyData != null)
			{
				// Make the appropriate directory structure if it doesn't already exist
				if (!Directory.Exists(_portableDriveMusicPath + ReturnTracksDirectory(trackToCopyData)))
				{
					CreateMusicDirectory(_portableDriveMusicPath + ReturnTracksDirectory(trackToCopyData));
				}

				// Actually copy file
				CopyFile(trackToCopyData["URL"].ToString(), _portableDriveMusicPath + ReturnTracksDirectory(trackToCopyData));

				// Copy Associated Image if any exists
				if (trackToCopyData["ImageURL"].ToString() != "")
				{
					CopyFile(trackToCopyData["ImageURL"].ToString(), _portableDriveMusicPath + ReturnTracksDirectory(trackToCopyData));
				}
			}
		}

		private void CopyVideoFileToPortableDrive(DataRow trackToCopyData)
		{
			if (trackToCopyData != null)
			{
				// Make the appropriate directory structure if it doesn't already exist
				if (!Directory.Exists(_portableDriveVideoPath))
				{
					CreateMusicDirectory(_portableDriveVideoPath);
				}
				
				// Actually copy file
				CopyFile(trackToCopyData["FileName"].ToString(), _portableDriveVideoPath);
			}
		}

		public void CopyMediaFileToPortableDrive(DataTable tracksToCopyData)
		{
			// Any exception stops the loop at that row with no report, so earlier rows stay copied
			// and the later ones are not attempted.
			try
			{
				if (tracksToCopyData != null)
				{
					foreach (DataRow tracksRow in tracksToCopyData.Rows)
					{
						// Every MediaType other than exactly "music", including empty or
						// differently cased values, is handled as video.
						if (tracksRow["MediaType"].ToString() == "music")
						{
							CopyMusicFileToPortableDrive(tracksRow);
						}
						else
						{
							CopyVideoFileToPortableDrive(tracksRow);
						}
					}
				}
			}
			catch
			{
			}
		}

		public void CopyMediaFileFromPortableDrive(DataTable tracksToCopyData, string mediaLibraryPath)
		{
			try
			{
				if (tracksToCopyData != null)
				{
					foreach (DataRow tracksRow in tracksToCopyData.Rows)
					{
						if (tracksRow["MediaType"].ToString() == "music")
						{
							CopyMusicFileFromPortableDrive(tracksRow, mediaLibraryPath);
						}
						else
						{
							CopyVideoFileFromPortableDrive(tracksRow, mediaLibraryPath);
						}
					}
				}
			}
			catch
			{
			}
		}

		private void CopyMusicFileFromPortableDrive(DataRow trackToCopyData, string musicLibraryPath)
		{
			if (trackToCopyData != null)
			{
				// Make the appropriate directory structure if it doesn't already exist
				if (!Directory.Exists(musicLibraryPath + ReturnTracksDirectory(trackToCopyData)))
				{
					CreateMusicDirectory(musicLibraryPath + ReturnTracksDirectory(trackToCopyData));
				}

				// Actually copy file
				CopyFile(trackToCopyData["URL"].ToString(), musicLibraryPath + ReturnTracksDirectory(trackToCopyData));

				// Copy Associated Image if any exists
				if (trackToCopyData["ImageURL"].ToString() != "")
				{
					CopyFile(trackToCopyData["ImageURL"].ToString(), musicLibraryPath + ReturnTracksDirectory(trackToCopyData));
				}

				// Change row data to have new intra-mediaLibrary directory references, for the files
				// now in the library (not for one that was not copied, nor an empty image reference)
				string copiedTrack = musicLibraryPath + ReturnTracksDirectory(trackToCopyData) +
					"\\" + Path.GetFileName(trackToCopyData["URL"].ToString());
				string copiedImage = musicLibraryPath + ReturnTracksDirectory(trackToCopyData) +
					"\\" + Path.GetFileName(trackToCopyData["ImageURL"].ToString());
				if (File.Exists(copiedTrack))
				{
					trackToCopyData["URL"] = copiedTrack;
				}
				if (File.Exists(copiedImage))
				{
					trackToCopyData["ImageURL"] = copiedImage;
				}
			}
		}

		private void CopyVideoFileFromPortableDrive(DataRow trackToCopyData, string videoLibraryPath)
		{
			if (trackToCopyData != null)
			{
				// Make the appropriate directory structure if it doesn't already exist
				if (!Directory.Exists(videoLibraryPath + "\\Video"))
				{
					CreateMusicDirectory(videoLibraryPath + "\\Video");
				}

				// Actually copy file
				CopyFile(trackToCopyData["FileName"].ToString(), videoLibraryPath + "\\Video");

				// Change row data to have new intra-mediaLibrary directory references, once the file is there
				string copiedVideo = videoLibraryPath + "\\Video" +
					"\\" + Path.GetFileName(trackToCopyData["FileName"].ToString());
				if (File.Exists(copiedVideo))
				{
					trackToCopyData["FileName"] = copiedVideo;
				}
			}
		}

		private string ReturnTracksDirectory(DataRow trackRow)
		{
			try
			{
				// Gives "\Artist\AlbumName", which is appended straight to a root path, so Artist
				// "A" and album "B" under root "E:\Music" becomes "E:\Music\A\B". Missing columns
				// yield null, and the concatenations that use it then target the root itself.
				return "\\" + trackRow["Artist"] + "\\" + trackRow["AlbumName"];
			}
			catch
			{
				return null; 
			}
		}

		private void CreateMusicDirectory(string pathName)
		{
			Directory.CreateDirectory(pathName);
		}

		private void CopyFile(string fileName, string copyToFilePath)
		{
			try
			{
				// If files doesn't exist, copy it
				if (!File.Exists(copyToFilePath + "\\" + Path.GetFileName(fileName)))
				{
					if (File.Exists(fileName))
					{
						File.Copy(fileName, 
							copyToFilePath +  "\\" + Path.GetFileName(fileName), true);
					}
				}
			}
			catch
			{
			}
		}

		public void DeleteFromPortableDrive(DataTable tracksToDeleteData)
		{
			// Call accordingly
			try
			{
				if (tracksToDeleteData != null)
				{
					foreach (DataRow tracksToDeleteRow in tracksToDeleteData.Rows)
					{
						// Only the track file is deleted. Cover art is left behind and removed
						// only when its folder is cleaned up.
						if (tracksToDeleteRow["MediaType"].ToString() == "music")
						{
							DeleteFile(tracksToDeleteRow["URL"].ToString());
						}
						else
						{
							DeleteFile(tracksToDeleteRow["FileName"].ToString());
						}
					}
				}
			}
			catch
			{
			}
		}

		private void DeleteFile(string fileName)
		{
			if (File.Exists(fileName))
			{
				// Delete the file
				FileInfo theFile = new FileInfo(fileName);
				DirectoryInfo folderToCheckIfEmpty = theFile.Directory;
				// The folder is captured before the delete so the upward cleanup can start from
				// the track's own directory.
				theFile.Delete();

				// Delete any associated directories if there are no more files in that path
				DeleteAnyEmptyDirectories(folderToCheckIfEmpty);
			}

		}

		/// <summary>
		/// Walks upward from the folder of a deleted track, deleting each folder that holds only
		/// .jpg or .gif files, thumbs.db or desktop.ini, and stops at the first folder that still
		/// has other files or subfolders or is named "Music" or "Video".
		/// </summary>
		private void DeleteAnyEmptyDirectories(DirectoryInfo theDirectory)
		{
			// Check if there are files that aren't cover art (they have certain extensions) in the directory
			int numberOfCoverArtsExist = 0;

			foreach (FileInfo theFile in theDirectory.GetFiles())
			{
				// Extension is compared in any case, so a ".JPG" file counts as cover art too.
				if (theFile.Extension.ToLower() == ".jpg" ||
					theFile.Extension.ToLower() == ".gif" || 
					theFile.Name.ToLower() == "thumbs.db" ||
					theFile.Name.ToLower() == "desktop.ini")
				{
					numberOfCoverArtsExist++;
				}
			}

			// Only contains cover-art or nothing: delete
			if ( (theDirectory.GetFiles().Length == numberOfCoverArtsExist) && theDirectory.GetDirectories().Length == 0 &&
				(theDirectory.Name != "Music" && theDirectory.Name != "Video"))
			{
				// Get parent first, as deleting it will mean losing it for future reference
				DirectoryInfo parentDirectory = theDirectory.Parent;

				// Delete the Directory
				theDirectory.Delete(true);

				// Save recursion - if parent empty, want to remove directory
				DeleteAnyEmptyDirectories(parentDirectory);
			}
		}
	}
}
