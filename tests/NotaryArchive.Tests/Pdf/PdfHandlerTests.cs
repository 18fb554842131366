/*
 * These tests cover PdfHandler by building small PDFs in memory with iTextSharp, passing them
 * through the handler, and checking the results three ways: re-reading them with iTextSharp,
 * decoding rendered pages with SkiaSharp, and extracting page text through PDFium native calls.
 * makeForm supplies a one-page A4 form with a text field, a check box and a two-button radio
 * group. makePdf supplies plain multi-page documents, and redBluePng supplies a two-colour image
 * whose halves show where a stamped image landed. Several tests round-trip: they read fields,
 * change values, embed them, then read them again.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Common.Enums;
using Common.Models;
using Common.Models.PDFFields;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Pdf;
using SkiaSharp;
using Xunit;

namespace NotaryArchive.Tests.Pdf
{
    /// <summary>
    /// xUnit runs test classes that share this collection name one after another rather than in
    /// parallel.
    /// </summary>
    [Collection("Cache.DbFileName")]
    public class PdfHandlerTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new class instance per test, so each test gets its own environment, and
        /// Dispose releases it afterwards.
        /// </summary>
        private readonly NotaryArchive.Tests.BL.BLEnv _env = new NotaryArchive.Tests.BL.BLEnv();
        private readonly PdfHandler _pdf;

        public PdfHandlerTests()
        {
            // The handler is built before any test writes user settings, so the minimum-font test
            // depends on settings being read from _env.Settings at embed time, not here.
            _pdf = new PdfHandler(_env.Logs, _env.Settings);
        }

        public void Dispose() => _env.Dispose();

        [Fact]
        public void ConcatenatePDFs_KeepsOrderAndFields_SkipsItemsWithoutBytes()
        {
            // The middle item has null bytes and must be dropped. One form page plus two A5 pages
            // gives the 3 pages asserted below, with the A4 page first and an A5 page last.
            var merged = _pdf.ConcatenatePDFs(new List<FileData>
            {
                new FileData { Bytes = makeForm(), Extension = ".pdf" },
                new FileData { Bytes = null },
                new FileData { Bytes = makePdf(PageSize.A5, 2), Extension = ".pdf" }
            });

            var reader = new PdfReader(merged.Bytes);
            Assert.Equal(".pdf", merged.Extension);
            Assert.Equal(3, reader.NumberOfPages);
            Assert.Equal(PageSize.A4.Height, reader.GetPageSize(1).Height);
            Assert.Equal(PageSize.A5.Height, reader.GetPageSize(3).Height);
            // The form's text field from the first input must survive the merge.
            Assert.Equal("Name", _pdf.GetAllPDFFields(merged.Bytes).TextFields.Single().Name);
        }

        [Fact]
        public void GetAllPDFFields_ReadsPlaces_AndEmbedWritesValuesBack()
        {
            var fields = _pdf.GetAllPDFFields(makeForm());

            var text = fields.TextFields.Single();
            Assert.Equal(("Name", 1), (text.Name, text.Page));
            // Positions are fractions of the A4 page (595 x 842 pt). The field's left edge at 100
            // gives 100/595, about 0.168.
            Assert.Equal(100 / 595.0, text.X, 3);
            // Y is measured from the top: the field's top edge at 720 gives (842 - 720) / 842,
            // about 0.145.
            Assert.Equal((842 - 720) / 842.0, text.Y, 3);
            Assert.Equal(200 / 595.0, text.Width, 3);
            Assert.Equal(20 / 842.0, text.Height, 3);
            Assert.False(fields.CheckBoxFields.Single(x => x.Name == "Agree").IsChecked);
            var group = fields.RadioGroupFields.Single();
            Assert.Equal(new[] { "A", "B" }, group.RadioFields.Select(x => x.Name));
            // Radio B was placed at x = 400 in makeForm, and it is second in the group's order.
            Assert.Equal(400 / 595.0, group.RadioFields[1].X, 3);

            // This value is long enough to overflow the 200 pt field at the 12 pt size set in
            // makeForm.
            var value = "ישראל ישראלי בן משה ושרה מרחוב הרצל 12 בתל אביב";
            text.Value = value;
            fields.CheckBoxFields[0].IsChecked = true;
            group.SelectedRadioName = "B";
            // A fresh copy of the form is passed, so the values come only from the edited field
            // objects.
            var filled = _pdf.EmbedPDFFieldsToDocument(makeForm(), fields, true);
            var again = _pdf.GetAllPDFFields(filled);

            Assert.Equal(value, again.TextFields[0].Value);
            Assert.True(again.CheckBoxFields[0].IsChecked);
            Assert.Equal("B", again.RadioGroupFields[0].SelectedRadioName);
            // Too wide at 12 pt: the font was made smaller. The Hebrew shows once drawn on the page.
            var da = new PdfReader(filled).AcroFields.GetFieldItem("Name").GetMerged(0).GetAsString(PdfName.Da).ToString();
            // SplitDAelements parses the default appearance string, and its DA_SIZE entry is the
            // font size written for the field.
            Assert.True((float)AcroFields.SplitDAelements(da)[AcroFields.DA_SIZE] < 12);
            // Flattening draws the value into page content, so PDFium can read it back from page 0
            // in logical order.
            _pdf.Load(filled);
            _pdf.FlattenAllFields();
            Assert.Contains("ישראל ישראלי", pageText(_pdf.Save(), 0));
        }

        [Fact]
        public void EmbedPDFFieldsToDocument_TooLongValue_ShrinksNoSmallerThanUsersMinimumFontSize()
        {
            // The minimum is stored as the string "9". Six repeats of the phrase are far too wide,
            // so shrinking must stop at exactly 9 rather than go lower.
            _env.Settings.CreateOnceUserSettingsDB(new UserSettings { RootFilePath = _env.Root, PdfFormFieldMinFontSize = "9" });
            var fields = _pdf.GetAllPDFFields(makeForm());
            fields.TextFields[0].Value = string.Concat(Enumerable.Repeat("ישראל ישראלי בן משה ושרה ", 6));

            var filled = _pdf.EmbedPDFFieldsToDocument(makeForm(), fields, true);

            var da = new PdfReader(filled).AcroFields.GetFieldItem("Name").GetMerged(0).GetAsString(PdfName.Da).ToString();
            Assert.Equal(9f, (float)AcroFields.SplitDAelements(da)[AcroFields.DA_SIZE]);
        }

        [Fact]
        public void GetFieldsForWizard_ReadsTooltipAndOptions_AndEmbedWizardFieldsWritesThem()
        {
            var fields = _pdf.GetFieldsForWizard(makeForm());

            var text = fields.Single(x => x.FieldType == DebenuFieldType.TextField);
            // The tooltip "7|...|..." set in makeForm splits on '|' into Order, Caption and Note.
            Assert.Equal((7, "שם מלא", "כפי שבתעודה"), (text.Order, text.Caption, text.Note));
            var radio = fields.Single(x => x.FieldType == DebenuFieldType.RadioGroupField);
            Assert.Equal(new[] { "A", "B" }, radio.Radios.Select(x => x.Value));

            text.Value = "משה";
            radio.Value = "A";
            // "Yes" is the on-state name that makeForm gives the check box.
            fields.Single(x => x.FieldType == DebenuFieldType.CheckBoxField).Value = "Yes";
            var again = _pdf.GetFieldsForWizard(_pdf.EmbedWizardFieldsInPDF(makeForm(), fields));

            Assert.Equal("משה", again.Single(x => x.FieldName == "Name").Value);
            Assert.Equal("A", again.Single(x => x.FieldName == "Choice").Value);
            Assert.Equal("Yes", again.Single(x => x.FieldName == "Agree").Value);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(90)]
        public void SetFieldsBounds_AddsImageSignatureField_FlattenLeavesNoFieldsButTheImage(int rotation)
        {
            // Both rotations expect the same fractional bounds back and the same pixel positions
            // on the rendered page.
            var form = makeForm(rotation);
            _pdf.Load(form);
            _pdf.SetFieldsBounds(new[]
            {
                new SignatureImageField { Name = "sig_1", Page = 1, X = 0.5, Y = 0.5, Width = 0.2, Height = 0.1, Image = redBluePng() }
            });
            var withField = _pdf.Save();

            // Save must append to the loaded bytes, so the original form is an unchanged prefix of
            // the result.
            Assert.Equal(form, withField.Take(form.Length));

            var signature = _pdf.GetAllPDFFields(withField).SignatureFields.Single();
            Assert.Equal(("sig_1", 1), (signature.Name, signature.Page));
            Assert.Equal((0.5, 0.5, 0.2, 0.1), (Math.Round(signature.X, 3), Math.Round(signature.Y, 3), Math.Round(signature.Width, 3), Math.Round(signature.Height, 3)));

            _pdf.Load(withField);
            // The count of 4 matches the form's three fields plus sig_1.
            Assert.Equal(4, _pdf.FlattenAllFields());
            var flat = _pdf.Save();

            var left = _pdf.GetAllPDFFields(flat);
            // Concat<object> lets four lists of different field types be combined into one
            // emptiness check.
            Assert.Empty(left.TextFields.Concat<object>(left.SignatureFields).Concat(left.RadioGroupFields).Concat(left.CheckBoxFields));
            // Y 0.5 is the top edge measured from the bottom, so the image spans 0.5-0.6 from the top.
            var page = SKBitmap.Decode(_pdf.PdfToImages(flat).Single().Bytes);
            // The image spans x 0.5 to 0.7, so 0.55 lies in its red left half and 0.65 in its blue
            // right half.
            Assert.Equal(SKColors.Red, page.GetPixel((int)(page.Width * 0.55), (int)(page.Height * 0.55)));
            Assert.Equal(SKColors.Blue, page.GetPixel((int)(page.Width * 0.65), (int)(page.Height * 0.55)));
        }

        [Fact]
        public void PdfToImages_GivesOneDecodableImagePerPage_SameSizeOnEveryCall()
        {
            var pdf = makePdf(PageSize.A4, 3);

            var images = _pdf.PdfToImages(pdf);

            // Three pages must give three images, one per page.
            Assert.Equal(3, images.Count);
            var first = SKBitmap.Decode(images[0].Bytes);
            Assert.NotNull(first);
            // Checking the last page of a second call confirms the render size does not change
            // between calls or pages.
            var again = SKBitmap.Decode(_pdf.PdfToImages(pdf)[2].Bytes);
            Assert.Equal((first.Width, first.Height), (again.Width, again.Height));
        }

        [Fact]
        public void AddNotesAndCancellationText_WriteHebrewRightToLeft_CancellationAsIncrementalUpdate()
        {
            var original = makePdf(PageSize.A4, 2);

            // The note is expected on page index 1, the second page, while the cancellation text
            // is read from page index 0.
            var noted = _pdf.AddNotesToDocument(original, "הערה לבדיקה");
            var cancelled = _pdf.AddCancellationText(new FileData { Bytes = original, Extension = ".pdf" }, "האישור בוטל");

            Assert.Contains("הערה לבדיקה", pageText(noted, 1));
            Assert.Contains("האישור בוטל", pageText(cancelled.Bytes, 0));
            Assert.Equal(".pdf", cancelled.Extension);
            // As with SetFieldsBounds, the original bytes must remain a prefix, so the
            // cancellation is appended rather than rewriting the file.
            Assert.Equal(original, cancelled.Bytes.Take(original.Length));
        }

        #region helpers

        /// <summary>
        /// iText ignores NewPage on a page that is still empty, so the loop produces exactly the
        /// requested number of pages, each labelled "page n".
        /// </summary>
        private static byte[] makePdf(Rectangle size, int pages)
        {
            using (var output = new MemoryStream())
            {
                var document = new Document(size);
                PdfWriter.GetInstance(document, output);
                document.Open();
                for (var i = 0; i < pages; i++)
                {
                    document.NewPage();
                    document.Add(new Paragraph("page " + (i + 1)));
                }
                document.Close();
                return output.ToArray();
            }
        }

        // A4 form: text "Name" (tooltip order|caption|note), check box "Agree", radio "Choice" A/B.
        private static byte[] makeForm(int rotation = 0)
        {
            var reader = new PdfReader(makePdf(PageSize.A4, 1));
            // Rotation is set on the page dictionary before stamping, so the fields are added to
            // an already rotated page.
            reader.GetPageN(1).Put(PdfName.Rotate, new PdfNumber(rotation));
            using (var output = new MemoryStream())
            {
                var stamper = new PdfStamper(reader, output);
                // This rectangle gives the left edge 100, top edge 720, width 200 and height 20
                // checked in the field-position test. FontSize 12 is the starting size that the
                // shrink tests compare against.
                var text = new iTextSharp.text.pdf.TextField(stamper.Writer, new Rectangle(100, 700, 300, 720), "Name") { FontSize = 12 };
                var textField = text.GetTextField();
                // UserName becomes the field tooltip that GetFieldsForWizard parses.
                textField.UserName = "7|שם מלא|כפי שבתעודה";
                stamper.AddAnnotation(textField, 1);
                var check = new RadioCheckField(stamper.Writer, new Rectangle(100, 600, 115, 615), "Agree", "Yes");
                stamper.AddAnnotation(check.CheckField, 1);
                var radio = new RadioCheckField(stamper.Writer, new Rectangle(300, 500, 315, 515), "Choice", "A");
                // The group is the parent field "Choice", and only the group is added as an
                // annotation. Its two kids, A and B, come along with it.
                var group = radio.GetRadioGroup(true, false);
                group.AddKid(radio.RadioField);
                group.AddKid(new RadioCheckField(stamper.Writer, new Rectangle(400, 500, 415, 515), "Choice", "B").RadioField);
                stamper.AddAnnotation(group, 1);
                stamper.Close();
                return output.ToArray();
            }
        }

        // Left half red, right half blue.
        private static byte[] redBluePng()
        {
            using (var bitmap = new SKBitmap(40, 20))
            using (var canvas = new SKCanvas(bitmap))
            {
                canvas.Clear(SKColors.Red);
                // A 20 x 20 rectangle at x = 20 covers the right half of the 40 x 20 bitmap.
                canvas.DrawRect(20, 0, 20, 20, new SKPaint { Color = SKColors.Blue });
                return bitmap.Encode(SKEncodedImageFormat.Png, 100).ToArray();
            }
        }

        // The page's text in logical order, as PDFium reads it.
        private static string pageText(byte[] pdf, int pageIndex)
        {
            // The library is initialised on every call, and every handle opened below is closed
            // again in reverse order.
            FPDF_InitLibrary();
            // The array is pinned so the garbage collector cannot move it while PDFium reads from
            // its address. It is freed only after the document is closed.
            var pinned = GCHandle.Alloc(pdf, GCHandleType.Pinned);
            var document = FPDF_LoadMemDocument(pinned.AddrOfPinnedObject(), pdf.Length, null);
            var page = FPDF_LoadPage(document, pageIndex);
            var text = FPDFText_LoadPage(page);
            // One extra slot holds the null terminator that GetText writes, and TakeWhile stops at
            // that terminator.
            var buffer = new ushort[FPDFText_CountChars(text) + 1];
            FPDFText_GetText(text, 0, buffer.Length - 1, buffer);
            FPDFText_ClosePage(text);
            FPDF_ClosePage(page);
            FPDF_CloseDocument(document);
            pinned.Free();
            return new string(buffer.TakeWhile(c => c != 0).Select(c => (char)c).ToArray());
        }

        /// <summary>
        /// These declarations bind to the native pdfium library, which must be loadable when the
        /// tests run.
        /// </summary>
        [DllImport("pdfium")] private static extern void FPDF_InitLibrary();
        [DllImport("pdfium")] private static extern IntPtr FPDF_LoadMemDocument(IntPtr data, int size, string password);
        [DllImport("pdfium")] private static extern IntPtr FPDF_LoadPage(IntPtr document, int index);
        [DllImport("pdfium")] private static extern IntPtr FPDFText_LoadPage(IntPtr page);
        [DllImport("pdfium")] private static extern int FPDFText_CountChars(IntPtr textPage);
        [DllImport("pdfium")] private static extern int FPDFText_GetText(IntPtr textPage, int start, int count, ushort[] result);
        [DllImport("pdfium")] private static extern void FPDFText_ClosePage(IntPtr textPage);
        [DllImport("pdfium")] private static extern void FPDF_ClosePage(IntPtr page);
        [DllImport("pdfium")] private static extern void FPDF_CloseDocument(IntPtr document);

        #endregion helpers
    }
}
