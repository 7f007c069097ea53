// Stand-in for the platform's tree items (Torrimex.Obdatra.Applications.Navigation): NavTreeBranch, the
// title row of a tree branch, and NavImageLabel, a row with an image beside its text (a tree leaf).
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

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
                _title = value ?? string.Empty;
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
            using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
            {
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.EllipsisCharacter;
                string sign = _expanded ? "-" : "+";
                g.DrawString(sign, Font, brush, new RectangleF(4, 0, Height, Height), format);
                g.DrawString(_title, Font, brush, new RectangleF(Height, 0, Width - Height, Height), format);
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
            if (_labelImage != null && imageWidth > 0 && Height > 0)
            {
                float scale = System.Math.Min(imageWidth / _labelImage.Width, (float)Height / _labelImage.Height);
                SizeF size = new SizeF(_labelImage.Width * scale, _labelImage.Height * scale);
                g.DrawImage(_labelImage, (imageWidth - size.Width) / 2, (Height - size.Height) / 2, size.Width, size.Height);
            }
            using (Brush brush = new SolidBrush(_selected ? SystemColors.HighlightText : ForeColor))
            using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
            {
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.EllipsisCharacter;
                g.DrawString(Text, LabelFont, brush, new RectangleF(imageWidth + 4, 0, Width - imageWidth - 4, Height), format);
            }
            base.OnPaint(e);
        }

        #endregion
    }
}
