using Common.Enums;
using Common.Interfaces;
using FileHandler;

namespace Scan.Factory
{
    /// <summary>
    /// Hands out the scanner of the driver type saved in the user settings, or of a given type.
    /// WIA gives the WIA scanner; every other type gives TWAIN, the default driver.
    /// </summary>
    public class ScannerFactoryHandler : IScannerFactory
    {
        private readonly ISettings _settings;
        private readonly IFileHandler _fileHandler;
        private readonly ILogs _log;
        private readonly IPdf _pdf;

        public ScannerFactoryHandler(ISettings settings, IFileHandler fileHandler, ILogs log, IPdf pdf)
        {
            _settings = settings;
            _fileHandler = fileHandler;
            _log = log;
            _pdf = pdf;
        }

        public IScan GetScanner()
        {
            return GetScannerByType(_settings.ReadUserSettingsDB().ScannerType);
        }

        public IScan GetScannerByType(ScanDriverType scanDriverType)
        {
            if (scanDriverType == ScanDriverType.WIA)
            {
                return new WiaScanner(_log, _pdf);
            }

            return new TwainScanner(_fileHandler, _log, _pdf);
        }
    }
}
