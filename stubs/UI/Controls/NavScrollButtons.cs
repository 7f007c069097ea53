// Stand-in for the platform's column of scroll buttons (Torrimex.Obdatra.Common.UI.NavScrollButtons) and its
// button enum and clicked event types: six buttons beside a list (top, page up, up, page down, down, bottom)
// that tell the pane which one was clicked.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Torrimex.Obdatra.Common.UI
{
    /// <summary>
    /// The buttons of NavScrollButtons.
    /// </summary>
    public enum NavScrollButton
    {
        Top = 0,
        PageUp = 1,
        Up = 2,
        PageDown = 3,
        Down = 4,
        Bottom = 5
    }

    /// <summary>
    /// Raised when one of the scroll buttons is clicked.
    /// </summary>
    public delegate void NavScrollButtonClickedDelegate(object sender, NavScrollButtonClickedEventArgs e);

    /// <summary>
    /// The scroll button that was clicked.
    /// </summary>
    public class NavScrollButtonClickedEventArgs : EventArgs
    {
        private readonly NavScrollButton _button;

        public NavScrollButtonClickedEventArgs(NavScrollButton button)
        {
            _button = button;
        }

        public NavScrollButton Button
        {
            get { return _button; }
        }
    }

    /// <summary>
    /// A column of six scroll buttons, from top to bottom: Top, Page Up, Up, Down, Page Down, Bottom.
    /// A click raises ButtonClicked with the button.
    /// </summary>
    public class NavScrollButtons : Control, IFocusable
    {
        #region Fields

        /// <summary>The buttons in their order on screen.</summary>
        private static readonly NavScrollButton[] _order =
        {
            NavScrollButton.Top, NavScrollButton.PageUp, NavScrollButton.Up,
            NavScrollButton.Down, NavScrollButton.PageDown, NavScrollButton.Bottom
        };

        private NavTheme _currentTheme;

        #endregion

        #region Constructor

        public NavScrollButtons()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer
                | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
            Size = new Size(40, 300);
        }

        #endregion

        #region Events

        public event NavScrollButtonClickedDelegate ButtonClicked;

        #endregion

        #region Properties

        public NavTheme CurrentTheme
        {
            get { return _currentTheme; }
            set
            {
                _currentTheme = value;
                Invalidate();
            }
        }

        #endregion

        #region Overrides

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (e.Button != MouseButtons.Left)
            {
                return;
            }
            int index = e.Y * _order.Length / Height;
            NavScrollButtonClickedDelegate handler = ButtonClicked;
            if (handler != null)
            {
                handler(this, new NavScrollButtonClickedEventArgs(_order[index]));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            float buttonHeight = (float)Height / _order.Length;
            using (Brush arrowBrush = new SolidBrush(ForeColor))
            using (Pen linePen = new Pen(ForeColor))
            {
                for (int i = 0; i < _order.Length; i++)
                {
                    RectangleF rect = new RectangleF(0, i * buttonHeight, Width - 1, buttonHeight - 1);
                    g.DrawRectangle(linePen, rect.X, rect.Y, rect.Width, rect.Height);
                    DrawArrows(g, arrowBrush, linePen, rect, _order[i]);
                }
            }
            base.OnPaint(e);
        }

        /// <summary>
        /// Up or down triangles: one for a row, two for a page, one with a bar for top or bottom.
        /// </summary>
        private static void DrawArrows(Graphics g, Brush brush, Pen pen, RectangleF rect, NavScrollButton button)
        {
            bool up = button == NavScrollButton.Top || button == NavScrollButton.PageUp || button == NavScrollButton.Up;
            int count = button == NavScrollButton.PageUp || button == NavScrollButton.PageDown ? 2 : 1;
            float size = Math.Min(rect.Width, rect.Height) / 3f;
            float cx = rect.X + rect.Width / 2f;
            float top = rect.Y + (rect.Height - size * count) / 2f;
            for (int n = 0; n < count; n++)
            {
                float y0 = top + n * size;
                PointF[] triangle = up
                    ? new[] { new PointF(cx, y0), new PointF(cx - size, y0 + size), new PointF(cx + size, y0 + size) }
                    : new[] { new PointF(cx - size, y0), new PointF(cx + size, y0), new PointF(cx, y0 + size) };
                g.FillPolygon(brush, triangle);
            }
            if (button == NavScrollButton.Top)
            {
                g.DrawLine(pen, cx - size, top - 2, cx + size, top - 2);
            }
            else if (button == NavScrollButton.Bottom)
            {
                g.DrawLine(pen, cx - size, top + size + 2, cx + size, top + size + 2);
            }
        }

        #endregion
    }
}
