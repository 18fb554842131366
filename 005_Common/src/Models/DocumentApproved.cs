/*
 * Enumerates outcomes of judging a document: bad input, not signed, ApprovedCA, NotAprovedCA, and
 * a document with critical errors.
 */
namespace Common.Models
{
    public enum DocumentApproved
    {
        NotLigalInput,
        NotSigned,
        ApprovedCA,
        NotAprovedCA,
        DocumentWithCeiticalErrors,
    }
}
