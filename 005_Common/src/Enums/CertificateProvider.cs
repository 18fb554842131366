/*
 * Certificate provider choices; None is 0 and the providers are 1 to 3.
 */
namespace Common.Enums
{
    public enum CertificateProvider
    {
        None = 0,
        Athena = 1,
        Gemalto = 2,
        NXP = 3
    }
}
