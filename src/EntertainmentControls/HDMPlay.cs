using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Torrimex.Obdatra.Common.UI;
using Torrimex.Toolkit.LanguageTranslation;

namespace Torrimex.Obdatra.Applications.Entertainment.EntertainmentControls
{
    #region Delegates and event arguments

    /// <summary>
    /// Handles the end of the track queue of the music display.
    /// </summary>
    public delegate void AlbumCompletedDelegate(object sender, EventArgs e);

    /// <summary>
    /// Handles the choice of the next track to play.
    /// </summary>
    public delegate void TrackSelectedDelegate(object sender, TrackSelectedEventArgs e);

    /// <summary>
    /// Names the track the music display wants played.
    /// </summary>
    public class TrackSelectedEventArgs : EventArgs
    {
        private int _trackID;

        public TrackSelectedEventArgs(int trackID)
        {
            _trackID = trackID;
        }

        /// <summary>
        /// The TrackID of the track, in the music library.
        /// </summary>
        public int TrackID
        {
            get { return _trackID; }
        }
    }

    #endregion

    /// <summary>
    /// The music jukebox's "now playing" display: a header with the playing album's details and
    /// cover, the queue of tracks (rows the controller adds to _tracksGrid, each coded with its
    /// TrackID) and a progress marker. The display keeps the play order, in row order or
    /// shuffled, and raises TrackSelected for each track to play and AlbumFinished when the queue
    /// has run out.
    /// </summary>
    public class HDMPlay : UserControl
    {
        #region Member Variables

        /// <summary>
        /// Height of the progress marker under the queue.
        /// </summary>
        private const int MarkerHeight = 40;

        /// <summary>
        /// The queue: track number, "Track (Artist)" and length, coded by TrackID.
        /// </summary>
        public NavGrid _tracksGrid = new NavGrid();
        public TrackProgressionMarker trackProgressionMarker1 = new TrackProgressionMarker();
        /// <summary>
        /// Ticks while a track plays; the pane polls the player's position on each tick.
        /// </summary>
        public Timer _trackTimer = new Timer();
        /// <summary>
        /// True while tracks play in shuffled order.
        /// </summary>
        public bool _shuffle;

        private PictureBox _cover = new PictureBox();
        private Label _titleLabel = new Label();
        private Label _detailsLabel = new Label();

        private NavTheme _currentTheme;
        private bool _smallScreenWidth;
        private bool _smallScreenHeight;

        // The play order as row indexes of _tracksGrid, and the place of the current track in it.
        private List<int> _order = new List<int>();
        private int _position = -1;
        private static readonly Random _random = new Random();

        #endregion

        #region Constructor

        public HDMPlay()
        {
            _cover.SizeMode = PictureBoxSizeMode.Zoom;
            _titleLabel.Font = new Font(Font.FontFamily, 16F, FontStyle.Bold);
            _titleLabel.AutoEllipsis = true;
            _detailsLabel.AutoEllipsis = true;

            // Rows are selected by the display only (see MarkRows), never by a click.
            _tracksGrid.MultiSelect = true;
            _tracksGrid.DisableSelect = true;
            _tracksGrid.Initialise(3, 50, new float[] { 0.1f, 0.75f, 0.15f });

            trackProgressionMarker1.BackColor = Color.Black;
            _trackTimer.Interval = 500;

            Controls.Add(_cover);
            Controls.Add(_titleLabel);
            Controls.Add(_detailsLabel);
            Controls.Add(_tracksGrid);
            Controls.Add(trackProgressionMarker1);
        }

        #endregion

        #region Events

        public event AlbumCompletedDelegate AlbumFinished;
        public event TrackSelectedDelegate TrackSelected;

        #endregion

        #region Properties

        public NavTheme CurrentTheme
        {
            get { return _currentTheme; }
            set
            {
                _currentTheme = value;
                _tracksGrid.CurrentTheme = value;
            }
        }

        /// <summary>
        /// True when the pane is narrow: the cover is left out of the header.
        /// </summary>
        public bool SmallScreenWidth
        {
            get { return _smallScreenWidth; }
            set
            {
                _smallScreenWidth = value;
                LayoutControls();
            }
        }

        /// <summary>
        /// True when the pane is short: the header keeps only its artist and album line.
        /// </summary>
        public bool SmallScreenHeight
        {
            get { return _smallScreenHeight; }
            set
            {
                _smallScreenHeight = value;
                LayoutControls();
            }
        }

        #endregion

        #region Header and progress marker

        /// <summary>
        /// Shows the playing track's album details. A missing cover image leaves the cover blank.
        /// The duration is in seconds.
        /// </summary>
        public void DisplayHeaderInformation(string artist, string album, string genre, string largeImagePath, string publisher, string releaseDate, double duration)
        {
            _titleLabel.Text = artist + " - " + album;
            int seconds = (int)duration;
            _detailsLabel.Text = LT.Get("Genre") + ": " + genre + Environment.NewLine
                + LT.Get("Label") + ": " + publisher + Environment.NewLine
                + LT.Get("Released") + ": " + releaseDate + Environment.NewLine
                + LT.Get("Duration") + ": " + (seconds / 60).ToString("00") + ":" + (seconds % 60).ToString("00");

            Image oldCover = _cover.Image;
            _cover.Image = LoadImage(largeImagePath);
            if (oldCover != null)
            {
                oldCover.Dispose();
            }
        }

        /// <summary>
        /// A copy of the image file, so the file is not held open; null when it is missing.
        /// </summary>
        private static Image LoadImage(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(path)))
            using (Image image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }

        /// <summary>
        /// Puts the marker back to the start and starts the position timer.
        /// </summary>
        public void RestartTrackProgressMarker()
        {
            trackProgressionMarker1.Value = 0;
            _trackTimer.Start();
        }

        /// <summary>
        /// Stops the position timer; the marker stays where it is.
        /// </summary>
        public void PauseTrackProgressMarker()
        {
            _trackTimer.Stop();
        }

        /// <summary>
        /// Moves the marker to the player's position, a percentage. -1 (nothing running) leaves it
        /// where it is.
        /// </summary>
        public void SetTrackProgressionMarker(int percent)
        {
            if (percent >= 0)
            {
                trackProgressionMarker1.Value = percent;
            }
        }

        #endregion

        #region Track queue

        /// <summary>
        /// Starts a new queue from its first track, or, with shuffle on, from a random one.
        /// </summary>
        public void StartTracks()
        {
            _order.Clear();
            _position = -1;
            for (int row = 0; row < _tracksGrid.RowCount; row++)
            {
                _order.Add(row);
            }
            if (_shuffle)
            {
                Shuffle(_order, 0);
            }
            if (_order.Count > 0)
            {
                PlayAt(0);
            }
        }

        /// <summary>
        /// Plays the queue again from the start, newly shuffled when shuffle is on.
        /// </summary>
        public void RepeatList()
        {
            StartTracks();
        }

        /// <summary>
        /// Plays the next track of the play order; past the last one raises AlbumFinished,
        /// whether the track ended by itself or the user asked for the next.
        /// </summary>
        public void PlayNext(bool trackEndedByItself)
        {
            if (_position < 0)
            {
                return;
            }
            AddNewRowsToOrder();
            if (_position + 1 < _order.Count)
            {
                PlayAt(_position + 1);
            }
            else if (AlbumFinished != null)
            {
                AlbumFinished(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Plays the track before the current one in the play order; on the first track, plays it
        /// again from its start.
        /// </summary>
        public void PlayPrevious()
        {
            if (_position >= 0)
            {
                PlayAt(Math.Max(0, _position - 1));
            }
        }

        /// <summary>
        /// Turns shuffle on or off. In a queue already playing, the tracks played so far and the
        /// current one stay as they are: with shuffle on, the others (rows added since included)
        /// follow in a new random order; with it off, play goes on down the rows from the current
        /// track. This holds both while playing and right after tracks were added, so the second
        /// argument changes nothing.
        /// </summary>
        public void ShuffleTracks(bool shuffle, bool inProgress)
        {
            _shuffle = shuffle;
            if (_position < 0)
            {
                return;
            }
            AddNewRowsToOrder();
            if (shuffle)
            {
                Shuffle(_order, _position + 1);
            }
            else
            {
                _position = _order[_position];
                _order.Sort();
            }
        }

        /// <summary>
        /// Rows the controller added since the order was built join its end, in row order.
        /// </summary>
        private void AddNewRowsToOrder()
        {
            for (int row = _order.Count; row < _tracksGrid.RowCount; row++)
            {
                _order.Add(row);
            }
        }

        /// <summary>
        /// Puts the items of the list from index start on into a random order.
        /// </summary>
        private static void Shuffle(List<int> list, int start)
        {
            for (int i = list.Count - 1; i > start; i--)
            {
                int j = _random.Next(start, i + 1);
                int item = list[i];
                list[i] = list[j];
                list[j] = item;
            }
        }

        /// <summary>
        /// Makes the track at that place of the play order the current one, brings its row into
        /// view and raises TrackSelected with its TrackID (the row's code).
        /// </summary>
        private void PlayAt(int position)
        {
            _position = position;
            int row = _order[position];

            // Selecting every row gives every code, in row order.
            _tracksGrid.SetRowSelectedAll(true, false);
            string trackID = _tracksGrid.SelectedRowCodes()[row];
            MarkRows();
            _tracksGrid.ScrollToRowIndex(row);

            if (TrackSelected != null)
            {
                TrackSelected(this, new TrackSelectedEventArgs(Convert.ToInt32(trackID)));
            }
        }

        /// <summary>
        /// Shown, the display selects only the current track's row. Hidden, the library is
        /// showing and the controller may add to the queue; it leaves out the tracks whose rows
        /// are selected, so then every row of the queue is selected. Either way the current row
        /// is selected last, which makes it the grid's CurrentSelectedRowIndex.
        /// </summary>
        private void MarkRows()
        {
            _tracksGrid.SetRowSelectedAll(!Visible, false);
            if (_position >= 0)
            {
                _tracksGrid.SetRowSelected(_order[_position], true, false);
            }
        }

        #endregion

        #region Layout

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            MarkRows();
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            LayoutControls();
        }

        /// <summary>
        /// The header across the top (a quarter of the height, an eighth when short), the
        /// progress marker along the bottom and the queue between them. The cover is a square at
        /// the header's left, left out when the pane is narrow or short.
        /// </summary>
        private void LayoutControls()
        {
            int headerHeight = _smallScreenHeight ? Height / 8 : Height / 4;
            bool showCover = !_smallScreenWidth && !_smallScreenHeight;
            int textLeft = showCover ? headerHeight + 8 : 4;
            int titleHeight = _titleLabel.Font.Height + 4;

            _cover.Visible = showCover;
            _cover.Bounds = new Rectangle(4, 4, headerHeight - 8, headerHeight - 8);
            _titleLabel.Bounds = new Rectangle(textLeft, 4, Math.Max(0, Width - textLeft - 4), titleHeight);
            _detailsLabel.Visible = !_smallScreenHeight;
            _detailsLabel.Bounds = new Rectangle(textLeft, 4 + titleHeight, Math.Max(0, Width - textLeft - 4), Math.Max(0, headerHeight - titleHeight - 8));
            _tracksGrid.Bounds = new Rectangle(0, headerHeight, Width, Math.Max(0, Height - headerHeight - MarkerHeight));
            trackProgressionMarker1.Bounds = new Rectangle(0, Height - MarkerHeight, Width, MarkerHeight);
        }

        #endregion
    }
}
