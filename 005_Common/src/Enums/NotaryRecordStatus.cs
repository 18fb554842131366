/*
 * Record states; Deleted and Cancelled take the implicit values 3 and 4.
 */
namespace Common.Enums
{
    public enum NotaryRecordStatus
    {
        Created = 0,
        Draft = 1,
        Signed = 2,
        Deleted,
        Cancelled
    }
}
