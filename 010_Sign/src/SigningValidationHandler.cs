/*
 * Counts the signatures in a base64-encoded PDF through IPDFSign.ValidatePDF and turns input
 * errors into a result object.
 */
using Common.Enums.Results;
using Common.Extensions;
using Common.Interfaces;
using Common.Models;
using CTInterfaces;
using FileHandler;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Sign
{
    public class SigningValidationHandler : ISigningValidation
    {
        private IPDFSign _pdfSigner;
        private ILogs _logs;
        private IFileHandler _fileHandler;
        private readonly String CRT_EXTENSION = ".crt";
        public SigningValidationHandler(ILogs logs, IPDFSign pdfSigner, IFileHandler fileHandler)
        {
            _pdfSigner = pdfSigner;
            _logs = logs;
            _fileHandler = fileHandler;
        }

        /// <summary>
        /// Throws for blank input; otherwise returns a result with only NumberOfSigntures set. Root
        /// serial numbers are loaded first, so an unreadable .crt file raises an exception, which
        /// falls to the rethrow branch.
        /// </summary>
        public VerificationPDFResult VerifyPDF(string pdf)
        {
            if (string.IsNullOrWhiteSpace(pdf))
            {
                throw new InvalidOperationException(ResultCode.EmptyPDFValidationInput.GetDescription());
            }

            try
            {
                List<string> rootsSerialNumber = GetRootsCertificatesSerialNumber();
                VerificationPDFResult result = new VerificationPDFResult();

                List<VerificationResult> verificationResults = _pdfSigner.ValidatePDF(Convert.FromBase64String(pdf));
                result.NumberOfSigntures = verificationResults.Count();
                return result;
            }
            catch (Exception ex)
            {
                // An exception whose message starts with Signer SHA256WITH is reported as one
                // signature found.
                if (ex.Message.StartsWith("Signer SHA256WITH"))
                {
                    return new VerificationPDFResult() { NumberOfSigntures = 1 };
                }
                else if (ex is FormatException || ex is IOException)
                {
                    // Bad base64 makes Convert.FromBase64String throw FormatException. That
                    // exception and any IOException yield a NotLigalInput result with
                    // VerificationSuccsess false.
                    _logs.Error("Validation Error in input file.", ex);
                    return new VerificationPDFResult() { DocumentApprovedType = Common.Models.DocumentApproved.NotLigalInput, VerificationSuccsess = false };
                }
                else
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// True when the last chain element, the root end of an X509Chain, has a serial number in
        /// the given list.
        /// </summary>
        private bool IsApprovedCA(List<string> rootsSerialNumbers, X509ChainElementCollection chainElements)
        {
            return rootsSerialNumbers.Contains(chainElements[chainElements.Count - 1].Certificate.SerialNumber);
        }

        /// <summary>
        /// Returns false if any status on the element reports unknown or offline revocation. Every
        /// other status, including other failures, counts as online.
        /// </summary>
        private bool CheckIfRevocationOnline(X509ChainElement sig)
        {
            foreach (X509ChainStatus chainStatus in sig.ChainElementStatus)
            {
                if (chainStatus.Status == X509ChainStatusFlags.RevocationStatusUnknown)
                {
                    return false;
                }

                if (chainStatus.Status == X509ChainStatusFlags.OfflineRevocation)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Collects the serial number of every .crt file in the RootCertificate folder under the
        /// application's base directory, with paths resolved through IFileHandler.
        /// </summary>
        private List<string> GetRootsCertificatesSerialNumber()
        {
            List<string> serialNumbers = new List<string>();
            var rootDirectory = _fileHandler.Combine(AppDomain.CurrentDomain.BaseDirectory, "RootCertificate");
            var crtFiles = _fileHandler.GetFiles(rootDirectory, "*" + CRT_EXTENSION);
            foreach (var crtFile in crtFiles)
            {
                var rootCertificate = new X509Certificate2(crtFile);
                serialNumbers.Add(rootCertificate.SerialNumber);
            }

            return serialNumbers;
        }
    }
}
