/*
 * Holds notary, book and validation permissions and a document quota, read from a list of license
 * key/value properties, plus an expiration date. The constructor stores the list and, when it is
 * not null, runs UpdateProperties. That method matches each item's Key against fixed strings and
 * sets the matching property. Unknown keys are ignored, and a later duplicate key overwrites an
 * earlier one.
 */
using Torrelia.License.DAL;
using System;
using System.Collections.Generic;

namespace Common.Models
{
    /// <summary>
    /// Represents the unlicensed archive/signuture buisness license
    /// </summary>
    public class ArchiveAndSigningLicense
    {
        /// <summary>
        /// Kept so that UpdateProperties can be run again; when it is null, a later
        /// UpdateProperties call changes nothing.
        /// </summary>
        private IEnumerable<LicensePropertyDB> _licenseProperties;

        public DateTime ExpirationDate { get; set; }

        private class Const
        {
            public const string AllowNotaryActionsKey = "ALLOW_NOTARY_ACTIONS";
            public const string AllowNotaryBook = "ALLOW_NOTARY_BOOK";
            public const string AllowValidation = "ALLOW_VALIDATION";
            public const string NumberOfDocuments = "NUMBER_OF_DOCUMENTS";
            
        }

        public ArchiveAndSigningLicense(IEnumerable<LicensePropertyDB> licenseProperties, DateTime expirationDate)
        {
            this.ExpirationDate = expirationDate;
            this._licenseProperties = licenseProperties;
            if(this._licenseProperties != null)
            {
                this.UpdateProperties();
            }
        }

        /// <summary>
        /// Update values from the license proprerties
        /// </summary>
        public void UpdateProperties()
        {
            // Any failure, such as a failed cast or a null Value, ends the loop silently;
            // properties set before it keep their new values.
            try
            {
                foreach (var item in this._licenseProperties)
                {
                    if(item.Key == Const.AllowNotaryActionsKey)
                    {
                        this.AllowNotaryActions = (bool)item.Value;
                    }

                    if (item.Key == Const.AllowNotaryBook)
                    {
                        this.AllowNotaryBook = (bool)item.Value;
                    }

                    if (item.Key == Const.AllowValidation)
                    {
                        this.AllowValidation = (bool)item.Value;
                    }

                    if (item.Key == Const.NumberOfDocuments)
                    {
                        // Value and Usage are parsed from their text, and text that is not a whole
                        // number leaves that count unchanged.
                        if(int.TryParse(item.Value.ToString(), out int value))
                        {
                            this.NumberOfDocumentsTotal = value;
                        }

                        if (int.TryParse(item.Usage.ToString(), out int val))
                        {
                            this.NumberOfDocumentsUsed = val;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
   
        public bool AllowNotaryActions { get; set; }

        public bool AllowNotaryBook { get; set; }

        public bool AllowValidation { get; set; }

        public int NumberOfDocumentsTotal { get; set; }
        public int NumberOfDocumentsUsed { get; set; }
    }
}
