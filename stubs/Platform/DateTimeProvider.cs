// Stand-in for the platform's time source (Torrimex.Obdatra.Common.DateTimeProvider.NSDateTime): the current time.
using System;

namespace Torrimex.Obdatra.Common.DateTimeProvider
{
    /// <summary>
    /// The platform's source of the current time.
    /// </summary>
    public sealed class NSDateTime
    {
        private static readonly NSDateTime _instance = new NSDateTime();

        private NSDateTime()
        {
        }

        public static NSDateTime Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// The current local date and time.
        /// </summary>
        public DateTime Now
        {
            get
            {
                return DateTime.Now;
            }
        }
    }
}
