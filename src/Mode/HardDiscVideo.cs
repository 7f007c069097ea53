using Torrimex.Obdatra.Applications.Entertainment.Common;

namespace Torrimex.Obdatra.Applications.Entertainment.Mode
{
	/// <summary>
	/// Summary description for HardDiscVideo.
	/// </summary>
	internal class HardDiscVideo : ModeBase
	{
		/// <summary>
		/// Reports HardDiscVideo as the current UI mode.
		/// </summary>
		protected internal override Modes DoMode()
		{
			return Modes.HardDiscVideo;
		}

	}
}
