// Stand-in for the outside signing library's token signer (namespace CTHashSigner), written from what
// 010_Sign calls; only those members. The smart card is a stand-in: its label and PIN are kept in the
// file CTSigner.card next to this assembly, and its certificate and private key are the ones in the
// current user's certificate store (My). A wrong PIN is refused as a card would refuse it.
// SignCMS builds a detached CMS SignedData around the given digest, signed with that key.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using CTInterfaces;
using iTextSharp.text.pdf;

namespace CTHashSigner
{
    public class CSign : ISign
    {
        private readonly string _cardFile;

        public CSign() : this(null)
        {
        }

        /// <param name="cardFile">the stand-in card's settings file; null for CTSigner.card next to this assembly</param>
        public CSign(string cardFile)
        {
            _cardFile = cardFile ?? Path.Combine(Path.GetDirectoryName(typeof(CSign).Assembly.Location), "CTSigner.card");
        }

        public CTResult GetSlots(string pkcs11Dll, out List<SLOT_DATA> slots)
        {
            slots = new List<SLOT_DATA>();
            Dictionary<string, string> card = ReadCard();
            if (card == null)
            {
                return CTResult.CTR_TOKEN_NOT_PRESENT;
            }

            slots.Add(new SLOT_DATA { Label = card.GetValueOrDefault("Label") });
            return CTResult.CTR_OK;
        }

        public (CTResult, byte[]) SignCMS(CRED_DATA cred, CERT_DATA cert, SIGN_DATA sign,
                                          X509Certificate2Collection extraCertificates, byte[] hash, DateTime? signingTime = null)
        {
            if (cred == null || cert?.SignCert == null || sign == null || hash == null)
            {
                return (CTResult.CTR_BAD_PARAMETER, null);
            }

            Dictionary<string, string> card = ReadCard();
            if (card == null || cred.Label != card.GetValueOrDefault("Label"))
            {
                return (CTResult.CTR_TOKEN_NOT_PRESENT, null);
            }

            if (cred.PIN != card.GetValueOrDefault("PIN"))
            {
                return (CTResult.CTR_PIN_INCORRECT, null);
            }

            using RSA key = FindKey(cert.SignCert);
            if (key == null)
            {
                return (CTResult.CTR_KEY_NOT_FOUND, null);
            }

            List<X509Certificate2> chain = cert.CertChain?.ToList() ?? BuildChain(cert);
            if (extraCertificates != null)
            {
                chain.AddRange(extraCertificates.Cast<X509Certificate2>());
            }

            Org.BouncyCastle.X509.X509CertificateParser parser = new Org.BouncyCastle.X509.X509CertificateParser();
            Org.BouncyCastle.X509.X509Certificate[] bcChain = chain.Select(c => parser.ReadCertificate(c.RawData)).ToArray();
            HashAlgorithmName hashName = CTPdfSigner.PDFSigner.ToHashName(sign.DigestAlg);
            DateTime time = signingTime ?? DateTime.Now;

            PdfPkcs7 cms = new PdfPkcs7(null, bcChain, null, hashName.Name, false);
            byte[] attributes = PdfPkcs7.GetAuthenticatedAttributeBytes(hash, time, null);
            byte[] signature = key.SignData(attributes, hashName, RSASignaturePadding.Pkcs1);
            cms.SetExternalDigest(signature, null, "RSA");
            return (CTResult.CTR_OK, cms.GetEncodedPkcs7(hash, time));
        }

        private Dictionary<string, string> ReadCard()
        {
            if (!File.Exists(_cardFile))
            {
                return null;
            }

            return File.ReadAllLines(_cardFile)
                .Where(l => !l.TrimStart().StartsWith("#") && l.Contains('='))
                .Select(l => l.Split('=', 2))
                .ToDictionary(p => p[0].Trim(), p => p[1].Trim());
        }

        private static RSA FindKey(X509Certificate2 certificate)
        {
            if (certificate.HasPrivateKey)
            {
                return certificate.GetRSAPrivateKey();
            }

            using X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            return store.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, false)
                .Cast<X509Certificate2>().FirstOrDefault(c => c.HasPrivateKey)?.GetRSAPrivateKey();
        }

        private static List<X509Certificate2> BuildChain(CERT_DATA cert)
        {
            if (!cert.BuildChain)
            {
                return new List<X509Certificate2> { cert.SignCert };
            }

            using X509Chain chain = new X509Chain();
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            chain.Build(cert.SignCert);
            List<X509Certificate2> certificates = chain.ChainElements.Select(e => e.Certificate).ToList();
            return certificates.Count > 0 ? certificates : new List<X509Certificate2> { cert.SignCert };
        }
    }
}
