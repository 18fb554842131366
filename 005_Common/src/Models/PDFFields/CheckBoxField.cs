/*
 * Check box form field: base field data plus a checked flag.
 */
using System.Reflection;

namespace Common.Models.PDFFields
{
    public class CheckBoxField : BaseSignatureField
    {
        public bool IsChecked { get; set; }

        public CheckBoxField()
        {
        }

        public CheckBoxField(BaseSignatureField baseField)
        {
            PropertyInfo[] properties = baseField.GetType().GetProperties();

            // Each property of baseField's runtime type must also exist here by name; IsChecked
            // stays false unless baseField is itself a CheckBoxField.
            foreach (PropertyInfo prop in properties)
            {
                GetType().GetProperty(prop.Name).SetValue(this, prop.GetValue(baseField));
            }
        }
    }
}
