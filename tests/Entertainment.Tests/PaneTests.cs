using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Torrimex.Obdatra.Applications.Common;
using Torrimex.Obdatra.Common.UI;
using Xunit;

namespace Torrimex.Obdatra.Applications.Entertainment.Tests
{
    /// <summary>
    /// A test of one pane as the host gives it in a window, on the test's own folders; with what such tests share.
    /// </summary>
    public abstract class PaneTests<TPane> : FolderTests where TPane : PaneBaseControl2D
    {
        protected Form _window;
        protected TPane _pane;
        private readonly string _paneName;
        private readonly double _settleSeconds;

        /// <summary>
        /// The pane by the host's name for it (music, video, cd or dvd); the message loop runs for the given
        /// time once its window shows.
        /// </summary>
        protected PaneTests(string paneName, double settleSeconds)
        {
            _paneName = paneName;
            _settleSeconds = settleSeconds;
        }

        public override void Dispose()
        {
            Close();
            base.Dispose();
        }

        #region Window

        /// <summary>
        /// Shows the host's window on the pane.
        /// </summary>
        protected void Open()
        {
            _window = Host.Program.CreateWindow(_paneName);
            _window.Show();
            Application.DoEvents();
            _pane = _window.Controls.OfType<TPane>().Single();
            Pump(() => false, _settleSeconds);
        }

        /// <summary>
        /// Closes the window; what of the pane would run on is stopped first.
        /// </summary>
        protected void Close()
        {
            if (_window != null)
            {
                StopPlayer();
                _window.Dispose();
                _window = null;
            }
        }

        /// <summary>
        /// Stops the pane's player and timers that would run on after its window is closed (none here).
        /// </summary>
        protected virtual void StopPlayer()
        {
        }

        /// <summary>
        /// Runs the message loop until the condition holds or the time is up; the condition's last answer.
        /// </summary>
        public static bool Pump(Func<bool> condition, double seconds)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition() && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return condition();
        }

        #endregion

        #region Menu and messages

        /// <summary>
        /// A button of the pane's menu ("Panel/button").
        /// </summary>
        protected MultiButton Button(string button)
        {
            string[] names = button.Split('/');
            return _pane.ApplicationMenu.GetButton(names[0], names[1]);
        }

        /// <summary>
        /// Presses a button of the menu panel showing ("Panel/button"), as the user can: only when enabled.
        /// </summary>
        protected void Press(string button)
        {
            Assert.Equal(button.Split('/')[0], _pane.ApplicationMenu.CurrentPanelName);
            Assert.True(Button(button).Enabled, button);
            Button(button).PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// The menu's scroll bar, on the panel that Scroll shows.
        /// </summary>
        protected NavScroller Scroller
        {
            get { return (NavScroller)_pane.ApplicationMenu.GetControl("NavScrollBar", "NavScroller"); }
        }

        /// <summary>
        /// The button of the pane's message showing this text (null: no such message showing).
        /// </summary>
        protected System.Windows.Forms.Button MessageButton(string text)
        {
            return All(_pane).OfType<System.Windows.Forms.Button>().FirstOrDefault(b => !(b is MultiButton) && b.Visible && b.Text == text);
        }

        /// <summary>
        /// The library editor of the pane's controller (music and video panes).
        /// </summary>
        protected EditLibraryController EditLibrary
        {
            get { return Field<EditLibraryController>(_pane.Controller, "_editLibrary"); }
        }

        #endregion

        #region Controls

        /// <summary>
        /// The controls in the parent, at any depth, each before its own.
        /// </summary>
        public static IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child))
                {
                    yield return grandChild;
                }
            }
        }

        /// <summary>
        /// The dialog's text box captioned so.
        /// </summary>
        public static TextBox Field(Control dialog, string caption)
        {
            return All(dialog).OfType<TextBox>().Single(t => t.Parent.Controls.OfType<Label>().Any(l => l.Text == caption));
        }

        /// <summary>
        /// The value of a private field.
        /// </summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>
        /// Calls a control's protected event method (OnClick, OnMouseDown ...) as its input would.
        /// </summary>
        public static void Call(Control control, string method, EventArgs e)
        {
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        /// <summary>
        /// Drags the control's marker to the point: the left button pressed and let go there.
        /// </summary>
        public static void DragTo(Control control, int x, int y)
        {
            MouseEventArgs at = new MouseEventArgs(MouseButtons.Left, 1, x, y, 0);
            Call(control, "OnMouseDown", at);
            Call(control, "OnMouseUp", at);
        }

        #endregion
    }
}
