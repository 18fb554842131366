/*
 * Timer operation that asks the license service for the status of the hash from
 * CryptoHandler.CreateHash. When the service reports Deactivated, it builds a LicenseBuilder from
 * the CheckValidationLicenseModel fields and returns the result of its Deactivate call. Every
 * other outcome returns false.
 */
using System;
using Torrelia.License.SDK.Interfaces;
using Torrelia.License.SDK.Models.LMS_DMZ;
using Torrelia.License.SDK.Models.OnlineLicense;

namespace Torrelia.License.SDK.Handlers
{
    internal class CheckLicenseStatusOpertaion : ITimerOpertaion
    {
        public object Opertaion(object obj = null)
        {
            try
            {
                // A null or differently typed argument returns false without sending any request.
                var checkLicenseStatusValidationModel = (obj as CheckValidationLicenseModel);
                if (checkLicenseStatusValidationModel != null)
                {
                    var client = new Torrelia.License.Handlers.HttpClient(checkLicenseStatusValidationModel.DMZBaseUrl);
                    var cryptoHandler = new Torrelia.License.Handlers.CryptoHandler(null, null);

                    var imei = cryptoHandler.CreateHash();
                    // .Result blocks until the request completes. A failed request throws, and the
                    // catch below returns false, the same value as for a license that is not
                    // deactivated.
                    var result = (client.GetLicense(imei).Result as LicenseStatusResponse);
                    if (result != null && result.LicenseStatus == Torrelia.License.Enums.LicenseStatus.Deactivated)
                    {
                        var licenseBuilder = new LicenseBuilder(checkLicenseStatusValidationModel.ProductID, 0, null, null,
                                                                 checkLicenseStatusValidationModel.DMZBaseUrl,
                                                                 checkLicenseStatusValidationModel.DbPath,
                                                                 checkLicenseStatusValidationModel.IsShareable);

                        return licenseBuilder.Deactivate();
                    }
                    return false;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
