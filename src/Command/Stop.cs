/*
 * Stop command that adds no members to its base.
 */
using Torrimex.Toolkit.ExceptionManagement;
using WMPLib;

namespace Torrimex.Obdatra.Applications.Entertainment.Command
{
	public class Stop : EntertainmentCommand
	{
	}
}
