using Torrimex.Obdatra.Applications.Entertainment.Common;

namespace Torrimex.Obdatra.Applications.Entertainment.Mode
{
	/// <summary>
	/// Summary description for MenuDisplay.
	/// </summary>
	internal class MenuDisplay : ModeBase
	{
		/// <summary>
		/// Reports MenuDisplay as the current UI mode.
		/// </summary>
		protected internal override Modes DoMode()
		{
			return Modes.MenuDisplay;
		}
	}
}
