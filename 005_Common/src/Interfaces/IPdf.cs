/*
 * Declares PDF operations in two styles. Load, Save, GetPages, SetFieldsBounds and
 * FlattenAllFields keep the document between calls, because most of them take no document
 * argument. The other members take bytes, a path or FileData and return new results.
 */
using System.Collections.Generic;
using System.Drawing;
using Common.Models;
using Common.Models.PDFFields;

namespace Common.Interfaces
{
    public interface IPdf
    {
        /// <summary>
        /// Call this before Save, GetPages, SetFieldsBounds and FlattenAllFields, since those calls
        /// take no document of their own.
        /// </summary>
        void Load(byte[] file);

        byte[] CreatePdf(IEnumerable<Bitmap> images);

        byte[] Save();

        void SetFieldsBounds(IEnumerable<SignatureImageField> fields);

        int GetPages();

        FileData ConcatenatePDFs(List<FileData> pdfs);

        FileData AddEmbedPDFs(List<FileDataWithTitle> pdfs);

        /// <summary>
        /// Two overloads convert a PDF into a list of FileData, one from bytes and one from a file
        /// path.
        /// </summary>
        List<FileData> PdfToImages(byte[] pdfData);

        List<FileData> PdfToImages(string path);

        PDFFields GetAllPDFFields(byte[] pdfData);

        /// <summary>
        /// applyPdfDynamicFontResizing is set per call, alongside the field values being embedded.
        /// </summary>
        byte[] EmbedPDFFieldsToDocument(byte[] pdfData, PDFFields pdfFields, bool applyPdfDynamicFontResizing);

        List<WizardField> GetFieldsForWizard(byte[] pdfData);

        byte[] EmbedWizardFieldsInPDF(byte[] pdfData, List<WizardField> fields);

        FileData AddCancellationText(FileData pdfs, string cancellationText);

        byte[] AddNotesToDocument(byte[] pdfData, string note);

        int FlattenAllFields();
    }
}
