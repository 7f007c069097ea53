/*
 * Mode for live video, reported through the DoMode override that the base class's Mode property
 * calls.
 */
using Torrimex.Obdatra.Applications.Entertainment.Common;

namespace Torrimex.Obdatra.Applications.Entertainment.Mode
{
	/// <summary>
	/// Summary description for LiveVideo.
	/// </summary>
	internal class LiveVideo : ModeBase
	{
		protected internal override Modes DoMode()
		{
			return Torrimex.Obdatra.Applications.Entertainment.Common.Modes.LiveVideo;
		}
	}
}
