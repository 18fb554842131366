/*
 * Position, size, page and page size of a named PDF form field; the typed field classes copy these
 * values from it by reflection.
 */
namespace Common.Models.PDFFields
{
    public class BaseSignatureField
    {
        public string Name { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public int FieldGroup { get; set; }
        public int Page { get; set; }
        public string Description { get; set; }
        public double PageWidth { get; set; }
        public double PageHeight { get; set; }
    }
}
