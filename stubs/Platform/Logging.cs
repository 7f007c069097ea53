// Stand-in for the platform's trace log (Torrimex.Obdatra.Logging.TraceLogFilter): writes trace lines, tagged
// with their category and level, to standard error.
using System;
using System.Diagnostics;

namespace Torrimex.Obdatra.Logging
{
    /// <summary>
    /// Writes trace lines for one category.
    /// </summary>
    public class TraceLogFilter
    {
        #region Fields

        private static readonly TraceLogFilter _default = new TraceLogFilter("Default");

        private readonly string _category;

        #endregion

        #region Construction

        public TraceLogFilter(string category)
        {
            _category = category;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The trace log for lines with no category of their own.
        /// </summary>
        public static TraceLogFilter Default
        {
            get
            {
                return _default;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Writes the line to standard error. With arguments, the text is a format string; without, it is
        /// written as it is.
        /// </summary>
        public void WriteLine(TraceLevel level, string text, params object[] args)
        {
            string message = args.Length == 0 ? text : string.Format(text, args);
            Console.Error.WriteLine("[" + _category + "] " + level + ": " + message);
        }

        #endregion
    }
}
