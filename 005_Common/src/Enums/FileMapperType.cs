/*
 * File mapper categories, numbered implicitly from Base as 0 to Templates as 3.
 */
namespace Common.Enums
{
    public enum FileMapperType
    {
        Base,
        CustomerApprovals,
        AdditionalDocuments,
        Templates
    }
}
