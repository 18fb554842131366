using Common.Enums;
using Common.Interfaces;
using Common.Models;
using Common.Models.PDFFields;
using iTextSharp.text;
using iTextSharp.text.pdf;
using PDFtoImage;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Bitmap = System.Drawing.Bitmap;
using PdfTextField = Common.Models.PDFFields.TextField;
using PdfRadioField = Common.Models.PDFFields.RadioField;
using Rectangle = iTextSharp.text.Rectangle;

namespace Pdf
{
    /// <summary>
    /// The program's PDF work on iTextSharp (reading, forms, merging, stamping) and PDFium through
    /// PDFtoImage (page images). Load keeps a document; SetFieldsBounds and FlattenAllFields change
    /// it, GetPages reads it and Save returns it.
    /// </summary>
    public class PdfHandler : IPdf
    {
        // One DPI for every page image: the viewer compares sizes taken from separate calls.
        private const int ImagesDpi = 96;
        private const float TextMargin = 36f;

        // The first font found with Hebrew glyphs: Windows' Arial, else DejaVu Sans on Linux.
        private static readonly string[] HebrewFontPaths =
        {
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Fonts), "arial.ttf"),
            @"C:\Windows\Fonts\arial.ttf",
            "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf",
            "/usr/share/fonts/dejavu/DejaVuSans.ttf",
            "/usr/share/fonts/TTF/DejaVuSans.ttf",
            "/Library/Fonts/Arial Unicode.ttf"
        };

        private static BaseFont _hebrewFont;

        private readonly ILogs _logs;
        private readonly ISettings _settings;
        private byte[] _document;

        public PdfHandler(ILogs logs, ISettings settings)
        {
            _logs = logs;
            _settings = settings;
        }

        public void Load(byte[] file)
        {
            _document = file;
        }

        public byte[] Save()
        {
            return _document;
        }

        public int GetPages()
        {
            var reader = new PdfReader(_document);
            try
            {
                return reader.NumberOfPages;
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>
        /// Adds one empty signature field per item, its appearance the item's Image. X, Y, Width
        /// and Height are fractions of the page as shown, Y the top edge measured from the bottom.
        /// An incremental update, so signatures already in the document stay valid.
        /// </summary>
        public void SetFieldsBounds(IEnumerable<SignatureImageField> fields)
        {
            _document = stamp(_document, true, (reader, stamper) =>
            {
                foreach (var field in fields)
                {
                    var box = reader.GetCropBox(field.Page);
                    var rotation = reader.GetPageRotation(field.Page);
                    var shown = rotation % 180 == 0 ? box : box.Rotate();
                    var left = (float)(field.X * shown.Width);
                    var top = (float)(field.Y * shown.Height);
                    var width = (float)(field.Width * shown.Width);
                    var height = (float)(field.Height * shown.Height);
                    // The stamper turns a rotated page's annotation rectangles itself.
                    var rect = new Rectangle(shown.Left + left, shown.Bottom + top - height, shown.Left + left + width, shown.Bottom + top);

                    // The appearance lies in the page's own space: turned back so the image shows upright.
                    var appearance = rotation % 180 == 0
                        ? PdfAppearance.CreateAppearance(stamper.Writer, width, height)
                        : PdfAppearance.CreateAppearance(stamper.Writer, height, width);
                    var image = iTextSharp.text.Image.GetInstance(field.Image);
                    image.ScaleAbsolute(width, height);
                    image.RotationDegrees = rotation;
                    image.SetAbsolutePosition(0, 0);
                    appearance.AddImage(image);

                    var signature = PdfFormField.CreateSignature(stamper.Writer);
                    signature.FieldName = field.Name;
                    signature.SetWidget(rect, null);
                    signature.Flags = PdfAnnotation.FLAGS_PRINT;
                    signature.SetAppearance(PdfAnnotation.AppearanceNormal, appearance);
                    stamper.AddAnnotation(signature, field.Page);
                }
            });
        }

        /// <summary>
        /// Draws every field's appearance into its page and removes the fields; returns how many
        /// fields there were.
        /// </summary>
        public int FlattenAllFields()
        {
            var count = 0;
            _document = stamp(_document, false, (reader, stamper) =>
            {
                count = stamper.AcroFields.Fields.Count;
                stamper.FormFlattening = true;
            });
            return count;
        }

        /// <summary>
        /// One page per image, in order, each page the size of its image at the image's resolution.
        /// </summary>
        public byte[] CreatePdf(IEnumerable<Bitmap> images)
        {
            using (var output = new MemoryStream())
            {
                var document = new Document();
                var writer = PdfWriter.GetInstance(document, output);
                foreach (var bitmap in images)
                {
                    byte[] png;
                    using (var stream = new MemoryStream())
                    {
                        bitmap.Save(stream, ImageFormat.Png);
                        png = stream.ToArray();
                    }

                    var image = iTextSharp.text.Image.GetInstance(png);
                    var width = bitmap.Width * 72f / (bitmap.HorizontalResolution > 0 ? bitmap.HorizontalResolution : ImagesDpi);
                    var height = bitmap.Height * 72f / (bitmap.VerticalResolution > 0 ? bitmap.VerticalResolution : ImagesDpi);
                    document.SetPageSize(new Rectangle(width, height));
                    if (!document.IsOpen())
                    {
                        document.Open();
                    }
                    else
                    {
                        document.NewPage();
                    }

                    image.ScaleAbsolute(width, height);
                    image.SetAbsolutePosition(0, 0);
                    writer.DirectContent.AddImage(image);
                }

                if (!document.IsOpen())
                {
                    return null;
                }

                document.Close();
                return output.ToArray();
            }
        }

        /// <summary>
        /// Merges the PDFs in list order, fields included; items without bytes are skipped.
        /// </summary>
        public FileData ConcatenatePDFs(List<FileData> pdfs)
        {
            using (var output = new MemoryStream())
            {
                var copy = new PdfCopyFields(output);
                foreach (var pdf in pdfs.Where(x => x?.Bytes != null))
                {
                    copy.AddDocument(new PdfReader(pdf.Bytes));
                }

                copy.Close();
                return new FileData { Bytes = output.ToArray(), Extension = ".pdf" };
            }
        }

        public FileData AddEmbedPDFs(List<FileDataWithTitle> pdfs)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// One PNG per page, rendered with annotations and form fields at a fixed DPI.
        /// </summary>
        public List<FileData> PdfToImages(byte[] pdfData)
        {
            var result = new List<FileData>();
            var options = new RenderOptions(Dpi: ImagesDpi, WithAnnotations: true, WithFormFill: true);
            foreach (var bitmap in Conversion.ToImages(pdfData, null, options))
            {
                using (bitmap)
                using (var data = bitmap.Encode(SKEncodedImageFormat.Png, 100))
                {
                    result.Add(new FileData { Bytes = data.ToArray(), Extension = ".png" });
                }
            }

            return result;
        }

        public List<FileData> PdfToImages(string path)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Text, signature, radio and check-box fields. Positions are fractions of the page as
        /// shown, measured from its top-left corner; Page is 1-based.
        /// </summary>
        public PDFFields GetAllPDFFields(byte[] pdfData)
        {
            var result = new PDFFields();
            var reader = new PdfReader(pdfData);
            try
            {
                var acroFields = reader.AcroFields;
                foreach (var entry in acroFields.Fields)
                {
                    var name = entry.Key;
                    var item = entry.Value;
                    switch (acroFields.GetFieldType(name))
                    {
                        case AcroFields.FIELD_TYPE_TEXT:
                            for (var i = 0; i < item.Size; i++)
                            {
                                result.TextFields.Add(new PdfTextField(widgetBounds(reader, item, i, name)) { Value = acroFields.GetField(name) });
                            }
                            break;
                        case AcroFields.FIELD_TYPE_SIGNATURE:
                            for (var i = 0; i < item.Size; i++)
                            {
                                result.SignatureFields.Add(new SignatureImageField(widgetBounds(reader, item, i, name)));
                            }
                            break;
                        case AcroFields.FIELD_TYPE_CHECKBOX:
                            for (var i = 0; i < item.Size; i++)
                            {
                                result.CheckBoxFields.Add(new CheckBoxField(widgetBounds(reader, item, i, name)) { IsChecked = isOn(acroFields.GetField(name)) });
                            }
                            break;
                        case AcroFields.FIELD_TYPE_RADIOBUTTON:
                            var radios = new List<PdfRadioField>();
                            for (var i = 0; i < item.Size; i++)
                            {
                                var state = onState(item.GetMerged(i));
                                radios.Add(new PdfRadioField(widgetBounds(reader, item, i, state)) { Value = state });
                            }
                            result.RadioGroupFields.Add(new RadioGroupField
                            {
                                Name = name,
                                RadioFields = radios.ToArray(),
                                SelectedRadioName = acroFields.GetField(name)
                            });
                            break;
                    }
                }
            }
            finally
            {
                reader.Close();
            }

            return result;
        }

        /// <summary>
        /// Writes text values, check states and radio choices by field name. With
        /// applyPdfDynamicFontResizing a text too wide for its field gets a font size that fits.
        /// </summary>
        public byte[] EmbedPDFFieldsToDocument(byte[] pdfData, PDFFields pdfFields, bool applyPdfDynamicFontResizing)
        {
            return stamp(pdfData, false, (reader, stamper) =>
            {
                var acroFields = stamper.AcroFields;
                // The smallest font size the user allows (other settings screen), 7 where none is stored.
                var minFontSize = applyPdfDynamicFontResizing &&
                    int.TryParse(_settings.ReadUserSettingsDB()?.PdfFormFieldMinFontSize, out var stored) ? stored : 7;
                foreach (var field in pdfFields.TextFields)
                {
                    if (applyPdfDynamicFontResizing)
                    {
                        fitFontSize(acroFields, field.Name, field.Value, minFontSize);
                    }
                    setText(acroFields, field.Name, field.Value);
                }

                foreach (var field in pdfFields.CheckBoxFields)
                {
                    setCheckBox(acroFields, field.Name, field.IsChecked);
                }

                foreach (var group in pdfFields.RadioGroupFields.Where(x => !string.IsNullOrEmpty(x.SelectedRadioName)))
                {
                    acroFields.SetField(group.Name, group.SelectedRadioName);
                }
            });
        }

        /// <summary>
        /// Text, radio and check-box fields in document order. The tooltip (/TU) may read
        /// "order|caption|note"; otherwise it is the caption and the order is the field's place.
        /// </summary>
        public List<WizardField> GetFieldsForWizard(byte[] pdfData)
        {
            var result = new List<WizardField>();
            var reader = new PdfReader(pdfData);
            try
            {
                var acroFields = reader.AcroFields;
                foreach (var entry in acroFields.Fields)
                {
                    var name = entry.Key;
                    var merged = entry.Value.GetMerged(0);
                    var field = new WizardField { FieldName = name, Value = acroFields.GetField(name), Order = result.Count };
                    switch (acroFields.GetFieldType(name))
                    {
                        case AcroFields.FIELD_TYPE_TEXT:
                            field.FieldType = DebenuFieldType.TextField;
                            field.TextFieldType = textFieldType(merged);
                            break;
                        case AcroFields.FIELD_TYPE_CHECKBOX:
                            field.FieldType = DebenuFieldType.CheckBoxField;
                            break;
                        case AcroFields.FIELD_TYPE_RADIOBUTTON:
                            field.FieldType = DebenuFieldType.RadioGroupField;
                            field.Radios = Enumerable.Range(0, entry.Value.Size)
                                .Select(i => onState(entry.Value.GetMerged(i)))
                                .Select(state => new Common.Models.RadioField { Value = state, Caption = state })
                                .ToList();
                            break;
                        default:
                            continue;
                    }

                    var tooltip = merged.GetAsString(PdfName.Tu)?.ToUnicodeString();
                    var parts = tooltip?.Split('|');
                    if (parts != null && parts.Length > 1 && int.TryParse(parts[0], out var order))
                    {
                        field.Order = order;
                        field.Caption = parts[1];
                        field.Note = parts.Length > 2 ? parts[2] : null;
                    }
                    else
                    {
                        field.Caption = tooltip ?? name;
                    }

                    result.Add(field);
                }
            }
            finally
            {
                reader.Close();
            }

            return result;
        }

        /// <summary>
        /// Sets text values, selects the radio option whose export value is Value, and turns a
        /// check box on (its own on state) unless Value is empty or "Off".
        /// </summary>
        public byte[] EmbedWizardFieldsInPDF(byte[] pdfData, List<WizardField> fields)
        {
            return stamp(pdfData, false, (reader, stamper) =>
            {
                var acroFields = stamper.AcroFields;
                foreach (var field in fields)
                {
                    if (field.FieldType == DebenuFieldType.TextField)
                    {
                        setText(acroFields, field.FieldName, field.Value);
                    }
                    else if (field.FieldType == DebenuFieldType.RadioGroupField && !string.IsNullOrEmpty(field.Value))
                    {
                        acroFields.SetField(field.FieldName, field.Value);
                    }
                    else if (field.FieldType == DebenuFieldType.CheckBoxField)
                    {
                        setCheckBox(acroFields, field.FieldName, isOn(field.Value));
                    }
                }
            });
        }

        /// <summary>
        /// Writes the text right to left across the top of page 1, as an incremental update so
        /// that earlier signatures stay in the file.
        /// </summary>
        public FileData AddCancellationText(FileData pdfs, string cancellationText)
        {
            var bytes = stamp(pdfs.Bytes, true, (reader, stamper) =>
            {
                var page = reader.GetPageSizeWithRotation(1);
                writeText(stamper.GetOverContent(1), cancellationText, 14, BaseColor.Red,
                    page.Left + TextMargin, page.Top - TextMargin - 80, page.Right - TextMargin, page.Top - TextMargin);
            });
            return new FileData { Bytes = bytes, Extension = pdfs.Extension, Path = pdfs.Path };
        }

        /// <summary>
        /// Writes the note right to left at the bottom of the last page.
        /// </summary>
        public byte[] AddNotesToDocument(byte[] pdfData, string note)
        {
            return stamp(pdfData, false, (reader, stamper) =>
            {
                var last = reader.NumberOfPages;
                var page = reader.GetPageSizeWithRotation(last);
                writeText(stamper.GetOverContent(last), note, 11, BaseColor.Black,
                    page.Left + TextMargin, page.Bottom + TextMargin, page.Right - TextMargin, page.Bottom + page.Height / 4);
            });
        }

        #region helpers

        private byte[] stamp(byte[] pdfData, bool append, Action<PdfReader, PdfStamper> change)
        {
            var reader = new PdfReader(pdfData);
            try
            {
                using (var output = new MemoryStream())
                {
                    var stamper = new PdfStamper(reader, output, '\0', append);
                    change(reader, stamper);
                    stamper.Close();
                    return output.ToArray();
                }
            }
            finally
            {
                reader.Close();
            }
        }

        private BaseFont hebrewFont()
        {
            if (_hebrewFont == null)
            {
                var path = HebrewFontPaths.FirstOrDefault(File.Exists);
                if (path == null)
                {
                    _logs.Warn($"{nameof(PdfHandler)} - no font with Hebrew letters found; Hebrew text will not show");
                }
                _hebrewFont = path != null
                    ? BaseFont.CreateFont(path, BaseFont.IDENTITY_H, BaseFont.EMBEDDED)
                    : BaseFont.CreateFont(BaseFont.HELVETICA, BaseFont.WINANSI, BaseFont.NOT_EMBEDDED);
            }

            return _hebrewFont;
        }

        private void writeText(PdfContentByte canvas, string text, float size, BaseColor color, float llx, float lly, float urx, float ury)
        {
            var column = new ColumnText(canvas)
            {
                RunDirection = PdfWriter.RUN_DIRECTION_RTL,
                Alignment = Element.ALIGN_RIGHT
            };
            column.SetSimpleColumn(llx, lly, urx, ury);
            column.AddText(new Phrase(text, new iTextSharp.text.Font(hebrewFont(), size, iTextSharp.text.Font.NORMAL, color)));
            column.Go();
        }

        /// <summary>
        /// Sets a text value. The Hebrew font stands in for letters the field's font lacks, and
        /// iTextSharp lays right-to-left letters out by the bidi rules.
        /// </summary>
        private void setText(AcroFields acroFields, string name, string value)
        {
            if (acroFields.SubstitutionFonts == null || acroFields.SubstitutionFonts.Count == 0)
            {
                acroFields.AddSubstitutionFont(hebrewFont());
            }

            acroFields.SetField(name, value ?? "");
        }

        private void fitFontSize(AcroFields acroFields, string name, string value, int minFontSize)
        {
            var item = acroFields.GetFieldItem(name);
            var da = item?.GetMerged(0).GetAsString(PdfName.Da)?.ToUnicodeString();
            if (string.IsNullOrEmpty(value) || da == null)
            {
                return;
            }

            var size = AcroFields.SplitDAelements(da)[AcroFields.DA_SIZE] as float?;
            var rect = item.GetMerged(0).GetAsArray(PdfName.Rect);
            var width = Math.Abs(rect.GetAsNumber(2).FloatValue - rect.GetAsNumber(0).FloatValue) - 4;
            var needed = hebrewFont().GetWidthPoint(value, size ?? 12);
            if (size > 0 && needed > width)
            {
                acroFields.SetFieldProperty(name, "textsize", (float)Math.Max(minFontSize, Math.Floor(size.Value * width / needed)), null);
            }
        }

        private static BaseSignatureField widgetBounds(PdfReader reader, AcroFields.Item item, int index, string name)
        {
            var page = item.GetPage(index);
            var rect = PdfReader.GetNormalizedRectangle(item.GetMerged(index).GetAsArray(PdfName.Rect));
            var box = reader.GetCropBox(page);
            var rotation = reader.GetPageRotation(page);
            var shown = rotation % 180 == 0 ? box : box.Rotate();
            var a = toShown(box, rotation, rect.Left, rect.Bottom);
            var b = toShown(box, rotation, rect.Right, rect.Top);
            return new BaseSignatureField
            {
                Name = name,
                Page = page,
                X = Math.Min(a.Item1, b.Item1) / shown.Width,
                Y = (shown.Height - Math.Max(a.Item2, b.Item2)) / shown.Height,
                Width = Math.Abs(b.Item1 - a.Item1) / shown.Width,
                Height = Math.Abs(b.Item2 - a.Item2) / shown.Height
            };
        }

        // A point of the page's own space to the page as shown (turned clockwise by rotation),
        // both measured from the shown box's lower-left corner.
        private static Tuple<double, double> toShown(Rectangle box, int rotation, float x, float y)
        {
            double px = x - box.Left, py = y - box.Bottom;
            switch (rotation)
            {
                case 90: return Tuple.Create(py, box.Width - px);
                case 180: return Tuple.Create(box.Width - px, box.Height - py);
                case 270: return Tuple.Create(box.Height - py, px);
                default: return Tuple.Create(px, py);
            }
        }

        // A check box is turned on with its own on state, or Off where it has none.
        private static void setCheckBox(AcroFields acroFields, string name, bool isChecked)
        {
            var on = acroFields.GetAppearanceStates(name).FirstOrDefault(isOn);
            acroFields.SetField(name, isChecked && on != null ? on : "Off");
        }

        private static bool isOn(string state)
        {
            return !string.IsNullOrEmpty(state) && state != "Off";
        }

        // The export value of a check-box or radio widget: its appearance state other than Off.
        private static string onState(PdfDictionary widget)
        {
            var normal = widget.GetAsDict(PdfName.Ap)?.GetAsDict(PdfName.N);
            return normal?.Keys.Select(k => PdfName.DecodeName(k.ToString())).FirstOrDefault(isOn);
        }

        // A JavaScript format action naming AFDate or AFNumber marks a date or number field.
        private static TextFieldType textFieldType(PdfDictionary field)
        {
            var format = field.GetAsDict(PdfName.Aa)?.GetAsDict(PdfName.F);
            var script = PdfReader.GetPdfObject(format?.Get(PdfName.Js));
            var text = script is PdfString s ? s.ToUnicodeString()
                : script is PrStream stream ? System.Text.Encoding.UTF8.GetString(PdfReader.GetStreamBytes(stream)) : "";
            return text.Contains("AFDate") ? TextFieldType.Date
                : text.Contains("AFNumber") ? TextFieldType.Number
                : TextFieldType.Text;
        }

        #endregion helpers
    }
}
