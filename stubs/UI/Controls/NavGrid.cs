// Stand-in for the platform's list grid control (Torrimex.Obdatra.Common.UI.NavGrid) and its row, cell,
// alignment, scroll-direction and row-selected event types: an owner-drawn grid of text (and image) rows,
// each with a row code, that the user selects by clicking and the pane scrolls row by row or page by page.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Torrimex.Obdatra.Common.UI
{
    /// <summary>
    /// Horizontal alignment of the text of a grid column.
    /// </summary>
    public enum CellAlign
    {
        Left,
        Right
    }

    /// <summary>
    /// Direction of a scroll.
    /// </summary>
    public enum ScrollDirection
    {
        Up,
        Down
    }

    /// <summary>
    /// Raised when the user selects or deselects a row of a grid.
    /// </summary>
    public delegate void GridRowClickedEventHandler(object sender, GridRowSelectedEventArgs e);

    /// <summary>
    /// The rows selected after a selection change, and the row that changed.
    /// </summary>
    public class GridRowSelectedEventArgs : EventArgs
    {
        private readonly int _numRowsSelected;
        private readonly int _selectedRowIndex;

        public GridRowSelectedEventArgs(int numRowsSelected, int selectedRowIndex)
        {
            _numRowsSelected = numRowsSelected;
            _selectedRowIndex = selectedRowIndex;
        }

        /// <summary>
        /// How many rows of the grid are selected now.
        /// </summary>
        public int NumRowsSelected
        {
            get { return _numRowsSelected; }
        }

        /// <summary>
        /// Index of the row that was clicked or set, or -1 when the change was to all rows.
        /// </summary>
        public int SelectedRowIndex
        {
            get { return _selectedRowIndex; }
        }
    }

    /// <summary>
    /// One cell of a grid row: its text and, optionally, an image.
    /// </summary>
    public class NavGridCell
    {
        private readonly string _text;

        internal NavGridCell(string text)
        {
            _text = text;
        }

        public string Text
        {
            get { return _text; }
        }

        internal Image Image { get; set; }
    }

    /// <summary>
    /// One row of a grid: its code (the caller's key for the row) and its cells.
    /// </summary>
    public class NavGridRow
    {
        private readonly NavGridCell[] _cells;

        internal NavGridRow(string code, string[] cellTexts)
        {
            Code = code;
            _cells = new NavGridCell[cellTexts.Length];
            for (int i = 0; i < cellTexts.Length; i++)
            {
                _cells[i] = new NavGridCell(cellTexts[i]);
            }
        }

        public NavGridCell[] Cells
        {
            get { return _cells; }
        }

        internal string Code { get; private set; }

        internal bool Selected { get; set; }
    }

    /// <summary>
    /// A grid of rows of equal height in columns whose widths are fractions of the grid width. Clicking a
    /// row selects it (or, with MultiSelect, toggles it) and raises RowSelected. The grid shows as many
    /// rows as fit, starting at its top row, which the scroll methods move.
    /// </summary>
    public class NavGrid : Control
    {
        #region Fields

        /// <summary>Font name asked of the theme; a theme without it gives its plain font.</summary>
        private const string GridFontName = "GridFont";

        private readonly List<NavGridRow> _rows = new List<NavGridRow>();
        private int _rowHeight = 50;
        private float[] _columnWidths = { 1f };
        private CellAlign[] _columnAlign = new CellAlign[0];
        private int _topRowIndex;
        private int _lastSelectedRowIndex = -1;
        private bool _multiSelect;
        private bool _disableSelect;
        private NavTheme _currentTheme;

        #endregion

        #region Constructor

        public NavGrid()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when a click (or a call asking for it) changes the selection.
        /// </summary>
        public event GridRowClickedEventHandler RowSelected;

        #endregion

        #region Properties

        public int RowCount
        {
            get { return _rows.Count; }
        }

        public int RowHeight
        {
            get { return _rowHeight; }
        }

        public ReadOnlyCollection<NavGridRow> Rows
        {
            get { return _rows.AsReadOnly(); }
        }

        /// <summary>
        /// Index of the row shown at the top, or -1 when the grid has no rows.
        /// </summary>
        public int CurrentTopRowIndex
        {
            get { return _rows.Count == 0 ? -1 : _topRowIndex; }
        }

        /// <summary>
        /// Index of the row selected last that is still selected, else of the first selected row, else -1.
        /// </summary>
        public int CurrentSelectedRowIndex
        {
            get
            {
                if (_lastSelectedRowIndex >= 0 && _lastSelectedRowIndex < _rows.Count
                    && _rows[_lastSelectedRowIndex].Selected)
                {
                    return _lastSelectedRowIndex;
                }
                return _rows.FindIndex(r => r.Selected);
            }
        }

        /// <summary>
        /// True: a click toggles its row and leaves the others. False: a click selects only its row.
        /// </summary>
        public bool MultiSelect
        {
            get { return _multiSelect; }
            set { _multiSelect = value; }
        }

        /// <summary>
        /// True: clicks do not change the selection.
        /// </summary>
        public bool DisableSelect
        {
            get { return _disableSelect; }
            set { _disableSelect = value; }
        }

        public NavTheme CurrentTheme
        {
            get { return _currentTheme; }
            set
            {
                _currentTheme = value;
                if (_currentTheme != null)
                {
                    Font = _currentTheme.GetFont(GridFontName);
                }
                Invalidate();
            }
        }

        /// <summary>
        /// Number of whole rows that fit in the grid (at least one).
        /// </summary>
        private int RowsInPage
        {
            get { return Math.Max(1, Height / _rowHeight); }
        }

        private int MaxTopRowIndex
        {
            get { return Math.Max(0, _rows.Count - RowsInPage); }
        }

        #endregion

        #region Methods: set-up and rows

        /// <summary>
        /// Sets the columns (equal widths) and the row height; the rows are kept.
        /// </summary>
        public void Initialise(int columnCount, int rowHeight)
        {
            float[] widths = new float[columnCount];
            for (int i = 0; i < widths.Length; i++)
            {
                widths[i] = 1f / widths.Length;
            }
            Initialise(columnCount, rowHeight, widths);
        }

        /// <summary>
        /// Sets the columns, their widths as fractions of the grid width, and the row height; the rows are kept.
        /// </summary>
        public void Initialise(int columnCount, int rowHeight, float[] columnWidths)
        {
            Initialise(columnCount, rowHeight, columnWidths, _columnAlign);
        }

        /// <summary>
        /// Sets the columns (one per width given, as fractions of the grid width), their text alignment and
        /// the row height; the rows are kept.
        /// </summary>
        public void Initialise(int columnCount, int rowHeight, float[] columnWidths, CellAlign[] columnAlign)
        {
            _rowHeight = rowHeight;
            _columnWidths = columnWidths;
            _columnAlign = columnAlign;
            _topRowIndex = Math.Min(_topRowIndex, MaxTopRowIndex);
            Invalidate();
        }

        /// <summary>
        /// Sets new column widths, as fractions of the grid width.
        /// </summary>
        public void ResizeColumns(float[] columnWidths)
        {
            Initialise(_columnWidths.Length, _rowHeight, columnWidths, _columnAlign);
        }

        public void AddRow(string rowCode, string[] cellTexts)
        {
            AddRow(rowCode, cellTexts, true);
        }

        /// <summary>
        /// Adds a row at the end with a copy of the cell texts; with redraw the grid repaints at once.
        /// </summary>
        public void AddRow(string rowCode, string[] cellTexts, bool redraw)
        {
            _rows.Add(new NavGridRow(rowCode, (string[])cellTexts.Clone()));
            if (redraw)
            {
                Invalidate();
            }
        }

        /// <summary>
        /// Removes every row, and with them the selection.
        /// </summary>
        public void DeleteAllRows()
        {
            _rows.Clear();
            _topRowIndex = 0;
            _lastSelectedRowIndex = -1;
            Invalidate();
        }

        /// <summary>
        /// Shows an image in a cell: a file, or an embedded resource of that name.
        /// </summary>
        public void SetCellImage(int rowIndex, int columnIndex, string imagePath, bool isEmbeddedResource)
        {
            Image image;
            if (isEmbeddedResource)
            {
                image = ImageLoader.IL.GetBitmap(imagePath);
            }
            else
            {
                using (MemoryStream stream = new MemoryStream(File.ReadAllBytes(imagePath)))
                {
                    image = new Bitmap(stream);
                }
            }
            _rows[rowIndex].Cells[columnIndex].Image = image;
            Invalidate();
        }

        #endregion

        #region Methods: selection

        /// <summary>
        /// Selects or deselects a row (an index outside the rows is ignored). Without MultiSelect,
        /// selecting a row deselects the others. With raiseEvent, RowSelected is raised.
        /// </summary>
        public void SetRowSelected(int rowIndex, bool selected, bool raiseEvent)
        {
            if (rowIndex < 0 || rowIndex >= _rows.Count)
            {
                return;
            }
            if (selected && !_multiSelect)
            {
                foreach (NavGridRow row in _rows)
                {
                    row.Selected = false;
                }
            }
            _rows[rowIndex].Selected = selected;
            if (selected)
            {
                _lastSelectedRowIndex = rowIndex;
            }
            Invalidate();
            if (raiseEvent)
            {
                OnRowSelected(rowIndex);
            }
        }

        /// <summary>
        /// Selects or deselects every row. With raiseEvent, RowSelected is raised.
        /// </summary>
        public void SetRowSelectedAll(bool selected, bool raiseEvent)
        {
            foreach (NavGridRow row in _rows)
            {
                row.Selected = selected;
            }
            Invalidate();
            if (raiseEvent)
            {
                OnRowSelected(-1);
            }
        }

        /// <summary>
        /// Deselects every row without raising RowSelected.
        /// </summary>
        public void ClearSelectedCodes()
        {
            SetRowSelectedAll(false, false);
        }

        /// <summary>
        /// The codes of the selected rows, in row order (empty when none is selected).
        /// </summary>
        public string[] SelectedRowCodes()
        {
            return _rows.FindAll(r => r.Selected).ConvertAll(r => r.Code).ToArray();
        }

        private void OnRowSelected(int rowIndex)
        {
            GridRowClickedEventHandler handler = RowSelected;
            if (handler != null)
            {
                handler(this, new GridRowSelectedEventArgs(_rows.FindAll(r => r.Selected).Count, rowIndex));
            }
        }

        #endregion

        #region Methods: scrolling

        /// <summary>
        /// True when the rows do not all fit in the grid.
        /// </summary>
        public bool GridIsScrollable()
        {
            return _rows.Count * _rowHeight > Height;
        }

        /// <summary>
        /// Makes the row the top row, as far as the rows below it allow.
        /// </summary>
        public void ScrollToRowIndex(int rowIndex)
        {
            int top = Math.Max(0, Math.Min(rowIndex, MaxTopRowIndex));
            if (top != _topRowIndex)
            {
                _topRowIndex = top;
                Invalidate();
            }
        }

        public void ScrollToTop()
        {
            ScrollToRowIndex(0);
        }

        public void ScrollToBottom()
        {
            ScrollToRowIndex(MaxTopRowIndex);
        }

        /// <summary>
        /// Moves the top row by one page (the rows that fit).
        /// </summary>
        public void ScrollPage(ScrollDirection direction)
        {
            Scroll(direction, RowsInPage);
        }

        /// <summary>
        /// Moves the top row by a number of rows.
        /// </summary>
        public void Scroll(ScrollDirection direction, int rows)
        {
            ScrollToRowIndex(direction == ScrollDirection.Up ? _topRowIndex - rows : _topRowIndex + rows);
        }

        #endregion

        #region Overrides

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (_disableSelect || e.Button != MouseButtons.Left)
            {
                return;
            }
            int rowIndex = _topRowIndex + e.Y / _rowHeight;
            if (rowIndex >= _rows.Count)
            {
                return;
            }
            bool selected = _multiSelect ? !_rows[rowIndex].Selected : true;
            SetRowSelected(rowIndex, selected, true);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            _topRowIndex = Math.Min(_topRowIndex, MaxTopRowIndex);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            using (Brush textBrush = new SolidBrush(ForeColor))
            using (Brush selectedTextBrush = new SolidBrush(SystemColors.HighlightText))
            using (Pen linePen = new Pen(Color.FromArgb(96, ForeColor)))
            {
                int y = 0;
                for (int i = _topRowIndex; i < _rows.Count && y < Height; i++, y += _rowHeight)
                {
                    NavGridRow row = _rows[i];
                    if (row.Selected)
                    {
                        g.FillRectangle(SystemBrushes.Highlight, 0, y, Width, _rowHeight);
                    }
                    float x = 0f;
                    for (int c = 0; c < _columnWidths.Length; c++)
                    {
                        float w = _columnWidths[c] * Width;
                        RectangleF cellRect = new RectangleF(x + 2, y + 2, Math.Max(0, w - 4), _rowHeight - 4);
                        if (c < row.Cells.Length)
                        {
                            DrawCell(g, row.Cells[c], cellRect, c < _columnAlign.Length ? _columnAlign[c] : CellAlign.Left,
                                row.Selected ? selectedTextBrush : textBrush);
                        }
                        x += w;
                    }
                    g.DrawLine(linePen, 0, y + _rowHeight - 1, Width, y + _rowHeight - 1);
                }
            }
            base.OnPaint(e);
        }

        private void DrawCell(Graphics g, NavGridCell cell, RectangleF rect, CellAlign align, Brush brush)
        {
            RowPainter.DrawImage(g, cell.Image, rect);
            if (!string.IsNullOrEmpty(cell.Text))
            {
                RowPainter.DrawText(g, cell.Text, Font, brush, rect, align == CellAlign.Right ? StringAlignment.Far : StringAlignment.Near);
            }
        }

        #endregion
    }
}
