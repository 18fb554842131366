/*
 * Shows the PDF held in Cache.PdfDocument as a vertical stack of page images on a canvas. It lays
 * editable WPF controls over the PDF's form fields and lets the user drag stamp and signature
 * images onto the pages. BuildPdfDocumentImages must run first. It creates the page images (Uid
 * "Image_n"), fills _pagesDimensions and sets TotalPages, and field placement, stamp and signature
 * copies and position conversion all read these. LoadPdfFields reads the fields, pre-fills them
 * from the shared view models and adds one control per field. SavePdfFields later maps each
 * control back by the index in its Uid and embeds the values into the document. For signing, the
 * stamp and signature images are copied onto every page and their visibility is set per page.
 * Their canvas positions are then converted to page-relative fractions. The mouse handlers share
 * the selection, drag and hit-type fields to move those images.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using BL;
using Common;
using Common.Enums;
using Common.Interfaces;
using Common.Models;
using Common.Models.PDFFields;
using NotaryArchiveUI.Handlers;
using NotaryArchiveUI.Models;
using NotaryArchiveUI.UIExtensions;
using NotaryArchiveUI.ViewModel;
using Microsoft.Web.WebView2.Core;

namespace NotaryArchiveUI.View.NotaryServices.PDF
{
    /// <summary>
    /// Interaction logic for UCPdfViewer.xaml
    /// </summary>
    public partial class UCPdfViewer : UserControl
    {
        /// <summary>
        /// Services passed to the constructor: logging, PDF reading, rendering and writing, and the
        /// shared viewer data that receives the page count.
        /// </summary>
        private readonly ILogs _log;
        private readonly IPdf _pdfHandler;
        private readonly IPdfViewerData _pdfViewerData;
        private readonly UserSettings _userSettings;

        /// <summary>
        /// Stamp or signature image that currently carries the resizing adorner, or null when
        /// nothing is selected. Mouse down sets it when one of those images is pressed and clears
        /// it when the press lands anywhere else.
        /// </summary>
        private UIElement _selectedElement;
        /// <summary>
        /// True from a mouse down on a stamp or signature image until the next left mouse up. Mouse
        /// move only repositions an image while this is set.
        /// </summary>
        private bool _isDragInProgress;
        /// <summary>
        /// Canvas point of the press or of the last accepted move. Drag offsets are measured from
        /// it. It is not advanced when a move is rejected, so the next move event measures from the
        /// last accepted position.
        /// </summary>
        private Point _lastPoint;
        /// <summary>
        /// Part of the image that the press landed on, worked out on mouse down. It decides which
        /// of left and top a drag changes.
        /// </summary>
        private HitType _mouseHitType;
        /// <summary>
        /// Adorner layer of the selected image, kept so that its adorner can be removed when the
        /// selection moves or is cleared.
        /// </summary>
        private AdornerLayer _adornerLayer;
        /// <summary>
        /// Rendered size of each page, keyed by 1-based page number and rebuilt by
        /// BuildPdfDocumentImages. Page offsets, per-page copy placement and position conversion
        /// index it by page number.
        /// </summary>
        private Dictionary<int, PageSize> _pagesDimensions;
        /// <summary>
        /// Signature bytes taken from the cache by LoadSignaturesToDocument. They become the image
        /// in the signature fields, and also in stamp fields when the profile has no seal.
        /// </summary>
        private byte[] _signatureSettingsImage;

        /// <summary>
        /// Field set from the last LoadPdfFields or UpdateFieldValue call. SavePdfFields writes
        /// control values into it by list position, so it has to match the lists the controls were
        /// created from.
        /// </summary>
        private PDFFields _fields;

        /// <summary>
        /// False stops moving the stamp and signature images (set before their positions are read for signing).
        /// </summary>
        public bool CanDrag { get; set; } = true;

        /// <summary>
        /// View models taken from the shared helper when the control is built. They supply the
        /// notary's name, address and license, and the event's number, fee, date and customers used
        /// to pre-fill empty fields.
        /// </summary>
        private UserSettingsVM userSettings = Helper.GetUserControl<UserSettingsVM>();
        private AddEventVM addEventVM = Helper.GetUserControl<AddEventVM>();

        #region Constructor

        /// <summary>
        /// Stores the services and reads the user settings once. Any exception during XAML loading
        /// or the settings read is logged instead of thrown, which can leave later fields unset.
        /// </summary>
        public UCPdfViewer(ILogs log, IPdf pdfHandler, IPdfViewerData pdfViewerData, ISettings settings)
        {
            try
            {
                InitializeComponent();
                _log = log;
                _pdfHandler = pdfHandler;
                _pdfViewerData = pdfViewerData;
                _userSettings = settings.ReadUserSettingsDB();
            }
            catch (Exception ex)
            {
                _log.Error($"{nameof(UCPdfViewer)} - Error in ctor", ex);
            }
        }

        #endregion Constructor

        #region Pdf fields

        /// <summary>
        /// Requires BuildPdfDocumentImages to have run, because every control is sized and placed
        /// from its page image and _pagesDimensions. Each text field is pre-filled before its
        /// control is created, so the box shows the value and its font is shrunk to fit it. Text
        /// and check box controls carry their list index in the Uid, which SavePdfFields uses to
        /// write back. Check box fields are not pre-filled and keep the state read from the PDF.
        /// readOnlyMode disables or locks the controls, loadEmpty and tempSource are passed to the
        /// text pre-fill.
        /// </summary>
        public void LoadPdfFields(bool readOnlyMode = false, bool loadEmpty = false, SearchTemplateSource tempSource = SearchTemplateSource.None)
        {
            try
            {
                // Reading the fields again replaces any earlier _fields, so values saved into the
                // old set are dropped.
                _fields = _pdfHandler.GetAllPDFFields(Cache.PdfDocument);

                if (_fields != null)
                {
                    //Text fields
                    for (var i = 0; i < _fields.TextFields.Count; i++)
                    {
                        setFieldValue(_fields.TextFields[i], loadEmpty, tempSource);
                        createTextFieldsInUI(_fields.TextFields[i], i, readOnlyMode);
                    }

                    //Signature fields
                    for (var i = 0; i < _fields.SignatureFields.Count; i++)
                    {
                    }

                    //Radio group fields
                    for (var i = 0; i < _fields.RadioGroupFields.Count; i++)
                    {
                        // Picks the radio option that matches a customer's ID type before the
                        // buttons are created, so the matching button starts checked.
                        setFieldValue(_fields.RadioGroupFields[i]);
                        createRadioGroupFieldsInUI(_fields.RadioGroupFields[i], readOnlyMode);
                    }

                    //Checkbox fields
                    for (var i = 0; i < _fields.CheckBoxFields.Count; i++)
                    {
                        createCheckBoxFieldsInUI(_fields.CheckBoxFields[i], i, readOnlyMode);
                    }
                }
            }
            catch (Exception ex)
            {
                // One exception ends the whole load. Controls already added stay on the canvas,
                // and later fields get no control.
                _log.Error($"Error while trying to load a pdf field: {ex}");
            }
        }

        /// <summary>
        /// Copies a value typed into one text box to the other text fields whose names start with
        /// fieldName. It re-reads the fields from the document, sets each match's value and updates
        /// the text box whose Tag holds that exact field name. Matching is by prefix, so
        /// "RecordSerialNumber" also matches a field named "RecordSerialNumber2". The search stops
        /// after two matching fields have been updated.
        /// </summary>
        public void UpdateFieldValue(string fieldName, string val)
        {
            _fields = _pdfHandler.GetAllPDFFields(Cache.PdfDocument);
            var numOfUpdatedFields = 0;
            if (_fields != null)
            {
                for (var i = 0; i < _fields.TextFields.Count; i++)
                {
                    var field = _fields.TextFields[i];
                    if (field.Name.StartsWith(fieldName))
                    {
                        foreach (UIElement control in myCanvas.Children)
                        {
                            // Only text boxes have Uids starting with "text", so the cast below
                            // gets a TextBox for those elements.
                            if (control.Uid.StartsWith("text"))
                            {
                                TextBox textBox = control as TextBox;
                                if (textBox.Tag as string == field.Name)
                                {
                                    textBox.Text = val;
                                    break;
                                }
                            }
                        }

                        field.Value = val;
                        numOfUpdatedFields++;
                    }

                    // At most two fields are updated. Any further matches further down the list
                    // keep their old values.
                    if (numOfUpdatedFields == 2)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Chooses the selected option of an ID-type radio group. Option names carry a 1-based
        /// customer number after "id" or "passport", with or without an underscore. The first
        /// option whose customer has the matching ID type wins. Trace for "id_2": the name has an
        /// underscore, so only the "id_" parse runs, the substring after index 3 is "2", and
        /// customer 2 (list index 1) must have IdType ID. If no option matches, the selection read
        /// from the PDF is kept.
        /// </summary>
        private void setFieldValue(RadioGroupField radioGroupField)
        {
            for (var i = 0; i < radioGroupField.RadioFields.Length; i++)
            {
                // Nothing is selected unless the customer list exists and its first entry is set.
                if (addEventVM.CustomersP != null && addEventVM.CustomersP[0] != null)
                {
                    var currentRadioGroupFieldName = radioGroupField.RadioFields[i].Name;

                    var hasNoUnderscore = currentRadioGroupFieldName.IndexOf('_') < 0;
                    if (currentRadioGroupFieldName.StartsWith("id") && currentRadioGroupFieldName.Length > "id".Length)
                    {
                        // && binds tighter than ||. For a name without an underscore, a failed
                        // first parse falls to the second, where IndexOf gives -1 and the same
                        // substring is parsed again. ElementAtOrDefault returns null for a number
                        // past the list, so that option is skipped.
                        if ((hasNoUnderscore &&
                                     int.TryParse(currentRadioGroupFieldName.Substring(currentRadioGroupFieldName.IndexOf("id") + "id".Length), out int idRadio) ||
                                     int.TryParse(currentRadioGroupFieldName.Substring(currentRadioGroupFieldName.IndexOf("id_") + "id_".Length), out idRadio))
                                    && addEventVM.CustomersP.ElementAtOrDefault(idRadio - 1)?.IdType == CustomerIdType.ID)
                        {
                            radioGroupField.SelectedRadioName = currentRadioGroupFieldName;
                            return;
                        }
                    }

                    if (currentRadioGroupFieldName.StartsWith("passport") && currentRadioGroupFieldName.Length > "passport".Length)
                    {
                        if ((hasNoUnderscore &&
                                     int.TryParse(currentRadioGroupFieldName.Substring(currentRadioGroupFieldName.IndexOf("passport") + "passport".Length), out int passportRadio) ||
                                     int.TryParse(currentRadioGroupFieldName.Substring(currentRadioGroupFieldName.IndexOf("passport_") + "passport_".Length), out passportRadio))
                                    && addEventVM.CustomersP.ElementAtOrDefault(passportRadio - 1)?.IdType == CustomerIdType.Passport)
                        {
                            radioGroupField.SelectedRadioName = currentRadioGroupFieldName;
                            return;
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Pre-fills a text field only when the PDF left it blank and no template source is given.
        /// The branches are tested in order on the name prefix, and the first match wins. The event
        /// form supplies the record number, customer IDs and names, fee and date. The user settings
        /// supply the notary's name, address and license.
        /// </summary>
        private void setFieldValue(TextField field, bool loadEmpty, SearchTemplateSource tempSource = SearchTemplateSource.None)
        {
            try
            {

                if (string.IsNullOrWhiteSpace(field.Value) && tempSource == SearchTemplateSource.None)
                {
                    #region Event Form
                    // Prefix match: "RecordSerialNumber" and any longer name starting with it get
                    // the notary number.
                    if (field.Name.StartsWith("RecordSerialNumber"))
                    {
                        if (addEventVM.NotaryNumberP != null)
                        {
                            field.Value = addEventVM.NotaryNumberP;
                        }
                    }
                    else if (field.Name.StartsWith("IdNumber"))
                    {
                        var hasNoUnderscore = field.Name.IndexOf('_') < 0;
                        // The length check skips a bare "IdNumber". Trace for "IdNumber_2": the
                        // suffix "2" gives result 2, so the value is the PersonalId of customer
                        // list index 1. A number beyond the customer list throws, and the catch
                        // below logs it, leaving the field blank.
                        if (field.Name.Length > "IdNumber".Length &&
                                 ((hasNoUnderscore &&
                                     int.TryParse(field.Name.Substring(field.Name.IndexOf("IdNumber") + "IdNumber".Length), out int result) ||
                                     int.TryParse(field.Name.Substring(field.Name.IndexOf("IdNumber_") + "IdNumber_".Length), out result))
                                 ) && addEventVM.CustomersP != null && addEventVM.CustomersP[result - 1] != null)
                        {
                            field.Value = addEventVM.CustomersP[result - 1].PersonalId;
                        }
                    }
                    else if (field.Name.StartsWith("NotaryPersonName"))
                    {
                        if (userSettings.FirstNameP != null && userSettings.LastNameP != null)
                        {
                            field.Value = userSettings.FirstNameP + " " + userSettings.LastNameP;
                        }

                        // The text after the first underscore is a language code. If a language
                        // input with that code exists, its Name replaces the user-settings name.
                        // For example, "NotaryPersonName_en" takes the Name of the "en" entry.
                        if (field.Name.Contains('_'))
                        {
                            var formCode = field.Name.Substring(field.Name.IndexOf('_') + 1);
                            var inpLang = Cache.UserLanguages.LanguagesInputs.Where(x => x.Code == formCode).FirstOrDefault();
                            if (inpLang != null)
                                field.Value = inpLang.Name;
                        }
                    }
                    else if (field.Name.StartsWith("Address"))
                    {
                        if (userSettings.AddressP != null)
                        {
                            field.Value = userSettings.AddressP;
                        }

                        // Same language override as for the name, but the language entry's Address
                        // is used.
                        if (field.Name.Contains('_'))
                        {
                            var formCode = field.Name.Substring(field.Name.IndexOf('_') + 1);
                            var inpLang = Cache.UserLanguages.LanguagesInputs.Where(x => x.Code == formCode).FirstOrDefault();
                            if (inpLang != null)
                                field.Value = inpLang.Address;
                        }
                    }
                    else if (field.Name.StartsWith("NotaryLicense"))
                    {
                        if (userSettings.LicenseP != null)
                        {
                            field.Value = userSettings.LicenseP;
                        }
                    }
                    else if (field.Name.StartsWith("Fee"))
                    {
                        if (addEventVM.FeeVATP != null)
                        {
                            field.Value = addEventVM.FeeVATP;
                        }
                    }
                    else if (field.Name.StartsWith("CustomerName0") || field.Name.StartsWith("CustomerName_0")
                             || field.Name.StartsWith("CustomerNamea2Signers") || field.Name.StartsWith("CustomerNamea12Signers")
                             || field.Name.StartsWith("CustomerName_a_2Signers") || field.Name.StartsWith("CustomerName_a1_2Signers"))
                    {
                        if (addEventVM.CustomersP != null && addEventVM.CustomersP[0] != null)
                        {
                            field.Value = $"{addEventVM.CustomersP[0].FirstName} {addEventVM.CustomersP[0].LastName}";
                        }
                    }
                    else if (field.Name.StartsWith("CustomerName1") || field.Name.StartsWith("CustomerName_1")
                             || field.Name.StartsWith("CustomerNameb2Signers") || field.Name.StartsWith("CusomerNameb12Signers")
                             || field.Name.StartsWith("CustomerName_b_2Signers") || field.Name.StartsWith("CusomerName_b1_2Signers"))
                    {
                        if (addEventVM.CustomersP != null && addEventVM.CustomersP[1] != null)
                        {
                            field.Value = $"{addEventVM.CustomersP[1].FirstName} {addEventVM.CustomersP[1].LastName}";
                        }
                    }
                    else if (field.Name.StartsWith("CustomerName2") || field.Name.StartsWith("CustomerName_2"))
                    {
                        if (addEventVM.CustomersP != null && addEventVM.CustomersP[2] != null)
                        {
                            field.Value = $"{addEventVM.CustomersP[2].FirstName} {addEventVM.CustomersP[2].LastName}";
                        }
                    }
                    else if (field.Name.StartsWith("TodayDate"))
                    {
                        if (addEventVM.DateP != null)
                        {
                            field.Value = addEventVM.DateP;
                        }
                    }
                    #endregion
                    // loadEmpty clears the value after the pre-fill, so fields that were blank in
                    // the PDF stay blank. Fields that already had a value never reach this point
                    // and keep it.
                    if (loadEmpty)
                    {
                        field.Value = "";
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error($"Error white setting field value: {ex}");
            }
        }

        /// <summary>
        /// Adds one RadioButton per option of the group. Field coordinates are fractions of the
        /// page, so they are multiplied by the page image size. The added 5 px matches the margin
        /// left of and above each page image. The Uid "radio_{i}_{group}" lets SavePdfFields find
        /// the option again, and the shared GroupName makes WPF keep a single option checked.
        /// </summary>
        private void createRadioGroupFieldsInUI(RadioGroupField radioGroupField, bool readOnlyMode)
        {
            var groupName = radioGroupField.Name;
            for (var i = 0; i < radioGroupField.RadioFields.Length; i++)
            {
                var imageElement = (Image)getPageImageElement(radioGroupField.RadioFields[i].Page);
                var radioButton = new RadioButton
                {
                    Uid = string.Format("radio_{0}_{1}", i, groupName),
                    Height = radioGroupField.RadioFields[i].Height * imageElement.Source.Height,
                    Width = radioGroupField.RadioFields[i].Width * imageElement.Source.Width,
                    GroupName = groupName,
                    IsChecked = radioGroupField.SelectedRadioName == radioGroupField.RadioFields[i].Name,
                    IsEnabled = !readOnlyMode
                };

                myCanvas.Children.Add(radioButton);
                var pageOffset = getPageTopOffset(radioGroupField.RadioFields[i].Page);
                // Example: X 0.25 on an 800 px wide page gives left 0.25*800+5 = 205. Y is
                // measured from the page top. Y 0.1 on page 2, after a 1000 px first page, gives
                // 1005+100+5 = 1110, which is 100 px below page 2's top at 1010.
                Canvas.SetLeft(radioButton, radioGroupField.RadioFields[i].X * imageElement.Source.Width + 5);
                Canvas.SetTop(radioButton, pageOffset + radioGroupField.RadioFields[i].Y * imageElement.Source.Height + 5);
            }
        }

        /// <summary>
        /// Places a button with the pencil icon from the application's images folder over a
        /// signature field's rectangle. It uses the same fraction-to-pixel placement as the other
        /// field controls. Its Uid is "signature_{i}".
        /// </summary>
        private void createSignatureFieldsInUI(SignatureImageField signatureField, int i)
        {
            var imageElement = (Image)getPageImageElement(signatureField.Page);
            var btnSignature = new Button
            {
                Uid = string.Format("signature_{0}", i),
                Height = signatureField.Height * imageElement.Source.Height,
                Width = signatureField.Width * imageElement.Source.Width,
                Background = new ImageBrush(File.ReadAllBytes(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "images", "icon-pencil.png")).ToBitmapImage())
                {
                    Stretch = Stretch.Uniform
                },
            };
            var pageOffset = getPageTopOffset(signatureField.Page);
            myCanvas.Children.Add(btnSignature);
            Canvas.SetLeft(btnSignature, signatureField.X * imageElement.Source.Width + 5);
            Canvas.SetTop(btnSignature, pageOffset + signatureField.Y * imageElement.Source.Height + 5);
        }

        /// <summary>
        /// Adds the text box for one field over its page image, or nothing if that page has no
        /// image. The font starts at 70% of the box height and drops by 1 until the value fits the
        /// box width. For example, a 0.02 height on a 1000 px page gives a 20 px box and a starting
        /// font size of 14. Only the field named exactly "RecordSerialNumber" gets the TextChanged
        /// handler that copies edits to related fields.
        /// </summary>
        private void createTextFieldsInUI(TextField textField, int i, bool readOnlyMode)
        {
            var imageElement = (Image)getPageImageElement(textField.Page);
            if (imageElement == null)
            {
                return;
            }

            var txtBox = new TextBox
            {
                Uid = string.Format("text_{0}", i),
                Height = textField.Height * imageElement.Source.Height,
                Width = textField.Width * imageElement.Source.Width,
                FontSize = textField.Height * imageElement.Source.Height * 0.7,
            };

            var textSize = measureString(textField.Value, txtBox);
            while (textSize.Width > txtBox.Width)
            {
                txtBox.FontSize -= 1;
                textSize = measureString(textField.Value, txtBox);
            }

            txtBox.Text = textField.Value;
            txtBox.IsReadOnly = readOnlyMode;
            // The PDF field name may hold dots or spaces, which a WPF Name rejects, so it is kept
            // in Tag.
            txtBox.Tag = textField.Name;

            txtBox.HorizontalContentAlignment = HorizontalAlignment.Left;
            txtBox.TextAlignment = TextAlignment.Left;
            // Names without an underscore are right-aligned. Names with an underscore, such as the
            // language-coded variants, stay left-aligned.
            if (!textField.Name.Contains('_'))
            {
                txtBox.HorizontalContentAlignment = HorizontalAlignment.Right;
                txtBox.TextAlignment = TextAlignment.Right;
            }

            if (textField.Name == "RecordSerialNumber")
            {
                txtBox.TextChanged += tb_TextChanged;
            }
            myCanvas.Children.Add(txtBox);
            var pageOffset = getPageTopOffset(textField.Page);
            Canvas.SetLeft(txtBox, textField.X * imageElement.Source.Width + 5);
            Canvas.SetTop(txtBox, pageOffset + textField.Y * imageElement.Source.Height + 5);
        }

        /// <summary>
        /// Measures the candidate as one unwrapped line in the text box's current typeface and
        /// size, at 1 pixel per DIP. The width it returns drives the font shrink loop.
        /// </summary>
        private Size measureString(string candidate, TextBox textBox)
        {
            var formattedText = new FormattedText(
                candidate,
                System.Globalization.CultureInfo.CurrentCulture,
                FlowDirection.LeftToRight,
                new Typeface(textBox.FontFamily, textBox.FontStyle, textBox.FontWeight, textBox.FontStretch),
                textBox.FontSize,
                Brushes.Black,
                new NumberSubstitution(),
                1);

            return new Size(formattedText.Width, formattedText.Height);
        }

        /// <summary>
        /// The field name is read from Tag, where createTextFieldsInUI stored it, and the box's
        /// current text is sent to the related fields.
        /// </summary>
        private void tb_TextChanged(object sender, EventArgs e)
        {
            var control = sender as Control;
            UpdateFieldValue(control.Tag as string, (control as TextBox).Text);
        }

        public void CleanFieldsFromUI()
        {
            // The children are copied to a list first, because removing from the live collection
            // while enumerating it would throw. Only field controls are removed, so page images
            // and stamp and signature images stay.
            foreach (var uiElement in myCanvas.Children.OfType<UIElement>().ToList())
            {
                if (uiElement is TextBox || uiElement is RadioButton || uiElement is CheckBox)
                {
                    myCanvas.Children.Remove(uiElement);
                }
            }
        }

        /// <summary>
        /// Writes each control's state back into _fields and returns the document bytes from
        /// EmbedPDFFieldsToDocument. Text boxes ("text_i") and check boxes ("checkBox_i", matched
        /// by the "check" prefix) are written back by the list index after their last underscore. A
        /// radio group's selection changes only when one of its buttons is checked, so an
        /// all-unchecked group keeps its earlier selection.
        /// </summary>
        public byte[] SavePdfFields()
        {
            foreach (UIElement uiElement in myCanvas.Children)
            {
                if (uiElement.Uid.StartsWith("text"))
                {
                    // "text_3".Split('_').Last() is "3", so the box writes into the fourth text
                    // field.
                    var index = int.Parse(uiElement.Uid.Split('_').Last());
                    _fields.TextFields.ElementAt(index).Value = (uiElement as TextBox).Text;
                }
                if (uiElement.Uid.StartsWith("check"))
                {
                    var index = int.Parse(uiElement.Uid.Split('_').Last());
                    _fields.CheckBoxFields.ElementAt(index).IsChecked = (uiElement as CheckBox).IsChecked.GetValueOrDefault();
                }
                if (uiElement.Uid.StartsWith("radio"))
                {
                    // Uids look like "radio_{i}_{groupName}". The group is the text after the
                    // second '_', so a group name may itself contain underscores.
                    var groupName = uiElement.Uid.Split(new[] { '_' }, 3)[2];
                    // For "radio_2_grp_a", the limited split gives group "grp_a", and the full
                    // split's second token gives option index 2.
                    var index = int.Parse(uiElement.Uid.Split('_')[1]);
                    var radioGroupField = _fields.RadioGroupFields.FirstOrDefault(x => x.Name == groupName);

                    if (radioGroupField != null && (uiElement as RadioButton).IsChecked.GetValueOrDefault())
                    {
                        radioGroupField.SelectedRadioName = radioGroupField.RadioFields.ElementAt(index).Name;

                    }
                }
            }

            return _pdfHandler.EmbedPDFFieldsToDocument(Cache.PdfDocument, _fields, true);
        }

        #endregion Pdf fields

        #region PDF images

        /// <summary>
        /// Renders every page to an image and rebuilds the canvas with them. It then sets the page
        /// count and resets zoom. Every child is removed except those whose Uid is exactly
        /// "stampUnique" or "sigUnique". Per-page copies ("sigUnique_2" and so on) and field
        /// controls do not match and are removed. Pages are stacked with a 5 px gap. For example,
        /// pages of 800x1000 and 600x900 get tops 5 and 1010, and the canvas becomes 810 wide and
        /// 1915 high.
        /// </summary>
        public void BuildPdfDocumentImages()
        {
            var images = _pdfHandler.PdfToImages(Cache.PdfDocument);
            // This local resolves the same named canvas as the myCanvas field.
            var myCanvas = getCanvas();
            var elements = new List<UIElement>();

            foreach (UIElement uiElement in myCanvas.Children)
            {
                if (uiElement.Uid != "stampUnique" && uiElement.Uid != "sigUnique")
                {
                    elements.Add(uiElement);
                }
            }
            elements.ForEach((element) => myCanvas.Children.Remove(element));

            myCanvas.Background = new SolidColorBrush(Colors.Black);

            var count = 1;
            double imageTop = 5;

            double max = 0;

            _pagesDimensions = new Dictionary<int, PageSize>();

            foreach (var image in images)
            {
                var tmpImg = new Image()
                {
                    Source = image.Bytes.ToBitmapImage(),
                    Name = string.Format("{0}{1}", "Image_", count),
                    Uid = string.Format("{0}{1}", "Image_", count)
                };
                tmpImg.Source.Freeze();
                myCanvas.Children.Add(tmpImg);
                Canvas.SetLeft(tmpImg, 5);
                Canvas.SetTop(tmpImg, imageTop);
                // Top takes precedence over Bottom in Canvas layout, so Bottom does not move the
                // image. It stores the page's lower edge (top + height + 5), which the position
                // conversion reads back with GetBottom.
                Canvas.SetBottom(tmpImg, imageTop + tmpImg.Source.Height + 5);
                imageTop += tmpImg.Source.Height + 5;

                // The canvas is as wide as the widest page plus 10 px, and as tall as the running
                // stack.
                max = Math.Max(tmpImg.Source.Width + 10, max);
                myCanvas.Width = max;
                myCanvas.Height = imageTop;

                _pagesDimensions.Add(count, new PageSize { Height = tmpImg.Source.Height, Width = tmpImg.Source.Width });

                count++;
            }

            _pdfViewerData.TotalPages = count - 1;

            // The viewbox starts at the canvas size. These sizes and the height-to-width ratio are
            // kept so that the zoom slider can scale from them and reset to them.
            zoomViewbox.Width = zoomBoxInitialWidth = myCanvas.Width;
            zoomViewbox.Height = zoomBoxInitialHeight = myCanvas.Height;
            zoomHeightToWidthRatio = myCanvas.Height / myCanvas.Width;
            zoomSlider.Value = 1;
        }

        /// <summary>
        /// Renders every page again only to read its size, and returns a map keyed by 1-based page
        /// number like _pagesDimensions. Each call does a full render of the document.
        /// </summary>
        private Dictionary<int, PageSize> getPagesSizes()
        {
            var images = _pdfHandler.PdfToImages(Cache.PdfDocument);
            var pagesSizes = new Dictionary<int, PageSize>();

            for (int i = 0; i < images.Count(); i++)
            {
                var tmpImg = new Image()
                {
                    Source = images[i].Bytes.ToBitmapImage(),
                    Name = string.Format("{0}{1}", "Image_", i + 1),
                    Uid = string.Format("{0}{1}", "Image_", i + 1)
                };
                tmpImg.Source.Freeze();

                pagesSizes.Add(i + 1, new PageSize { Height = tmpImg.Source.Height, Width = tmpImg.Source.Width });
            }

            return pagesSizes;
        }

        #region Sig/stamps images

        /// <summary>
        /// Shows the given customer signature in the first-page signature image at 10,10 with a
        /// 140x70 size. A z-index of 2000 keeps it above the pages and the field controls. The
        /// viewer scrolls to the top-left so the image is in view. A null input changes nothing,
        /// and the method returns true in both cases.
        /// </summary>
        public bool LoadCustomerSignatureImageToDocument(byte[] sig)
        {
            if (sig != null)
            {
                var signatureImage = getStampOrSigImageElement(1, "sigImage");
                signatureImage.Visibility = Visibility.Visible;
                signatureImage.Source = sig.ToBitmapImage();
                Canvas.SetLeft(signatureImage, 10);
                Canvas.SetTop(signatureImage, 10);
                signatureImage.Height = 70;
                signatureImage.Width = 140;
                Panel.SetZIndex(signatureImage, 2000);
                svDocument.ScrollToTop();
                svDocument.ScrollToLeftEnd();
            }
            return true;
        }

        /// <summary>
        /// Puts the signature on every page. Page 1 reuses the existing element, and later pages
        /// get new images named "sigImage_n" with Uid "sigUnique_n". The lookup and drag code find
        /// them through those names. Size and position come from the profile, with the size held to
        /// at least 20 px and the position to at least 0. All copies share the frozen source.
        /// </summary>
        private void createSignaturesOnPages(Image signatureImage)
        {
            var myCanvas = getCanvas();
            var top = Cache.CurrentProfile.SignatureImage.Top;
            var left = Cache.CurrentProfile.SignatureImage.Left;
            for (var i = 1; i <= _pdfViewerData.TotalPages; i++)
            {
                Image tmpImg;
                if (i == 1)
                {
                    tmpImg = signatureImage;
                }
                else
                {
                    tmpImg = new Image
                    {
                        Source = signatureImage.Source,
                        Name = string.Format("{0}_{1}", "sigImage", i),
                        Uid = string.Format("{0}_{1}", "sigUnique", i),
                        Stretch = Stretch.Fill,
                        AllowDrop = true
                    };
                    myCanvas.Children.Add(tmpImg);
                }

                tmpImg.Source.Freeze();
                Canvas.SetLeft(tmpImg, Math.Max(left, 0d));
                Canvas.SetTop(tmpImg, Math.Max(top, 0d));
                tmpImg.Height = Math.Max(Cache.CurrentProfile.SignatureImage.Height, 20d);
                tmpImg.Width = Math.Max(Cache.CurrentProfile.SignatureImage.Width, 20d);
                Panel.SetZIndex(tmpImg, 2000);
                // Each later page's copy is shifted down by one page step (this page's height + 5 px
                // gap). This keeps the same spot on every page.
                if (i < _pdfViewerData.TotalPages)
                {
                    top += _pagesDimensions[i].Height + 5;
                    // A page whose width differs from page 1 by more than 25 px gets its copy 10
                    // px inside its right edge. Example: page 1 is 800 wide, page 2 is 1100 wide
                    // and the image is 140 wide, so page 2's copy gets left 1100-140-10 = 950.
                    // Otherwise the profile's left is used.
                    if (Math.Abs(_pagesDimensions[i + 1].Width - _pagesDimensions[1].Width) > 25)
                    {
                        left = _pagesDimensions[i + 1].Width - tmpImg.Width - 10;
                    }
                    else
                    {
                        left = Cache.CurrentProfile.SignatureImage.Left;
                    }
                }
            }
        }

        /// <summary>
        /// Same per-page copying as for signatures, using "previewPicture_n" names and
        /// "stampUnique_n" Uids. It keeps the profile's left on every page, with no adjustment for
        /// page width.
        /// </summary>
        private void createStampsOnPages(Image profileImage)
        {
            var myCanvas = getCanvas();
            var top = Cache.CurrentProfile.StampImage.Top;
            for (var i = 1; i <= _pdfViewerData.TotalPages; i++)
            {
                Image tmpImg;
                if (i == 1)
                {
                    tmpImg = profileImage;
                }
                else
                {
                    tmpImg = new Image
                    {
                        Source = profileImage.Source,
                        Name = string.Format("{0}_{1}", "previewPicture", i),
                        Uid = string.Format("{0}_{1}", "stampUnique", i),
                        Stretch = Stretch.Fill,
                        AllowDrop = true
                    };
                    myCanvas.Children.Add(tmpImg);
                }

                tmpImg.Source.Freeze();
                Canvas.SetLeft(tmpImg, Math.Max(Cache.CurrentProfile.StampImage.Left, 0d));
                Canvas.SetTop(tmpImg, Math.Max(top, 0d));
                tmpImg.Height = Math.Max(Cache.CurrentProfile.StampImage.Height, 20d);
                tmpImg.Width = Math.Max(Cache.CurrentProfile.StampImage.Width, 20d);
                Panel.SetZIndex(tmpImg, 2000);
                if (i < _pdfViewerData.TotalPages)
                {
                    // Each copy sits one page step lower: the previous page height plus the 5 px
                    // gap. With a profile top of 100 and a 1000 px first page, the page 2 copy
                    // gets top 1105.
                    top += _pagesDimensions[i].Height + 5;
                }
            }
        }

        /// <summary>
        /// Hides rather than removes, so each copy keeps its position and can be shown again.
        /// </summary>
        private void switchOffSignaturesOnAllPages()
        {
            for (var i = 1; i <= _pdfViewerData.TotalPages; i++)
            {
                var image = getStampOrSigImageElement(i, "sigImage");
                if (image != null)
                {
                    image.Visibility = Visibility.Hidden;
                }
            }
        }

        private void switchOffStampsOnAllPages()
        {
            for (var i = 1; i <= _pdfViewerData.TotalPages; i++)
            {
                var image = getStampOrSigImageElement(i, "previewPicture");
                if (image != null)
                {
                    image.Visibility = Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// Shows the signature copies for the pages chosen by the location type. Without
        /// switchOffOnAllPages the changes add to what is already visible. FirstAndLastPages on a
        /// one-page document shows only page 1. For SelectedPages, the trimmed text is checked
        /// against the page count by BL.Helpers.ValidatePagesText, which fills the page list. Blank
        /// or rejected text shows nothing.
        /// </summary>
        public void SetSignaturesVisibilityOnPages(SignatureLocationDescription signLocation, bool switchOffOnAllPages)
        {
            if (switchOffOnAllPages)
            {
                switchOffSignaturesOnAllPages();
            }

            switch (signLocation.SignatureOnPagesLocation)
            {
                case SignatureLocationType.AllPages:
                    for (var i = 1; i <= _pdfViewerData.TotalPages; i++)
                    {
                        var image = getStampOrSigImageElement(i, "sigImage");
                        if (image != null)
                        {
                            image.Visibility = Visibility.Visible;
                        }
                    }
                    break;
                case SignatureLocationType.FirstAndLastPages:
                    var firstImage = getStampOrSigImageElement(1, "sigImage");
                    if (firstImage != null)
                    {
                        firstImage.Visibility = Visibility.Visible;
                    }

                    if (_pdfViewerData.TotalPages <= 1) break;

                    var lastIimage = getStampOrSigImageElement(_pdfViewerData.TotalPages, "sigImage");
                    if (lastIimage != null)
                    {
                        lastIimage.Visibility = Visibility.Visible;
                    }
                    break;
                case SignatureLocationType.FirstPage:
                    var firstImageOnly = getStampOrSigImageElement(1, "sigImage");
                    if (firstImageOnly != null)
                    {
                        firstImageOnly.Visibility = Visibility.Visible;
                    }
                    break;
                case SignatureLocationType.LastPage:
                    var lastImageOnly = getStampOrSigImageElement(_pdfViewerData.TotalPages, "sigImage");
                    if (lastImageOnly != null)
                    {
                        lastImageOnly.Visibility = Visibility.Visible;
                    }
                    break;
                case SignatureLocationType.SelectedPages:
                    var selectedPages = new List<int>();
                    if (!string.IsNullOrWhiteSpace(signLocation.SelectedPagesText) && BL.Helpers.ValidatePagesText(
                            signLocation.SelectedPagesText.Trim(' '), _pdfViewerData.TotalPages, ref selectedPages))
                    {
                        for (var i = 1; i <= _pdfViewerData.TotalPages; i++)
                        {
                            if (selectedPages.Any(page => page == i))
                            {
                                var image = getStampOrSigImageElement(i, "sigImage");
                                if (image != null)
                                {
                                    image.Visibility = Visibility.Visible;
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Same per-page visibility rules as for signatures, applied to the stamp copies.
        /// </summary>
        public void SetStampsVisibilityOnPages(SignatureLocationDescription signLocation, bool switchOffOnAllPages)
        {
            if (switchOffOnAllPages)
            {
                switchOffStampsOnAllPages();
            }

            switch (signLocation.SignatureOnPagesLocation)
            {
                case SignatureLocationType.AllPages:
                    for (var i = 1; i <= _pdfViewerData.TotalPages; i++)
                    {
                        var image = getStampOrSigImageElement(i, "previewPicture");
                        if (image != null)
                        {
                            image.Visibility = Visibility.Visible;
                        }
                    }
                    break;
                case SignatureLocationType.FirstAndLastPages:
                    var firstImage = getStampOrSigImageElement(1, "previewPicture");
                    if (firstImage != null)
                    {
                        firstImage.Visibility = Visibility.Visible;
                    }

                    if (_pdfViewerData.TotalPages <= 1) break;

                    var lastIimage = getStampOrSigImageElement(_pdfViewerData.TotalPages, "previewPicture");
                    if (lastIimage != null)
                    {
                        lastIimage.Visibility = Visibility.Visible;
                    }
                    break;
                case SignatureLocationType.FirstPage:
                    var firstImageOnly = getStampOrSigImageElement(1, "previewPicture");
                    if (firstImageOnly != null)
                    {
                        firstImageOnly.Visibility = Visibility.Visible;
                    }
                    break;
                case SignatureLocationType.LastPage:
                    var lastImageOnly = getStampOrSigImageElement(_pdfViewerData.TotalPages, "previewPicture");
                    if (lastImageOnly != null)
                    {
                        lastImageOnly.Visibility = Visibility.Visible;
                    }
                    break;
                case SignatureLocationType.SelectedPages:
                    var selectedPages = new List<int>();
                    if (!string.IsNullOrWhiteSpace(signLocation.SelectedPagesText) && BL.Helpers.ValidatePagesText(
                            signLocation.SelectedPagesText.Trim(' '), _pdfViewerData.TotalPages, ref selectedPages))
                    {
                        for (var i = 1; i <= _pdfViewerData.TotalPages; i++)
                        {
                            if (selectedPages.Any(page => page == i))
                            {
                                var image = getStampOrSigImageElement(i, "previewPicture");
                                if (image != null)
                                {
                                    image.Visibility = Visibility.Visible;
                                }
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The order matters. The signature bytes and the first-page image must both exist before
        /// copies are made, and the method stops after a message box if either is missing. Copies
        /// are created before visibility is applied, and every copy is hidden first so that only
        /// the chosen pages show.
        /// </summary>
        public void LoadSignaturesToDocument(SignatureLocationDescription signLocation)
        {
            _signatureSettingsImage = Cache.SettingsSignatureImage?.Bytes;
            if (_signatureSettingsImage == null)
            {
                _log.Warn("Cannot find signature image");
                CustomMessageBox.Show("בעיה הפרופיל", "לא נמצא קובץ החתימה עבור הפרופיל שלך\nנא לפנות לנורתווינד בבקשה", true);
                return;
            }
            var signatureImage = getStampOrSigImageElement(1, "sigImage");
            if (signatureImage == null)
            {
                _log.Warn("Cannot load signature image from DB");
                CustomMessageBox.Show("בעיה הפרופיל", "לא נמצא נתון החתימה עבור הפרופיל שלך\nנא לפנות לנורתווינד בבקשה", true);
                return;
            }
            signatureImage.Source = _signatureSettingsImage.ToBitmapImage();
            createSignaturesOnPages(signatureImage);
            SetSignaturesVisibilityOnPages(signLocation, true);
        }

        /// <summary>
        /// Sets the first-page stamp image, copies it onto every page, then hides all copies and
        /// shows only those on the chosen pages. If the first-page element is missing, it logs and
        /// shows a message box instead.
        /// </summary>
        public void LoadStampsToDocument(SignatureLocationDescription signLocation)
        {
            var profileImage = getStampOrSigImageElement(1, "previewPicture");
            if (profileImage == null)
            {
                _log.Warn("Cannot load stamp image from DB");
                CustomMessageBox.Show("בעיה הפרופיל", "לא נמצא נתון החותם עבור הפרופיל שלך\nנא לפנות לנורתווינד בבקשה", true);
                return;
            }

            // A profile without a seal falls back to the signature image, as the field builders do.
            profileImage.Source = (Cache.CurrentProfile.Seal != null ? Cache.CurrentProfile.Seal.Bytes : Cache.SettingsSignatureImage?.Bytes).ToBitmapImage();
            createStampsOnPages(profileImage);
            SetStampsVisibilityOnPages(signLocation, true);
        }

        /// <summary>
        /// Converts the first-page element with this name into a page-relative field. The page is
        /// the 1-based position of the first canvas child whose stored top-to-bottom range contains
        /// the image's top, skipping the two exactly-named images. Elements with no stored Bottom
        /// compare as NaN and only advance the count. The count therefore gives the page number
        /// only while the page images are the first children counted. A top above 5 is treated as
        /// 5, and a page past the end is capped at TotalPages.
        /// </summary>
        public SignatureImageField BuildStampOrSigImagePdfField(string stampOrSigImageName)
        {
            var myCanvas = getCanvas();
            var siImage = (Image)FindName(stampOrSigImageName);
            var page = 1;

            double top = Math.Max(Canvas.GetTop(siImage), 5);
            double diffTop = 0d;

            foreach (UIElement uiElement in myCanvas.Children)
            {
                if (uiElement.Uid != "stampUnique" && uiElement.Uid != "sigUnique")
                {
                    var pageTop = Canvas.GetTop(uiElement);
                    var pageBottom = Canvas.GetBottom(uiElement);

                    if (pageTop <= top && pageBottom >= top)
                    {
                        diffTop = Math.Abs(pageTop - top);
                        if (pageBottom - pageTop >= diffTop)
                        {
                            break;
                        }

                        diffTop = pageBottom - pageTop - 10;
                        break;
                    }

                    page++;
                }
            }

            page = Math.Min(_pdfViewerData.TotalPages, page);          

            byte[] imageBytes;
            switch (stampOrSigImageName)
            {
                case "previewPicture":
                    // Stamp fields carry the profile's seal, or the signature bytes when there is
                    // no seal. Every other name carries the signature bytes.
                    imageBytes = Cache.CurrentProfile.Seal != null ? Cache.CurrentProfile.Seal.Bytes : _signatureSettingsImage;
                    break;
                default:
                    imageBytes = _signatureSettingsImage;
                    break;
            }

            var pagesSizes = getPagesSizes();
            // Y is measured up from the page bottom. Example: page 2 has top 1010 and height 900,
            // and the image top is 1100, so diffTop is 90 and Y = 1-90/900 = 0.9. X is the canvas
            // left divided by the page width, so left 205 on an 800 px page gives about 0.256.
            // Each fraction is capped at 1.
            var res = new SignatureImageField
            {
                Height = Math.Min(siImage.ActualHeight / pagesSizes[page].Height, 1),
                Page = page,
                PageWidth = _pagesDimensions[page].Width,
                PageHeight = _pagesDimensions[page].Height,
                Width = Math.Min((siImage.Width / pagesSizes[page].Width), 1),
                Y = Math.Min(1 - diffTop / pagesSizes[page].Height, 1),
                X = Math.Min(Canvas.GetLeft(siImage) / pagesSizes[page].Width, 1),
                Image = imageBytes
            };
            return res;
        }

        /// <summary>
        /// Builds one field per page from the visible copy on that page, using that page's own
        /// image bounds and _pagesDimensions. A copy whose top is not within its own page's range
        /// is left out, and so is a hidden or collapsed copy. The fractions are worked out as in
        /// the single-image version, Y measured from the page bottom.
        /// </summary>
        public List<SignatureImageField> BuildStampOrSigImagePdfFields(string stampOrSigImageName)
        {
            var myCanvas = getCanvas();
            var result = new List<SignatureImageField>();

            for (var i = 1; i <= _pdfViewerData.TotalPages; i++)
            {
                var siImage = getStampOrSigImageElement(i, stampOrSigImageName);
                if (siImage != null && siImage.Visibility == Visibility.Visible)
                {
                    double top = Math.Max(Canvas.GetTop(siImage), 5);
                    double diffTop = 0d;

                    var pageElement = getPageImageElement(i);
                    if (pageElement != null)
                    {
                        var pageTop = Canvas.GetTop(pageElement);
                        var pageBottom = Canvas.GetBottom(pageElement);

                        if (pageTop <= top && pageBottom >= top)
                        {
                            diffTop = Math.Abs(pageTop - top);
                            if (pageBottom - pageTop < diffTop)
                            {
                                diffTop = pageBottom - pageTop - 10;
                            }

                            var imageBytes = stampOrSigImageName.StartsWith("previewPicture") && Cache.CurrentProfile.Seal != null ? Cache.CurrentProfile.Seal.Bytes : _signatureSettingsImage;
                            var res = new SignatureImageField
                            {
                                Height = Math.Min(siImage.ActualHeight / _pagesDimensions[i].Height, 1),
                                Page = i,
                                PageWidth = _pagesDimensions[i].Width,
                                PageHeight = _pagesDimensions[i].Height,
                                Width = Math.Min((siImage.Width / _pagesDimensions[i].Width), 1),
                                Y = Math.Min(1 - diffTop / _pagesDimensions[i].Height, 1),
                                X = Math.Min(Canvas.GetLeft(siImage) / _pagesDimensions[i].Width, 1),
                                Image = imageBytes
                            };
                            result.Add(res);
                        }
                    }
                }
            }

            return result;
        }

        #endregion Sig/stamps images

        /// <summary>
        /// Reads the first-page image's size and canvas position, truncating each to an int (140.7
        /// becomes 140).
        /// </summary>
        public StampOrSigImageSizeLocationAndPaging GetAnySigTypeImageLocation(string imageName)
        {
            var siImage = (Image)FindName(imageName);
            var res = new StampOrSigImageSizeLocationAndPaging
            {
                Height = (int)siImage.Height,
                Width = (int)siImage.Width,
                Left = (int)Canvas.GetLeft(siImage),
                Top = (int)Canvas.GetTop(siImage),
            };
            return res;
        }

        /// <summary>
        /// Collapses every stamp and signature image whose Uid starts with the stamp or signature
        /// prefix, including the per-page copies. They stay on the canvas but are no longer
        /// Visible, so BuildStampOrSigImagePdfFields skips them.
        /// </summary>
        public void CleanSignatureAndStampImages()
        {
            var myCanvas = getCanvas();
            foreach (UIElement uiElement in myCanvas.Children)
            {
                if (uiElement.Uid.StartsWith("stampUnique") || uiElement.Uid.StartsWith("sigUnique"))
                {
                    uiElement.Visibility = Visibility.Collapsed;
                }
            }
            svDocument.ScrollToTop();
        }

        /// <summary>
        /// Shows the file in the web view in place of the zoomable page view.
        /// CancelPrintSignedDocument switches back and removes the handler.
        /// </summary>
        public void PrintSignedDocument(string fileName)
        {
            webView.Source = new Uri(getWebViewUri(webView.CoreWebView2, fileName));            
            webView.Visibility = Visibility.Visible;
            zoomDockPanel.Visibility = Visibility.Collapsed;
            webView.SourceChanged += WebView_SourceChanged;

        }

        public void CancelPrintSignedDocument() {

            webView.SourceChanged -= WebView_SourceChanged;
            webView.Visibility = Visibility.Collapsed;
            zoomDockPanel.Visibility = Visibility.Visible;
        }

        private void WebView_SourceChanged(object sender, CoreWebView2SourceChangedEventArgs e)
        {
        }

        #endregion PDF images

        #region Event handlers

        private string getWebViewUri(CoreWebView2 webView2, string fileName)
        {
            var param = $"file:///{fileName.Replace(" ", "%20")}";
            if (webView2 == null)
            {
                    return param;
            }

            string sdkBuildVersion = this.getSdkBuildVersion();
            string runtimeVersion = this.getRuntimeVersion(webView2);

            string appPath = this.getAppPath();
            string runtimePath = this.getRuntimePath(webView2);

            return param + "?sdkBuild=" + sdkBuildVersion +
                           "&runtimeVersion=" + runtimeVersion +
                           "&appPath=" + appPath +
                           "&runtimePath=" + runtimePath;
        }


        private string getSdkBuildVersion()
        {
            string[] buildTokens = new CoreWebView2EnvironmentOptions().TargetCompatibleBrowserVersion.Split('.');
            if (buildTokens.Length != 4)
            {
                return "Invalid SDK build version";
            }
            return buildTokens[2] + "." + buildTokens[3];
        }

        private string getRuntimeVersion(CoreWebView2 webView2)
        {
            return webView2.Environment.BrowserVersionString;
        }

        private string getAppPath()
        {
            return AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
        }

        /// <summary>
        /// Returns the folder of the browser process executable. If that process can't be found or
        /// read, the exception's message text is returned in place of a path and ends up in the
        /// query string.
        /// </summary>
        private string getRuntimePath(CoreWebView2 webView2)
        {
            int pid = (int)webView2.BrowserProcessId;
            try
            {
                return Path.GetDirectoryName(Process.GetProcessById(pid).MainModule.FileName);
            }
            catch (ArgumentException e)
            {
                return e.Message;
            }
            catch (InvalidOperationException e)
            {
                return e.Message;
            }
            catch (Win32Exception e)
            {
                return e.Message;
            }
        }

        /// <summary>
        /// Ending the drag after the edge check means the next mouse move no longer moves the
        /// image.
        /// </summary>
        private void MainCanvas_OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                fixSeal(e);
                _isDragInProgress = false;
            }
            catch (Exception ex)
            {
                _log.Error("Error in MainCanvas_OnMouseUp", ex);
            }
        }

        /// <summary>
        /// An image that ends up past the canvas's right or bottom edge snaps to left 0 or top 0
        /// rather than being pulled back to the edge. Example: on an 810 px wide canvas, left 700
        /// with width 140 reaches 840, so left becomes 0.
        /// </summary>
        private void fixSeal(MouseButtonEventArgs e)
        {
            var tmpImg = findLogoElement(e);
            if (tmpImg == null)
                return;

            var myCanvas = getCanvas();
            if (tmpImg.Width + Canvas.GetLeft(tmpImg) > myCanvas.ActualWidth)
            {
                Canvas.SetLeft(tmpImg, 0);
            }
            if (tmpImg.Height + Canvas.GetTop(tmpImg) > myCanvas.ActualHeight)
            {
                Canvas.SetTop(tmpImg, 0);
            }
        }

        /// <summary>
        /// While a drag is active, moves the stamp or signature image under the pointer by the
        /// distance since _lastPoint. Body and the upper-left corner move both axes. The
        /// upper-right corner and the top edge move only vertically, and the lower-left corner and
        /// left edge only horizontally. The right, bottom and lower-right parts leave the image in
        /// place.
        /// </summary>
        private void MainCanvas_OnMouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (_isDragInProgress && _selectedElement != null && CanDrag)
                {
                    var tmpImg = findLogoElement(e);
                    if (tmpImg == null)
                        return;

                    var position = Mouse.GetPosition(getCanvas());
                    var xOffset = position.X - _lastPoint.X;
                    var yOffset = position.Y - _lastPoint.Y;
                    var elemLeft = Canvas.GetLeft(tmpImg);
                    var elemTop = Canvas.GetTop(tmpImg);
                    var elemWidth = tmpImg.Width;
                    var elemHeight = tmpImg.Height;
                    switch (_mouseHitType)
                    {
                        case HitType.Body:
                            elemLeft += xOffset;
                            elemTop += yOffset;
                            break;
                        case HitType.UL:
                            elemLeft += xOffset;
                            elemTop += yOffset;
                            break;
                        case HitType.UR:
                            elemTop += yOffset;
                            break;
                        case HitType.LL:
                            elemLeft += xOffset;
                            break;
                        case HitType.L:
                            elemLeft += xOffset;
                            break;
                        case HitType.T:
                            elemTop += yOffset;
                            break;
                        default:
                            return;
                    }

                    var myCanvas = getCanvas();
                    // The whole move is rejected if any edge would touch or leave the canvas.
                    // Example: left 1 with an x offset of -3 gives -2, so the image stays put and
                    // _lastPoint is kept.
                    if (elemWidth > 0 && elemHeight > 0 && elemLeft > 0 && (elemLeft + elemWidth) < myCanvas.ActualWidth &&
                        elemTop > 0 && (elemTop + elemHeight) < myCanvas.ActualHeight)
                    {
                        Canvas.SetLeft(tmpImg, elemLeft);
                        Canvas.SetTop(tmpImg, elemTop);
                        _lastPoint = position;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error in MainCanvas_OnMouseMove", ex);
            }
        }

        /// <summary>
        /// Maps the element under the mouse to a stamp or signature image. A name without an
        /// underscore means the first-page element. Otherwise the number after the first underscore
        /// is the page, so "sigImage_3" gives page 3's copy. Names without either prefix return
        /// null. A name with an underscore and a non-numeric tail makes int.Parse throw, and the
        /// mouse handlers' catch blocks log that.
        /// </summary>
        private Image findLogoElement(MouseEventArgs e)
        {
            var idxOfUnderscore = ((FrameworkElement)e.Source).Name.IndexOf('_');
            if (idxOfUnderscore == -1)
            {
                if (((FrameworkElement)e.Source).Name.StartsWith("sigImage"))
                {
                    return getStampOrSigImageElement(1, "sigImage");
                }

                if (((FrameworkElement)e.Source).Name.StartsWith("previewPicture"))
                {
                    return getStampOrSigImageElement(1, "previewPicture");
                }

                return null;
            }
            var imgNo = int.Parse(((FrameworkElement)e.Source).Name.Substring(idxOfUnderscore + 1,
                ((FrameworkElement)e.Source).Name.Length - idxOfUnderscore - 1));


            if (((FrameworkElement)e.Source).Name.StartsWith("sigImage"))
            {
                return getStampOrSigImageElement(imgNo, "sigImage");
            }

            if (((FrameworkElement)e.Source).Name.StartsWith("previewPicture"))
            {
                return getStampOrSigImageElement(imgNo, "previewPicture");
            }

            return null;
        }

        private Canvas getCanvas()
        {
            return (Canvas)FindName("myCanvas");
        }

        /// <summary>
        /// Page 1 is looked up through the XAML name scope. Copies made at run time only set Name
        /// and are not registered there, so they are found by scanning the canvas children for
        /// "name_n". Null means that page has no copy.
        /// </summary>
        private Image getStampOrSigImageElement(int imgNo, string imgUiElemName)
        {
            if (imgNo == 1)
            {
                return (Image)FindName(imgUiElemName);
            }

            var myCanvas = (Canvas)FindName("myCanvas");
            for (var j = 0; j < myCanvas.Children.Count; j++)
            {
                if (((FrameworkElement)myCanvas.Children[j]).Name == string.Format("{0}_{1}", imgUiElemName, imgNo))
                {
                    return (Image)myCanvas.Children[j];
                }
            }

            return null;
        }

        /// <summary>
        /// Called back by the resizing adorner when a resize ends. Top and left are pulled up to 0.
        /// The width is trimmed so the right edge stays within the canvas width, using the left
        /// read before the clamp. Example: left 700 with width 140 on an 810 px canvas becomes
        /// width 110.
        /// </summary>
        protected void resizeDone(Image imageElement)
        {
            try
            {
                if (imageElement != null)
                {
                    var myCanvas = getCanvas();
                    var top = Canvas.GetTop(imageElement);
                    if (top < 0)
                    {
                        Canvas.SetTop(imageElement, 0);
                    }

                    var bottom = Canvas.GetBottom(imageElement);
                    if (bottom > Canvas.GetBottom(myCanvas))
                    {
                        imageElement.Height = myCanvas.ActualHeight - bottom;
                    }

                    var left = Canvas.GetLeft(imageElement);
                    if (left < 0)
                    {
                        Canvas.SetLeft(imageElement, 0);
                    }

                    if (left + imageElement.Width > myCanvas.ActualWidth)
                    {
                        imageElement.Width = myCanvas.ActualWidth - left;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error in resizeDone", ex);
            }
        }

        /// <summary>
        /// The hit type is computed first, so the drag started below knows which edges to move.
        /// Pressing a stamp or signature image (first-page or copy) moves the adorner to it.
        /// Pressing the same image again keeps its adorner. Pressing anything else removes the
        /// adorner and clears the selection.
        /// </summary>
        private void MainCanvas_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var position = Mouse.GetPosition(getCanvas());
                _mouseHitType = setHitType(position, e);

                if (((FrameworkElement)e.Source).Name.StartsWith("previewPicture") || ((FrameworkElement)e.Source).Name.StartsWith("sigImage"))
                {
                    if (_selectedElement == null || _selectedElement != (e.Source as UIElement))
                    {
                        if (_selectedElement != null && _adornerLayer.GetAdorners(_selectedElement) != null)
                        {
                            _adornerLayer.Remove(_adornerLayer.GetAdorners(_selectedElement)[0]);
                        }

                        _selectedElement = e.Source as UIElement;
                        _adornerLayer = AdornerLayer.GetAdornerLayer(_selectedElement);
                        _adornerLayer.Add(new ResizingAdorner(_selectedElement, resizeDone));
                    }

                    _lastPoint = position;
                    _isDragInProgress = true;
                }
                else
                {
                    if (_selectedElement != null)
                    {
                        _adornerLayer.Remove(_adornerLayer.GetAdorners(_selectedElement)[0]);
                        _selectedElement = null;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error in MainCanvas_OnMouseDown", ex);
            }
        }

        /// <summary>
        /// Classifies the point against the image's rectangle using 10 px bands at each edge. The
        /// left band is checked before the right, and the top before the bottom. Example: an image
        /// at 100,200 sized 140x70 and a point at 105,265 is 5 px from the left and 5 px from the
        /// bottom, which gives LL. A point outside the rectangle gives None.
        /// </summary>
        private HitType setHitType(Point point, MouseButtonEventArgs e)
        {
            var preview = findLogoElement(e);
            if (preview == null)
                return HitType.None;

            var left = Canvas.GetLeft(preview);
            var top = Canvas.GetTop(preview);
            var right = left + preview.Width;
            var bottom = top + preview.Height;
            if (point.X < left || point.X > right || point.Y < top || point.Y > bottom)
            {
                return HitType.None;
            }

            if (point.X - left < 10)
            {
                if (point.Y - top < 10)
                {
                    return HitType.UL;
                }

                if (bottom - point.Y < 10)
                {
                    return HitType.LL;
                }

                return HitType.L;
            }

            if (right - point.X < 10)
            {
                if (point.Y - top < 10)
                {
                    return HitType.UR;
                }

                if (bottom - point.Y < 10)
                {
                    return HitType.LR;
                }

                return HitType.R;
            }

            if (point.Y - top < 10)
            {
                return HitType.T;
            }

            if (bottom - point.Y < 10)
            {
                return HitType.B;
            }

            return HitType.Body;
        }

        private void MainCanvas_RightMouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var position = Mouse.GetPosition(getCanvas());
                // A right click jumps the first-page signature to the click point when the
                // selected image is the first-page signature element. Otherwise it jumps the
                // first-page stamp. The image is pulled back so it fits. Example: on an 810 px
                // wide canvas, a click at x 750 with a 140 px image gives left 670.
                if (e.Source != previewPicture && _selectedElement != null)
                {
                    var elem = _selectedElement == sigImage
                        ? getStampOrSigImageElement(1, "sigImage")
                        : getStampOrSigImageElement(1, "previewPicture");
                    var myCanvas = getCanvas();
                    var elemWidth = elem.Width;
                    var elemHeight = elem.Height;
                    var elemLeft = position.X;
                    var elemTop = position.Y;

                    if (elemLeft + elemWidth > myCanvas.ActualWidth)
                    {
                        elemLeft = myCanvas.ActualWidth - elemWidth;
                    }

                    if (elemTop + elemHeight > myCanvas.ActualHeight)
                    {
                        elemTop = myCanvas.ActualHeight - elemHeight;
                    }

                    Canvas.SetLeft(elem, elemLeft);
                    Canvas.SetTop(elem, elemTop);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error in MainCanvas_RightMouseDown", ex);
            }
        }

        /// <summary>
        /// Applies the same past-the-edge snap as the left button release.
        /// </summary>
        private void MainCanvas_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                fixSeal(e);
            }
            catch (Exception ex)
            {
                _log.Error("Error in MainCanvas_MouseRightButtonUp", ex);
            }
        }

        /// <summary>
        /// Adds a check box over the field's rectangle with the same fraction-to-pixel placement.
        /// The Uid "checkBox_i" matches the "check" prefix that SavePdfFields looks for.
        /// </summary>
        private void createCheckBoxFieldsInUI(CheckBoxField checkBoxField, int i, bool readOnlyMode)
        {
            var imageElement = (Image)getPageImageElement(checkBoxField.Page);
            var checkBox = new CheckBox
            {
                Uid = string.Format("checkBox_{0}", i),
                Height = checkBoxField.Height * imageElement.Source.Height,
                Width = checkBoxField.Width * imageElement.Source.Width,
                IsChecked = checkBoxField.IsChecked,
                IsEnabled = !readOnlyMode
            };

            myCanvas.Children.Add(checkBox);
            var pageOffset = getPageTopOffset(checkBoxField.Page);
            Canvas.SetLeft(checkBox, checkBoxField.X * imageElement.Source.Width + 5);
            Canvas.SetTop(checkBox, pageOffset + checkBoxField.Y * imageElement.Source.Height + 5);
        }

        #endregion Event handlers

        #region Helpers

        /// <summary>
        /// Linear search for the page image whose Uid is "Image_n". Returns null when the page has
        /// no image.
        /// </summary>
        private UIElement getPageImageElement(int page)
        {
            UIElement pageImageElement = null;
            foreach (UIElement element in myCanvas.Children)
            {
                if (element.Uid == string.Format("{0}{1}", "Image_", page))
                {
                    pageImageElement = element;
                    break;
                }
            }

            return pageImageElement;
        }

        /// <summary>
        /// Sums the heights of the earlier pages plus a 5 px gap after each. Page 1 gives 0. Page 3
        /// after pages of 1000 and 900 px gives 1910, and adding the 5 px top margin gives page 3's
        /// image top of 1915.
        /// </summary>
        private double getPageTopOffset(int page)
        {
            double yOffset = 0;
            for (var i = 1; i < page; i++)
            {
                yOffset += _pagesDimensions[i].Height + 5;
            }

            return yOffset;
        }

        #endregion Helpers

        /// <summary>
        /// Viewbox size right after the pages were built, and the canvas height-to-width ratio that
        /// keeps zoom steps in proportion.
        /// </summary>
        private double zoomBoxInitialWidth;
        private double zoomBoxInitialHeight;
        private double zoomHeightToWidthRatio;

        /// <summary>
        /// Grows or shrinks the viewbox by delta in width and by delta times the ratio in height.
        /// The step is skipped when adding delta to either current size would go below 0.
        /// </summary>
        private void UpdateViewBox(double delta)
        {
            if (zoomViewbox.Width + delta >= 0 && zoomViewbox.Height + delta >= 0)
            {
                zoomViewbox.Width += delta;
                zoomViewbox.Height += (delta * zoomHeightToWidthRatio);
            }
        }

        /// <summary>
        /// Passing null event arguments makes the slider handler take its reset branch.
        /// </summary>
        private void btnReturnZoom_Click(object sender, RoutedEventArgs e)
        {
            ZoomSlider_ValueChanged(sender, null);
        }

        /// <summary>
        /// The null check covers calls made before the named viewbox is connected. A value of 1 or
        /// null arguments restores the built size. Any other change is turned into a width change
        /// of 250 px per unit. For example, moving from 1 to 1.2 adds 50 px of width and 50 times
        /// the ratio of height. Steps add up, so reaching a value by different paths can give
        /// different sizes.
        /// </summary>
        private void ZoomSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (zoomViewbox != null)
            {
                if (e == null || e.NewValue == 1)
                {
                    zoomViewbox.Width = zoomBoxInitialWidth;
                    zoomViewbox.Height = zoomBoxInitialHeight;
                    zoomSlider.Value = 1;
                }
                else
                {
                    UpdateViewBox((e.NewValue - e.OldValue) * 250);
                }
            }
        }

    }
}
