// Stand-in for the platform's menu scroller (Torrimex.Obdatra.Common.UI.NavScroller) and its event types:
// the control of a menu's scroll panel that picks the top row of the pane's list and closes the panel.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Torrimex.Obdatra.Common.UI
{
    /// <summary>
    /// Raised when the scroller's value changes.
    /// </summary>
    public delegate void ScrollerValueChangedDelegate(object sender, NavScrollerEventArgs e);

    /// <summary>
    /// Raised when the scroller is closed.
    /// </summary>
    public delegate void ScrollerValueChangedCloseDelegate(object sender, NavScrollerEventArgs e);

    /// <summary>
    /// The scroller's value: the 1-based top row.
    /// </summary>
    public class NavScrollerEventArgs : EventArgs
    {
        private readonly int _value;

        public NavScrollerEventArgs(int value)
        {
            _value = value;
        }

        public int Value
        {
            get { return _value; }
        }
    }

    /// <summary>
    /// A vertical scroller over rows 1..Maximum, LargeChange rows to a page. Its value is the top row
    /// (1-based). With ShowButtons it also shows Top, Page Up, Page Down and Bottom buttons; its Close
    /// button ends scrolling. A change of value, by the user or by setting Value, raises the bound
    /// value-changed handler; Close raises the bound close handler.
    /// </summary>
    public class NavScroller : UserControl
    {
        #region Fields

        private readonly VScrollBar _scrollBar = new VScrollBar();
        private readonly Label _position = new Label();
        private readonly Panel _buttons = new Panel();
        private readonly Button _close = new Button();
        private int _value = 1;
        private int _maximum = 1;
        private int _largeChange = 1;
        private bool _showButtons = true;
        private bool _updating;
        private readonly ScrollerValueChangedDelegate _valueChanged;
        private readonly ScrollerValueChangedCloseDelegate _closed;

        #endregion

        #region Constructor

        /// <summary>
        /// A scroller raising the given handlers (either may be null: unbound).
        /// </summary>
        public NavScroller(string name, ScrollerValueChangedDelegate valueChanged, ScrollerValueChangedCloseDelegate closed)
        {
            Name = name;
            _valueChanged = valueChanged;
            _closed = closed;

            _close.Text = "Close";
            _close.Dock = DockStyle.Bottom;
            _close.Height = 48;
            _close.FlatStyle = FlatStyle.Flat;
            _close.Click += new EventHandler(Close_Click);

            _position.Dock = DockStyle.Top;
            _position.Height = 24;
            _position.TextAlign = ContentAlignment.MiddleCenter;

            _buttons.Dock = DockStyle.Bottom;
            _buttons.Height = 4 * 40;
            AddStepButton("Bottom", new EventHandler(Bottom_Click));
            AddStepButton("Page Down", new EventHandler(PageDown_Click));
            AddStepButton("Page Up", new EventHandler(PageUp_Click));
            AddStepButton("Top", new EventHandler(Top_Click));

            _scrollBar.Dock = DockStyle.Fill;
            _scrollBar.Minimum = 1;
            _scrollBar.SmallChange = 1;
            _scrollBar.ValueChanged += new EventHandler(ScrollBar_ValueChanged);

            Controls.Add(_scrollBar);
            Controls.Add(_position);
            Controls.Add(_buttons);
            Controls.Add(_close);
            UpdateDisplay();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The top row, 1-based, kept within 1..Maximum.
        /// </summary>
        public int Value
        {
            get { return _value; }
            set
            {
                int newValue = Clamp(value);
                if (newValue != _value)
                {
                    _value = newValue;
                    UpdateDisplay();
                    if (_valueChanged != null)
                    {
                        _valueChanged(this, new NavScrollerEventArgs(_value));
                    }
                }
            }
        }

        /// <summary>
        /// The number of rows.
        /// </summary>
        public int Maximum
        {
            get { return _maximum; }
            set
            {
                _maximum = Math.Max(1, value);
                _value = Clamp(_value);
                UpdateDisplay();
            }
        }

        /// <summary>
        /// The number of rows to a page.
        /// </summary>
        public int LargeChange
        {
            get { return _largeChange; }
            set
            {
                _largeChange = Math.Max(1, value);
                UpdateDisplay();
            }
        }

        /// <summary>
        /// Whether the scroller shows its own Top/Page/Bottom buttons (the pane hides its scroll
        /// buttons when the scroller shows them).
        /// </summary>
        public bool ShowButtons
        {
            get { return _showButtons; }
            set
            {
                _showButtons = value;
                _buttons.Visible = value;
            }
        }

        #endregion

        #region Methods

        private void AddStepButton(string text, EventHandler click)
        {
            Button button = new Button();
            button.Text = text;
            button.Dock = DockStyle.Top;
            button.Height = 40;
            button.FlatStyle = FlatStyle.Flat;
            button.Click += click;
            _buttons.Controls.Add(button);
        }

        private void Top_Click(object sender, EventArgs e)
        {
            Value = 1;
        }

        private void PageUp_Click(object sender, EventArgs e)
        {
            Value = Math.Max(1, Math.Min(LastTopRow(), _value) - _largeChange);
        }

        private void PageDown_Click(object sender, EventArgs e)
        {
            Value = Math.Min(LastTopRow(), _value + _largeChange);
        }

        private void Bottom_Click(object sender, EventArgs e)
        {
            Value = LastTopRow();
        }

        /// <summary>
        /// The top row that shows the last page.
        /// </summary>
        private int LastTopRow()
        {
            return Math.Max(1, _maximum - _largeChange + 1);
        }

        private int Clamp(int value)
        {
            return Math.Min(_maximum, Math.Max(1, value));
        }

        private void UpdateDisplay()
        {
            _updating = true;
            _scrollBar.Maximum = _maximum;
            _scrollBar.LargeChange = Math.Min(_largeChange, _maximum);
            _scrollBar.Value = _value;
            _updating = false;
            _position.Text = _value.ToString() + " / " + _maximum.ToString();
        }

        private void ScrollBar_ValueChanged(object sender, EventArgs e)
        {
            if (!_updating)
            {
                Value = _scrollBar.Value;
            }
        }

        private void Close_Click(object sender, EventArgs e)
        {
            if (_closed != null)
            {
                _closed(this, new NavScrollerEventArgs(_value));
            }
        }

        #endregion
    }
}
