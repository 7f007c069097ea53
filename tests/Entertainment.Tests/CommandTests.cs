/*
 * Unit checks on command objects. Volume and Position clamp their argument to 0..100, and the
 * ModeController records a mode for the pane that requested it. Play and DVDMenu refuse to run
 * while the player is transitioning or undefined.
 */
using System;
using Torrimex.Obdatra.Applications.Entertainment.Command;
using Torrimex.Obdatra.Applications.Entertainment.Common;
using WMPLib;
using Xunit;

namespace Torrimex.Obdatra.Applications.Entertainment.Tests
{
    public class CommandTests
    {
        [Fact]
        public void VolumeAndPosition_ClampTo0To100()
        {
            // 150 clamps to 100 and -5 to 0, while values already in range pass through unchanged.
            Assert.Equal(100, new Volume(150).VolumeSetting);
            Assert.Equal(0, new Volume(-5).VolumeSetting);
            Assert.Equal(40, new Volume(40).VolumeSetting);
            Assert.Equal(100, new Position(101).NewPositionPercentage);
            Assert.Equal(0, new Position(-1).NewPositionPercentage);
            Assert.Equal(55, new Position(55).NewPositionPercentage);
        }

        [Fact]
        public void ModeController_VideoPaneTakesHardDiscVideoMode()
        {
            // The true argument lets Activator use a non-public constructor, and ChangeMode and
            // ReturnCurrentMode are then invoked by name.
            object modes = Activator.CreateInstance(typeof(SetMode).Assembly.GetType("Torrimex.Obdatra.Applications.Entertainment.Mode.ModeController"), true);
            SetMode setMode = new SetMode(Modes.HardDiscVideo);
            setMode.PaneRequestingChange = RequestedPaneSetting.Video;
            modes.GetType().GetMethod("ChangeMode").Invoke(modes, new object[] { setMode });
            // Reading the mode back for the same Video pane that asked for the change must give
            // the HardDiscVideo mode.
            object mode = modes.GetType().GetMethod("ReturnCurrentMode").Invoke(modes, new object[] { RequestedPaneSetting.Video });
            Assert.NotNull(mode);
            Assert.Equal(Modes.HardDiscVideo, mode.GetType().GetProperty("Mode").GetValue(mode));
        }

        [Fact]
        public void PlayAndDVDMenu_NotAvailableWhileTransitioningOrUndefined()
        {
            foreach (EntertainmentCommand command in new EntertainmentCommand[] { new Play(), new DVDMenu() })
            {
                Assert.False(command.IsCommandAvailable(WMPPlayState.wmppsTransitioning));
                Assert.False(command.IsCommandAvailable(WMPPlayState.wmppsUndefined));
                Assert.True(command.IsCommandAvailable(WMPPlayState.wmppsPlaying));
                Assert.True(command.IsCommandAvailable(WMPPlayState.wmppsStopped));
            }
        }
    }
}
