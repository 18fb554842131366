/*
 * Signature image form field: base field data plus the image bytes.
 */
using System.Reflection;

namespace Common.Models.PDFFields
{
    public class SignatureImageField : BaseSignatureField
    {
        public byte[] Image { get; set; }

        public SignatureImageField()
        {
        }

        public SignatureImageField(BaseSignatureField baseField)
        {
            PropertyInfo[] properties = baseField.GetType().GetProperties();

            // Copies by property name; Image stays null unless baseField is itself a
            // SignatureImageField, and then both objects share the same array.
            foreach (PropertyInfo prop in properties)
            {
                GetType().GetProperty(prop.Name).SetValue(this, prop.GetValue(baseField));
            }
        }
    }
}
