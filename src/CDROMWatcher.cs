using System.IO;
using System.Threading;
using Torrimex.Obdatra.Common;
using Torrimex.Obdatra.Applications.Entertainment.Arguments;

namespace Torrimex.Obdatra.Applications.Entertainment
{
    /// <summary>
    /// Watches a CD-ROM drive for a disc being inserted or removed.
    /// </summary>
    public class CDROMWatcher
    {
        /// <summary>
        /// Fired when the state of the CD-ROM drive has changed.
        /// </summary>
        public event CDROMWatcherEventArgs.CDROMWatcherEventHandler CDROMChangedEvent
        {
            // Synchronized so handlers can be attached or removed from any thread while the worker
            // raises events.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                _cdromChangedEvent += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                _cdromChangedEvent -= value;
            }
        }

        //Stores the drive specifier to watch.
        string _driveSpecifier = "";

        //Private member for holding CDROMWatcher events.
        private CDROMWatcherEventArgs.CDROMWatcherEventHandler _cdromChangedEvent;
        
        /// <summary>
        /// Constructor for the CDROMWatcher class.
        /// </summary>
        /// <param name="driveSpecifier">The drive to watch.</param>
        public CDROMWatcher(string driveSpecifier)
        {
            // The starting state comes from the drive as it is now, so a disc already present at
            // start raises no event.
            DirectoryInfo di = new DirectoryInfo(driveSpecifier);
            if (di.Exists)
            {
                _previousState = enuCDROMState.PRESENT;
            }
            else
            {
                _previousState = enuCDROMState.NOTPRESENT;
            }
            
            _driveSpecifier = driveSpecifier;

            _WorkerThread = new Thread(new ThreadStart(WorkerThread));
            _WorkerThread.IsBackground = true;
            _WorkerThread.Name = "CDROMWatcher";
            _WorkerThread.Start();
        }

        /// <summary>
        /// Call this to stop watching the drive.
        /// </summary>
        public void Stop()
        {
            _stopThread = true;
            // The flag is set first so the loop can end by itself before the thread is killed.
            ThreadKiller.Kill(ref _WorkerThread);
        }
        
        //Private member to propagate events when the CD-ROM state has changed.
        private void RaiseEvent(enuCDROMState cdROMState)
        {
            // Events fire only on a change of state, never on each poll.
            if (cdROMState != _previousState)
            {
                // Read once, so a handler removed on another thread meanwhile can't leave it null.
                CDROMWatcherEventArgs.CDROMWatcherEventHandler handler = _cdromChangedEvent;
                if (handler != null)
                {
                    // Runs on the watcher thread, so handlers that touch forms must marshal to the
                    // UI thread.
                    handler(this, new CDROMWatcherEventArgs(cdROMState));
                }

                _previousState = cdROMState;
            }
        }

        private void WorkerThread()
        {
            ThreadMonitor.LogThreadID(Thread.CurrentThread);
            DirectoryInfo di = new DirectoryInfo(_driveSpecifier);
            while (!_stopThread)
            {
                // Refresh is needed because DirectoryInfo caches Exists from its first check.
                di.Refresh();

                if (di.Exists)
                {
                    RaiseEvent(enuCDROMState.PRESENT);
                }
                else
                {
                    RaiseEvent(enuCDROMState.NOTPRESENT);
                }
                // Polls twice a second, so a change is seen within about half a second.
                Thread.Sleep(500);
            }
        }

        private enuCDROMState _previousState;

        private Thread _WorkerThread;

        bool _stopThread;		//Lets the watcher thread know when to quit the loop.
    }
}
