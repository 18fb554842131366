// Stand-in for the outside signing library's interfaces and data types (namespace CTInterfaces),
// written from what 010_Sign and App.xaml.cs call; only those members.
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace CTInterfaces
{
    public enum CTResult
    {
        CTR_OK,
        CTR_GENERAL_ERROR,
        CTR_BAD_PARAMETER,
        CTR_TOKEN_NOT_PRESENT,
        CTR_PIN_INCORRECT,
        CTR_KEY_NOT_FOUND,
        CTR_FIELD_NOT_FOUND,
        CTR_BUFFER_TOO_SMALL
    }

    public enum CTDigestAlg
    {
        CTDigestAlgSha256,
        CALG_SHA_256,
        CALG_SHA_384,
        CALG_SHA_512
    }

    public enum RsaSigMode
    {
        RSA_SIG_MODE_RAW,
        RSA_AUTO
    }

    public enum SLOT_FIND_BY
    {
        BY_SLOT_DESCRIPTION,
        FIND_BY_LABEL
    }

    public enum PDF_SIG_VISIBILITY
    {
        PDF_SIG_VISIBLE
    }

    public enum PDF_CERTIFICATION_LEVEL
    {
        PDF_NOT_CERTIFICATION
    }

    public enum PDF_FIELD_USE
    {
        PDF_FIELD_DEMAND
    }

    public class CERT_DATA
    {
        public X509Certificate2 SignCert { get; set; }
        public X509Certificate2[] CertChain { get; set; }
        public bool BuildChain { get; set; }
    }

    public class CRED_DATA
    {
        public string Driver { get; set; }
        public string Label { get; set; }
        public SLOT_FIND_BY SlotFind { get; set; }
        public string PIN { get; set; }
    }

    public class SIGN_DATA
    {
        public CTDigestAlg DigestAlg { get; set; }
        public RsaSigMode RsaSigMode { get; set; }
    }

    public class SLOT_DATA
    {
        public string Label { get; set; }
    }

    public class PDF_VIS_SIG_APPEARANCE
    {
        public PDF_SIG_VISIBILITY Visibility { get; set; }
        public IImage Image { get; set; }
        public bool AddSignatureDescription { get; set; }
        public string SignerName { get; set; }
    }

    public class PDF_SIG_METADATA
    {
        public string Reason { get; set; }
        public string Location { get; set; }
        public string Contact { get; set; }
        public PDF_CERTIFICATION_LEVEL Certification { get; set; }
    }

    /// <summary>In: the PDF and the name of its signature field. Out: PDF holds the signed document.</summary>
    public class PDF_SIG_CONTEXT
    {
        public PDF_FIELD_USE FieldGeneration { get; set; }
        public string FieldName { get; set; }
        public byte[] PDF { get; set; }
    }

    public class SignHashResult
    {
        public SignHashResult(CTResult result, byte[] signature)
        {
            Result = result;
            Signature = signature;
        }

        public CTResult Result { get; }
        public byte[] Signature { get; }
    }

    /// <summary>Signs the digest of the document's byte range and returns the CMS (detached PKCS#7).</summary>
    public delegate SignHashResult SignHashCallback(byte[] hash);

    /// <summary>One signature of a PDF that the check found valid.</summary>
    public class VerificationResult
    {
    }

    public interface IImage
    {
        void SetImage(byte[] image);
    }

    public interface IPDFSign
    {
        CTResult SignDirect(CTDigestAlg digestAlg, CERT_DATA certData, PDF_VIS_SIG_APPEARANCE appearance,
                            PDF_SIG_METADATA metadata, PDF_SIG_CONTEXT context, SignHashCallback signHash);

        List<VerificationResult> ValidatePDF(byte[] pdf);
    }

    public interface ISign
    {
        (CTResult, byte[]) SignCMS(CRED_DATA cred, CERT_DATA cert, SIGN_DATA sign,
                                   X509Certificate2Collection extraCertificates, byte[] hash, DateTime? signingTime = null);
    }
}
