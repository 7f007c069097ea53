// Stand-in for the platform's menu button (Torrimex.Obdatra.Common.UI.MultiButton) and its event types:
// a button of a menu panel with a caption, a second line of text and, for a multi-choice button, a list
// of choices that a click steps through.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Torrimex.Obdatra.UI;

namespace Torrimex.Obdatra.Common.UI
{
    /// <summary>
    /// The look of a menu button. On, Normal, Enabled and Active can be pressed; Off, Disabled and
    /// Inactive cannot.
    /// </summary>
    public enum ButtonState
    {
        Normal,
        Enabled,
        Disabled,
        Active,
        Inactive,
        On,
        Off
    }

    /// <summary>
    /// One choice of a menu button: the value handed to the button's handler.
    /// </summary>
    public class MultiButtonChild
    {
        private readonly string _domainData;

        public MultiButtonChild(string domainData)
        {
            _domainData = domainData;
        }

        /// <summary>
        /// The value the choice stands for ("On", "Album", "A-G" ...).
        /// </summary>
        public string DomainData
        {
            get { return _domainData; }
        }
    }

    /// <summary>
    /// Raised by a menu button when it is pressed.
    /// </summary>
    public delegate void MultiChangedEventHandler(object sender, MultiChangedEventArgs e);

    /// <summary>
    /// The choice a pressed menu button stands for.
    /// </summary>
    public class MultiChangedEventArgs : EventArgs
    {
        private readonly MultiButtonChild _eventTemplate;

        public MultiChangedEventArgs(MultiButtonChild eventTemplate)
        {
            _eventTemplate = eventTemplate;
        }

        /// <summary>
        /// The choice selected by the press (a plain button: its only, empty choice).
        /// </summary>
        public MultiButtonChild EventTemplate
        {
            get { return _eventTemplate; }
        }
    }

    /// <summary>
    /// A menu button. The caption (Text, where '|' breaks the line) is shown with the additional text
    /// below it. A button with choices steps to the next choice on each press, and the bound handler
    /// gets that choice; a plain button hands its handler an empty choice.
    /// </summary>
    public class MultiButton : Button, IFocusable
    {
        #region Fields

        private static readonly MultiButtonChild _noChoice = new MultiButtonChild(string.Empty);

        private readonly List<MultiButtonChild> _children = new List<MultiButtonChild>();
        private string _caption;
        private string _additionalButtonText = string.Empty;
        private int _currentSelectedChildIndex;
        private ButtonState _state = ButtonState.Normal;
        private readonly MultiChangedEventHandler _handler;

        #endregion

        #region Constructor

        /// <summary>
        /// A button with its choices (none for a plain button), the choice it starts on (shown as its
        /// additional text) and the handler a press raises (null: unbound).
        /// </summary>
        public MultiButton(string name, string caption, IList<MultiButtonChild> children, int selectedChild, MultiChangedEventHandler handler)
        {
            Name = name;
            _caption = caption;
            _children.AddRange(children);
            if (_children.Count > 0)
            {
                _currentSelectedChildIndex = selectedChild;
                _additionalButtonText = _children[selectedChild].DomainData;
            }
            _handler = handler;
            Height = 56;
            TextAlign = ContentAlignment.MiddleCenter;
            FlatStyle = FlatStyle.Flat;
            UpdateDisplay();
            UpdateColours();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The caption; '|' marks a line break. The button shows it with the additional text.
        /// </summary>
        public new string Text
        {
            get { return _caption; }
            set
            {
                _caption = value ?? string.Empty;
                UpdateDisplay();
            }
        }

        /// <summary>
        /// The second line, usually the current choice ("On", "Album") or a rate ("X4").
        /// </summary>
        public string AdditionalButtonText
        {
            get { return _additionalButtonText; }
            set
            {
                _additionalButtonText = value ?? string.Empty;
                UpdateDisplay();
            }
        }

        /// <summary>
        /// The index of the current choice; the next press moves to the one after it.
        /// </summary>
        public int CurrentSelectedChildIndex
        {
            get { return _currentSelectedChildIndex; }
            set { _currentSelectedChildIndex = value; }
        }

        public ButtonState State
        {
            get { return _state; }
            set
            {
                _state = value;
                Enabled = !(value == ButtonState.Off || value == ButtonState.Disabled || value == ButtonState.Inactive);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A press steps to the next choice (wrapping round) and raises the bound handler with it.
        /// </summary>
        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);

            NavMenuPanel panel = Parent as NavMenuPanel;
            if (panel != null)
            {
                panel.LastFocus = this;
            }

            MultiButtonChild template = _noChoice;
            if (_children.Count > 0)
            {
                _currentSelectedChildIndex = (_currentSelectedChildIndex + 1) % _children.Count;
                template = _children[_currentSelectedChildIndex];
            }

            if (_handler != null)
            {
                _handler(this, new MultiChangedEventArgs(template));
            }
        }

        /// <summary>
        /// A button that can't be pressed (its state, or its menu unavailable) is greyed.
        /// </summary>
        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            UpdateColours();
        }

        private void UpdateColours()
        {
            BackColor = Enabled ? Color.White : Color.FromArgb(210, 210, 210);
            ForeColor = Enabled ? Color.Black : Color.Gray;
        }

        private void UpdateDisplay()
        {
            string shown = _caption.Replace("|", Environment.NewLine);
            if (_additionalButtonText.Length > 0)
            {
                shown += Environment.NewLine + _additionalButtonText;
            }
            base.Text = shown;
        }

        #endregion
    }
}
