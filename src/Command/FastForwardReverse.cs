/*
 * Command carrying two independent flags for fast reverse and fast forward. Unlike Select, setting
 * one here does not clear the other, so both can be true at once.
 */
using Torrimex.Obdatra.Applications.Entertainment.Common;

namespace Torrimex.Obdatra.Applications.Entertainment.Command
{
	/// <summary>
	/// Summary description for FastForwardReverse.
	/// </summary>
	public class FastForwardReverse : EntertainmentCommand
	{		
        private bool _fastReverse;
        private bool _fastForward;

        public FastForwardReverse()
        {
        }

        public bool FastReverse
        {
            get
            {
                return _fastReverse;
            }
            set
            {
                _fastReverse = value;
            }
        }
        public bool FastForward
        {
            get
            {
                return _fastForward;
            }
            set
            {
                _fastForward = value;
            }
        }

	}
}
