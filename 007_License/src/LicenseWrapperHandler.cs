using Common.Interfaces;
using Torrelia.License.Interfaces;
using Torrelia.License.Manager;
using System.Collections.Concurrent;
using System.IO.Abstractions;

namespace License
{
    /// <summary>
    /// Holds the log, file system and path mapper passed in; no license manager is created or
    /// returned by the code here.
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

    }
}
