/*
 * Names two image kinds: a stamp and a signature.
 */
namespace NotaryArchiveUI.View.NotaryServices.Settings
{
    public enum ImageMode
    {
        Stamp,
        Signature
    }
}
