/*
 * A mode whose DoMode reports Modes.CDMusic and does nothing else.
 */
using Torrimex.Obdatra.Applications.Entertainment.Common;

namespace Torrimex.Obdatra.Applications.Entertainment.Mode
{
    class CDMusic : ModeBase
    {
        override protected internal Modes DoMode()
        {
            return Modes.CDMusic;
        }
    }
}
