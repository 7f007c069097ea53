// Stand-in for the platform's pane controller base (Torrimex.Obdatra.Applications.Common): the shell has a
// pane's controller set up the pane's menu and dialogs with its menu controller.
using Torrimex.Obdatra.UI;

namespace Torrimex.Obdatra.Applications.Common
{
    /// <summary>
    /// The controller of a pane.
    /// </summary>
    public abstract class ControllerBase
    {
        /// <summary>
        /// Gets the pane's application menu from the menu controller and sets its buttons up.
        /// </summary>
        public abstract void SetUpApplicationMenu(MenuController menuController);

        /// <summary>
        /// Gets the menus of the pane's dialogs and registers the dialogs; a pane without dialogs has
        /// nothing to do.
        /// </summary>
        public virtual void SetUpDialogs(MenuController menuController)
        {
        }
    }
}
