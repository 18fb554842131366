/*
 * Holds a PDF viewer control together with its total page count.
 */
using Common.Models;

namespace NotaryArchiveUI.View.NotaryServices.PDF
{
    public class PdfViewerData : IPdfViewerData
    {
        public UCPdfViewer PdfViewer { get; set; }
        public int TotalPages { get; set; }
    }
}
