/*
 * Hash function choice for signing: SHA-256, SHA-384 or SHA-512.
 */
namespace Common.Enums
{
    public enum SigningHashFunctionType
    {
        SHA256,
        SHA384,
        SHA512
    }
}
