/*
 * Carries a request to turn shuffle on or off; the parameterless constructor leaves it off because
 * the bool field defaults to false.
 */
using Torrimex.Obdatra.Applications.Entertainment;
using Torrimex.Obdatra.Common;

namespace Torrimex.Obdatra.Applications.Entertainment.Command
{
    public class Shuffle : EntertainmentCommand
    {
        bool _on;
        public Shuffle(bool shuffleOn)
        {
            _on = shuffleOn;
        }

        public Shuffle()
        {
        }

        public bool On
        {
            get { return _on; }
            set { _on = value; }
        }
    }
}
