using Common.Enums;

namespace Common.Models
{
    /// <summary>
    /// Size and place of a stamp or signature image, and the pages it goes on. PageNumbers is a
    /// comma list, used when PageSigningType is SelectedPages.
    /// </summary>
    public class StampOrSigImageSizeLocationAndPaging
    {
        public double Width { get; set; }
        public double Height { get; set; }
        public double Left { get; set; }
        public double Top { get; set; }
        public SignatureLocationType PageSigningType { get; set; }
        public string PageNumbers { get; set; }
    }
}
