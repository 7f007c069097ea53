// Stand-in for the platform's application restarter (Torrimex.Obdatra.SharedLocalModules.AppRestarter): restarts
// the running program, as needed when a newly connected drive can only be used after a restart.
using System;
using System.Windows.Forms;

namespace Torrimex.Obdatra.SharedLocalModules
{
    /// <summary>
    /// Restarts the application.
    /// </summary>
    public sealed class AppRestarter
    {
        #region Fields

        private static readonly AppRestarter _instance = new AppRestarter();

        #endregion

        #region Construction

        private AppRestarter()
        {
        }

        #endregion

        #region Properties

        public static AppRestarter Instance
        {
            get
            {
                return _instance;
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Closes the program and starts it again with the same command line. The callers ask for an immediate
        /// restart (true); the stand-in restarts at once either way.
        /// </summary>
        public void RequestApplicationRestart(bool immediate)
        {
            Console.Error.WriteLine("Application restart requested.");
            Application.Restart();
        }

        #endregion
    }
}
