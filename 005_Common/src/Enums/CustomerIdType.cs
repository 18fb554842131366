/*
 * Customer identification document types, with Hebrew Description texts that EnumDescription
 * returns.
 */
using System.ComponentModel;

namespace Common.Enums
{
    public enum CustomerIdType
    {
        [Description("תעודת זהות")]
        ID,
        [Description("דרכון")]
        Passport
    }
}
