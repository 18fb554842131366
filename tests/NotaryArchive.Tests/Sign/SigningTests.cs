/*
 * Tests certificate lookup, PDF signing and signature verification using a self-signed notary
 * certificate. NotaryCertificateFixture adds it to the current user's My and Root stores once for
 * the test class and removes it at the end. The certificate's subject and alternative name carry
 * the id, name, notary title and licence number that SmartCardHandler reads. SigningHandler signs
 * PDFs built by MakePdf, with one image field per placement, using the card PIN, and
 * SigningValidationHandler counts and checks the signatures. SignedPages reads back the page of
 * each signature field.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Common.Enums;
using Common.Interfaces;
using Common.Models;
using Common.Models.PDFFields;
using CTHashSigner;
using CTPdfSigner;
using FileHandler;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Logs;
using Pdf;
using Sign;
using Xunit;

namespace NotaryArchive.Tests.Sign
{
    /// <summary>
    /// A notary certificate made for the tests, as the card's certificate: with its key in the current
    /// user's store (My) and trusted there (Root), since LoadCertificate finds valid certificates only.
    /// </summary>
    public sealed class NotaryCertificateFixture : IDisposable
    {
        /// <summary>
        /// A random nine-digit id gives each run's certificate its own id in the store.
        /// </summary>
        public string Id { get; } = RandomNumberGenerator.GetInt32(100000000, 999999999).ToString();
        public X509Certificate2 Certificate { get; }

        public NotaryCertificateFixture()
        {
            using RSA key = RSA.Create(2048);
            var request = new CertificateRequest($"CN=Israel Israeli ID_{Id}, T=Notary, OID.2.5.4.97=LIC_4711", key,
                HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // SmartCardHandler reads "G=" and "SN=" items from the alternative name's text as Windows
            // writes a directory name; DNS names give that text on every platform.
            var san = new SubjectAlternativeNameBuilder();
            san.AddDnsName("G=Israel");
            san.AddDnsName("SN=Israeli");
            request.CertificateExtensions.Add(san.Build());
            using X509Certificate2 made = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(30));
            // The certificate goes through a PFX round trip with PersistKeySet so its private key
            // stays usable once it is in the store. The temporary certificate is disposed.
            Certificate = X509CertificateLoader.LoadPkcs12(made.Export(X509ContentType.Pfx), null,
                X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable);
            Store(StoreName.My, s => s.Add(Certificate));
            // Root gets a copy built from the raw data, so it holds no private key.
            Store(StoreName.Root, s => s.Add(X509CertificateLoader.LoadCertificate(Certificate.RawData)));
        }

        public void Dispose()
        {
            Store(StoreName.My, s => s.Remove(Certificate));
            // Both removals use the same certificate object, matched in each store.
            Store(StoreName.Root, s => s.Remove(Certificate));
        }

        private static void Store(StoreName name, Action<X509Store> action)
        {
            // Each call opens its own store handle and disposes it after the action.
            using var store = new X509Store(name, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            action(store);
        }
    }

    public class SigningTests : IClassFixture<NotaryCertificateFixture>
    {
        // The stand-in card's PIN (stubs/CTSigner/CTSigner.card).
        private const string CardPin = "123456";
        private static readonly byte[] Png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");

        private readonly NotaryCertificateFixture _notary;
        private readonly ILogs _logs = new SerilogLogsHandler(Serilog.Core.Logger.None);
        private readonly PDFSigner _pdfSigner = new PDFSigner();
        private readonly ISigning _signing;
        private readonly SigningValidationHandler _validation;

        public SigningTests(NotaryCertificateFixture notary)
        {
            _notary = notary;
            Cache.ValidateCert = false;
            _signing = new SigningHandler(new PdfHandler(_logs, null), _pdfSigner, new PDFImage(), new CSign(), _logs);
            _validation = new SigningValidationHandler(_logs, _pdfSigner, new WindowsFileHandler());
        }

        [Fact]
        public void Login_FindsNotaryCertificateById_ReadsIdNameLicence_AndChecksCardPin()
        {
            using var env = new NotaryArchive.Tests.BL.BLEnv();
            var smartCard = new SmartCardHandler(new PdfHandler(_logs, env.Settings), _pdfSigner, new PDFImage(), new CSign(), _logs, env.Settings);
            // Clearing it first lets the assert below show that LoadCertificate itself stores what
            // it finds in Cache.
            Cache.Certificate = null;

            X509Certificate2 certificate = smartCard.LoadCertificate(_notary.Id, true);

            Assert.Equal(_notary.Certificate.Thumbprint, certificate?.Thumbprint);
            Assert.Same(certificate, Cache.Certificate);
            Assert.True(smartCard.IsContainNotaryTitleInCertificate(certificate));
            Assert.True(smartCard.IsIdExistInCertificate(certificate, _notary.Id, out string id));
            Assert.Equal(_notary.Id, id);
            Assert.True(smartCard.IsFullNameExistInCertificate(certificate, "Israel", "Israeli", out string fullName));
            // The name comes back lower-case, given name then surname, built from the G= and SN=
            // items.
            Assert.Equal("israel israeli", fullName);
            Assert.True(smartCard.IsNotaryLicenseIdExistInCertificate(certificate, "4711", out string licence));
            Assert.Equal("4711", licence);
            Assert.True(smartCard.IsValidCertificatePassword(certificate, CardPin));
            Assert.False(smartCard.IsValidCertificatePassword(certificate, "000000"));
            // An id with no matching certificate gives null, not an exception.
            Assert.Null(smartCard.LoadCertificate("000000000", true));
        }

        [Fact]
        public void SignNew_SealAndSignature_AreVerified_AndAChangeAfterSigningFails()
        {
            // Two images, on pages 1 and 2, give two signatures, one on each page.
            byte[] signed = _signing.SignNew(MakePdf(2), _notary.Certificate, CardPin,
                [Image(1, 0.1, 0.9), Image(2, 0.6, 0.3)]);

            Assert.Equal(2, _validation.VerifyPDF(Convert.ToBase64String(signed)).NumberOfSigntures);
            Assert.Equal(new[] { 1, 2 }, SignedPages(signed));

            // The copy is cloned so the signed bytes stay intact. Changing one byte in the copy
            // stops it from verifying.
            byte[] changed = (byte[])signed.Clone();
            changed[7] = (byte)'7';
            VerificationPDFResult result = _validation.VerifyPDF(Convert.ToBase64String(changed));
            // The changed file reports no signatures and is classed as NotLigalInput.
            Assert.Equal(0, result.NumberOfSigntures);
            Assert.False(result.VerificationSuccsess);
            Assert.Equal(DocumentApproved.NotLigalInput, result.DocumentApprovedType);

            // An empty string throws instead of returning a failed result.
            Assert.Throws<InvalidOperationException>(() => _validation.VerifyPDF(""));
            // A wrong PIN throws a plain Exception whose message carries the card's error code.
            Exception wrongPin = Assert.Throws<Exception>(() =>
                _signing.SignNew(MakePdf(1), _notary.Certificate, "000000", [Image(1, 0.1, 0.9)]));
            Assert.Contains("CTR_PIN_INCORRECT", wrongPin.Message);
        }

        [Fact]
        public void Sign_PlacesEachImageOnThePagesOfItsLocationType()
        {
            byte[] signed = _signing.Sign(MakePdf(3), _notary.Certificate, CardPin,
            [
                (Image(1, 0.1, 0.9), new StampOrSigImageSizeLocationAndPaging { PageSigningType = SignatureLocationType.AllPages }),
                (Image(1, 0.6, 0.3), new StampOrSigImageSizeLocationAndPaging { PageSigningType = SignatureLocationType.FirstAndLastPages })
            ]);

            // AllPages on a three-page file gives 3 signatures and FirstAndLastPages gives 2
            // (pages 1 and 3), 5 in all, which sort to 1,1,2,3,3.
            Assert.Equal(5, _validation.VerifyPDF(Convert.ToBase64String(signed)).NumberOfSigntures);
            Assert.Equal(new[] { 1, 1, 2, 3, 3 }, SignedPages(signed));

            // A SelectedPages list with an entry that is not a number throws
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => _signing.Sign(MakePdf(3), _notary.Certificate, CardPin,
                [(Image(1, 0.1, 0.9), new StampOrSigImageSizeLocationAndPaging { PageSigningType = SignatureLocationType.SelectedPages, PageNumbers = "1,x" })]));
        }

        [Fact]
        public void PdfFileDataBeforeSigning_PlacesTheImagesWithoutSigning()
        {
            // This only places the images: each field gets an appearance stream, but nothing is
            // signed.
            byte[] placed = _signing.PdfFileDataBeforeSigning(MakePdf(2), [Image(1, 0.1, 0.9), Image(2, 0.6, 0.3)]);

            var reader = new PdfReader(placed);
            var widgets = reader.AcroFields.Fields.Values.Select(f => f.GetWidget(0)).ToList();
            Assert.Equal(2, widgets.Count);
            // Each field's appearance dictionary must contain a normal (N) appearance.
            Assert.All(widgets, w => Assert.NotNull(w.GetAsDict(PdfName.Ap)?.Get(PdfName.N)));
            Assert.Empty(reader.AcroFields.GetSignatureNames());
            Assert.Equal(0, _validation.VerifyPDF(Convert.ToBase64String(placed)).NumberOfSigntures);
        }

        private static SignatureImageField Image(int page, double x, double y) =>
            new SignatureImageField { Page = page, X = x, Y = y, Width = 0.2, Height = 0.1, Image = Png };

        /// <summary>
        /// NewPage on a page that is still empty adds no page, so the loop yields exactly the
        /// requested number of pages.
        /// </summary>
        private static byte[] MakePdf(int pages)
        {
            using var stream = new MemoryStream();
            var document = new Document(PageSize.A4);
            PdfWriter.GetInstance(document, stream);
            document.Open();
            for (int i = 1; i <= pages; i++)
            {
                document.NewPage();
                document.Add(new Paragraph($"Page {i}"));
            }
            document.Close();
            return stream.ToArray();
        }

        private static int[] SignedPages(byte[] pdf)
        {
            var reader = new PdfReader(pdf);
            // Takes the first number of each signature field's first position as its page and
            // sorts the pages, so a repeated number marks a page signed more than once.
            return reader.AcroFields.GetSignatureNames()
                .Select(n => reader.AcroFields.GetFieldPositions(n)[0]).Select(p => (int)p).OrderBy(p => p).ToArray();
        }
    }
}
