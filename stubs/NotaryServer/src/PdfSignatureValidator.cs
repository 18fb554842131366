// Stand-in for the PDF validation service (not the real service): checks each signature in the
// posted PDF with iTextSharp (digest and signature of the signed byte ranges, whole-document
// cover) and the signer's certificate with X509Chain (no revocation lookups: it runs offline).
using iTextSharp.text.pdf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace NotaryServer
{
    public static class PdfSignatureValidator
    {
        /// <summary>
        /// A file iTextSharp cannot read gives IsValidetionProcessDone false; otherwise one entry
        /// per signed field.
        /// </summary>
        public static ValidationResult Validate(byte[] pdf)
        {
            ValidationResult result = new ValidationResult();
            PdfReader reader;
            try
            {
                reader = new PdfReader(pdf);
            }
            catch (Exception ex)
            {
                result.Summary = "הקובץ אינו PDF תקין: " + ex.Message;
                return result;
            }

            using (reader)
            {
                AcroFields fields = reader.AcroFields;
                foreach (string name in fields.GetSignatureNames())
                {
                    result.Signatures.Add(check(fields, name));
                }
            }

            result.IsValidetionProcessDone = true;
            int valid = result.Signatures.Count(x => x.SigResult != SigResultValue.NotSecured);
            result.Summary = result.Signatures.Count == 0
                ? "לא נמצאו חתימות במסמך"
                : $"נמצאו {result.Signatures.Count} חתימות, {valid} מהן תקינות";
            return result;
        }

        private static SignatureDetails check(AcroFields fields, string name)
        {
            SignatureDetails details = new SignatureDetails { Name = name };
            try
            {
                PdfPkcs7 pk = fields.VerifySignature(name);
                bool intact = pk.Verify();
                bool coversWhole = fields.SignatureCoversWholeDocument(name);
                X509Certificate2 cert = X509CertificateLoader.LoadCertificate(pk.SigningCertificate.GetEncoded());
                DateTime signDate = pk.SignDate;
                bool inPeriod = signDate >= cert.NotBefore && signDate <= cert.NotAfter;

                bool knownCA;
                using (X509Chain chain = new X509Chain())
                {
                    chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
                    chain.ChainPolicy.VerificationTime = signDate;
                    foreach (var extra in pk.Certificates)
                    {
                        chain.ChainPolicy.ExtraStore.Add(X509CertificateLoader.LoadCertificate(extra.GetEncoded()));
                    }
                    knownCA = chain.Build(cert);
                }
                bool nonRepudiation = cert.Extensions.OfType<X509KeyUsageExtension>()
                    .Any(x => x.KeyUsages.HasFlag(X509KeyUsageFlags.NonRepudiation));

                details.SignerName = cert.GetNameInfo(X509NameType.SimpleName, false);
                details.SignerId = rdn(cert.SubjectName, "2.5.4.5");
                details.CompanyId = rdn(cert.SubjectName, "2.5.4.97");
                details.CertSerial = cert.SerialNumber;
                details.CertFrom = cert.NotBefore.ToString("dd/MM/yyyy HH:mm:ss");
                details.CertTill = cert.NotAfter.ToString("dd/MM/yyyy HH:mm:ss");
                details.SignatureDate = signDate;
                details.SignatureDateString = signDate.ToString("dd/MM/yyyy HH:mm:ss");
                details.HashAlgorithm = pk.GetHashAlgorithm();
                details.SignatureAlgorithm = pk.GetDigestAlgorithm();
                details.SignatureKey = cert.PublicKey.Oid.FriendlyName;
                details.CertificateAlgorithm = cert.SignatureAlgorithm.FriendlyName;
                details.CertificateKeyLength = (cert.GetRSAPublicKey()?.KeySize ?? cert.GetECDsaPublicKey()?.KeySize ?? 0).ToString();
                details.KnownCA = yesNo(knownCA);
                details.CertificateInCorrectStructure = yesNo(true);
                details.CertificateRevoked = "לא נבדק";
                details.CertificateVersion3 = yesNo(cert.Version == 3);
                details.ApprovedCertificate = yesNo(inPeriod);
                details.IsDocChangeAfterSigning = !coversWhole;

                details.SummaryDetails.Add(intact ? "החתימה תואמת את תוכן המסמך" : "תוכן המסמך שונה לאחר החתימה");
                details.SummaryDetails.Add(coversWhole ? "החתימה מכסה את כל המסמך" : "נוספו למסמך שינויים לאחר החתימה");
                details.SummaryDetails.Add(inPeriod ? "התעודה הייתה בתוקף בעת החתימה" : "התעודה לא הייתה בתוקף בעת החתימה");
                details.SummaryDetails.Add(knownCA ? "התעודה הונפקה על ידי גורם מאשר מוכר" : "התעודה לא הונפקה על ידי גורם מאשר מוכר");

                if (!intact || !inPeriod)
                {
                    details.SigResult = SigResultValue.NotSecured;
                    details.Summary = "החתימה אינה תקינה";
                }
                else if (knownCA && nonRepudiation)
                {
                    details.SigResult = SigResultValue.Qualified;
                    details.Summary = "חתימה מאושרת תקינה";
                }
                else
                {
                    details.SigResult = SigResultValue.Secured;
                    details.Summary = "חתימה מאובטחת תקינה";
                }
            }
            catch (Exception ex)
            {
                details.SigResult = SigResultValue.NotSecured;
                details.Summary = "החתימה אינה תקינה";
                details.SummaryDetails.Add("בדיקת החתימה נכשלה: " + ex.Message);
            }
            return details;
        }

        private static string rdn(X500DistinguishedName subject, string oid)
        {
            return subject.EnumerateRelativeDistinguishedNames()
                .Where(x => x.GetSingleElementType().Value == oid)
                .Select(x => x.GetSingleElementValue())
                .FirstOrDefault();
        }

        private static string yesNo(bool value) => value ? "כן" : "לא";
    }

    public static class SigResultValue
    {
        public const int Qualified = 0;
        public const int Secured = 1;
        public const int NotSecured = 2;
    }

    public class ValidationResult
    {
        public bool IsValidetionProcessDone { get; set; }
        public List<SignatureDetails> Signatures { get; set; } = new List<SignatureDetails>();
        public string Summary { get; set; }
    }

    /// <summary>
    /// The JSON shape of Common.Models.SigDetails (SigResult as its number).
    /// </summary>
    public class SignatureDetails
    {
        public List<string> SummaryDetails { get; set; } = new List<string>();
        public string SignatureAlgorithm { get; set; }
        public string SignatureKey { get; set; }
        public bool IsDocChangeAfterSigning { get; set; }
        public int SigResult { get; set; } = SigResultValue.NotSecured;
        public string HashAlgorithm { get; set; }
        public string CertificateAlgorithm { get; set; }
        public string CertificateKeyLength { get; set; }
        public string SignerId { get; set; }
        public string SignerName { get; set; }
        public string CertSerial { get; set; }
        public string CertTill { get; set; }
        public string CertFrom { get; set; }
        public string CompanyId { get; set; }
        public string KnownCA { get; set; }
        public string CertificateInCorrectStructure { get; set; }
        public string CertificateRevoked { get; set; }
        public string CertificateVersion3 { get; set; }
        public string ApprovedCertificate { get; set; }
        public string Summary { get; set; }
        public DateTime SignatureDate { get; set; }
        public string SignatureDateString { get; set; }
        public string Name { get; set; }
    }
}
