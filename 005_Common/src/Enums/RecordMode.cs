/*
 * Operation mode for a record: add, edit or delete.
 */
namespace Common.Enums
{
    public enum RecordMode
    {
        Add,
        Edit,
        Delete
    }
}
