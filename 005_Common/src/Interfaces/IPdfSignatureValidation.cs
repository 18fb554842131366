/*
 * Declares validating a PDF supplied as a base64 string, returning a VerificationPDFResult.
 */
using Common.Models;

namespace Common.Interfaces
{
    public interface IPdfSignatureValidation
    {
        VerificationPDFResult ValidatePdf(string base64string);
    }
}
