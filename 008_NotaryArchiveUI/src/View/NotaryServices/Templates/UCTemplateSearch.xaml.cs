/*
 * A search panel hosted inside a UCTemplates control. OK reloads that control's template table
 * with the typed name and hides its search frame, and Cancel only hides the frame.
 */
using System.Windows;
using System.Windows.Controls;

namespace NotaryArchiveUI.View.NotaryServices.Templates
{
    /// <summary>
    /// Interaction logic for UCTemplateSearch.xaml
    /// </summary>
    public partial class UCTemplateSearch : UserControl
    {
        UCTemplates _ucTemplates;
        public UCTemplates SetUCTemplates
        {
            get { return _ucTemplates; }
            set { _ucTemplates = value; }
        }

        public UCTemplateSearch(UCTemplates uCTemplates)
        {
            InitializeComponent();
            _ucTemplates = uCTemplates;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The typed text is passed as is; UCViewTemplate calls the same method with an empty
            // string after a manual save.
            _ucTemplates.LoadTemplatesToTable(templateNameSearch.Text);
            _ucTemplates.frameSearch.Visibility = Visibility.Collapsed;
        }

        private void btnCancel_Click_1(object sender, RoutedEventArgs e)
        {
            _ucTemplates.frameSearch.Visibility = Visibility.Collapsed;
        }
    }
}
