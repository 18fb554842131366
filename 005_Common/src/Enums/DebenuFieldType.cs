/*
 * Form field kinds, numbered implicitly from Unknown as 0 to Parent as 7.
 */
namespace Common.Enums
{
    public enum DebenuFieldType
    {
        Unknown,
        TextField,
        Pushbutton,
        CheckBoxField,
        RadioGroupField,
        ChoiceField,
        SignatureField,
        Parent
    }
}
