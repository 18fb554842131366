/*
 * Declares checking PDF bytes together with a file name, returning a PDFValidationResult.
 */
using Common.Models;

namespace Common.Interfaces
{
    public interface IValidationPDF
    {
        PDFValidationResult ValidatePDF(byte[] pdf, string fileName);
    }
}
