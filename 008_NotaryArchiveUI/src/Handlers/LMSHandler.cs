/*
 * Connects the license service to the LMS view model. UpdateNumberOfDocuments records usage under
 * the "NUMBER_OF_DOCUMENTS" property and then reloads the license. The reload sets the shared
 * Cache.IsLicenseValid flag and copies the used and total document counts and the notary-book
 * permission into the LmsVM user control.
 */
using Common.Interfaces;
using NotaryArchiveUI.ViewModel;
using System;
using Common.Models;
using Serilog;

namespace NotaryArchiveUI.Handlers
{
    public class LMSHandler : ILMS
    {
        ILogs _log;
        IBL _bl;
        ILicense _licenseHandler;
        public LMSHandler(ILogs log, IBL bl, ILicense licenseHandler)
        {
            try
            {
                _log = log;
                _bl = bl;
                _licenseHandler = licenseHandler;
            }
            catch (Exception e)
            {
                _log.Error("Something went wrong in LMSHandler constructor: " + e);
            }
            }

        public void UpdateNumberOfDocuments(int num)
        {
            // The count is passed unchanged. Whether it adds to the stored usage or replaces it is
            // decided inside the license handler.
            _licenseHandler.UpdatePropertyUsage("NUMBER_OF_DOCUMENTS", num);
            // Called only for its side effects on Cache and the view model, so the new usage shows
            // at once. The returned license is discarded.
            LoadLicenseInfoWithProperties();
        }
        /// <summary>
        /// Loads the license info into UI properties
        /// </summary>
        public ArchiveAndSigningLicense LoadLicenseInfoWithProperties()
        {

            // On failure the view model is not touched and the flag is cleared. The caller still
            // receives whatever the out parameter holds.
            if (!_licenseHandler.GetLicenseInformation(out ArchiveAndSigningLicense lic))
            {
                _log.Error("License expired or problem with license properties");
                Cache.IsLicenseValid = false;
                return lic;
            }

            lic.UpdateProperties();

            // On success, validity comes from AllowNotaryActions, not merely from the license
            // being readable.
            Cache.IsLicenseValid = lic.AllowNotaryActions;
            var lmsUserControl = Helper.GetUserControl<LmsVM>();
            lmsUserControl.NumOfDocsUsedP = lic.NumberOfDocumentsUsed.ToString();
            lmsUserControl.NumOfDocsTotalP = lic.NumberOfDocumentsTotal.ToString();
            lmsUserControl.IsLicenseAllowingNotaryBook = lic.AllowNotaryBook;//IsLicenseAllowingNotaryBook is to show notary book tab or not
            return lic;
        }
    }
}
