/*
 * Mode whose DoMode override reports the Idle mode, with no other behaviour.
 */
using Torrimex.Toolkit.ExceptionManagement;

namespace Torrimex.Obdatra.Applications.Entertainment.Mode
{
    class Idle : ModeBase
    {
        #region Protected/Internal functions
        protected internal override Common.Modes DoMode()
        {
            return Common.Modes.Idle;
        }
        #endregion

    }
}
