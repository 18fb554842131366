/*
 * Shows policy documents in an embedded browser and lets the user continue to license generation
 * only after ticking a confirmation box. The constructor and the four document buttons each build
 * a path under the current directory and pass it to NavigateToUri, which sets the browser source
 * together with its alignment and text direction. OK swaps the browser for the generation frame
 * when the box is checked. Cancel reaches into the license-settings control obtained from Helper
 * and hides this policy frame there.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace NotaryArchiveUI.View.NotaryServices.Settings.License
{
    /// <summary>
    /// Interaction logic for LicensePolicy.xaml
    /// </summary>
    public partial class LicensePolicy : UserControl
    {
        /// <summary>
        /// Holds the address of the document currently shown; each button handler reassigns it
        /// before navigating.
        /// </summary>
        Uri uri;
        public LicensePolicy()
        {
            InitializeComponent();
            // Environment.CurrentDirectory is the process working directory, so this path resolves
            // against wherever the process was started rather than a fixed folder.
            uri = new Uri(Environment.CurrentDirectory + "/Resources/Torrelia license policy heb.htm");
            NavigateToUri(uri, true);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // IsChecked is a nullable bool, so comparing with true treats both unchecked
                // (false) and indeterminate (null) as not accepted.
                if (cbReadLicense.IsChecked == true)
                {
                    frameGenerateLicense.Visibility = Visibility.Visible;
                    // Collapsing the browser frees its layout space, so the generation frame takes
                    // its place.
                    webBrowserContentViewer.Visibility = Visibility.Collapsed;
                    var ucGenerateLicense = Helper.GetUserControl<UCGenerateLicense>();
                    ucGenerateLicense.tbName.Focus();

                    frameGenerateLicense.Navigate(ucGenerateLicense);
                }
                else
                {
                    CustomMessageBox.Show("מדיניות רישיון", "אנא אשר/י את מדיניות הרישיון לצורך המשך התהליך", true, null);
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var ucLicenseSettings = Helper.GetUserControl<UCLicenseSettings>();
                ucLicenseSettings.frameLicensePolicy.Visibility = Visibility.Collapsed;
                // Hidden keeps the buttons' layout space, unlike the Collapsed frame above.
                ucLicenseSettings.stButton.Visibility = Visibility.Hidden;
                ucLicenseSettings.gridLoadLicense.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {

            }
        }

        private void NavigateToUri(Uri uri, Boolean isRightToLeft)
        {
            try
            {
                webBrowserContentViewer.Source = uri;
                // Passing true gives right alignment with right-to-left flow, which the "heb"
                // documents use; false gives left alignment with left-to-right flow for the "eng"
                // ones.
                webBrowserContentViewer.HorizontalAlignment = isRightToLeft == true ? HorizontalAlignment.Right : HorizontalAlignment.Left;
                webBrowserContentViewer.FlowDirection = isRightToLeft == true ? FlowDirection.RightToLeft : FlowDirection.LeftToRight;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString() ?? "");
            }
        }

        private void btnTermOfUseHeb_Click(object sender, RoutedEventArgs e)
        {
            uri = new Uri(Environment.CurrentDirectory + "/Resources/Torrelia license policy heb.htm");
            NavigateToUri(uri, true);
        }

        private void btnPrivacyPolicyHeb_Click(object sender, RoutedEventArgs e)
        {
            uri = new Uri(Environment.CurrentDirectory + "/Resources/Torrelia privacy policy heb.htm");
            NavigateToUri(uri, true);
        }

        private void btnTermsOfUseEng_Click(object sender, RoutedEventArgs e)
        {
            uri = new Uri(Environment.CurrentDirectory + "/Resources/Torrelia license policy eng.htm");
            NavigateToUri(uri, false);
        }

        private void btnPrivacyPolicyEng_Click(object sender, RoutedEventArgs e)
        {
            uri = new Uri(Environment.CurrentDirectory + "/Resources/Torrelia privacy policy eng.htm");
            NavigateToUri(uri, false);
        }
    }
}
