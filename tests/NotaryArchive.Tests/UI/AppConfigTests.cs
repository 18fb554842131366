/*
 * Loads the UI's App.config by file path through System.Configuration, rather than as this
 * process's own config, and checks two of its appSettings values.
 */
using System.Configuration;
using System.IO;
using Xunit;

namespace NotaryArchive.Tests.UI
{
    public class AppConfigTests
    {
        [Fact]
        public void ProgramAppConfig_LoadsThroughSystemConfiguration_AndReadsItsSettings()
        {
            // The UI's App.config, copied beside the tests (NotaryArchive.Tests.csproj).
            var map = new ExeConfigurationFileMap { ExeConfigFilename = Path.Combine(System.AppContext.BaseDirectory, "NotaryArchiveUI.App.config") };

            // With ConfigurationUserLevel.None no per-user config is merged in. A missing key
            // returns null, so the Value access below would throw.
            var settings = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None).AppSettings.Settings;

            Assert.Equal("http://127.0.0.1:5080", settings["NotatyAPIURL"].Value);
            Assert.Equal(@"Resources\GuidingVideos.htm", settings["GuidingVideos"].Value);
        }
    }
}
