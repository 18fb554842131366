using Common.Interfaces;
using Torrelia.License.Interfaces;
using Torrelia.License;
using System.Collections.Concurrent;
using System.Configuration;
using System.IO.Abstractions;

namespace License
{
    /// <summary>
    /// Makes the licence manager from the log, the licence folder of the path mapper and the
    /// ProductId and LicenseDMZPath settings.
    /// </summary>
    public class LicenseWrapperHandler : ILicenseWrapper
    {
        private readonly ILogs _log;
        private readonly IFileSystem _fileSystem;
        private readonly IFilesPathMapper _filesPathMapper;

        public LicenseWrapperHandler(ILogs log, IFileSystem fileSystem, IFilesPathMapper filesPathMapper)
        {
            _log = log;
            _fileSystem = fileSystem;
            _filesPathMapper = filesPathMapper;
        }

        public ILicenseManager GetLicenseManager()
        {
            return new Manager(ConfigurationManager.AppSettings["ProductId"], _log.Debug, _log.Error, ConfigurationManager.AppSettings["LicenseDMZPath"], _filesPathMapper.GetLicenseRootPath());
        }
    }
}
