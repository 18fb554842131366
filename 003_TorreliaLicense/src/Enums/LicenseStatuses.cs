/*
 * Bit flags for a license's state, so several can hold at once; for example, Online | Valid =
 * 0x0011 = 17.
 */
using System;
using System.ComponentModel;

namespace Torrelia.License.Enums
{
    [Flags]
    public enum LicenseStatuses : uint
    {
        /// <summary>
        /// Zero is the empty set, and HasFlag(Unknown) is true for every value, so test for it by
        /// equality.
        /// </summary>
        [Description("Status unknown")]
        Unknown = 0x0000, //0

        [Description("Online license")]
        Online = 0x0001, //1

        [Description("Offline license")]
        Offline = 0x0002, //2

        /// <summary>
        /// Bits 0x0004 and 0x0008 are unassigned; state bits start at 0x0010, above the Online and
        /// Offline mode bits.
        /// </summary>
        [Description("Valid license")]
        Valid = 0X0010, //16

        [Description("License deactivated")]
        Deactivated = 0X0020, //32

        [Description("License expired")]
        Expired = 0X0040, //64

        [Description("License data wrong signature")]
        WrongSignature = 0X0080,  //128

        [Description("License not matches the given PC")]
        WrongMachineData = 0X0100,  //256

        [Description("License settings data not found")]
        LicenseNotFound = 0X0200,  //512

        [Description("User storage error")]
        LicenseStorageError = 0X0400,  //1024

        [Description("User storage license differs from DMZ license")]
        DifferentLicenses = 0X0800,  //2048

        [Description("DMZ storage error")]
        DMZStorageError = 0X1000,  //4096

        [Description("Internal error")]
        InternalError = 0X2000,  //8192
    }
}
