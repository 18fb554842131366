/*
 * Choice form field: base field data plus its option list and selected option.
 */
using System.Reflection;

namespace Common.Models.PDFFields
{
    public class ChoiceField : BaseSignatureField
    {
        public string[] Options { get; set; }
        public string SelectedOption { get; set; }

        public ChoiceField()
        {
        }

        public ChoiceField(BaseSignatureField baseField)
        {
            PropertyInfo[] properties = baseField.GetType().GetProperties();

            // Copies by name only the properties that baseField's runtime type has, so Options and
            // SelectedOption stay null for a plain base field.
            foreach (PropertyInfo prop in properties)
            {
                GetType().GetProperty(prop.Name).SetValue(this, prop.GetValue(baseField));
            }
        }
    }
}
