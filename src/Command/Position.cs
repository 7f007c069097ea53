/*
 * Holds a requested playback position as a whole percentage, clamping any value set through the
 * constructor or the property into the range 0 to 100.
 */
using Torrimex.Obdatra.Common;

namespace Torrimex.Obdatra.Applications.Entertainment.Command
{
    public class Position : EntertainmentCommand
    {
        private int _newPostionPercentage;

        public Position()
        {
        }

        public Position(int positionPercentage)
        {
            NewPositionPercentage = positionPercentage;
        }

        /// <summary>
        /// Only accepts percentages
        /// </summary>
        public int NewPositionPercentage
        {
            get { return _newPostionPercentage; }
            // Out-of-range input is clamped rather than rejected: -5 is stored as 0 and 150 as
            // 100, while the parameterless constructor leaves the value at 0.
            set
            {
                if (value < 0)
                {
                    value = 0;
                }
                if (value > 100)
                {
                    value = 100;
                }

                _newPostionPercentage = value;
            }
        }
    }
}
