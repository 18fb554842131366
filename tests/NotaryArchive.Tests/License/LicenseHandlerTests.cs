/*
 * Runs LicenseHandler against a licence and activation server that the constructor starts on a
 * free loopback port, with the app settings and the static Cache root pointed at a new temporary
 * folder. xUnit builds a new instance for each test, so each test gets its own server, folder and
 * handler. Dispose stops the server, clears Cache.RootFilePath and deletes the folder. The tests
 * cover key generation, local activation with a key that lacks a valid signature, remote
 * activation, and the type checks on usage updates.
 */
using BL;
using Common.Enums;
using Common.Enums.Results;
using Common.Handlers;
using Common.Interfaces;
using Common.Models;
using License;
using Logs;
using NotaryServer;
using Serilog;
using System;
using System.Configuration;
using System.IO;
using System.IO.Abstractions;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Xunit;

namespace NotaryArchive.Tests.License
{
    /// <summary>
    /// LicenseHandler as the program makes it: the real licence Manager on a temporary licence
    /// folder, the activation API client pointed at the refusing stand-in server.
    /// </summary>
    public class LicenseHandlerTests : IDisposable
    {
        private const string PRODUCT_ID = "NotaryArchive";
        /// <summary>
        /// Each instance gets its own GUID-named folder, so runs do not share licence files.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly NotaryServerHost _server;
        private readonly LicenseHandler _license;

        public LicenseHandlerTests()
        {
            // Binding port 0 lets the OS pick a free port. The listener is stopped at once so the
            // server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            _server = new NotaryServerHost(Path.Combine(_root, "Data"), port);
            _server.Start();

            // These values are set before the handlers below are built, because none of the
            // constructors takes a URL or key directly.
            ConfigurationManager.AppSettings["ProductId"] = PRODUCT_ID;
            ConfigurationManager.AppSettings["LicenseDMZPath"] = _server.LicenseDmzUrl;
            ConfigurationManager.AppSettings["LicenseActivationAPI"] = _server.LicenseActivationApiUrl;
            ConfigurationManager.AppSettings["Key1"] = "oqWZQeHkKld31MJTq/aG1/2/UuivH3Gmkdbq7LknugdEu1z4WsJaWdMpKVc1rb6BL8tdn7S493oSiWJJOVu4zw==";
            ConfigurationManager.AppSettings["Key2"] = "h/4D5OAwJu8E8yjD7VM94hSIeAgfB67IxuTCsTRocYm5a/BjmpzLnMSkVTKJ2Q1Mjb7sQTI2TzTrN9oZk5bpow==";

            ILogs log = new SerilogLogsHandler(new LoggerConfiguration().CreateLogger());
            // The licence folder comes from the program's path mapper: {root}/License.
            Cache.RootFilePath = _root;
            var wrapper = new LicenseWrapperHandler(log, new FileSystem(), new FilesPathMapperHandler(new FileSystem(), null, new ValidatorHandler(null)));
            _license = new LicenseHandler(wrapper, log, new LicenseActivationAPIWrapperHandler(log, new Encryptor()));
        }

        public void Dispose()
        {
            _server.Dispose();
            Cache.RootFilePath = null;
            Directory.Delete(_root, true);
        }

        private static LicenseUserInfo user(string id)
        {
            return new LicenseUserInfo { Id = id, Name = "ישראל ישראלי", Email = "notary@example.com", Phone = "0501234567" };
        }

        [Fact]
        public async Task Generate_ReturnsRequestForValidUser_FailsForInvalidId()
        {
            // This id is expected to be accepted, giving an activated status and a non-empty
            // licence string.
            GenerateLicenseKeyResponse response = await _license.Generate(user("000000018"));

            Assert.Equal(ArchiveLicenseStatus.Activated, response.LicenseStatus);
            Assert.False(string.IsNullOrEmpty(response.License));
            // Changing only the last digit makes the id invalid. The handler throws
            // InvalidOperationException with message "2" instead of returning a failed response.
            var failed = await Assert.ThrowsAsync<InvalidOperationException>(() => _license.Generate(user("000000019")));
            Assert.Equal("2", failed.Message);
        }

        [Fact]
        public void WithoutLicence_KeyNotSignedByCertificateIsRefused_NoInformation_NotThisMachine()
        {
            // The JSON is encrypted with the product id, so the handler can read the key, but its
            // signature was not made with the licence certificate.
            string unsignedKey = new Encryptor().Encrypt("{\"Signature\":\"c2lnbmF0dXJl\",\"LicenseStrength\":0}", PRODUCT_ID);

            // A failed activation stores no licence, so both later checks report false.
            Assert.Equal(ArchiveLicenseStatus.Failed, _license.Activate(unsignedKey));
            Assert.False(_license.GetLicenseInformation(out ArchiveAndSigningLicense info));
            Assert.False(_license.ValidateLicenseBelongToCurrentMachine());
        }

        [Fact]
        public void ActivateLicenseRemotely_StandInServerRefuses()
        {
            // The server refuses the activation call, and the handler reports this as false, not
            // as an exception.
            Assert.False(_license.ActivateLicenseRemotely(user("000000018"), "request"));
        }

        [Fact]
        public void UpdatePropertyUsage_RefusesUnknownKeyAndWrongValueType()
        {
            // An unknown name gives NotExists. A known name with a value of the wrong type gives
            // InvalidInput: a long for one property and an int for the other are both refused.
            Assert.Equal(UpdateKeyResultCode.NotExists, _license.UpdatePropertyUsage("UNKNOWN_KEY", 1));
            Assert.Equal(UpdateKeyResultCode.InvalidInput, _license.UpdatePropertyUsage("NUMBER_OF_DOCUMENTS", 1L));
            Assert.Equal(UpdateKeyResultCode.InvalidInput, _license.UpdatePropertyUsage("ALLOW_NOTARY_BOOK", 1));
        }
    }
}
