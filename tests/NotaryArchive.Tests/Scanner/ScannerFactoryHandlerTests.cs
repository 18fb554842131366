/*
 * Checks that ScannerFactoryHandler.GetScanner returns the scanner type stored in user settings,
 * and that GetScannerByType returns the requested type whatever the setting says.
 */
using Common.Enums;
using Common.Interfaces;
using Common.Models;
using FileHandler;
using Scan;
using Scan.Factory;
using NotaryArchive.Tests.BL;
using Xunit;

namespace NotaryArchive.Tests.Scanner
{
    public class ScannerFactoryHandlerTests
    {
        [Fact]
        public void GivesTheScannerOfTheSavedTypeAndOfAGivenType()
        {
            using var env = new BLEnv();
            // The settings are saved with WIA, so GetScanner must return a WiaScanner; the Twain
            // request shows that GetScannerByType ignores the saved type.
            env.Settings.CreateOnceUserSettingsDB(new UserSettings { RootFilePath = env.Root, ScannerType = ScanDriverType.WIA });
            var factory = new ScannerFactoryHandler(env.Settings, new WindowsFileHandler(), env.Logs, null);

            Assert.IsType<WiaScanner>(factory.GetScanner());
            Assert.IsType<TwainScanner>(factory.GetScannerByType(ScanDriverType.Twain));
        }
    }
}
