/*
 * Shows notarial templates in two linked combo boxes: cbEventType lists groups by template type,
 * and cbLanguage lists the templates of the chosen group. LoadTemplatesToTable reads templates
 * from the business layer for the current source (shared Remote or personal Manually), filters
 * them by mode and builds the groups. Picking a template stores it in btnEditTemplate.Tag, which
 * the edit, download and delete handlers read back. The mode set by InitViewByMode decides what a
 * pick does: reveal action buttons, load the PDF into Cache for signature placement, or hand the
 * template to the add-event view model. Deleting asks for confirmation first, then reloads the
 * shared source.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Common.Enums;
using Common.Interfaces;
using Common.Models;
using Microsoft.Win32;
using NotaryArchiveUI.View;
using NotaryArchiveUI.View.NotaryServices.NotaryEvents;
using NotaryArchiveUI.View.NotaryServices.Settings;
using NotaryArchiveUI.ViewModel;
using UserSettings = Common.Models.UserSettings;

namespace NotaryArchiveUI.View.NotaryServices.Templates
{
    /// <summary>
    /// Interaction logic for UCTemplates.xaml
    /// </summary>
    public partial class UCTemplates : UserControl
    {
        #region Private
        private readonly IBL _bl;
        private readonly ILogs _log;
        private readonly IFileSystem _fileSystem;

        /// <summary>
        /// Set by InitViewByMode. LoadTemplatesToTable reads it to decide filtering, and the
        /// selection and edit handlers read it to decide what picking a template does.
        /// </summary>
        private TemplateViewMode _currentMode;
        /// <summary>
        /// Every reload reads templates from this source. Each place that switches it also writes
        /// it to _addEventVM.TempSourceP so the two agree.
        /// </summary>
        private SearchTemplateSource _currentSearchTemplateSource;
        /// <summary>
        /// Templates from the last read, after the mode filter; the groups are built from this
        /// sequence.
        /// </summary>
        private IEnumerable<Template> _templates;

        /// <summary>
        /// The full groups built by the last load. The current lists are rebuilt from this each
        /// time a group is chosen.
        /// </summary>
        private List<TemplateTypeList> _originalTemplateTypeLists;
        /// <summary>
        /// Bound to cbEventType. Holds copies of the groups in which only the chosen group has its
        /// Templates filled in from the original list.
        /// </summary>
        private List<TemplateTypeList> _currentTemplateTypeLists;
        private string _activeTemplateName;
        /// <summary>
        /// Holds the template between the delete click and the confirmation callback: DeleteAction
        /// deletes it, and CancelDeleteAction clears it.
        /// </summary>
        private Template _templateToDelete;
        #endregion
        #region Public

        /// <summary>
        /// Set when this control is shown for signature placement; the code checks it for null
        /// before use.
        /// </summary>
        public UCSetSigPosition UCSetSigPosition { get; set; }
        /// <summary>
        /// View model of the add-event flow. Its EventTypeP drives the SelectionFromAddEvent
        /// filter, and this control writes the source, mode and chosen event name into it.
        /// </summary>
        private AddEventVM _addEventVM = Helper.GetUserControl<AddEventVM>();

        /// <summary>
        /// The first load runs before _currentMode is assigned, so it uses the field's initial
        /// value. Any failure here is only logged.
        /// </summary>
        public UCTemplates(ILogs log, IBL bl, IFileSystem fileSystem)
        {
            try
            {
                InitializeComponent();
                _bl = bl;
                _log = log;
                _fileSystem = fileSystem;
                _currentSearchTemplateSource = SearchTemplateSource.Remote;
                this.PreviewKeyDown += new KeyEventHandler(handleEsc);
                LoadTemplatesToTable();
                _currentMode = TemplateViewMode.TemplatesEditView;
            }
            catch (Exception e)
            {
                _log.Error("Error in UCTemplates constructor: " + e);
            }
        }
        /// <summary>
        /// Reapplies the current mode; the passed view is not used. Its signature matches the back
        /// callback given to UCViewTemplate in btnEditTemplate_Click.
        /// </summary>
        public void InitViewByMode(UCViewTemplate ucViewTemplate)
        {
            InitViewByMode(_currentMode);
        }
        /// <summary>
        /// Resets the control for a mode: the shared tab is highlighted, the action buttons are
        /// hidden, the source returns to Remote and the frames are collapsed. For
        /// SelectionFromAddEvent it also reloads the lists and can preselect the group whose
        /// Description equals activeTemplateName.
        /// </summary>
        public void InitViewByMode(TemplateViewMode mode, string activeTemplateName = "")
        {
            try
            {
                // Same styling as btnTemplatesReadyForSigning_Click: the shared-templates tab gets
                // the clicked icon and blue text, and the personal tab returns to the plain icon
                // and the lighter blue.
                imgTemplatesIcon.Source =
                   new BitmapImage(new Uri("pack://application:,,,/Images/icon-file-text_clicked.png"));
                imgMyTemplatesIcon.Source =
                    new BitmapImage(new Uri("pack://application:,,,/Images/icon-ui-user.png"));
                btnTemplatesReadyForSigning.Foreground =
                    new SolidColorBrush(Colors.Blue);
                btnMyTemplates.Foreground =
                    (Brush)new BrushConverter().ConvertFrom("#30BBDE");
                _currentMode = mode;
                btnTemplatesReadyForSigning.Visibility = btnMyTemplates.Visibility = Visibility.Visible;
                // The action buttons stay hidden until a template is picked in cbLanguage.
                btnEditTemplate.Visibility =
                    btnDeleteTemplate.Visibility = btnDownloadTemplate.Visibility = Visibility.Hidden;
                // Lists that hold personal templates are reloaded with the shared ones, the source
                // set below, and the template box is emptied. SelectionFromAddEvent reloads them
                // further down in any case.
                if (_currentSearchTemplateSource == SearchTemplateSource.Manually && mode != TemplateViewMode.SelectionFromAddEvent)
                {
                    _currentSearchTemplateSource = SearchTemplateSource.Remote;
                    LoadTemplatesToTable();
                    cbLanguage.ItemsSource = null;
                }
                // Setting Text shows the placeholder labels in both boxes until something is
                // chosen.
                cbEventType.Text = "סוג אישור נוטריוני";
                cbLanguage.Text = "שפה";
                // Otherwise only SelectionFromAddEvent reloads the lists after this reset to
                // Server. The other modes keep whatever cbEventType was last bound to.
                _addEventVM.TempSourceP = _currentSearchTemplateSource = SearchTemplateSource.Remote;
              
 
                // The add-event view model gets the same mode so its own logic matches this view.
                _addEventVM.TemplateViewModeP = mode;
                btnOk.Content = "הבא";
                tbBackOrReturn.Text = "חזרה";
                borderTemplates.BorderThickness = new Thickness(0);
                // TemplateSelectionView runs inside UCSetSigPosition. It has no search, and its
                // back button reads as close and collapses the host frame.
                if (mode == TemplateViewMode.TemplateSelectionView)
                {

                    btnSearch.Visibility = Visibility.Hidden;
                    btnBack.Visibility = Visibility.Visible;
                    tbBackOrReturn.Text = "סגור";
                    borderTemplates.BorderThickness = new Thickness(2);
                }
                else if (mode == TemplateViewMode.TemplatesEditView)
                {
                    btnBack.Visibility = Visibility.Hidden;
                }
                else if (mode == TemplateViewMode.SelectionFromAddEvent)
                {

                    // Inside add-event the title, search and back button are hidden, and the
                    // OK/cancel strip is shown in their place.
                    tbTitle.Visibility =
                    btnSearch.Visibility =
                    btnBack.Visibility = Visibility.Hidden;
                   
                    spButtons.Visibility = Visibility.Visible;
                    // _currentMode already holds SelectionFromAddEvent here, so this reload
                    // applies the event-type filter in LoadTemplatesToTable.
                    LoadTemplatesToTable();
                    if (!string.IsNullOrEmpty(activeTemplateName))
                    {
                        // Preselects the group whose Description matches the given name. Only the
                        // first match is used.
                        foreach (var item in cbEventType.Items)
                        {
                            if ((item as TemplateTypeList).Description == activeTemplateName)
                            {
                                cbEventType.SelectedValue = item;
                                break;
                            }
                        }
                    }



                    // OK in this mode reads as confirm rather than next, because btnOk_Click hands
                    // the template straight to the add-event view model.
                    borderTemplates.BorderThickness = new Thickness(1);
                    btnOk.Content = "אישור";


                }
                // Collapses the viewer and search frames so the lists are visible again.
                frameTemplateView.Visibility = frameSearch.Visibility = Visibility.Collapsed;

                // Reads the user settings on each call and prompts for notary details when
                // LicenseNumber is empty or whitespace. The prompt does not stop the view from
                // initialising.
                if (string.IsNullOrWhiteSpace(_bl.Settings.ReadUserSettingsDB().LicenseNumber))
                {
                    CustomMessageBox.Show("תבניות", "אנא עדכן בהגדרות את פרטי הנוטריון");
                }
            }
            catch (Exception e)
            {
                _log.Error("Error in UCTemplates InitViewByMode: " + e);
            }
        }
        #region Handlers
        /// <summary>
        /// Only closes anything in TemplateSelectionView, where it collapses the host's template
        /// list frame.
        /// </summary>
        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            if (UCSetSigPosition != null && _currentMode == TemplateViewMode.TemplateSelectionView)
            {
                UCSetSigPosition.frameTemplatesList.Visibility = Visibility.Collapsed;
            }
        }


        /// <summary>
        /// Stores the picked template in btnEditTemplate.Tag for the edit, download and delete
        /// handlers. A null selection, as happens when ItemsSource is cleared, is ignored.
        /// </summary>
        private void cbLanguage_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (((sender as ComboBox).SelectedItem as Template) != null)
                {
                    var selItem = (sender as ComboBox).SelectedItem as Template;
                  

                    btnEditTemplate.Tag = selItem;
                    switch (_currentMode)
                    {
                        case TemplateViewMode.TemplatesEditView:



                            btnEditTemplate.Visibility =
                            btnEditTemplate.Visibility =
                            btnDeleteTemplate.Visibility =
                            btnDownloadTemplate.Visibility = Visibility.Visible;
                            // Delete is offered only for personal templates; shared ones can be
                            // viewed and downloaded but not deleted.
                            if (_currentSearchTemplateSource == SearchTemplateSource.Remote)
                            {
                                btnDeleteTemplate.Visibility = Visibility.Hidden;
                            }

                            break;
                        case TemplateViewMode.TemplateSelectionView:
                            // Reads the full template, whose file bytes go to Cache, then asks the
                            // signature view to rebuild its page images from that PDF.
                            var currentTemplate = _bl.Templates.ReadTemplate(selItem);
                            Cache.PdfDocument = currentTemplate.FileData.Bytes;
                            Cache.TemplateName = currentTemplate.Name;
                            if (UCSetSigPosition != null)
                                UCSetSigPosition.LoadPdfImagesStampAndSig();


                            break;
                        case TemplateViewMode.CustomerDocumentSignature:
                            btnEditTemplate.Visibility =
                        
                                btnEditTemplate.Visibility =
                                btnDeleteTemplate.Visibility =
                                btnDownloadTemplate.Visibility = Visibility.Visible;
                            if (_currentSearchTemplateSource == SearchTemplateSource.Remote)
                            {
                                btnDeleteTemplate.Visibility = Visibility.Hidden;
                            }
                            break;

                        default:
                            break;

                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error in UCTemplates cbLanguage_OnSelectionChanged: " + ex);
            }
           
        }

        /// <summary>
        /// Adds a group for type value i only when at least one loaded template has that type, so
        /// empty types never appear in cbEventType.
        /// </summary>
        private void addTemplateToList(List<TemplateTypeList> l, int i)
        {
            if (_templates.Any(x => (int)x.Type == i))
            {
                l.Add(new TemplateTypeList((TemplateType)i, _templates));
            }
        }

        /// <summary>
        /// Reloads the group lists for the current source and mode and rebinds cbEventType.
        /// templateName is passed through to the business layer read. Any failure is logged and the
        /// previous lists stay bound.
        /// </summary>
        public void LoadTemplatesToTable(string templateName = "")
        {
            try
            {
                _templates = _bl.Templates.ReadTemplates(templateName, _currentSearchTemplateSource);
                if (_currentMode == TemplateViewMode.SelectionFromAddEvent)
                {
                    // For add-event, a non-Other event type hides All and Other templates, and an
                    // Other event shows only Other templates.
                    if (_addEventVM.EventTypeP != TemplateType.Other)
                    {
                        _templates = _templates.Where(x => x.Type != TemplateType.All && x.Type != TemplateType.Other);
                    }
                    else
                    {
                        _templates = _templates.Where(x => x.Type == TemplateType.Other);
                    }
                }

                List<TemplateTypeList> l = new List<TemplateTypeList>();
                // Candidate type values are -1 and 1 through 15, with 0 skipped, so groups appear
                // in numeric order. Example: templates of types 3 and -1 give the groups -1 then
                // 3.
                for (var i = -1; i < 16; i++)
                {
                    if (i == 0) continue;
                    addTemplateToList(l, i);
                }
                
                // ToList makes a separate list, so later changes to the current lists do not
                // change this one.
                _originalTemplateTypeLists = l.ToList();
                // The bound list gets copies without templates; a group's templates are filled in
                // only when that group is chosen.
                _currentTemplateTypeLists = resetTemplates(l);
                cbEventType.ItemsSource = _currentTemplateTypeLists;
            }
            catch (Exception e)
            {
                _log.Error("Error in UCTemplates LoadTemplatesToTable: " + e);
            }
          
        }

        /// <summary>
        /// Copies only Description and Type from each group. The Templates of the source groups are
        /// not carried over, which lets callers fill in just one group afterwards.
        /// </summary>
        private List<TemplateTypeList> resetTemplates(List<TemplateTypeList> templateTypeLists)
        {
            List<TemplateTypeList> listToReturn = new List<TemplateTypeList>();
            foreach (var item in templateTypeLists)
            {
                listToReturn.Add(new TemplateTypeList()
                {
                    Description = item.Description,
                    Type = item.Type,
                });
            }

            return listToReturn;
        }

        private void handleEsc(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Opens the search control in frameSearch and gives it a reference to this control through
        /// SetUCTemplates.
        /// </summary>
        private void btnSearch_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var ucTemplateSerarch = Helper.GetUserControl<UCTemplateSearch>();
                ucTemplateSerarch.SetUCTemplates = this;
                frameSearch.Visibility = Visibility.Visible;
                frameSearch.Navigate(ucTemplateSerarch);
            }
            catch (Exception ex)
            {
                _log.Error("Error in UCTemplates btnSearch_OnClick: " + ex);
            }
            
        }

        /// <summary>
        /// Switches to personal templates with the opposite tab styling. Tag is cleared so no
        /// earlier pick can be edited. Unlike the shared tab, the template box is filled at once
        /// from the first group.
        /// </summary>
        private void btnMyTemplates_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                imgTemplatesIcon.Source =
                    new BitmapImage(new Uri("pack://application:,,,/Images/icon-file-text.png"));
                imgMyTemplatesIcon.Source =
                    new BitmapImage(new Uri("pack://application:,,,/Images/icon-ui-user_clicked.png"));
                btnMyTemplates.Foreground =
                    new SolidColorBrush(Colors.Blue);
                btnTemplatesReadyForSigning.Foreground =
                    (Brush)new BrushConverter().ConvertFrom("#30BBDE");

                btnEditTemplate.Visibility =
                btnEditTemplate.Visibility =
                btnDeleteTemplate.Visibility =
                btnDownloadTemplate.Visibility = Visibility.Hidden;
                btnEditTemplate.Tag = null;
                _addEventVM.TempSourceP = _currentSearchTemplateSource = SearchTemplateSource.Manually;
                LoadTemplatesToTable();
                cbEventType.Text = "סוג אישור נוטריוני";
                cbLanguage.Text = "שם התבנית";
                // With no personal templates the template box is bound to the emptied group list,
                // so it shows nothing.
                if (cbEventType.Items.Count == 0)
                {
                    _currentTemplateTypeLists.Clear();
                    cbLanguage.ItemsSource = _currentTemplateTypeLists;
                }
                else
                {
                    // Uses the first group without selecting it in cbEventType. Only that group's
                    // templates are restored, and they are bound as a new list.
                    var source = cbEventType.Items[0] as TemplateTypeList;
                    _currentTemplateTypeLists = resetTemplates(_currentTemplateTypeLists);
                    _currentTemplateTypeLists.First(x => x.Type == source.Type).Templates = _originalTemplateTypeLists.First(x => x.Type == source.Type).Templates;
                    cbLanguage.ItemsSource = _currentTemplateTypeLists.First(x => x.Type == source.Type).Templates.ToList();
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error in UCTemplates btnMyTemplates_Click: " + ex);
            }
          
        }

        /// <summary>
        /// Returns to the shared templates and restores the default tab styling and placeholders.
        /// Tag is cleared so the hidden action buttons cannot act on an earlier pick.
        /// </summary>
        private void btnTemplatesReadyForSigning_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                imgTemplatesIcon.Source =
                    new BitmapImage(new Uri("pack://application:,,,/Images/icon-file-text_clicked.png"));
                imgMyTemplatesIcon.Source =
                    new BitmapImage(new Uri("pack://application:,,,/Images/icon-ui-user.png"));
                btnTemplatesReadyForSigning.Foreground =
                    new SolidColorBrush(Colors.Blue);
                btnMyTemplates.Foreground =
                    (Brush)new BrushConverter().ConvertFrom("#30BBDE");
                btnEditTemplate.Visibility =
                    btnEditTemplate.Visibility =
                    btnDeleteTemplate.Visibility =
                    btnDownloadTemplate.Visibility = Visibility.Hidden;
                btnEditTemplate.Tag = null;
                _addEventVM.TempSourceP = _currentSearchTemplateSource = SearchTemplateSource.Remote;
                LoadTemplatesToTable();
                // The template box is filled again when a group is chosen.
                cbLanguage.ItemsSource = null;
                cbEventType.Text = "סוג אישור נוטריוני";
                cbLanguage.Text = "שפה";
            }
            catch (Exception ex)
            {
                _log.Error("Error in UCTemplates btnTemplatesReadyForSigning_Click: " + ex);
            }
           
        }
        /// <summary>
        /// Also serves as the OK handler. In SelectionFromAddEvent it hands the picked template to
        /// the add-event view model and closes this panel; in other modes it opens the template in
        /// UCViewTemplate.
        /// </summary>
        private void btnEditTemplate_Click(object sender, RoutedEventArgs e)
        {


            
            try
            {

                // The tabs are hidden while a template is open; InitViewByMode shows them again.
                btnMyTemplates.Visibility =
                    btnTemplatesReadyForSigning.Visibility = Visibility.Hidden;
                var selectedTemplate = btnEditTemplate.Tag as Template;
                

                if (selectedTemplate != null)
                {
                    if (_currentMode == TemplateViewMode.SelectionFromAddEvent)
                    {
                        var vm = Helper.GetUserControl<AddEventVM>();
                        // Earlier concatenated files are cleared before the new template becomes
                        // the confirmation file.
                        if (vm.ConcatenatedFilesP != null)
                        {
                            vm.ConcatenatedFilesP.Clear();
                        }
                        
                        // The Tag holds the list entry, so the full template with its file data is
                        // read again before it is copied into the view model.
                        vm.TemplateP = _bl.Templates.ReadTemplate(selectedTemplate);
                        vm.TemplateIdP = vm.TemplateP.Id;
                        vm.NotaryConfirmationFileNameP = vm.TemplateP.Name;
                        vm.NotaryConfirmationFileP = vm.TemplateP.FileData;
                        vm.ErrorTextP = "";
                        var ucAddEvent = Helper.GetUserControl<UCAddEvent>();
                        var currentEventSource = cbEventType.SelectedItem as TemplateTypeList;
                        // The event type and names change only when the chosen group differs from
                        // the view model's current event type.
                        if (currentEventSource != null && vm.EventTypeP != currentEventSource.Type)
                        {
                            vm.EventTypeP = currentEventSource.Type;
                            vm.ConfirmationTypeP = currentEventSource.Description;
                            _addEventVM.EventNameP = currentEventSource.Description;
                        }
                        // Collapsing frameCalc closes this panel and returns to the add-event
                        // form.
                        ucAddEvent.frameCalc.Visibility = Visibility.Collapsed;
                        return;
                    }
                    var template = _bl.Templates.ReadTemplate(selectedTemplate);
                    var ucViewTemplate = Helper.GetUserControl<UCViewTemplate>();
                    // Coming back from the viewer calls InitViewByMode, which resets this control
                    // to its current mode.
                    ucViewTemplate.SetBackEvent = InitViewByMode;
                    // True only for shared templates opened in the edit view; the viewer gets this
                    // flag together with the mode and source.
                    bool isFile =
                        _currentMode == TemplateViewMode.TemplatesEditView &&
                        _currentSearchTemplateSource == SearchTemplateSource.Remote;
                    ucViewTemplate.LoadPdf(template, _currentMode, isFile, _currentSearchTemplateSource);
                    ucViewTemplate.SaveSearchTemplateSource(_currentSearchTemplateSource);
                    frameTemplateView.Navigate(ucViewTemplate);
                    frameTemplateView.Visibility = Visibility.Visible;

                }
            }
            catch (Exception ex)
            {
                _log.Error("Error in UCTemplates btnEditTemplate_Click: " + ex);
                // A failure to open is reported to the user as well as logged, unlike most
                // handlers here, which only log.
                CustomMessageBox.Show("בעיה עריכת תבנית אישית", "קיים אי סינכרון בין בסיס נתונים ומערכת קבצים");
            }
        }
        

        /// <summary>
        /// Rebuilds the current lists so only the chosen group carries templates, binds that
        /// group's templates to cbLanguage and hides the action buttons until a template is picked.
        /// First throws if the type is not in a list; that exception is caught and logged.
        /// </summary>
        private void cbEventType_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if ((sender as ComboBox).SelectedItem is TemplateTypeList)
                {
                    var source = (sender as ComboBox).SelectedItem as TemplateTypeList;

                    _currentTemplateTypeLists = resetTemplates(_currentTemplateTypeLists);
                    _currentTemplateTypeLists.First(x => x.Type == source.Type).Templates = _originalTemplateTypeLists.First(x => x.Type == source.Type).Templates;
                    // The placeholder matches the source: the template-name label for personal
                    // templates and the language label for shared ones.
                    cbLanguage.Text = _currentSearchTemplateSource == SearchTemplateSource.Manually ? "שם התבנית" : "שפה";
                    if (cbEventType.Items.Count == 0)
                    {
                        _currentTemplateTypeLists.Clear();
                        cbLanguage.ItemsSource = _currentTemplateTypeLists;
                    }
                    else
                    {
                        cbLanguage.ItemsSource = _currentTemplateTypeLists.First(x => x.Type == source.Type).Templates.ToList();
                    }


                    btnEditTemplate.Visibility =
                        btnEditTemplate.Visibility =
                            btnDeleteTemplate.Visibility =
                                btnDownloadTemplate.Visibility = Visibility.Hidden;
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error in UCTemplates cbEventType_OnSelectionChanged: " + ex);
            }
          

        }



        /// <summary>
        /// Reads the full template and saves its bytes to a path chosen in a save dialog. The
        /// dialog suggests the template's name, and a success message follows the write.
        /// </summary>
        private void btnDownloadTemplate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var selectedTemplate = btnEditTemplate.Tag as Template;

                if (selectedTemplate != null)
                {
                    var template = _bl.Templates.ReadTemplate(selectedTemplate);
                    
                    var saveFileDialog = new SaveFileDialog
                    {
                        Filter = "Pdf Files|*.pdf",
                        Title = "Save an PDF File",
                        FileName = selectedTemplate.Name 
                    };
                    bool? resultFlag = saveFileDialog.ShowDialog();
                    if (resultFlag == true)
                    {
                        // If the chosen extension in lower case differs from the stored one, the
                        // stored extension replaces it. Example: "deed.txt" becomes "deed.pdf"
                        // when Extension is ".pdf", while "Deed.PDF" is kept. A null directory
                        // becomes "", so Combine returns the bare file name.
                        saveFileDialog.FileName = _fileSystem.Path.GetExtension(saveFileDialog.FileName).ToLower() != template.FileData.Extension ? _fileSystem.Path.Combine(_fileSystem.Path.GetDirectoryName(saveFileDialog.FileName) ?? "", _fileSystem.Path.GetFileNameWithoutExtension(saveFileDialog.FileName) + template.FileData.Extension) : saveFileDialog.FileName;
                        // WriteAllBytes replaces any existing file at that path.
                        _fileSystem.File.WriteAllBytes(saveFileDialog.FileName, template.FileData.Bytes);
                        CustomMessageBox.Show("הורדת תבנית", "הורדת תבנית בוצעה בהצלחה",false);
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error in UCTemplates btnDownloadTemplate_Click: " + ex);
                CustomMessageBox.Show("בעיה הורדת תבנית אישית", "קיים אי סינכרון בין בסיס נתונים ומערכת קבצים");
            }

        }

        /// <summary>
        /// Scrolls the viewer itself by the wheel delta and marks the event handled so inner
        /// controls do not take the wheel. Example: offset 300 and delta 120 give offset 180,
        /// moving up.
        /// </summary>
        private void svTemplates_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {

            var scrollViewer = (ScrollViewer)sender;
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        /// <summary>
        /// Leaves the template picker without changes: the add-event form is shown again and this
        /// panel's frame is collapsed.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                UCAddEvent ucAddEvent = Helper.GetUserControl<UCAddEvent>();

                ucAddEvent.frameAddEvent.Visibility = Visibility.Visible;
                ucAddEvent.frameCalc.Visibility = Visibility.Collapsed;

            }
            catch (Exception ex)
            {
                _log.Error("Error in UCTemplates btnCancel_Click: " + ex);
            }
            
        }

        /// <summary>
        /// Shares the edit handler, which already catches and reports its own errors.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                btnEditTemplate_Click(sender, e);
            }
            catch (Exception ex)
            {
                _log.Error("Error in UCTemplates btnOk_Click: " + ex);
            }
        }

        /// <summary>
        /// Stores the picked template and opens an OK/Cancel box whose callbacks are DeleteAction
        /// and CancelDeleteAction. Nothing is deleted until OK is chosen.
        /// </summary>
        private void btnDeleteTemplate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var selectedTemplate = btnEditTemplate.Tag as Template;
                _templateToDelete = selectedTemplate;
                if (_templateToDelete != null)
                {
                    CustomMessageBoxOKCancel.Show("מחיקת תבנית", $"האם למחוק את התבנית\n'{selectedTemplate.Name}'", false, DeleteAction, CancelDeleteAction, "אישור", "ביטול");
                }
               
            }
            catch (Exception ex)
            {
                _log.Error("Error in UCTemplates btnDeleteTemplate_Click: " + ex);
            }
        }

        public void CancelDeleteAction()
        {
            _templateToDelete = null;
        }

        public void DeleteAction()
        {
            try
            {

                if (_templateToDelete != null)
                {
                    // Deletes through the business layer, then reloads the lists with the current
                    // source so the removed template disappears.
                    _bl.Templates.DeleteTempalte(_templateToDelete);
                    LoadTemplatesToTable("");
                    if (cbEventType.Items.Count == 0)
                    {
                        _currentTemplateTypeLists.Clear();
                        cbLanguage.ItemsSource = _currentTemplateTypeLists;
                    }
                    else
                    {
                        _currentTemplateTypeLists = resetTemplates(_currentTemplateTypeLists);
                        // Fills the templates of the first group only; the template box is rebound
                        // later by the mode reset.
                        _currentTemplateTypeLists.First().Templates = _originalTemplateTypeLists.First().Templates;
                    }
                    btnDeleteTemplate.Visibility = Visibility.Hidden;
                    // InitViewByMode sets the source to Server, reloads the lists with it and
                    // empties the template box. The source is set again below before the reload
                    // so both agree.
                    InitViewByMode(_currentMode);
                    // After the reset, Tag is cleared so the deleted template cannot be edited or
                    // downloaded from a stale pick.
                    btnEditTemplate.Tag = null;
                    _addEventVM.TempSourceP= _currentSearchTemplateSource = SearchTemplateSource.Remote;
                    LoadTemplatesToTable();
                    cbEventType.Text = "סוג אישור נוטריוני";
                    cbLanguage.Text = "שפה";
                    // The success message comes only after the lists and placeholders are reset to
                    // the shared source.
                    CustomMessageBox.Show("התבנית נמחקה בהצלחה", "", false);
                }

                
            }
            catch (Exception ex)
            {
                _log.Error("Error in UCTemplates DeleteAction: " + ex);
            }
        }

        #endregion

        #endregion

    }

}
