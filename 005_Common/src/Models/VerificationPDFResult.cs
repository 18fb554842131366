/*
 * Result of verifying a signed PDF: overall flags, signature counts and a list of per-signature
 * results. Each of those results holds the field and signer names, the digest algorithm, the
 * signing time and the certificate validity dates.
 */
using System;
using System.Collections.Generic;

namespace Common.Models
{
    public class VerificationPDFResult
    {
        public bool VerificationSuccsess { get; set; }
        public bool DocumentChangeAfterSignatures { get; set; }
        public DocumentApproved DocumentApprovedType { get; set; }
        public bool CRLChecked { get; set; }
        /// <summary>
        /// These are three separate counts; nothing here keeps signed plus not signed equal to the
        /// total.
        /// </summary>
        public int NumberOfSigntures { get; set; }
        public int NumberOfSignturesSigned { get; set; }
        public int NumberOfSignturesNotSigned { get; set; }
        /// <summary>
        /// Initialized to an empty list so callers can add results without a null check.
        /// </summary>
        public List<SignatureVerificationResult> SignatureSVerificationResults { get; set; } = new List<SignatureVerificationResult>();





    }

    public class SignatureVerificationResult
    {
        public string FiledName { get; set; }
        public string CommonName { get; set; }
        public string Organzetion { get; set; }
        public string DigestAlgorithm { get; set; }
        public bool IsUnmodified { get; set; }
        public DateTime SignautreDate { get; set; }
        public DateTime CertValidFrom { get; set; }
        public DateTime CertValidTill { get; set; }
        public bool PdfRevocationArchivalRevoked { get; set; }

    }
}
