// Stand-in support for the player stand-ins (Windows Media Player, DirectShow): the play position of a
// player that has no sound or picture output, which advances with time at the play rate while it runs.
using System.Diagnostics;

namespace Torrimex.Obdatra.StandIns
{
    /// <summary>
    /// A play position in seconds that advances at the rate while running and stays within the item.
    /// </summary>
    internal sealed class PlayClock
    {
        #region Fields

        private readonly Stopwatch _clock = new Stopwatch();

        /// <summary>
        /// The position when the clock was last started (or where it stands while stopped).
        /// </summary>
        private double _position;
        private double _rate = 1.0;

        #endregion

        #region Properties

        /// <summary>
        /// The item's length in seconds; 0 for an item with no end.
        /// </summary>
        public double Duration { get; set; }

        public bool Running
        {
            get { return _clock.IsRunning; }
        }

        public double Position
        {
            get { return Clamp(_position + _clock.Elapsed.TotalSeconds * _rate); }
            set
            {
                _position = Clamp(value);
                if (Running)
                {
                    _clock.Restart();
                }
            }
        }

        /// <summary>
        /// Play speed: 1 is normal, below 0 backward.
        /// </summary>
        public double Rate
        {
            get { return _rate; }
            set
            {
                _position = Position;
                _rate = value;
                if (Running)
                {
                    _clock.Restart();
                }
            }
        }

        #endregion

        #region Methods

        public void Start()
        {
            _clock.Start();
        }

        /// <summary>
        /// Stops the clock, keeping the position reached.
        /// </summary>
        public void Stop()
        {
            _position = Position;
            _clock.Reset();
        }

        private double Clamp(double position)
        {
            if (Duration > 0 && position > Duration)
            {
                return Duration;
            }
            return position < 0 ? 0 : position;
        }

        #endregion
    }
}
