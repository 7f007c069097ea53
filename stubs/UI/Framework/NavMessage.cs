// Stand-in for the platform's pane message answer types (Torrimex.Obdatra.Common.UI): the callback a
// two-button pane message makes with the user's answer.
using System;

namespace Torrimex.Obdatra.Common.UI
{
    /// <summary>
    /// Called with the answer to a pane message.
    /// </summary>
    public delegate void NavMessageResponseDelegate(object sender, NavMessageResponseEventArgs e);

    /// <summary>
    /// The answer to a pane message: Confirmed is true for the top (yes) button.
    /// </summary>
    public class NavMessageResponseEventArgs : EventArgs
    {
        private readonly bool _confirmed;

        public NavMessageResponseEventArgs(bool confirmed)
        {
            _confirmed = confirmed;
        }

        public bool Confirmed
        {
            get { return _confirmed; }
        }
    }
}
