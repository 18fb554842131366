/*
 * Numbered result codes for license and input failures, each with a Description attribute from
 * System.ComponentModel that holds its display text.
 */
using System.ComponentModel;

namespace Common.Enums.Results
{
    /// <summary>
    /// Values start at 1, so the default value 0 matches no named member and cannot be mistaken for
    /// a listed result.
    /// </summary>
    public enum ResultCode
    {
        #region LongLicense Results

        [Description("Invalid license")]
        InvalidLicense = 1,
        [Description("Failed init license request")]
        FailedInitLicenseRequest = 2,

        #endregion LongLicense Results

        [Description("Invalid zip destination for export data process")]
        InvalidInputFoeExportData = 3,

        [Description("Invalid Input")]
        InvalidInput = 4,

        [Description("PDF data not sent for validation")]
        EmptyPDFValidationInput = 5,

        [Description("Empty selected notary record")]
        EmptySelectedNotartRecord = 6,

        [Description("License Not Belong To Current Machine")]
        LicenseNotBelongToCurrentMachine = 7,

    }
}
