/*
 * Writes an EntertainmentSettingsData XML file into the data cache's folder, then constructs
 * Settings and checks what it read. Each test gets a fresh data folder and a reset cache from
 * FolderTests, so Configure must run before new Settings().
 */
using System.IO;
using Torrimex.Obdatra.Data.GlobalData;
using Torrimex.Obdatra.DataCaching;
using Xunit;

namespace Torrimex.Obdatra.Applications.Entertainment.Tests
{
    public class SettingsTests : FolderTests
    {
        /// <summary>
        /// Saves the settings data set (name, value pairs and one camera) where the data cache loads it from.
        /// </summary>
        private static void Configure(params string[] nameValues)
        {
            EntertainmentSettingsData data = new EntertainmentSettingsData();
            // Arguments are read as name, value pairs, and an odd count makes nameValues[i + 1]
            // index past the end.
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                data.Settings.AddSettingsRow(nameValues[i], nameValues[i + 1]);
            }
            data.ConfiguredCameraURLs.AddConfiguredCameraURLsRow("Rear", "http://camera/rear");
            data.WriteXml(Path.Combine(DataCache.Instance.DataFolder, "EntertainmentSettingsData.xml"));
        }

        [Fact]
        public void Settings_ReadsTheCachedSettingsAndCameraURLs()
        {
            Configure("UpdateTime", "250", "IRFlasherHostIPAddress", "10.0.0.7", "IRFlasherHostPortNumber", "4998", "UseNewForms", "True");

            Settings settings = new Settings();

            Assert.Equal(250, settings.UpdateTimerInterval);
            Assert.Equal("10.0.0.7", settings.IRFlasherHostIPAddress);
            Assert.Equal(4998, settings.IRFlasherHostPortNumber);
            Assert.Equal("True", settings.UseNewForms);
            Assert.Equal("http://camera/rear", settings.ReturnURLForCameraFriendlyName("Rear"));
            // A camera name that isn't configured gives an empty string rather than an error.
            Assert.Equal(string.Empty, settings.ReturnURLForCameraFriendlyName("Front"));
        }

        [Fact]
        public void Settings_BadNumberStopsReadingAndLaterSettingsKeepDefaults()
        {
            // "soon" isn't a number. The IP address before it is still read, but UpdateTime keeps
            // its default of 500 and UseNewForms, which comes after it, stays empty.
            Configure("IRFlasherHostIPAddress", "10.0.0.7", "UpdateTime", "soon", "UseNewForms", "True");

            Settings settings = new Settings();

            Assert.Equal("10.0.0.7", settings.IRFlasherHostIPAddress);
            Assert.Equal(500, settings.UpdateTimerInterval);
            Assert.Equal(string.Empty, settings.UseNewForms);
        }
    }
}
