/*
 * Displays a PDF guide from the resources folder in an embedded viewer laid out right-to-left.
 * Close swaps frame visibility on the main window obtained from Helper.
 */
using Common.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;

namespace NotaryArchiveUI.View.NotaryServices.Settings
{
    /// <summary>
    /// Interaction logic for UCUserGuide.xaml
    /// </summary>
    public partial class UCUserGuide : UserControl
    {
        private readonly ILogs _log;
        private readonly IBL _bl;
        Uri uri;

        public UCUserGuide(ILogs log, IBL bl)
        {
            InitializeComponent();

            _log = log;
            _bl = bl;
            uri = new Uri(Environment.CurrentDirectory + "/Resources/NotarySignGuide.pdf");
            pdfWebViewer.Source = uri;
            pdfWebViewer.HorizontalAlignment = HorizontalAlignment.Right;
            pdfWebViewer.FlowDirection = FlowDirection.RightToLeft;
        }

        private void btnClose_OnClick(object sender, RoutedEventArgs e)
        {
            // Closing only toggles visibility: mainFrame becomes visible and guideFrame collapses,
            // while this control stays loaded.
            var mainWindow = Helper.GetUserControl<MainWindow>();
            mainWindow.mainFrame.Visibility = Visibility.Visible;
            mainWindow.guideFrame.Visibility = Visibility.Collapsed;
        }
    }
}
