/*
 * Collects a name for a new template and saves it as a manually added template, built from the
 * file data given to Init, then resets the parent templates screen. Init must run before OK is
 * clicked, because the OK handler reads the stored template's Type and file data. After a
 * successful save the parent's list is reloaded, its view frame and edit and download buttons are
 * hidden, two other parent buttons are shown, and DoClose is invoked. Back only closes the control
 * and collapses the parent's frame.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Common.Enums;
using Common.Interfaces;
using Common.Models;

namespace NotaryArchiveUI.View.NotaryServices.Templates
{
    /// <summary>
    /// Interaction logic for UCSaveNewTemplateName.xaml
    /// </summary>
    public partial class UCSaveNewTemplateName : UserControl
    {
        private readonly IBL _bl;
        private readonly ILogs _log;
        private readonly UCTemplates _ucTemplates;
        private byte[] _templateWithFieldsValue;
        private FileData _fileData;
        private Template _template;

        /// <summary>
        /// Set by the host to dismiss this control. It must be assigned before either button is
        /// clicked, because both handlers invoke it directly.
        /// </summary>
        public Action DoClose;

        public UCSaveNewTemplateName(ILogs log, IBL bl, UCTemplates uCTemplates)
        {
            InitializeComponent();
            _bl = bl;
            _log = log;
            _ucTemplates = uCTemplates;
        }

        /// <summary>
        /// Pre-fills the name box with the source template's name. Keeps the template and file so
        /// OK can copy the Type and file into the new record.
        /// </summary>
        public void Init(Template template, FileData fileData)
        {
            templateNameTextBox.Text = template.Name;
            _fileData = fileData;
            _template = template;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var templateName = templateNameTextBox.Text;
                // Only an exactly empty name is rejected here; a name made only of spaces passes
                // the check.
                if (templateName == "")
                {
                    CustomMessageBox.Show("שגיאה", "יש לתת שם לתבנית", isError: true);
                    return;
                }
                // The new record takes its Type from the template given to Init and is stamped
                // with the current local time.
                Template template = new Template
                {
                    Name = templateName,
                    FileData = _fileData,
                    TemplateSource = AddedTemplateSource.Manually,
                    UpdateDate = DateTime.Now,
                    Type = _template.Type,
                };
                _bl.Templates.CreateTempalte(template);

                _ucTemplates.frameTemplateView.Visibility = Visibility.Collapsed;
                _ucTemplates.LoadTemplatesToTable("");
                _ucTemplates.btnEditTemplate.Visibility = Visibility.Collapsed;
                DoClose.Invoke();
                CustomMessageBox.Show("שמירת תבנית בוצעה בהצלחה", templateName);
                // This chained assignment sets all three controls to Hidden, which also overrides
                // the Collapsed values set just above.
                _ucTemplates.frameTemplateView.Visibility
                    = _ucTemplates.btnEditTemplate.Visibility
                        = _ucTemplates.btnDownloadTemplate.Visibility = Visibility.Hidden;

                _ucTemplates.btnTemplatesReadyForSigning.Visibility = _ucTemplates.btnMyTemplates.Visibility = Visibility.Visible;
            }
            catch (Exception exception)
            {
                // Any failure, in the save or in the parent updates, is only logged. If it happens
                // before DoClose, the control stays open.
                _log.Error("Failed to add new manual template", exception);
            }
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            DoClose.Invoke();
            _ucTemplates.frameTemplateView.Visibility = Visibility.Collapsed;
        }
    }
}
