// Stand-in for the toolkit's exception manager (Torrimex.Toolkit.ExceptionManagement.ExceptionManager): publishes
// a caught exception, here by writing it to standard error.
using System;

namespace Torrimex.Toolkit.ExceptionManagement
{
    /// <summary>
    /// Reports exceptions that the code caught and did not rethrow.
    /// </summary>
    public static class ExceptionManager
    {
        /// <summary>
        /// Writes the exception, with its type, message and stack trace, to standard error.
        /// </summary>
        public static void Publish(Exception exception)
        {
            Console.Error.WriteLine("Exception published: " + exception);
        }
    }
}
