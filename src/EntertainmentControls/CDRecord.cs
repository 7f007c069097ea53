using System;
using System.Drawing;
using System.Windows.Forms;
using Torrimex.Obdatra.Common.UI;
using Torrimex.Toolkit.LanguageTranslation;

namespace Torrimex.Obdatra.Applications.Entertainment.EntertainmentControls
{
    /// <summary>
    /// The CD pane's record screen: the album details the ripped tracks are filed and tagged
    /// under, which the user can correct, the disc's tracks to pick from (_recordGrid, rows coded
    /// by track number, several may be selected) and a progress marker for the track being
    /// ripped.
    /// </summary>
    public class CDRecord : UserControl
    {
        #region Member Variables

        /// <summary>
        /// Height of each album detail field and of the progress marker.
        /// </summary>
        private const int RowHeight = 40;

        /// <summary>
        /// The disc's tracks: number, name and length.
        /// </summary>
        public NavGrid _recordGrid = new NavGrid();
        /// <summary>
        /// How much of the track being ripped is done, in percent.
        /// </summary>
        public TrackProgressionMarker trackProgressionMarker1 = new TrackProgressionMarker();

        private TextBox _album = new TextBox();
        private TextBox _artist = new TextBox();
        private TextBox _genre = new TextBox();
        private TextBox _publisher = new TextBox();
        private TextBox _releaseYear = new TextBox();
        private TextBox[] _fields;
        private Label[] _captions;

        private NavTheme _currentTheme;
        private bool _smallScreenWidth;
        private bool _smallScreenHeight;

        #endregion

        #region Constructor

        public CDRecord()
        {
            _fields = new TextBox[] { _album, _artist, _genre, _publisher, _releaseYear };
            string[] captions = { "Album", "Artist", "Genre", "Publisher", "Year" };
            _captions = new Label[_fields.Length];
            SuspendLayout();
            for (int i = 0; i < _fields.Length; i++)
            {
                _captions[i] = new Label();
                _captions[i].Text = LT.Get(captions[i]);
                _captions[i].TextAlign = ContentAlignment.MiddleLeft;
                Controls.Add(_captions[i]);
                Controls.Add(_fields[i]);
            }

            _recordGrid.MultiSelect = true;
            _recordGrid.Initialise(3, 50, new float[] { 0.1f, 0.8f, 0.1f });
            trackProgressionMarker1.BackColor = Color.Black;

            Controls.Add(_recordGrid);
            Controls.Add(trackProgressionMarker1);
            ResumeLayout();
        }

        #endregion

        #region Properties

        public string Album
        {
            get { return _album.Text; }
            set { _album.Text = value; }
        }

        public string Artist
        {
            get { return _artist.Text; }
            set { _artist.Text = value; }
        }

        public string Genre
        {
            get { return _genre.Text; }
            set { _genre.Text = value; }
        }

        public string Publisher
        {
            get { return _publisher.Text; }
            set { _publisher.Text = value; }
        }

        public string ReleaseYear
        {
            get { return _releaseYear.Text; }
            set { _releaseYear.Text = value; }
        }

        public NavTheme CurrentTheme
        {
            get { return _currentTheme; }
            set
            {
                _currentTheme = value;
                _recordGrid.CurrentTheme = value;
            }
        }

        /// <summary>
        /// True when the pane is narrow: the album details stand in one column instead of two.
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
        /// True when the pane is short: the track list is left out, leaving the album details
        /// and the progress marker.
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

        #region Layout

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            LayoutControls();
        }

        /// <summary>
        /// The album details at the top, each a caption and its field, in two columns (one when
        /// narrow); the track list below them and the progress marker under the list.
        /// </summary>
        private void LayoutControls()
        {
            int columns = _smallScreenWidth ? 1 : 2;
            int columnWidth = Width / columns;
            int captionWidth = columnWidth / 3;
            for (int i = 0; i < _fields.Length; i++)
            {
                int left = (i % columns) * columnWidth;
                int top = (i / columns) * RowHeight;
                _captions[i].Bounds = new Rectangle(left + 4, top, captionWidth - 8, RowHeight);
                _fields[i].Bounds = new Rectangle(left + captionWidth, top + (RowHeight - _fields[i].Height) / 2, Math.Max(0, columnWidth - captionWidth - 8), _fields[i].Height);
            }

            int detailsHeight = ((_fields.Length + columns - 1) / columns) * RowHeight;
            int gridHeight = _smallScreenHeight ? 0 : Math.Max(0, Height - detailsHeight - RowHeight);
            _recordGrid.Visible = !_smallScreenHeight;
            _recordGrid.Bounds = new Rectangle(0, detailsHeight, Width, gridHeight);
            trackProgressionMarker1.Bounds = new Rectangle(0, detailsHeight + gridHeight, Width, RowHeight);
        }

        #endregion
    }
}
