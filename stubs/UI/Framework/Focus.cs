// Stand-in for the platform's focus classes (Torrimex.Obdatra.Common.UI): which control of a pane or its
// menu has the input focus, and the policy by which focus moves between them.
using System.Collections.Generic;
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
    /// Keeps the focused control of one pane, the controls that can take focus and the policy.
    /// </summary>
    public class FocusManager
    {
        #region Fields

        private IFocusable _focus;
        private IFocusTransferPolicy _policy;
        private readonly List<IFocusable> _focusableControls = new List<IFocusable>();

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
            _policy = policy;
        }

        /// <summary>
        /// Collects the focusable controls of the pane, and of the menu when includeMenu is true.
        /// </summary>
        public void SetFocusableControls(bool includeMenu, Control pane, NavMenu menu)
        {
            _focusableControls.Clear();
            AddFocusable(pane);
            if (includeMenu && menu != null)
            {
                AddFocusable(menu);
            }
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

        private void AddFocusable(Control parent)
        {
            if (parent == null)
            {
                return;
            }
            foreach (Control child in parent.Controls)
            {
                IFocusable focusable = child as IFocusable;
                if (focusable != null)
                {
                    _focusableControls.Add(focusable);
                }
                AddFocusable(child);
            }
        }

        #endregion
    }
}
