using Common.Enums;
using Common.Interfaces;
using Common.Models;
using FileHandler;
using Logs;
using Scan;
using Scan.Factory;
using Serilog;
using System;
using Xunit;

namespace NotaryArchive.Tests.Scanner
{
    public class ScannerFactoryHandlerTests
    {
        [Fact]
        public void GivesTheScannerOfTheSavedTypeAndOfAGivenType()
        {
            var factory = new ScannerFactoryHandler(new SavedSettings(ScanDriverType.WIA), new WindowsFileHandler(),
                new SerilogLogsHandler(new LoggerConfiguration().CreateLogger()), null);

            Assert.IsType<WiaScanner>(factory.GetScanner());
            Assert.IsType<TwainScanner>(factory.GetScannerByType(ScanDriverType.Twain));
        }

        private class SavedSettings : ISettings
        {
            private readonly ScanDriverType _scannerType;

            public SavedSettings(ScanDriverType scannerType)
            {
                _scannerType = scannerType;
            }

            public UserSettings ReadUserSettingsDB() => new UserSettings { ScannerType = _scannerType };
            public void CreateOnceUserSettingsDB(IUserSettings settings) => throw new NotSupportedException();
            public bool UpdateUserSettingsDB(IUserSettings settings, bool saveSignatureToFile = false) => throw new NotSupportedException();
            public void DeleteUserSettingsDB() => throw new NotSupportedException();
            public bool IsValidSettings() => throw new NotSupportedException();
            public string GetUserSignatureImagePath() => throw new NotSupportedException();
        }
    }
}
