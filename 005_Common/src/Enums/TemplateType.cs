/*
 * Template categories, each with a Hebrew Description text that EnumDescription returns. The
 * numbered categories run from 0 to 14 without gaps, while All at -1 and Other at 100 sit outside
 * that range.
 */
using System.ComponentModel;

namespace Common.Enums
{
    public enum TemplateType
    {
        /// <summary>
        /// All is set to -1 so it never matches a real category. Because Enum.GetValues orders by
        /// unsigned magnitude, GetAllValuesAndDescriptions lists All after Other rather than first.
        /// </summary>
        [Description("הכל")]
        All = -1,
        [Description("תעודת רופא")]
        DoctorCertificate = 0,
        [Description("אימות חתימה")]
        SignatureValidation = 1,
        [Description("אימות חתימה בשם תאגיד או אחר")]
        CorporationSignatureValidation = 2,
        [Description("אימות חתימה של קטין")]
        MinorSignatureValidation = 3,
        [Description("אימות חתימה כששפת המסמך אינה ידועה לנוטריון")]
        UnknownLanguageSignatureValidationToNotary = 4,
        [Description("אימות חתימה כששפת המסמך אינה ידועה לחותם")]
        UnknownLanguageSignatureValidationToSigner = 5,
        [Description("אישור העתק")]
        CopyConfirmation = 6,
        [Description("אישור נכונות תרגום")]
        TranslationCorrectnessConfirmation = 7,
        [Description("אישור על קבלת תצהיר או הצהרה")]
        StatementReceiptConfirmation = 8,
        [Description("אישור על קבלת תצהיר או הצהרה של מתרגם")]
        TranslatorStatementReceiptConfirmation = 9,
        [Description("תעודת חיים")]
        CertificateOfLife = 10,
        [Description("עריכת מסמך")]
        DocumentEditing = 11,
        [Description("אימות הסכם ממון שנכרת לפני הנישואין")]
        FinancialAgreementBeforeMarriage = 12,
        [Description("אישור צוואה")]
        WillApproval = 13,
        [Description("אישור על ביטול מסמך נוטריוני")]
        CancellationNotarizedDocumentConfirmation = 14,
        [Description("אחר")]
        Other = 100
    }
}
