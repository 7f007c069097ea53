/*
 * Reports the DVD menu command as available in every play state except transitioning and
 * undefined, through an override of the base command's availability check.
 */
using WMPLib;
namespace Torrimex.Obdatra.Applications.Entertainment.Command
{
	public class DVDMenu : EntertainmentCommand
	{
		public DVDMenu()
		{
		}
		protected override bool DoIsCommandAvailable(WMPPlayState currentPlayState)
		{
			bool available=false;
			switch(currentPlayState)
			{
				case WMPPlayState.wmppsTransitioning:
				case WMPPlayState.wmppsUndefined:
				{
						available=false;
						break;
				}
				default:
                    available = true;
					break;
			}
			return available;
		}
	}
}
