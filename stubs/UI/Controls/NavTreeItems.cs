// Stand-in for the platform's tree items (Torrimex.Obdatra.Applications.Navigation): NavTreeBranch, the
// title row of a tree branch, and NavImageLabel, a row with an image beside its text (a tree leaf).
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Torrimex.Obdatra.Common.UI;

namespace Torrimex.Obdatra.Applications.Navigation
{
    /// <summary>
    /// The title row of a tree branch; it shows whether the branch is expanded.
    /// </summary>
    public class NavTreeBranch : Control
    {
        #region Fields

        private string _title = string.Empty;
        private bool _expanded;
        private readonly List<NavImageLabel> _leaves = new List<NavImageLabel>();

        #endregion

        #region Constructor

        public NavTreeBranch()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        #endregion

        #region Properties

        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                Invalidate();
            }
        }

        /// <summary>The branch's code (the caller's key for it).</summary>
        internal string Code { get; set; }

        /// <summary>The leaves of the branch, in order.</summary>
        internal List<NavImageLabel> Leaves
        {
            get { return _leaves; }
        }

        internal bool Expanded
        {
            get { return _expanded; }
            set
            {
                _expanded = value;
                Invalidate();
            }
        }

        #endregion

        #region Overrides

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            using (Brush brush = new SolidBrush(ForeColor))
            {
                RowPainter.DrawText(g, _expanded ? "-" : "+", Font, brush, new RectangleF(4, 0, Height, Height), StringAlignment.Near);
                RowPainter.DrawText(g, _title, Font, brush, new RectangleF(Height, 0, Width - Height, Height), StringAlignment.Near);
            }
            base.OnPaint(e);
        }

        #endregion
    }

    /// <summary>
    /// A row showing an image in its left part (ImageWidth, a fraction of the width) and its text beside it.
    /// </summary>
    public class NavImageLabel : Control
    {
        #region Fields

        private Font _labelFont;
        private float _imageWidth;
        private Image _labelImage;
        private bool _selected;

        #endregion

        #region Constructor

        public NavImageLabel()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        #endregion

        #region Properties

        /// <summary>Font of the text (the control's font when not set).</summary>
        public Font LabelFont
        {
            get { return _labelFont ?? Font; }
            set
            {
                _labelFont = value;
                Invalidate();
            }
        }

        /// <summary>Width of the image part as a fraction of the row width.</summary>
        public float ImageWidth
        {
            get { return _imageWidth; }
            set
            {
                _imageWidth = value;
                Invalidate();
            }
        }

        public Image LabelImage
        {
            get { return _labelImage; }
            set
            {
                _labelImage = value;
                Invalidate();
            }
        }

        /// <summary>The caller's key for the row.</summary>
        public string Code { get; set; }

        internal bool Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                Invalidate();
            }
        }

        #endregion

        #region Overrides

        protected override void OnTextChanged(System.EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(_selected ? SystemColors.Highlight : BackColor);
            float imageWidth = Width * _imageWidth;
            RowPainter.DrawImage(g, _labelImage, new RectangleF(0, 0, imageWidth, Height));
            using (Brush brush = new SolidBrush(_selected ? SystemColors.HighlightText : ForeColor))
            {
                RowPainter.DrawText(g, Text, LabelFont, brush, new RectangleF(imageWidth + 4, 0, Width - imageWidth - 4, Height), StringAlignment.Near);
            }
            base.OnPaint(e);
        }

        #endregion
    }
}
