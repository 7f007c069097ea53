/*
 * Checks that CDROMWatcher, pointed at a folder used as a drive, raises CDROMChangedEvent once per
 * change of presence and nothing after Stop. Deleting and recreating the folder acts as the disc
 * going and coming back.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Torrimex.Obdatra.Applications.Entertainment.Arguments;
using Xunit;

namespace Torrimex.Obdatra.Applications.Entertainment.Tests
{
    public class CDROMWatcherTests : FolderTests
    {
        /// <summary>
        /// Waits up to three seconds (the watcher polls twice a second) for the count of states seen.
        /// </summary>
        private static void WaitFor(List<enuCDROMState> states, int count)
        {
            // Returns as soon as enough states arrive, or silently after thirty 100 ms naps, so a
            // missing event is reported by the assertion that follows.
            for (int i = 0; i < 30 && states.Count < count; i++)
            {
                Thread.Sleep(100);
            }
        }

        [Fact]
        public void CDROMWatcher_RaisesOnceWhenTheDiscGoesAndOnceWhenItComesBack_UntilStopped()
        {
            string drive = _folders.Folder("D");
            List<enuCDROMState> states = new List<enuCDROMState>();
            CDROMWatcher watcher = new CDROMWatcher(drive);
            watcher.CDROMChangedEvent += (sender, e) => states.Add(e.DriveState);

            Directory.Delete(drive);
            WaitFor(states, 1);
            // The extra second spans two polls with the drive still gone, showing that the absence
            // is reported once and not on every poll.
            Thread.Sleep(1000);
            Assert.Equal("NOTPRESENT", string.Join(" ", states));
            Directory.CreateDirectory(drive);
            WaitFor(states, 2);
            watcher.Stop();
            Directory.Delete(drive);
            Thread.Sleep(1000);

            Assert.Equal("NOTPRESENT PRESENT", string.Join(" ", states));
        }
    }
}
