namespace NotaryArchiveUI.View.NotaryServices.PDF
{
    /// <summary>
    /// The viewer currently shown and its page count, shared (single instance) by the views that show a PDF.
    /// </summary>
    public interface IPdfViewerData
    {
        UCPdfViewer PdfViewer { get; set; }
        int TotalPages { get; set; }
    }
}
