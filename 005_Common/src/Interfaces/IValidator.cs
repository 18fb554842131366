/*
 * Declares input checks for paths, names, digit strings, Israeli ids, emails, page formats, image
 * types, notary licenses and settings initialisation. Every check returns void, so none of them
 * reports its outcome through a return value.
 */
namespace Common.Interfaces
{
    public interface IValidator
    {
        void ValidateDirectoryPath(string logsPath);

        void ValidateName(string name);

        void ValidateIsDigitsOnly(string number);

        void ValidateIsraeliId(string personalId);

        void ValidateIsSettingsInit();

        void ValidateImageType(string signatureImageExtention);

        void ValidateNotaryLicense(string license);

        void ValidateEmail(string text);

        void ValidatePagesFormat(string pagesNumbers);
    }
}
