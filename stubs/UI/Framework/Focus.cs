// Stand-in for the platform's focus classes (Torrimex.Obdatra.Common.UI): which control of a pane or its
// menu has the input focus. The focus policies are named only: no focus moves by keys here.
using System.Windows.Forms;
using Torrimex.Obdatra.UI;

namespace Torrimex.Obdatra.Common.UI
{
    /// <summary>
    /// A control that can hold the pane's focus (menu buttons, scroll buttons, grids).
    /// </summary>
    public interface IFocusable
    {
    }

    /// <summary>
    /// How focus moves between the focusable controls of a pane.
    /// </summary>
    public interface IFocusTransferPolicy
    {
    }

    /// <summary>
    /// Focus moves between controls laid out in two dimensions (grids, buttons).
    /// </summary>
    public class FocusPolicy2D : IFocusTransferPolicy
    {
    }

    /// <summary>
    /// Focus moves through a tree as well as between controls laid out in two dimensions.
    /// </summary>
    public class FocusPolicyTreeAnd2D : IFocusTransferPolicy
    {
    }

    /// <summary>
    /// Keeps the focused control of one pane. The stand-in moves no focus by keys, so the policy and the
    /// controls that can take focus are handed to it but not kept.
    /// </summary>
    public class FocusManager
    {
        #region Fields

        private IFocusable _focus;

        #endregion

        #region Methods

        /// <summary>
        /// The control that has the focus, or null.
        /// </summary>
        public IFocusable GetFocus()
        {
            return _focus;
        }

        public void SetPolicy(IFocusTransferPolicy policy)
        {
        }

        public void SetFocusableControls(bool includeMenu, Control pane, NavMenu menu)
        {
        }

        /// <summary>
        /// Gives the focus to the control (null: no control has it).
        /// </summary>
        public void SetFocus(IFocusable focusable)
        {
            _focus = focusable;
            Control control = focusable as Control;
            if (control != null && control.CanFocus)
            {
                control.Focus();
            }
        }

        #endregion
    }
}
