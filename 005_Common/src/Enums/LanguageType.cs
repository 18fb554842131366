/*
 * Selectable languages numbered 0 to 3; each carries a Hebrew Description text that
 * EnumDescription returns.
 */
using System.ComponentModel;

namespace Common.Enums
{
    public enum LanguageType
    {
        [Description("אנגלית")]
        English,
        [Description("ספרדית")]
        Spanish,
        [Description("צרפתית")]
        French,
        [Description("רוסית")]
        Russian,
    }
}
