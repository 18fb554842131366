/*
 * Declares verifying a PDF passed as a string, returning a VerificationPDFResult.
 */
using Common.Models;

namespace Common.Interfaces
{
    public interface ISigningValidation
    {
        VerificationPDFResult VerifyPDF(string pdf);
    }
}
