namespace Common.Enums
{
    /// <summary>
    /// Text is 0, so a field with no type set is plain text.
    /// </summary>
    public enum TextFieldType
    {
        Text,
        Date,
        Number
    }
}
