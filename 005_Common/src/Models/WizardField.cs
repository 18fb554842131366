/*
 * A wizard input with its order, caption, field name, value, field kind and optional radio
 * choices.
 */
using Common.Enums;
using System.Collections.Generic;

namespace Common.Models
{
    /// <summary>
    /// Common.Models.RadioField is distinct from Common.Models.PDFFields.RadioField; files that
    /// import both namespaces must qualify the name.
    /// </summary>
    public class RadioField
    {
        public string Value { get; set; }
        public string Caption { get; set; }
    }
    public class WizardField
    {
        public int Order { get; set; }
        public string Caption { get; set; }
        public string FieldName { get; set; }
        public string Value { get; set; }
        public string Note { get; set; }
        public DebenuFieldType FieldType { get; set; }
        public TextFieldType TextFieldType { get; set; }
        public List<RadioField> Radios { get; set; }
    }
}
