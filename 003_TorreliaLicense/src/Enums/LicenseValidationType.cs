/*
 * Flags for validation mode; Full is zero, so check it by equality, not HasFlag.
 */
using System;

namespace Torrelia.License.Enums
{
    [Flags]
    public enum LicenseValidationType
    {
        Full = 0,               //000
        Express = 1,            //001
        Immediately = 2,        //010
        AppUserZone = 8,
        AppUserZoneAndDmz = 16,
    }
}
