/*
 * Groups a PDF's form fields into four lists by kind; each list starts empty, so a form without
 * fields of some kind gives an empty list rather than null.
 */
using System.Collections.Generic;

namespace Common.Models.PDFFields
{
    /// <summary>
    /// The form fields of a PDF, by kind.
    /// </summary>
    public class PDFFields
    {
        public List<TextField> TextFields { get; set; } = new List<TextField>();
        public List<SignatureImageField> SignatureFields { get; set; } = new List<SignatureImageField>();
        public List<RadioGroupField> RadioGroupFields { get; set; } = new List<RadioGroupField>();
        public List<CheckBoxField> CheckBoxFields { get; set; } = new List<CheckBoxField>();
    }
}
