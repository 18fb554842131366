/*
 * Text form field: base field data plus its text value.
 */
using System.Reflection;

namespace Common.Models.PDFFields
{
    public class TextField : BaseSignatureField
    {
        public string Value { get; set; }

        public TextField()
        {
        }

        public TextField(BaseSignatureField baseField)
        {
            PropertyInfo[] properties = baseField.GetType().GetProperties();

            // Copies by property name, so every property of a subclass baseField must exist here
            // too.
            foreach (PropertyInfo prop in properties)
            {
                GetType().GetProperty(prop.Name).SetValue(this, prop.GetValue(baseField));
            }
        }
    }
}
