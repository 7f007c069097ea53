/*
 * Play command that is available in every player state except transitioning and undefined, which
 * its availability override checks.
 */
using Torrimex.Toolkit.ExceptionManagement;
using WMPLib;

namespace Torrimex.Obdatra.Applications.Entertainment.Command
{
	public class Play : EntertainmentCommand
	{
		protected override bool DoIsCommandAvailable(WMPPlayState currentPlayState)
		{
			bool isAvailable = false;

			if (currentPlayState != WMPPlayState.wmppsTransitioning && currentPlayState != WMPPlayState.wmppsUndefined)
			{
				isAvailable = true;
			}

			return isAvailable;
		}
	}
}
