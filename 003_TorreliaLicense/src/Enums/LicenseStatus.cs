/*
 * Lists the outcomes of license operations such as activation, deactivation, validation and LMS
 * DMZ calls, each with a Description attribute holding readable text. Values are plain sequential
 * integers starting at Init = 0, so a result carries exactly one status.
 */
using System.ComponentModel;

namespace Torrelia.License.Enums
{
    /// <summary>
    /// Numbers follow declaration order, so inserting or moving a member shifts every later value.
    /// For example, DifferentLicenses is 23 and Valid is 24.
    /// </summary>
    public enum LicenseStatus
    {
        [Description("Successfully init license")]
        Init, //0

        [Description("Internal Error")]
        InternalError,  //1

        [Description("Successfully activated")]
        Activated,

        [Description("License deactivated")]
        Deactivated,

        [Description("Cant verify user uniqueID")]
        Unverified,

        [Description("Network Error to DMZ")]
        DMZRequestFailed,

        [Description("License expired")]
        Expired,

        [Description("Input Error")]
        InputError,

        [Description("this license Activated before")]
        LicenseActivatedBefore,

        [Description("Client machine database error")]
        ClientDatabaseError,

        [Description("License was already deactivated")]
        CustomerLicenseAlreadyDeactivated,

        [Description("Cannot activate license having active customer license, please deactivate the current license before")]
        CustomerLicenseCurrentlyActiveOrWasActiveBefore,

        [Description("License settings data not found")]
        LicenseNotFound,

        [Description("License not matches the given PC")]
        WrongMachineData,

        [Description("LMS DMZ general error")]
        DMZGeneralError,

        [Description("LMS DMZ connection error")]
        DMZConnectionError,

        [Description("LMS license: no signature found")]
        NoSignature,

        [Description("LMS license: wrong signature")]
        WrongSignature,

        [Description("LMS DMZ license: hashes data not found")]
        DMZNoHashes,

        [Description("LMS DMZ license: already deactivated")]
        DMZLicenseAlreadyDeactivated,

        [Description("Online license not matches the given PC")]
        DMZWrongMachineData,

        [Description("Online License not found")]
        DMZLicenseNotFound,

        [Description("Online License was already activated in the past")]
        DMZHashShouldBeNull,

        [Description("App user and DMZ licences differs")]
        DifferentLicenses,


        [Description("License data is valid")]
        Valid
    }
}
