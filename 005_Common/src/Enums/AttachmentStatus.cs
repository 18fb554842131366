/*
 * Lifecycle states of an attachment: created, signed and deleted.
 */
namespace Common.Enums
{
    public enum AttachmentStatus
    {
        Created,
        Signed,
        Deleted,
    }
}
