/*
 * Tests the portable drive controller on real files in temporary folders. The library files are
 * written first, then copied to a drive folder, copied back into a second folder, and finally
 * deleted from the drive. Each stage's expected layout is built by calling Rows again with the
 * target roots. The copy back is checked through the DataTable passed in, which the controller
 * rewrites to the new paths.
 */
using System;
using System.Data;
using System.IO;
using Xunit;

namespace Torrimex.Obdatra.Applications.Entertainment.Tests
{
    public class PortableDriveControllerTests : FolderTests
    {
        /// <summary>
        /// Rows as the library editor hands them over: a track with cover art (Artist\Blue), a track
        /// without (Artist\Hejira), both under musicRoot, and a video in videoRoot.
        /// </summary>
        private static DataTable Rows(string musicRoot, string videoRoot)
        {
            DataTable rows = new DataTable();
            foreach (string column in new[] { "MediaType", "URL", "ImageURL", "Artist", "AlbumName", "FileName" })
            {
                rows.Columns.Add(column);
            }
            // The cover art sits in the album folder itself, so deleting this album from the drive
            // must remove Cover.jpg as well as the track.
            rows.Rows.Add("music", musicRoot + "\\Joni\\Blue\\River.mp3", musicRoot + "\\Joni\\Blue\\Cover.jpg", "Joni", "Blue", "");
            rows.Rows.Add("music", musicRoot + "\\Joni\\Hejira\\Amelia.mp3", "", "Joni", "Hejira", "");
            rows.Rows.Add("video", "", "", "", "", videoRoot + "\\Heat.wmv");
            return rows;
        }

        /// <summary>
        /// Runs the action on each file a row names.
        /// </summary>
        private static void ForEachFile(DataTable rows, Action<string> action)
        {
            foreach (DataRow row in rows.Rows)
            {
                foreach (string column in new[] { "URL", "ImageURL", "FileName" })
                {
                    // Empty cells are skipped, so the Hejira row yields only its track and the
                    // video row only its FileName.
                    if (row[column].ToString() != "")
                    {
                        action(row[column].ToString());
                    }
                }
            }
        }

        private static void AssertFilesExist(DataTable rows)
        {
            ForEachFile(rows, file => Assert.True(File.Exists(file), file));
        }

        [Fact]
        public void PortableDriveController_CopiesToAndFromTheDriveAndDeletesFromIt()
        {
            // Each folder sits under the test's temporary root, so the folders start empty and are
            // removed when the test ends.
            string library = _folders.Folder("Library"), drive = _folders.Folder("E"), copiedBack = _folders.Folder("Library2");
            DataTable libraryRows = Rows(library, library + "\\Video");
            ForEachFile(libraryRows, file =>
            {
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // Each file's content is its own path, which is enough for File.Exists checks
                // after copying.
                File.WriteAllText(file, file);
            });
            PortableDriveController controller = new PortableDriveController(drive);

            controller.CopyMediaFileToPortableDrive(libraryRows);
            // Music is expected under drive\Music with the same artist and album subfolders, and
            // video directly under drive\Video.
            AssertFilesExist(Rows(drive + "\\Music", drive + "\\Video"));

            DataTable rowsBack = Rows(drive + "\\Music", drive + "\\Video");
            controller.CopyMediaFileFromPortableDrive(rowsBack, copiedBack);
            DataTable expected = Rows(copiedBack, copiedBack + "\\Video");
            Assert.Equal(TempFolders.Column(expected, "URL"), TempFolders.Column(rowsBack, "URL"));
            Assert.Equal(TempFolders.Column(expected, "FileName"), TempFolders.Column(rowsBack, "FileName"));
            Assert.Equal(expected.Rows[0]["ImageURL"], rowsBack.Rows[0]["ImageURL"]);
            // A row with no cover art keeps its ImageURL empty instead of getting a path.
            Assert.Equal("", rowsBack.Rows[1]["ImageURL"]);
            AssertFilesExist(expected);

            // A track that isn't on the drive isn't copied: its row keeps the drive's path.
            DataTable missing = Rows(drive + "\\Music", drive + "\\Video");
            // Only this row's URL names a file that doesn't exist, and the other rows still point
            // at real files on the drive.
            missing.Rows[0]["URL"] = drive + "\\Music\\Joni\\Blue\\Gone.mp3";
            controller.CopyMediaFileFromPortableDrive(missing, copiedBack);
            Assert.Equal(drive + "\\Music\\Joni\\Blue\\Gone.mp3", missing.Rows[0]["URL"]);

            DataTable onDrive = Rows(drive + "\\Music", drive + "\\Video");
            // Removing the Hejira row leaves only Blue and the video to delete, so Amelia.mp3 must
            // survive.
            onDrive.Rows.RemoveAt(1);
            controller.DeleteFromPortableDrive(onDrive);
            // Blue's whole folder is gone, not just its files, while the Video folder is kept even
            // though it is now empty.
            Assert.False(Directory.Exists(drive + "\\Music\\Joni\\Blue"));
            Assert.True(File.Exists(drive + "\\Music\\Joni\\Hejira\\Amelia.mp3"));
            Assert.False(File.Exists(drive + "\\Video\\Heat.wmv"));
            Assert.True(Directory.Exists(drive + "\\Video"));
        }
    }
}
