/*
 * Outcomes of an archive license activation attempt, including an earlier activation.
 */
namespace Common.Enums
{
    public enum ArchiveLicenseStatus
    {
        Succsess,
        Activated,
        SentToDMZ,
        Failed,
        LicenseActivatedBefore
    }
}
