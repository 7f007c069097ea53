/*
 * Scans a directory tree for media files, reads their Windows Media header tags and turns them
 * into rows of the MusicLibrary dataset in _dsPortable. RecurseDirectories stages one row per
 * .wma, .mp3 or .wmv file in _dsAttributes by way of ShowAttributes, GetAttribute and
 * WriteAttribute, while .mpg and .avi files go straight into the Video table. AddNewMedia, run
 * after the scan, turns staged music rows into genre, artist, album and track rows matched by
 * name, and other staged rows into videos. Albums and tracks refer to genres and artists through
 * link rows flagged 1 for albums and 0 for tracks.
 */
using System;
using System.Data;
using System.IO;
using Torrimex.Obdatra.Data.GlobalData;

namespace Torrimex.Obdatra.Applications.Entertainment
{
    public class MediaFileController
    {
        private const string cLIBRARYFILEROOT = "C:\\Music";
        /// <summary>
        /// Root used by AddTrackToPortableDrive to build a track URL when it is given an empty one.
        /// </summary>
        private const string cPORTABLEFILEROOT = "F:\\From iTunes";
        private const string cLIBRARYVIDEOROOT = "C:\\Video";
        private const string cPORTABLEVIDEOROOT = "F:\\Video";

        /// <summary>
        /// Backing store for _dsAttributes. It stays null until the first read, and setting the
        /// property to null makes the next read build a fresh, empty staging table.
        /// </summary>
        private DataSet _attributes;

        /// <summary>
        /// Builds the staging DataSet on first use with a single MediaFile table, which is what
        /// Tables[0] refers to elsewhere. ShowAttributes adds one row per file and AddNewMedia
        /// reads them all back.
        /// </summary>
        private DataSet _dsAttributes
        {
            get
            {
                if (_attributes == null)
                {
                    _attributes = new DataSet("Attributes");

                    DataColumn column;
                    DataTable table = new DataTable("MediaFile");

                    // Duration and TrackNumber default to 0, so a file lacking those tags still
                    // gives values AddNewMedia can cast to double and int.
                    column = new DataColumn("Duration", typeof(double));
                    column.DefaultValue = 0;
                    table.Columns.Add(column);

                    // Text columns default to "Unknown". ShowAttributes compares Artist and Author
                    // with that exact string to fill one from the other, so a change here needs
                    // the same change there.
                    column = new DataColumn("Title", typeof(string));
                    column.DefaultValue = "Unknown";
                    table.Columns.Add(column);

                    column = new DataColumn("Author", typeof(string));
                    column.DefaultValue = "Unknown";
                    table.Columns.Add(column);

                    column = new DataColumn("TrackNumber", typeof(int));
                    column.DefaultValue = 0;
                    table.Columns.Add(column);

                    column = new DataColumn("Year", typeof(string));
                    column.DefaultValue = "Unknown";
                    table.Columns.Add(column);

                    column = new DataColumn("Composer", typeof(string));
                    column.DefaultValue = "Unknown";
                    table.Columns.Add(column);

                    column = new DataColumn("Publisher", typeof(string));
                    column.DefaultValue = "Unknown";
                    table.Columns.Add(column);

                    column = new DataColumn("Genre", typeof(string));
                    column.DefaultValue = "Unknown";
                    table.Columns.Add(column);

                    column = new DataColumn("Album", typeof(string));
                    column.DefaultValue = "Unknown";
                    table.Columns.Add(column);

                    column = new DataColumn("Artist", typeof(string));
                    column.DefaultValue = "Unknown";
                    table.Columns.Add(column);

                    table.Columns.Add("FilePath", typeof(string));
                    table.Columns.Add("SmallImageFilePath", typeof(string));
                    table.Columns.Add("LargeImageFilePath", typeof(string));

                    column = new DataColumn("Length", typeof(string));
                    column.DefaultValue = "Unknown";
                    table.Columns.Add(column);

                    // AddNewMedia casts this flag to bool to choose between the music and the
                    // video path, so every row needs it set; ShowAttributes sets it before any tag
                    // is read.
                    table.Columns.Add("MusicFile", typeof(bool));

                    _attributes.Tables.Add(table);
                }
                return _attributes;
            }
            set
            {
                _attributes = value;
            }
        }

        /// <summary>
        /// Target library filled by the Add methods below; the IDs they hand out are those its new
        /// rows carry.
        /// </summary>
        private MusicLibrary _dsPortable = new MusicLibrary();

        /// <summary>
        /// Walks the tree depth first: the files of root are handled before its subdirectories are
        /// visited. Files that ShowAttributes cannot read return false and are left out. Exceptions
        /// from GetFiles or GetDirectories are not caught here.
        /// </summary>
        private void RecurseDirectories(DirectoryInfo root)
        {
            FileInfo[] fileInfos;

            fileInfos = root.GetFiles("*.wma");
            foreach (FileInfo fileInfo in fileInfos)
            {
                ShowAttributes(fileInfo.FullName, 0, fileInfo.DirectoryName, true);
            }

            fileInfos = root.GetFiles("*.mp3");
            foreach (FileInfo fileInfo in fileInfos)
            {
                ShowAttributes(fileInfo.FullName, 0, fileInfo.DirectoryName, true);
            }

            fileInfos = root.GetFiles("*.wmv");
            foreach (FileInfo fileInfo in fileInfos)
            {
                // Video files that carry Windows Media tags are staged like music but flagged
                // false, so AddNewMedia makes video rows with their tagged title and author.
                ShowAttributes(fileInfo.FullName, 0, fileInfo.DirectoryName, false);
            }

            fileInfos = root.GetFiles("*.mpg");
            foreach (FileInfo fileInfo in fileInfos)
            {
                // The .mpg and .avi files skip tag reading and are named from the file name alone.
                AddVideoToPortableList(fileInfo);
            }

            fileInfos = root.GetFiles("*.avi");
            foreach (FileInfo fileInfo in fileInfos)
            {
                AddVideoToPortableList(fileInfo);
            }

            DirectoryInfo[] dirInfo = root.GetDirectories();

            foreach (DirectoryInfo dir in dirInfo)
            {
                RecurseDirectories(dir);
            }
        }

        /// <summary>
        /// Title is the file name with its last dot and the three characters after it removed, so
        /// "clip.avi" gives "clip". Date is today's short date string and Author is "Unknown".
        /// </summary>
        private void AddVideoToPortableList(FileInfo file)
        {
            MusicLibrary.VideoRow vid = _dsPortable.Video.NewVideoRow();
            vid.Title = file.Name.Remove(file.Name.LastIndexOf("."),4);
            vid.Path = file.FullName;
            vid.Date = Torrimex.Obdatra.Common.DateTimeProvider.NSDateTime.Instance.Now.ToShortDateString();
            vid.Author = "Unknown";

            _dsPortable.Video.AddVideoRow(vid);
        }

        private void AddVideoToPortableList(string author, string title, string date, string path)
        {
            MusicLibrary.VideoRow vid = _dsPortable.Video.NewVideoRow();
            vid.Author = author;
            vid.Title = title;
            vid.Date = date;
            vid.Path = path;

            _dsPortable.Video.AddVideoRow(vid);
        }

        /// <summary>
        /// Reads the header attributes of one stream of a file into a new staging row; stream 0,
        /// which RecurseDirectories passes, holds file-level attributes. Returns true when the row
        /// was added, and false when any step threw, in which case nothing is added for that file.
        /// </summary>
        private bool ShowAttributes(string fileName, ushort streamNum, string directory, bool musicFile)
        {
            // The editor that has the file open, closed at the end whether or not the header was read.
            Torrimex.Obdatra.Applications.Entertainment.WMFSDKWrapper.IWMMetadataEditor openEditor = null;

            /* Go get some information */
            try
            {
                Torrimex.Obdatra.Applications.Entertainment.WMFSDKWrapper.IWMMetadataEditor pEditor = null;

                Torrimex.Obdatra.Applications.Entertainment.WMFSDKWrapper.WMFSDKFunctions.WMCreateEditor(out pEditor);

                /* Open the WMFile object for reading */
                pEditor.Open(fileName);
                // Set only after Open succeeds, so the finally block closes only an editor that
                // has a file open.
                openEditor = pEditor;

                Torrimex.Obdatra.Applications.Entertainment.WMFSDKWrapper.IWMHeaderInfo3 pHeaderInfo = (Torrimex.Obdatra.Applications.Entertainment.WMFSDKWrapper.IWMHeaderInfo3)pEditor;

                ushort cAttributes;

                /* Find the number of attributes in this stream */
                pHeaderInfo.GetAttributeCount(streamNum, out cAttributes);

                // The row is added only after every attribute is read, so a failure part way
                // through leaves the table unchanged.
                DataRow row = _dsAttributes.Tables[0].NewRow();

                if (musicFile)
                {
                    row["MusicFile"] = true;
                }
                else
                {
                    row["MusicFile"] = false;
                }

                row["FilePath"] = fileName;
                // Cover image paths are assumed to sit beside the file under fixed names; whether
                // they exist is not checked.
                row["SmallImageFilePath"] = directory + "\\AlbumArtSmall.jpg";
                row["LargeImageFilePath"] = directory + "\\AlbumArtLarge.jpg";
                /* Enumerate through the attributes */
                for (ushort wAttrib = 0; wAttrib < cAttributes; wAttrib++)
                {

                    Torrimex.Obdatra.Applications.Entertainment.WMFSDKWrapper.WMT_ATTR_DATATYPE dataType;
                    string pwszName = null;

                    byte[] pValue = null;

                    ushort sByteLen = 0;
                    ushort sNameLen = 0;
                    string textVal = null;

                    // The first call passes no buffers, so it reports the needed lengths of the
                    // name and value in sNameLen and sByteLen.
                    pHeaderInfo.GetAttributeByIndex(wAttrib,
                                   ref streamNum,
                                   pwszName,
                                   ref sNameLen,
                                   out dataType,
                                   pValue,
                                   ref sByteLen);

                    // Buffers are sized from the first call. The name length counts its
                    // terminating null, which is why WriteAttribute's case labels end in "\0".
                    pValue = new byte[sByteLen];
                    pwszName = new string('\0', sNameLen);

                    pHeaderInfo.GetAttributeByIndex(wAttrib,
                                   ref streamNum,
                                   pwszName,
                                   ref sNameLen,
                                   out dataType,
                                   pValue,
                                   ref sByteLen);

                    textVal = GetAttribute(wAttrib,
                                           streamNum,
                                           pwszName,
                                           dataType,
                                           0,
                                           pValue,
                                           sByteLen);

                    WriteAttribute(pwszName, textVal, ref row);

                }
                // Fallback between album artist and author: if WM/AlbumArtist is missing but
                // Author is "X", Artist becomes "X", and the reverse fills Author. When both are
                // set or both are unknown, nothing changes.
                if (row["Artist"].ToString() == "Unknown" && row["Author"].ToString() != "Unknown")
                {
                    row["Artist"] = row["Author"];
                }
                else if (row["Author"].ToString() == "Unknown" && row["Artist"].ToString() != "Unknown")
                {
                    row["Author"] = row["Artist"];
                }

                _dsAttributes.Tables[0].Rows.Add(row);
            }
            catch
            {
                // Any exception, such as a non-numeric WM/TrackNumber in WriteAttribute, drops the
                // whole file rather than just that one tag.
                return false;
            }
            finally
            {
                if (openEditor != null)
                {
                    openEditor.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// Turns a raw attribute value into text by its data type. Strings come back wrapped in
        /// double quotes, which WriteAttribute strips; numbers, booleans and GUIDs come back
        /// unquoted.
        /// </summary>
        private string GetAttribute(ushort index,
                                    ushort stream,
                                    string name,
                                    Torrimex.Obdatra.Applications.Entertainment.WMFSDKWrapper.WMT_ATTR_DATATYPE attribDataType,
                                    ushort langID,
                                    byte[] attribValue,
                                    uint valueLen)
        {
            string outVal = string.Empty;

            switch (attribDataType)
            {
                case Torrimex.Obdatra.Applications.Entertainment.WMFSDKWrapper.WMT_ATTR_DATATYPE.WMT_TYPE_STRING:
                    // An empty string value yields a fixed marker that has no quotes, so
                    // WriteAttribute stores it as is, for example as the Title.
                    if (0 == valueLen)
                    {
                        outVal = "***** NULL *****";
                    }
                    else if ((254 == Convert.ToInt16(attribValue[0])) && (255 == Convert.ToInt16(attribValue[1])))
                    {
                        // Byte order mark FE FF: big-endian text. The mark itself is not kept.
                        outVal = "\"";

                        // Needs the two-byte mark plus at least one two-byte unit to read any
                        // text.
                        if (4 <= valueLen)
                        {
                            // Stops two bytes short of the end to drop the UTF-16 null terminator.
                            for (int i = 2; i < (attribValue.Length - 2); i += 2)
                            {
                                // High byte first: bytes 00 41 give 'A'.
                                outVal += Convert.ToString((char)((attribValue[i] << 8) | attribValue[i + 1]));
                            }
                        }
                        outVal += "\"";
                    }
                    else if ((255 == Convert.ToInt16(attribValue[0])) && (254 == Convert.ToInt16(attribValue[1])))
                    {
                        // Byte order mark FF FE: little-endian text. The mark itself is not kept.
                        outVal = "\"";
                        if (4 <= valueLen)
                        {
                            // BitConverter.ToChar reads the pair in machine byte order, which puts
                            // the low byte first on little-endian machines.
                            for (int j = 2; j < (attribValue.Length - 2); j += 2)
                            {
                                outVal += Convert.ToString(BitConverter.ToChar(attribValue, j));
                            }
                        }
                        outVal += "\"";
                    }
                    else
                    {
                        // With no mark, the whole buffer is read as two-byte units from offset 0,
                        // again dropping the last two bytes. Bytes 41 00 42 00 00 00 give AB in
                        // quotes.
                        outVal = "\"";
                        if (2 <= valueLen)
                        {
                            for (int j = 0; j < (attribValue.Length - 2); j += 2)
                            {
                                outVal += Convert.ToString(BitConverter.ToChar(attribValue, j));
                            }
                        }
                        outVal += "\"";
                    }
                    break;

                case Torrimex.Obdatra.Applications.Entertainment.WMFSDKWrapper.WMT_ATTR_DATATYPE.WMT_TYPE_BINARY:
                    // Binary values give only their size, such as "[1024 bytes]".
                    outVal =
                        "[" + valueLen.ToString() + " bytes]";
                    break;

                case Torrimex.Obdatra.Applications.Entertainment.WMFSDKWrapper.WMT_ATTR_DATATYPE.WMT_TYPE_BOOL:
                    if (BitConverter.ToBoolean(attribValue, 0))
                    {
                        outVal = "True";
                    }
                    else
                    {
                        outVal = "False";
                    }
                    break;

                case Torrimex.Obdatra.Applications.Entertainment.WMFSDKWrapper.WMT_ATTR_DATATYPE.WMT_TYPE_DWORD:

                    // DWORD, QWORD and WORD values are read from the start of the buffer as
                    // unsigned numbers, so a DWORD track number of 5 gives "5".
                    UInt32 ui32AttribVal = BitConverter.ToUInt32(attribValue, 0);
                    outVal = ui32AttribVal.ToString();
                    break;

                case Torrimex.Obdatra.Applications.Entertainment.WMFSDKWrapper.WMT_ATTR_DATATYPE.WMT_TYPE_QWORD:

                    UInt64 ui64AttribVal = BitConverter.ToUInt64(attribValue, 0);
                    outVal = ui64AttribVal.ToString();
                    break;

                case Torrimex.Obdatra.Applications.Entertainment.WMFSDKWrapper.WMT_ATTR_DATATYPE.WMT_TYPE_WORD:
                    UInt16 ui16AttribVal = BitConverter.ToUInt16(attribValue, 0);
                    outVal = ui16AttribVal.ToString();
                    break;
                case Torrimex.Obdatra.Applications.Entertainment.WMFSDKWrapper.WMT_ATTR_DATATYPE.WMT_TYPE_GUID:
                    outVal = BitConverter.ToString(attribValue, 0, attribValue.Length);
                    break;
                default:
                    break;
            }
            return outVal;
        }

        /// <summary>
        /// Copies one tag into the staging row under its column name. Only the tags listed in the
        /// switch are kept, and names must match including their trailing null.
        /// </summary>
        private void WriteAttribute(string name, string attribute, ref DataRow row)
        {
            // Removes at most one quote at each end, so unquoted numeric text passes through
            // untouched.
            if (attribute.StartsWith("\""))
            {
                attribute = attribute.Remove(0, 1);
            }

            if (attribute.EndsWith("\""))
            {
                attribute = attribute.Remove(attribute.Length - 1, 1);
            }

            switch (name)
            {
                case "Duration\0":
                    // Duration is counted in units of 100 nanoseconds, and dividing by 10,000,000
                    // gives seconds. For example, 2,155,000,000 gives 215.5 s, then min 3 and a
                    // remainder of 0.5917 min, then sec 35, so Length is "(3:35)".
                    double duration = Convert.ToDouble(attribute);
                    duration = duration / 10000000;

                    row["Duration"] = duration;

                    int min = (int)duration / 60;
                    duration = (duration / 60) - min;

                    // Seconds are truncated, not rounded, and padded to two digits.
                    int sec = (int)(duration * 60);
                    row["Length"] = "(" + min + ":" + sec.ToString("00") + ")";
                    break;
                case "Title\0":
                    row["Title"] = attribute;
                    break;
                case "Author\0":
                    row["Author"] = attribute;
                    break;
                case "WM/TrackNumber\0":
                    // An empty value leaves the default 0. A non-numeric one makes Convert.ToInt32
                    // throw, which ShowAttributes catches.
                    if (attribute != null && attribute != "")
                    {
                        row["TrackNumber"] = Convert.ToInt32(attribute);
                    }
                    break;
                case "WM/Year\0":
                    row["Year"] = attribute;
                    break;
                case "WM/Composer\0":
                    row["Composer"] = attribute;
                    break;
                case "WM/Publisher\0":
                    row["Publisher"] = attribute;
                    break;
                case "WM/Genre\0":
                    row["Genre"] = attribute;
                    break;
                case "WM/AlbumTitle\0":
                    row["Album"] = attribute;
                    break;
                // WM/AlbumArtist feeds Artist, while the plain Author tag feeds Author;
                // ShowAttributes later fills whichever is still unknown from the other.
                case "WM/AlbumArtist\0":
                    row["Artist"] = attribute;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Copies every staged row into _dsPortable, so it must run after RecurseDirectories. Music
        /// rows get genre, artist, album and then track, since each step needs the IDs of the
        /// earlier ones. Staged rows stay in place, so a second call matches music to existing rows
        /// but adds every video again.
        /// </summary>
        private void AddNewMedia()
        {
            foreach (DataRow row in _dsAttributes.Tables[0].Rows)
            {
                if ((bool)row["MusicFile"] == true)
                {
                    int genreID;
                    AddGenreToPortableDrive(row["Genre"].ToString(), out genreID);

                    int artistID;
                    AddArtistToPortableDrive(row["Artist"].ToString(), out artistID);

                    int albumID;
                    AddAlbumToPortableDrive(row["Album"].ToString(),
                                            row["Year"].ToString(),
                                            artistID,
                                            genreID,
                                            row["Publisher"].ToString(),
                                            row["SmallImageFilePath"].ToString(),
                                            row["LargeImageFilePath"].ToString(),
                                            row["Artist"].ToString(),
                                            out albumID);

                    int trackID;
                    // The staged file path is passed as the URL, so AddTrackToPortableDrive keeps
                    // it and the empty extension is not used.
                    AddTrackToPortableDrive(genreID,
                                            albumID,
                                            artistID,
                                            (int)row["TrackNumber"],
                                            row["Title"].ToString(),
                                            row["Length"].ToString(),
                                            row["FilePath"].ToString(),
                                            (double)row["Duration"], "", out trackID);
                }
                else
                {
                    AddVideoToPortableList(row["Author"].ToString(),
                                            row["Title"].ToString(),
                                            Torrimex.Obdatra.Common.DateTimeProvider.NSDateTime.Instance.Now.ToShortDateString(),
                                            row["FilePath"].ToString());
                }
            }
        }

        /// <summary>
        /// Finds a genre by name ignoring case, or adds a new one, so "Rock" and "rock" share one
        /// row holding the first spelling seen. The result is true only when a row was created.
        /// </summary>
        private bool AddGenreToPortableDrive(string genre, out int genreID)
        {
            genreID = -1;
            bool existing = false;
            bool newGenre = false;

            foreach (MusicLibrary.GenreRow dGenreRow in _dsPortable.Genre.Rows)
            {
                if (dGenreRow.Genre.ToLower() == genre.ToLower())
                {
                    genreID = dGenreRow.GenreID;
                    existing = true;
                    break;
                }
            }

            if (!existing)
            {
                MusicLibrary.GenreRow dGenreRow = _dsPortable.Genre.NewGenreRow();
                dGenreRow.Genre = genre;

                // The new row's ID is read before it is added to the table and is handed back
                // through genreID.
                genreID = dGenreRow.GenreID;
                _dsPortable.Genre.AddGenreRow(dGenreRow);
                newGenre = true;
            }

            return newGenre;
        }

        /// <summary>
        /// Finds or creates the link row for a genre and flag pair, where callers pass 1 for an
        /// album's link and 0 for a track's. Returns true only when a row was created, with the
        /// link ID given either way.
        /// </summary>
        private bool AddTrackGenreToPortable(int genreID, short albumGenre, out int trackGenreID)
        {
            trackGenreID = -1;
            MusicLibrary.TrackAlbumGenreDataTable dtTrackAlbumGenre = _dsPortable.TrackAlbumGenre;
            DataRow[] rows = dtTrackAlbumGenre.Select("GenreID=" + genreID + " AND AlbumGenre=" + albumGenre);

            if (rows.Length == 0)
            {
                MusicLibrary.TrackAlbumGenreRow drTrackAlbumGenre = _dsPortable.TrackAlbumGenre.NewTrackAlbumGenreRow();

                drTrackAlbumGenre.GenreID = genreID;
                drTrackAlbumGenre.AlbumGenre = albumGenre;
                trackGenreID = drTrackAlbumGenre.TrackAlbumGenreID;
                _dsPortable.TrackAlbumGenre.AddTrackAlbumGenreRow(drTrackAlbumGenre);
                return true;
            }

            trackGenreID = ((MusicLibrary.TrackAlbumGenreRow)rows[0]).TrackAlbumGenreID;
            return false;
        }

        /// <summary>
        /// Same find-or-add rule as for genres, matching artist names without regard to case.
        /// </summary>
        private bool AddArtistToPortableDrive(string artist, out int artistID)
        {
            artistID = -1;
            bool existing = false;
            bool newArtist = false;

            foreach (MusicLibrary.ArtistRow ArtistRow in _dsPortable.Artist.Rows)
            {
                if (ArtistRow.ArtistName.ToLower() == artist.ToLower())
                {
                    artistID = ArtistRow.ArtistID;
                    existing = true;
                    break;
                }
            }

            if (!existing)
            {
                MusicLibrary.ArtistRow drArtist = _dsPortable.Artist.NewArtistRow();
                drArtist.ArtistName = artist;

                artistID = drArtist.ArtistID;
                _dsPortable.Artist.AddArtistRow(drArtist);
                newArtist = true;
            }
            return newArtist;
        }

        /// <summary>
        /// Artist counterpart of AddTrackGenreToPortable, with the same flag meaning and return
        /// value.
        /// </summary>
        private bool AddTrackArtistToPortable(int artistID, short albumArtist, out int trackArtistID)
        {
            trackArtistID = -1;

            MusicLibrary.TrackAlbumArtistDataTable dtTrackAlbumArtist = _dsPortable.TrackAlbumArtist;
            DataRow[] rows = dtTrackAlbumArtist.Select("ArtistID=" + artistID + " AND AlbumArtist=" +albumArtist );

            if (rows.Length == 0)
            {
                MusicLibrary.TrackAlbumArtistRow drTrackAlbumArtist = _dsPortable.TrackAlbumArtist.NewTrackAlbumArtistRow();

                drTrackAlbumArtist.ArtistID = artistID;
                drTrackAlbumArtist.AlbumArtist = albumArtist;

                trackArtistID = drTrackAlbumArtist.TrackAlbumArtistID;
                _dsPortable.TrackAlbumArtist.AddTrackAlbumArtistRow(drTrackAlbumArtist);
                return true;
            }
            trackArtistID = ((MusicLibrary.TrackAlbumArtistRow)rows[0]).TrackAlbumArtistID;
            return false;
        }

        /// <summary>
        /// Finds an album by name, ignoring case, among the given artist's albums, or adds it.
        /// Album rows store album-level link row IDs, not raw IDs. Returns true only when an album
        /// row was created.
        /// </summary>
        private bool AddAlbumToPortableDrive(string album, string year, int artistID, int genreID, string label, string smallImagePath, string largeImagePath, string artist, out int albumID)
        {
            albumID = -1;
            bool existing = false;
            bool newAlbum = false;

            // The artist's album-level link row. With none, no album is linked to the artist yet
            // and a new album is made.
            DataRow[] row = _dsPortable.TrackAlbumArtist.Select("ArtistID=" + artistID+ " AND AlbumArtist=1");
            if (row.Length > 0)
            {
                MusicLibrary.TrackAlbumArtistRow drTrackAlbumArtistRow = (MusicLibrary.TrackAlbumArtistRow)row[0];
                // Albums related to that link row, so the same title under two artists gives two
                // albums.
                MusicLibrary.AlbumRow[] drAlbums = drTrackAlbumArtistRow.GetAlbumRows();

                foreach (MusicLibrary.AlbumRow dAlbumRow in drAlbums)
                {
                    if (dAlbumRow.Name.ToLower() == album.ToLower())
                    {
                        albumID = dAlbumRow.AlbumID;
                        existing = true;
                        break;
                    }
                }
            }

            if (!existing)
            {
                int genreTrackID;
                int artistTrackID;
                // Ensures album-level link rows exist for this genre and artist and takes their
                // IDs.
                AddTrackGenreToPortable(genreID, 1, out genreTrackID);
                AddTrackArtistToPortable(artistID, 1, out artistTrackID);

                MusicLibrary.AlbumRow drAlbum = _dsPortable.Album.NewAlbumRow();
                
                drAlbum.Name = album;
                drAlbum.ReleaseDate = year;
                drAlbum.ArtistID = artistTrackID;
                drAlbum.GenreID = genreTrackID;
                drAlbum.Label = label;
                drAlbum.ImageURLSmall = smallImagePath;
                drAlbum.ImageURLLarge = largeImagePath;
                // Display text joins album and artist, so album "Live" by "Unknown" gives
                // "Live(Unknown)".
                drAlbum.PlaylistDisplayByAlbum = album + "(" + artist + ")";
                albumID = drAlbum.AlbumID;
                _dsPortable.Album.AddAlbumRow(drAlbum);
                newAlbum = true;
            }

            return newAlbum;
        }

        /// <summary>
        /// Finds a track by title within an album, or adds it with track-level genre and artist
        /// links. Returns true only when a row was created; trackID is set in both cases.
        /// </summary>
        private bool AddTrackToPortableDrive(int genreID, int albumID, int artistID, int trackNumber, string name, string length, string URL, double duration, string fileExtension, out int trackID)
        {
            trackID = -1;
            bool existing = false;
            bool newTrack = false;

            // Tracks are matched by title within the album, not by number. A second file with the
            // same title on the same album reuses the first track's ID and adds nothing.
            foreach (DataRow dr in _dsPortable.Track.Select("AlbumID=" + albumID))
            {
                MusicLibrary.TrackRow drTrack = (MusicLibrary.TrackRow)dr;

                if (drTrack.Name.ToLower() == name.ToLower())
                {
                    trackID = drTrack.TrackID;
                    existing = true;
                    break;
                }
            }

            if (!existing)
            {
                int genreTrackID;
                int artistTrackID;
                AddTrackGenreToPortable(genreID, 0, out genreTrackID);
                AddTrackArtistToPortable(artistID, 0, out artistTrackID);

                MusicLibrary.TrackRow drTrack = _dsPortable.Track.NewTrackRow();
                trackID = drTrack.TrackID;
                drTrack.AlbumID = albumID;
                drTrack.ArtistID = artistTrackID;
                drTrack.Duration = duration;
                drTrack.GenreID = genreTrackID;
                drTrack.Length = length;
                drTrack.Name = name;
                drTrack.Number = trackNumber;

                if (URL == "")
                {
                    // Built only from an empty URL: artist 3, album 7, track 12 and extension
                    // "mp3" give F:\From iTunes\Artist3\Album7\Track12.mp3, using the raw artist
                    // ID rather than the link ID.
                    URL = (cPORTABLEFILEROOT + "\\Artist" + artistID + "\\Album" + albumID + "\\Track" + trackID + "." + fileExtension);
                }

                drTrack.URL = URL;
                _dsPortable.Track.AddTrackRow(drTrack);
                newTrack = true;
            }

            return newTrack;
        }
    }
}
