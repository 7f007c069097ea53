using Torrimex.Obdatra.Applications.Entertainment.Command;
using WMPLib;
using Xunit;

namespace Torrimex.Obdatra.Applications.Entertainment.Tests
{
    public class CommandTests
    {
        [Fact]
        public void VolumeAndPosition_ClampTo0To100()
        {
            Assert.Equal(100, new Volume(150).VolumeSetting);
            Assert.Equal(0, new Volume(-5).VolumeSetting);
            Assert.Equal(40, new Volume(40).VolumeSetting);
            Assert.Equal(100, new Position(101).NewPositionPercentage);
            Assert.Equal(0, new Position(-1).NewPositionPercentage);
            Assert.Equal(55, new Position(55).NewPositionPercentage);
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
