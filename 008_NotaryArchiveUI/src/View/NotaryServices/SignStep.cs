/*
 * Five signing steps in declared order, so their underlying values run 0 to 4.
 */
namespace NotaryArchiveUI.View.NotaryServices
{
    public enum SignStep
    {
        UploadFile,
        ChooseSignMethod,
        ChooseProfile,
        SignaturesLocation,
        PrintDocAfterSign
    }
}
