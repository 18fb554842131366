/*
 * Width and height of a page.
 */
namespace Common.Models.PDFFields
{
    public class PageDimension
    {
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
