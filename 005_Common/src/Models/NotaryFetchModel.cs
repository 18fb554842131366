/*
 * Groups the notary's gender with the mandatory and secondary seal languages.
 */
using Common.Enums;

namespace Common.Models
{
    public class NotaryFetchModel
    {
        public NotaryGender NotaryGender { get; set; }
        public NotarySealMandatoryLanguages NotarySealMandatoryLanguages { get; set; }
        public NotarySealSecondaryLanguages NotarySealSecondaryLanguages { get; set; }
    }
}
