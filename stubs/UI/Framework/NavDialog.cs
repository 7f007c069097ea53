// Stand-in for the platform's pane dialog (Torrimex.Obdatra.UI): a panel of controls that a pane shows
// over its content, with its own menu and title, found by its key.
using System.Windows.Forms;

namespace Torrimex.Obdatra.UI
{
    /// <summary>
    /// A dialog of a pane: its controls (Controls), its menu and title. The pane registers it and
    /// opens it by Key; while open it covers the pane's content and its menu replaces the pane's.
    /// </summary>
    public class NavDialog : Panel
    {
        #region Fields

        private readonly string _key;
        private NavMenu _dialogMenu;
        private string _dialogTitle = string.Empty;

        #endregion

        #region Constructor

        public NavDialog(string key)
        {
            _key = key;
            Name = key;
            Visible = false;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The name the pane opens the dialog by.
        /// </summary>
        public string Key
        {
            get { return _key; }
        }

        /// <summary>
        /// The menu shown while the dialog is open.
        /// </summary>
        public NavMenu DialogMenu
        {
            get { return _dialogMenu; }
            set { _dialogMenu = value; }
        }

        /// <summary>
        /// The title shown while the dialog is open.
        /// </summary>
        public string DialogTitle
        {
            get { return _dialogTitle; }
            set { _dialogTitle = value; }
        }

        #endregion
    }
}
