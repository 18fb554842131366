/*
 * Declares producing new seal bytes from an existing seal plus three name strings.
 */
namespace Common.Interfaces
{
    public interface ISealManipulator
    {
        byte[] CreateNotarySealWithNames(byte[] seal, string hebName, string arabName, string additinalName);
    }
}
