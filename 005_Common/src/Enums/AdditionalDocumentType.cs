/*
 * Three kinds of additional document: attachments, appendices and cancellation.
 */
namespace Common.Enums
{
    public enum AdditionalDocumentType
    {
        Attachments,
        Appendices,
        Cancellation
    }
}
