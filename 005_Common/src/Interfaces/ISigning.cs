/*
 * Declares PDF signing with an X509Certificate2 and a PIN code, in two variants. A separate
 * preparation call returns the PDF bytes for a set of signature fields before signing.
 */
using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;
using Common.Models;
using Common.Models.PDFFields;

namespace Common.Interfaces
{
    public interface ISigning
    {
        /// <summary>
        /// Each tuple pairs a SignatureImageField with the size, location and paging of a stamp or
        /// signature image.
        /// </summary>
        byte[] Sign(byte[] file, X509Certificate2 certificate, string pinCode, List<(SignatureImageField Field, StampOrSigImageSizeLocationAndPaging Signature)> signatures);

        byte[] SignNew(byte[] pdfWithFieldValues, X509Certificate2 certificate, string pinCode, List<SignatureImageField> signatures);

        byte[] PdfFileDataBeforeSigning(byte[] file, List<SignatureImageField> signatures);
    }
}
