// Stand-in for the platform's menu container (Torrimex.Obdatra.UI): a pane's (or a dialog's) menu made of
// named panels of buttons and controls, one panel shown at a time.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Torrimex.Obdatra.Common.UI;

namespace Torrimex.Obdatra.UI
{
    /// <summary>
    /// One panel of a menu: its buttons and controls, top to bottom.
    /// </summary>
    public class NavMenuPanel : Panel
    {
        private IFocusable _lastFocus;

        public NavMenuPanel(string name)
        {
            Name = name;
            Dock = DockStyle.Fill;
            Visible = false;
        }

        /// <summary>
        /// The control of this panel that last had the focus (the last button pressed).
        /// </summary>
        public IFocusable LastFocus
        {
            get { return _lastFocus; }
            set { _lastFocus = value; }
        }

        /// <summary>
        /// Adds a button or control below those already there; a scroller takes the space left.
        /// </summary>
        internal void AddItem(Control item)
        {
            item.Dock = (item is NavScroller) ? DockStyle.Fill : DockStyle.Top;
            Controls.Add(item);
            Controls.SetChildIndex(item, 0);
        }

        /// <summary>
        /// Buttons keep their height (56) while they all fit; else they share the panel's height, so that
        /// every button of the panel is shown.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            List<MultiButton> buttons = new List<MultiButton>();
            int otherHeight = 0;
            foreach (Control item in Controls)
            {
                if (item is MultiButton)
                {
                    buttons.Add((MultiButton)item);
                }
                else if (!(item is NavScroller))
                {
                    otherHeight += item.Height;
                }
            }
            int height = (buttons.Count == 0) ? 0 : Math.Min(56, (ClientSize.Height - otherHeight) / buttons.Count);
            foreach (MultiButton button in buttons)
            {
                if (height > 0 && button.Height != height)
                {
                    button.Height = height;
                }
            }
            base.OnLayout(levent);
        }
    }

    /// <summary>
    /// A menu: its panels by name, of which the current one is shown. Buttons and controls are found
    /// by panel and name, or by name in the current panel.
    /// </summary>
    public class NavMenu : Panel
    {
        #region Fields

        private readonly List<NavMenuPanel> _panels = new List<NavMenuPanel>();
        private NavMenuPanel _currentPanel;

        #endregion

        #region Constructor

        public NavMenu(string name)
        {
            Name = name;
            Dock = DockStyle.Fill;
        }

        #endregion

        #region Properties

        public NavMenuPanel CurrentPanel
        {
            get { return _currentPanel; }
        }

        public string CurrentPanelName
        {
            get { return _currentPanel == null ? string.Empty : _currentPanel.Name; }
        }

        /// <summary>
        /// False greys the whole menu so that nothing in it can be pressed.
        /// </summary>
        public bool Available
        {
            get { return Enabled; }
            set { Enabled = value; }
        }

        #endregion

        #region Methods

        internal void AddPanel(NavMenuPanel panel)
        {
            _panels.Add(panel);
            Controls.Add(panel);
        }

        /// <summary>
        /// Shows the named panel in place of the current one.
        /// </summary>
        public void SetCurrentPanel(string panelName)
        {
            NavMenuPanel panel = FindPanel(panelName);
            foreach (NavMenuPanel other in _panels)
            {
                other.Visible = (other == panel);
            }
            _currentPanel = panel;
        }

        /// <summary>
        /// The named button of the named panel, or null.
        /// </summary>
        public MultiButton GetButton(string panelName, string buttonName)
        {
            return GetControl(panelName, buttonName) as MultiButton;
        }

        /// <summary>
        /// The named button of the current panel, or null.
        /// </summary>
        public MultiButton GetButton(string buttonName)
        {
            return GetControl(buttonName) as MultiButton;
        }

        /// <summary>
        /// The named control of the named panel, or null.
        /// </summary>
        public Control GetControl(string panelName, string controlName)
        {
            return FindItem(FindPanel(panelName), controlName);
        }

        /// <summary>
        /// The named control of the current panel, or null.
        /// </summary>
        public Control GetControl(string controlName)
        {
            return FindItem(_currentPanel, controlName);
        }

        private NavMenuPanel FindPanel(string panelName)
        {
            foreach (NavMenuPanel panel in _panels)
            {
                if (panel.Name == panelName)
                {
                    return panel;
                }
            }
            return null;
        }

        private static Control FindItem(NavMenuPanel panel, string controlName)
        {
            if (panel == null)
            {
                return null;
            }
            foreach (Control item in panel.Controls)
            {
                if (item.Name == controlName)
                {
                    return item;
                }
            }
            return null;
        }

        #endregion
    }
}
