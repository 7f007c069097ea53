// Stand-in for the platform's pane base (Torrimex.Obdatra.Applications.Common.PaneBaseControl): what the
// shell gets from an application and shows, with the controller that sets up its menus.
using System.Windows.Forms;

namespace Torrimex.Obdatra.Applications.Common
{
    /// <summary>
    /// A pane the shell shows.
    /// </summary>
    public class PaneBaseControl : UserControl
    {
        private ControllerBase _controller;

        /// <summary>
        /// The pane's controller; the shell has it set up the pane's menu and dialogs.
        /// </summary>
        public ControllerBase Controller
        {
            get { return _controller; }
            set { _controller = value; }
        }
    }
}
