/*
 * Tests the BL notary service connector, user languages, template sync and PDF signature
 * validation against a local server that is started for each test over a copy of the build
 * output's Data folder. The constructor copies the data, picks a free loopback port, starts the
 * server, and points the static Cache URLs, database file and root folder into a new temporary
 * folder. Dispose stops the server, clears the certificate and notary number, and deletes the
 * folder. connector() sets Cache.NotaryNumber and Cache.Certificate before it builds a handler, so
 * a test's notary identity is whatever the last call set. Because Cache is shared static state,
 * the class runs in one collection with the DAL tests.
 */
using BL;
using Common.Enums;
using Common.Models;
using DAL;
using DAL.Connectors;
using iTextSharp.text;
using iTextSharp.text.pdf;
using NotaryServer;
using System;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Xunit;

namespace NotaryArchive.Tests.NotaryServer
{
    /// <summary>
    /// BL's notary service and PDF validation clients against the stand-in server, started here on
    /// a free port over a copy of its data folder. Cache is static: one collection with the DAL tests.
    /// </summary>
    [Collection("Cache.DbFileName")]
    public sealed class NotaryServiceTests : IDisposable
    {
        /// <summary>
        /// Everything a test writes (copied data, database, root folder) lives under this
        /// per-instance folder.
        /// </summary>
        private readonly string _temp = Path.Combine(Path.GetTempPath(), "notary-server-" + Guid.NewGuid().ToString("N"));
        private readonly string _data;
        private readonly NotaryServerHost _host;
        private readonly Logs.SerilogLogsHandler _log = new Logs.SerilogLogsHandler(new Serilog.LoggerConfiguration().CreateLogger());

        public NotaryServiceTests()
        {
            _data = Path.Combine(_temp, "Data");
            // Working on a copy lets a test edit templates.json and the template PDFs without
            // touching the build output.
            copyFolder(Path.Combine(AppContext.BaseDirectory, "Data"), _data);
            // Binding port 0 gets a free port from the OS. Stopping the probe frees that port for
            // the server.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _host = new NotaryServerHost(_data, port);
            _host.Start();
            // These point the handlers' static settings at this test's server, database file and
            // root folder.
            Cache.NotaryApprovalApiURL = _host.NotaryApiUrl;
            Cache.ValidationApiURL = _host.ValidationApiUrl;
            Cache.DbFileName = Path.Combine(_temp, "notary.db");
            Cache.RootFilePath = Path.Combine(_temp, "Root");
        }

        public void Dispose()
        {
            _host.Dispose();
            // Tests change these statics through connector(). Clearing them keeps one test's
            // identity out of the next test.
            Cache.Certificate = null;
            Cache.NotaryNumber = null;
            // Only an IOException from the delete is swallowed, so a failed cleanup does not fail
            // the test.
            try { Directory.Delete(_temp, true); } catch (IOException) { }
        }

        [Fact]
        public void IsNotaryActive_KnownActiveNotaryIsActive_UnknownIsNot()
        {
            // In the copied data, 12345 is an active notary, so the check succeeds and error stays
            // empty.
            Assert.True(connector("12345").IsNotaryActive(out string error));
            Assert.Equal(string.Empty, error);

            // An unknown number is not treated as an error: the result is false and error stays
            // empty.
            Assert.False(connector("99999").IsNotaryActive(out error));
            Assert.Equal(string.Empty, error);

            // An active notary's number with another notary's certificate is refused before any call.
            var service = connector("12345");
            // Cache.NotaryNumber is still 12345, but the certificate now names 23456. Both calls
            // are refused, and GetPrices returns null.
            Cache.Certificate = newCertificate("23456");
            Assert.False(service.IsNotaryActive(out error));
            Assert.Null(service.GetPrices(out error));
        }

        [Fact]
        public void PricesAndLanguages_AreTheNotarysFromTheService()
        {
            var service = connector("12345");

            CalcCommonFixedPrices prices = service.GetPrices(out string error);
            Assert.Equal(string.Empty, error);
            // These values come from the copied data for notary 12345.
            Assert.Equal(1.18f, prices.VAT);
            Assert.Equal(224f, prices.FixedPrices.Single(x => x.EventType == TemplateType.SignatureValidation).FirstSignerPrice);

            Languages languages = service.GetLanguages(out error);
            Assert.Equal(string.Empty, error);
            // The order follows the service's list, so index 1 is French, with code "fr".
            Assert.Equal(new[] { LanguageType.English, LanguageType.French, LanguageType.Russian }, languages.LanguagesInputs.Select(x => x.LangType));
            Assert.Equal("fr", languages.LanguagesInputs[1].Code);
        }

        [Fact]
        public void UserLanguages_FirstReadSeedsTheFileFromTheService_SavedNamesReadBack()
        {
            // The language file is placed in the temp folder and does not exist yet, so the first
            // read has to fetch the list from the service.
            Cache.UserLanguagesPath = Path.Combine(_temp, "UserLanguages.json");
            Cache.UserLanguages = new Languages();
            var userLanguages = new UserLanguagesHandler(_log, null, connector("12345"));

            // With no file present, the read fills the list from the service and gives every
            // language an empty name.
            Assert.True(userLanguages.ReadFromLanguageFile());
            Assert.Equal(new[] { LanguageType.English, LanguageType.French, LanguageType.Russian }, Cache.UserLanguages.LanguagesInputs.Select(x => x.LangType));
            Assert.All(Cache.UserLanguages.LanguagesInputs, x => Assert.Equal("", x.Name));

            Cache.UserLanguages.LanguagesInputs[1].Name = "דנה";
            // The cache is written to the file, then cleared and read back, which shows the saved
            // name came from the file.
            Assert.True(userLanguages.SerializeFileFromCacheToJson());
            Cache.UserLanguages = new Languages();
            Assert.True(userLanguages.ReadFromLanguageFile());
            Assert.Equal("דנה", Cache.UserLanguages.LanguagesInputs[1].Name);
        }

        [Fact]
        public void ReadAndUpdateTemplates_AddsNewRemoteTemplates_AndUpdatesChangedOnes()
        {
            // Creates the database at Cache.DbFileName before any sync runs.
            Assert.True(new NotaryDbContext(_log).FirstInit());

            // The service refuses an inactive notary: the sync stops with the error, storing nothing.
            connector("34567").ReadAndUpdateTemplates(out string error);
            // The refusal comes back as text containing "Forbidden" in error, not as an exception.
            Assert.Contains("Forbidden", error);
            Assert.Empty(templates());

            var service = connector("12345");
            // A first sync as an active notary stores the three templates listed in the copied
            // index.
            service.ReadAndUpdateTemplates(out error);
            Assert.Equal(string.Empty, error);
            Assert.Equal(3, templates().Length);

            // The service gets a new template and a changed one; the next sync (same handler, as the
            // program registers it once) takes both.
            string index = Path.Combine(_data, "templates.json");
            // Copying the signature-validation PDF over copy-confirmation.pdf changes that file's
            // bytes; the new index entry below also points at that file.
            byte[] changedPdf = File.ReadAllBytes(Path.Combine(_data, "Templates", "signature-validation.pdf"));
            File.WriteAllBytes(Path.Combine(_data, "Templates", "copy-confirmation.pdf"), changedPdf);
            // Replace changes every match. The old date must therefore belong only to the template
            // being changed, and "]" must occur once, at the end of the list, so the new entry is
            // appended there.
            File.WriteAllText(index, File.ReadAllText(index)
                .Replace("2024-05-21T12:30:00", "2025-01-01T08:00:00")
                .Replace("]", ", { \"Id\": \"0d3c6f3e-4b7e-4f43-9a55-7c1d2e9f0a11\", \"Name\": \"New\", \"Type\": 10, \"UpdateDate\": \"2025-02-02T10:00:00\", \"File\": \"copy-confirmation.pdf\" } ]"));

            // This second sync adds the new remote id and rewrites the template whose update date
            // moved.
            service.ReadAndUpdateTemplates(out error);
            Assert.Equal(string.Empty, error);
            Template[] local = templates();
            Assert.Equal(4, local.Length);
            Template added = local.Single(x => x.RemoteServerTemplateId == Guid.Parse("0d3c6f3e-4b7e-4f43-9a55-7c1d2e9f0a11"));
            // Type 10 in the index comes back as CertificateOfLife.
            Assert.Equal(TemplateType.CertificateOfLife, added.Type);
            Template changed = local.Single(x => x.RemoteServerTemplateId == Guid.Parse("bb2f01c5-713f-482c-a960-5596e4bc7990"));
            Assert.Equal(new DateTime(2025, 1, 1, 8, 0, 0), changed.RemoteUpdateDate);
            // Local copies are stored at {Root}/Templates/{local Id}/{local Id}.pdf, keyed by the
            // local id rather than the remote one.
            Assert.Equal(changedPdf, File.ReadAllBytes(Path.Combine(Cache.RootFilePath, "Templates", changed.Id.ToString(), changed.Id + ".pdf")));
            Assert.True(File.Exists(Path.Combine(Cache.RootFilePath, "Templates", added.Id.ToString(), added.Id + ".pdf")));
        }

        [Fact]
        public void ValidatePDF_SignedPdfReportsItsSigner_ChangedPdfFails()
        {
            byte[] signed;
            using (RSA rsa = RSA.Create(2048))
            {
                // The OU carries "Notary ID 12345", in the same form the connector certificates
                // use.
                CertificateRequest request = new CertificateRequest("CN=Test Notary, OU=Notary ID 12345", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                signed = signedPdf(request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1)));
            }
            ValidationPDFHandler validation = new ValidationPDFHandler();

            PDFValidationResult result = validation.ValidatePDF(signed, "signed.pdf");
            Assert.True(result.IsValidetionProcessDone);
            SigDetails signature = Assert.Single(result.Signatures);
            Assert.Equal("Test Notary", signature.SignerName);
            Assert.Equal(SigResult.Secured, signature.SigResult);
            Assert.False(signature.IsDocChangeAfterSigning);

            // The signed bytes cover the document info, so editing its title breaks the signature.
            int title = Encoding.Latin1.GetString(signed).IndexOf("Original", StringComparison.Ordinal);
            // "Altered!" is 8 bytes, like "Original", so the signed byte ranges stay in place and
            // only the digest stops matching.
            Encoding.ASCII.GetBytes("Altered!").CopyTo(signed, title);
            result = validation.ValidatePDF(signed, "signed.pdf");
            Assert.True(result.IsValidetionProcessDone);
            // Validation still completes, and the one signature is reported as NotSecured.
            Assert.Equal(SigResult.NotSecured, Assert.Single(result.Signatures).SigResult);
        }

        /// <summary>
        /// The handler as the logged-in notary meets it: licence number in settings and a
        /// certificate whose subject carries the same "notary id".
        /// </summary>
        private NotaryServiceAPIConnectorHandler connector(string notaryNumber)
        {
            // The handler reads the notary number and certificate from Cache, so they must be set
            // before the handler is used.
            Cache.NotaryNumber = notaryNumber;
            Cache.Certificate = newCertificate(notaryNumber);
            FileSystem fileSystem = new FileSystem();
            // Each call builds a new handler and database context over the same database file.
            return new NotaryServiceAPIConnectorHandler(_log, null, new TemplateDataConnector(_log, new NotaryDbContext(_log)),
                new FilesPathMapperHandler(fileSystem, null, new ValidatorHandler(null)), fileSystem);
        }

        private Template[] templates()
        {
            // A fresh context reads back whatever the syncs stored in the database file.
            return new TemplateDataConnector(_log, new NotaryDbContext(_log)).ReadTemplatesFromDb().ToArray();
        }

        /// <summary>
        /// Builds a self-signed P-256 certificate valid from yesterday for one year. Its OU text is
        /// what ties it to a notary number.
        /// </summary>
        private static X509Certificate2 newCertificate(string notaryNumber)
        {
            using (ECDsa key = ECDsa.Create(ECCurve.NamedCurves.nistP256))
            {
                return new CertificateRequest($"CN=Test Notary, OU=Notary ID {notaryNumber}", key, HashAlgorithmName.SHA256)
                    .CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(1));
            }
        }

        /// <summary>
        /// A one-page PDF titled "Original", signed in a detached CMS over its byte ranges.
        /// </summary>
        private static byte[] signedPdf(X509Certificate2 certificate)
        {
            // First pass: an unsigned one-page PDF with the title stored in its document info.
            MemoryStream source = new MemoryStream();
            Document document = new Document();
            PdfWriter.GetInstance(document, source);
            document.Open();
            document.AddTitle("Original");
            document.Add(new Paragraph("Notary confirmation"));
            document.Close();

            MemoryStream output = new MemoryStream();
            // The '\0' version keeps the source PDF's version, and the signed copy is written into
            // output.
            PdfStamper stamper = PdfStamper.CreateSignature(new PdfReader(source.ToArray()), output, '\0');
            PdfSignatureAppearance appearance = stamper.SignatureAppearance;
            appearance.SetVisibleSignature(new Rectangle(100, 100, 300, 150), 1, "Signature1");
            appearance.Layer2Text = "Test Notary";
            // A detached PKCS#7 signature means the CMS holds only the signature, not the signed
            // bytes.
            appearance.CryptoDictionary = new PdfSignature(PdfName.AdobePpklite, PdfName.AdbePkcs7Detached) { Date = new PdfDate(appearance.SignDate) };
            const int size = 8192;
            System.util.NullValueDictionary<PdfName, int> exclusions = new System.util.NullValueDictionary<PdfName, int>();
            // Reserves room for Contents: 8192 bytes written as hex take 16384 characters, plus 2
            // for the angle brackets, 16386 in all.
            exclusions[PdfName.Contents] = size * 2 + 2;
            // PreClose lays out the file with that gap left open, so the byte ranges around it are
            // final from here on.
            appearance.PreClose(exclusions);

            MemoryStream ranges = new MemoryStream();
            // RangeStream yields every byte outside the Contents gap, and these bytes are what the
            // CMS signs.
            using (Stream range = appearance.RangeStream)
            {
                int b;
                while ((b = range.ReadByte()) >= 0) { ranges.WriteByte((byte)b); }
            }
            // Passing true makes the signature detached, to match the crypto dictionary set above.
            SignedCms cms = new SignedCms(new ContentInfo(ranges.ToArray()), true);
            cms.ComputeSignature(new CmsSigner(certificate) { DigestAlgorithm = new Oid("2.16.840.1.101.3.4.2.1") });
            byte[] contents = new byte[size];
            // The encoded CMS must fit in 8192 bytes, or CopyTo throws. Any bytes left over stay
            // zero as padding.
            cms.Encode().CopyTo(contents, 0);
            PdfDictionary update = new PdfDictionary();
            // Writing the value as hex makes it fill exactly the gap that PreClose reserved.
            update.Put(PdfName.Contents, new PdfString(contents).SetHexWriting(true));
            appearance.Close(update);
            return output.ToArray();
        }

        private static void copyFolder(string from, string to)
        {
            // Recreates each file's subfolders first. File.Copy does not overwrite, which is fine
            // here because the target folder is new.
            foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }
    }
}
