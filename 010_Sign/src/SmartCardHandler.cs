/*
 * Finds smart-card signing certificates in the current user's personal store and checks their
 * contents against user data. LoadCertificate searches by subject name, can keep only certificates
 * whose subject title mentions a notary, and shows a selection dialog when several remain. The
 * chosen certificate goes into Cache.Certificate for other code whenever notary filtering is on.
 * IsValidCertificatePassword tests a PIN by having the card sign a fixed hash as CMS, using the
 * driver and slot label found for the certificate. The Is…ExistInCertificate methods pull an ID, a
 * license ID or a given name and surname out of the subject or subject alternative name text and
 * compare them with supplied values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Common.Enums;
using Common.Interfaces;
using Common.Models;
using CTHashSigner;
using CTInterfaces;

namespace Sign
{
    public class SmartCardHandler : BaseSigningHandler, ISmartCard
    {
        #region Fields

        /// <summary>
        /// Read only in IsValidCertificatePassword, to pick the digest algorithm from the stored
        /// user settings.
        /// </summary>
        private readonly ISettings _settings;

        #endregion

        #region Constructor

        /// <summary>
        /// Everything except the settings source is passed to the base handler, which provides
        /// _logs and GetDriverName.
        /// </summary>
        public SmartCardHandler(IPdf       pdfHandler    , IPDFSign pdfSigner, IImage image,
                                CTInterfaces.ISign iSign , ILogs    logs     ,
                                ISettings  settings) :
            base(pdfHandler, pdfSigner, image, iSign, logs)
        {
            _settings = settings;
        }

        #endregion

        #region Public Implementation

        /// <summary>
        /// Is Valid Certificate Password
        /// </summary>
        /// <param name="xcer"></param>
        /// <param name="userPinCode"></param>
        /// <returns></returns>
        public bool IsValidCertificatePassword(X509Certificate2 xcer , string userPinCode)
        {
            _logs.Debug("Inside IsValidCertificatePassword");

            // May return null; the digest choice below then falls back to SHA-256.
            UserSettings userSettings = _settings.ReadUserSettingsDB();

            // The content signed does not matter, because only the result code of the signing call
            // is checked, so a fixed SHA-1 digest of a constant is enough.
            byte[] hash = SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes("TEST"));

            if (xcer == null)
            {
                return false;
            }

            string driverName;

            //Get DriverName From Cert
            List<SLOT_DATA>? SignSlotList;

            // Also fills SignSlotList, whose first entry supplies the label used to find the card
            // slot.
            driverName = GetDriverName(xcer, out SignSlotList);

            CERT_DATA certData = new CERT_DATA()
            {
                SignCert = xcer,
                BuildChain = true
            };

            // Uses the first slot's label, or a fixed fallback label when the list has no entries.
            string? label = SignSlotList.FirstOrDefault() != null ? SignSlotList.FirstOrDefault()!.Label : "Comsign";

            _logs.Debug($"Signing Card Label {label}"); 

            // The slot is located by label and unlocked with the PIN, so a wrong PIN makes the
            // signing call return a code other than CTR_OK.
            CRED_DATA credData = new CRED_DATA
            {
                SlotFind = SLOT_FIND_BY.FIND_BY_LABEL,

                PIN = userPinCode,
                Driver = driverName,
                Label = label,

            };

            var signer = new CSign(null);

            // If the settings or their hash type are null, SHA256 is passed, which GetSigningAlg
            // maps to CALG_SHA_256.
            var signData = new SIGN_DATA
            {
                RsaSigMode = RsaSigMode.RSA_AUTO,
                DigestAlg = GetSigningAlg(userSettings?.SigningHashFunctionType ?? SigningHashFunctionType.SHA256)
            };

            // Item1 holds the result code; the signed data in the rest of the tuple is not used.
            var returnedSignedData = signer.SignCMS(credData, certData, signData, null, hash, null);

            string result = returnedSignedData.Item1 == CTResult.CTR_OK ? "Success" : "Failed";

            _logs.Debug("Result: " + result);

            return returnedSignedData.Item1 == CTResult.CTR_OK;
        }

        /// <summary>
        /// Load Certificate
        /// </summary>
        /// <param name="id"></param>
        /// <param name="showNotaryOnly"></param>
        /// <returns></returns>
        public X509Certificate2? LoadCertificate(string id, bool showNotaryOnly = true)
        {
            _logs.Info($"Loading certificate... Id: {id} showNotaryOnly: {showNotaryOnly}");

            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.MaxAllowed);
            // FindBySubjectName matches the id as a substring of the subject name, and validOnly
            // true keeps only certificates that pass chain validation.
            X509Certificate2Collection certs = store.Certificates.Find(X509FindType.FindBySubjectName, id, true);

            X509Certificate2Collection notaryCerts = new X509Certificate2Collection();
            _logs.Info($"Found {certs.Count} certificates");
            foreach (X509Certificate2 cert in certs)
            {
                // With showNotaryOnly false, every certificate found is kept.
                if (!showNotaryOnly || IsContainNotaryTitleInCertificate(cert))
                {
                    notaryCerts.Add(cert);
                }
            }

            // A single match is returned with no dialog, and it is cached only in notary mode.
            if (notaryCerts.Count == 1)
            {
                _logs.Debug("Found 1 certificate");

                if (showNotaryOnly)
                {
                    Cache.Certificate = notaryCerts[0];
                }

                return notaryCerts[0];
            }

            // Several matches go to the selection dialog, and no match returns null.
            if (notaryCerts.Count > 1)
            {
                return LoadCertFromUserSelection(notaryCerts , showNotaryOnly);
            }

            return null;
        }

        /// <summary>
        /// Is Contain Notary Title In Certificate
        /// </summary>
        /// <param name="xcer"></param>
        /// <returns></returns>
        public bool IsContainNotaryTitleInCertificate(X509Certificate2 xcer)
        {
            if (xcer == null)
            {
                return false;
            }

            // The subject is split on commas, and the first part whose lowercase text contains
            // "title=" or "t=" is taken.
            var titleStr = xcer.Subject.Split(',').ToList().FirstOrDefault(x => x.ToLower().Contains("title=") || x.ToLower().Contains("t="));

            if (!string.IsNullOrEmpty(titleStr))
            {
                try
                {
                    // For example " T=Notary Public" gives "notary public" after the last '=',
                    // which contains "notary", so the result is true.
                    return titleStr.Split('=').LastOrDefault()!.Trim().ToLower().Contains("notary");
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Is Id Exist In Certificate
        /// </summary>
        /// <param name="certificate"></param>
        /// <param name="id"></param>
        /// <param name="idFromCertificate"></param>
        /// <returns></returns>
        public bool IsIdExistInCertificate(X509Certificate2 certificate, string id, out string idFromCertificate)
        {
            idFromCertificate = string.Empty;
            if (certificate == null)
            {
                return false;
            }

            // Takes the first subject part containing "cn=", then its first space-separated token
            // that starts with "id_", ignoring case; for example "CN=A B ID_12345" yields
            // "ID_12345".
            var idStr = certificate.Subject.Split(',').ToList().FirstOrDefault(x => x.ToLower().Contains("cn=")).Split(' ').First(x => x.ToLower().StartsWith("id_"));
            // The text after the last underscore becomes the ID, for example "12345".
            idFromCertificate = idStr.Split('_').LastOrDefault()!.Trim();
            // The match is exact and case-sensitive; only the supplied id is trimmed.
            return idFromCertificate == id.Trim();
        }

        /// <summary>
        /// Is Full Name Exist In Certificate
        /// </summary>
        /// <param name="certificate"></param>
        /// <param name="firstName"></param>
        /// <param name="lastName"></param>
        /// <param name="fullNameFromCertificate"></param>
        /// <returns></returns>
        public bool IsFullNameExistInCertificate(X509Certificate2 certificate,
                                                 string           firstName,
                                                 string           lastName,
                                                 out string       fullNameFromCertificate)
        {
            fullNameFromCertificate = string.Empty;

            if (certificate == null)
            {
                return false;
            }

            // Item1 says whether a subject alternative name extension exists, and Item2 holds its
            // formatted text.
            var hasSAN = HasSubjectAltName(certificate);

            if (hasSAN.Item1)
            {
                var allArr         = hasSAN.Item2.Split(',');
                // The formatted text is split on commas; the first part containing "G=" is taken
                // as the given name and the first containing "SN=" as the surname.
                var firstNameStr   = allArr.FirstOrDefault(x => x.Contains("G="))?.Trim();
                var lastNameStr    = allArr.FirstOrDefault(x => x.Contains("SN="))?.Trim();

                if ((firstNameStr != null) && (lastNameStr != null))
                {
                    // The lowercased "given surname" pair is returned through the out parameter
                    // even when the comparison fails, so callers can show what the certificate
                    // holds.
                    fullNameFromCertificate =
                        firstNameStr.Split('=').LastOrDefault()!.ToLower()
                      + " " + lastNameStr.Split('=').LastOrDefault()!.ToLower();

                    // Both comparisons ignore case, and the supplied names are trimmed before
                    // comparing.
                    bool isNameMatch = firstNameStr.Split('=').LastOrDefault()!.ToLower() == firstName.ToLower().Trim();
                    bool isLastNameMatch = lastNameStr.Split('=').LastOrDefault()!.ToLower() == lastName.ToLower().Trim();

                    return isNameMatch && isLastNameMatch;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        public bool IsNotaryLicenseIdExistInCertificate(X509Certificate2 certificate, string licenseId, out string licenseFromCertificate)
        {
            licenseFromCertificate = string.Empty;
            if (certificate == null)
            {
                return false;
            }

            var licenseIdStr = certificate.Subject.Split(',').ToList().FirstOrDefault(x => x.Contains("OID.2.5.4.97") || x.Contains("organizationIdentifier")).Split(' ').LastOrDefault().Trim();
            // The part after the last underscore is the license, "987" in that example, which is
            // compared exactly with the trimmed licenseId.
            licenseFromCertificate = licenseIdStr.Split('_').LastOrDefault()!.Trim();
            return licenseFromCertificate == licenseId.Trim();
        }

        private CTDigestAlg GetSigningAlg(SigningHashFunctionType signingHashFunctionType)
        {
            // SHA-512 is the result for every hash type other than SHA256 and SHA384.
            var signingAlgorithm = CTDigestAlg.CALG_SHA_512;

            switch (signingHashFunctionType)
            {
                case SigningHashFunctionType.SHA256:
                    signingAlgorithm = CTDigestAlg.CALG_SHA_256;
                    break;
                case SigningHashFunctionType.SHA384:
                    signingAlgorithm = CTDigestAlg.CALG_SHA_384;
                    break;
            }

            return signingAlgorithm;
        }

        #endregion

        #region Private Implementation

        /// <summary>
        /// Load Certificate From User Selection
        /// </summary>
        /// <param name="certs"></param>
        /// <param name="saveCertToCache"></param>
        /// <returns></returns>
        private X509Certificate2? LoadCertFromUserSelection(X509Certificate2Collection certs, bool saveCertToCache)
        {
            using (X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
            {
                store.Open(OpenFlags.MaxAllowed);
                // The dialog allows one choice; cancelling it returns an empty collection.
                var selectedCerts = X509Certificate2UI.SelectFromCollection(certs, "Please choose...", "", X509SelectionFlag.SingleSelection);

                // A certificate without a private key is rejected, since it cannot be used to
                // sign.
                if (selectedCerts.Count == 0 || !selectedCerts[0].HasPrivateKey)
                {
                    return null;
                }

                if (saveCertToCache)
                {
                    Cache.Certificate = selectedCerts[0];
                }

                return selectedCerts[0];
            }
        }

        /// <summary>
        /// Has Subject Alt Name
        /// </summary>
        /// <param name="cer"></param>
        /// <returns></returns>
        private Tuple<bool,string> HasSubjectAltName(X509Certificate2 cer)
        {
            // Returned unchanged, as (false, ""), when the certificate has no subject alternative
            // name extension.
            Tuple<bool, string> ret = new Tuple<bool, string>(false, "");
            foreach (X509Extension extension in cer.Extensions)
            {
                // Create an AsnEncodedData object using the extensions information.
                if (extension.Oid.Value == "2.5.29.17")
                {
                    AsnEncodedData asnData = new AsnEncodedData(extension.Oid, extension.RawData);
                    ret = new Tuple<bool, string>(true, asnData.Format(false)) ;
                }
            }
            return ret;
        }

        #endregion
    }
}
