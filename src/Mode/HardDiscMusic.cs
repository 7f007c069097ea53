/*
 * A mode whose DoMode reports Modes.HardDiscMusic and does nothing else.
 */
using Torrimex.Obdatra.Applications.Entertainment.Common;

namespace Torrimex.Obdatra.Applications.Entertainment.Mode
{
    class HardDiscMusic : ModeBase
    {
        protected internal override Modes DoMode()
        {
            return Modes.HardDiscMusic;
        }
    }
}
