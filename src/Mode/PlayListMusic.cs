/*
 * Playlist music mode: DoMode returns Common.Modes.PlayListMusic to name the mode it stands for.
 */
namespace Torrimex.Obdatra.Applications.Entertainment.Mode
{
    internal class PlayListMusic : ModeBase
    {

        protected internal override Torrimex.Obdatra.Applications.Entertainment.Common.Modes DoMode()
        {
            return Common.Modes.PlayListMusic;
        }

	

    }
}
