/*
 * Radio button form field: base field data plus a value.
 */
using System.Reflection;

namespace Common.Models.PDFFields
{
    public class RadioField : BaseSignatureField
    {
        public string Value { get; set; }

        public RadioField()
        {
        }

        public RadioField(BaseSignatureField baseField)
        {
            PropertyInfo[] properties = baseField.GetType().GetProperties();

            // Copies values by property name; Value stays null when baseField is only a
            // BaseSignatureField.
            foreach (PropertyInfo prop in properties)
            {
                GetType().GetProperty(prop.Name).SetValue(this, prop.GetValue(baseField));
            }
        }
    }
}
