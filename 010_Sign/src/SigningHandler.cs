/*
 * Public signing entry points. Each loads the PDF into the shared handler, optionally checks the
 * certificate, and adds the signature fields. It then signs each field in turn, feeding every
 * output into the next call so that all signatures accumulate in one document.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Common.Interfaces;
using Common.Models.PDFFields;
using CTInterfaces;

namespace Sign
{
	public class SigningHandler : BaseSigningHandler, ISigning
	{

		public SigningHandler(IPdf pdfHandler, IPDFSign pdfSigner, IImage image, ISign iSign, ILogs logs) : base(pdfHandler, pdfSigner, image, iSign, logs)
		{
		}

		public byte[] Sign(byte[] file, X509Certificate2 certificate, string pinCode, List<(SignatureImageField, Common.Models.StampOrSigImageSizeLocationAndPaging)> signatures)
		{
			_pdfHandler.Load(file);
			// Cache.ValidateCert is a global switch; when it is off, the certificate goes to the
			// token unchecked.
			if (Common.Models.Cache.ValidateCert)
			{
				validateCertificate(certificate);
			}

			file = AddSignatureFieldsToPdf(signatures, out List<SignatureImageField> signatureFields);
			foreach (var sig in signatureFields)
			{
				file = InternalSign(file, certificate, pinCode, sig);
			}

			return file;
		}

		/// <summary>
		/// Only places the fields and returns the saved PDF, without signing anything.
		/// </summary>
		byte[] ISigning.PdfFileDataBeforeSigning(byte[] file, List<SignatureImageField> signatures)
		{
			_pdfHandler.Load(file);
			return AddSignatureFieldsToPdfNew(signatures, out _);
		}


		byte[] ISigning.SignNew(byte[] file, X509Certificate2 certificate, string pinCode, List<SignatureImageField> signatures)
		{
			_pdfHandler.Load(file);
			if (Common.Models.Cache.ValidateCert)
			{
				validateCertificate(certificate);
			}

			file = AddSignatureFieldsToPdfNew(signatures, out List<SignatureImageField> signatureFields);
			foreach (var sig in signatureFields)
			{
				file = InternalSign(file, certificate, pinCode, sig);
			}
			return file;
		}

		/// <summary>
		/// Rejects a certificate outside its NotBefore..NotAfter window, compared against local
		/// time. Then rejects one for which X509Certificate2.Verify, which builds a chain under the
		/// default policy, returns false.
		/// </summary>
		private void validateCertificate(X509Certificate2 certificate)
		{
			if (certificate.NotAfter < DateTime.Now
				|| certificate.NotBefore > DateTime.Now)
			{
				throw new InvalidOperationException("Certificate time validation issues");
			}

			if (!certificate.Verify())
			{
				throw new InvalidOperationException("Certificate verify issue");
			}
		}
	}
}
