/*
 * Groups the notary book, settings, signing profile, template, validation and signing services
 * behind get-only properties of one object.
 */
namespace Common.Interfaces
{
    public interface IBL
    {
        INotaryBookData NotaryBooks { get; }
        ISettings Settings { get; }
        ISigningProfileData SigningProfile { get; }
        ITemplate Templates { get; }
        IValidator Validator { get; }
        ISigning Signing { get; }
    }
}
