/*
 * Mode whose DoMode override reports the DVDVideo mode.
 */
using Torrimex.Toolkit.ExceptionManagement;

namespace Torrimex.Obdatra.Applications.Entertainment.Mode
{
    class DVDVideo : ModeBase
    {
		#region Protected/Internal functions
		protected internal override Common.Modes DoMode()
		{
			return Common.Modes.DVDVideo;
		}
		#endregion
    }
}
