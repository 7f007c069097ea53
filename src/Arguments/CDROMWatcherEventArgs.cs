/*
 * Carries a CD-ROM drive state to handlers of a watcher event. The nested delegate fixes the
 * handler signature, and the state can be read or replaced after construction.
 */
using System.Windows.Forms;

namespace Torrimex.Obdatra.Applications.Entertainment.Arguments 
{
    public class CDROMWatcherEventArgs
    {
        #region delegates

        public delegate void CDROMWatcherEventHandler(object sender, CDROMWatcherEventArgs eventArgs);

        #endregion

        #region variables

        private enuCDROMState _driveState;

        #endregion
        #region constructors

        public CDROMWatcherEventArgs(enuCDROMState driveState)
        {
            this._driveState = driveState;
        }

        #endregion

        /// <summary>
        /// Has a setter, so a handler can change the state that later handlers see.
        /// </summary>
        public enuCDROMState DriveState
        {
            get
            {
                return this._driveState;
            }
            set
            {
                this._driveState = value;
            }
        }
    }
}
