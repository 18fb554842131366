/*
 * Details of one PDF signature as found during validation: algorithms, certificate data and
 * checks, signer, date and an overall SigResult. Summary lines are kept as a list.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Common.Models
{
    public class SigDetails
    {
        /// <summary>
        /// Starts empty so that SummaryDetailsString works before any line is added.
        /// </summary>
        public List<string> SummaryDetails { get; set; } = new List<string>();
        public string SignatureAlgorithm { get; set; }
        public string SignatureKey { get; set; }
        public string Fips140 { get; set; }
        public string PinCodeLabel { get; set; }
        public bool IsDocChangeAfterSigning { get; set; }
        /// <summary>
        /// Stays NotSecured until validation sets another result.
        /// </summary>
        public SigResult SigResult { get; set; } = SigResult.NotSecured;
        public string HashAlgorithm { get; set; }
        public string CertificateAlgorithm { get; set; }
        public string CertificateKeyLength { get; set; }
        public string SignerId { get; set; }

        public string SignerName { get; set; }

        public string CertSerial { get; set; } // if we   sign again with the same certificate we get the same serial

        /// <summary>
        /// Signature certificate expire time.
        /// </summary>
        public string CertTill { get; set; }

        public string CertFrom { get; set; }

        public string CompanyId { get; set; }

        public string KnownCA { get; set; }
        public string CertificateInCorrectStructure { get; set; }
        public string CertificateRevoked { get; set; }
        public string CertificateVersion3 { get; set; }
        public string ApprovedCertificate { get; set; }
        public string Summary { get; set; }

        /// <summary>
        /// Joins the summary lines with newline characters. An empty list gives an empty string,
        /// and a null list makes Any throw.
        /// </summary>
        public string SummaryDetailsString
        {
            get
            {
                if (!this.SummaryDetails.Any()) { return string.Empty; }
                return string.Join("\n", this.SummaryDetails);
            }
        }
        public System.DateTime SignatureDate { get; set; }
        public string SignatureDateString { get; set; }
        public string Name { get; set; }

    }
}
