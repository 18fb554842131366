/*
 * Flags combine, e.g. AlreadyActive | WasActiveBefore = 3; Valid, zero, means no flag set.
 */
using System;

namespace Torrelia.License.Enums
{
    [Flags]
    public enum UserLicensePreActivateStatus
    {
        Valid = 0,
        AlreadyActive = 1,
        WasActiveBefore = 2,
        NotFoundInStorage = 4
    }
}
