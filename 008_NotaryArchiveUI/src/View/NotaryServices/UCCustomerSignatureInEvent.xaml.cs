/*
 * Collects a customer's personal ID and token or card password, loads that customer's certificate
 * through the smart card service and checks the password against it. On success, the certificate
 * and password go to the host's DoCustomerSign callback. The ID list is filled from the shared
 * AddEventVM's customers when the control is built. The host must set DoOnClose and DoCustomerSign
 * before the buttons are used. Failures show an inline error message and leave the control open.
 */
using Common.Interfaces;
using NotaryArchiveUI.ViewModel;
using System;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Windows.Controls;
using ILogs = Common.Interfaces.ILogs;

namespace NotaryArchiveUI.View.NotaryServices
{
    /// <summary>
    /// Interaction logic for UCCustomerSignatureInEvent.xaml
    /// </summary>
    public partial class UCCustomerSignatureInEvent : UserControl
    {
        /// <summary>
        /// Set by the password check in btnOk_Click and read right after it to decide whether
        /// signing goes ahead.
        /// </summary>
        public bool ClientCredSucsess { get; set; }

        public X509Certificate2 ClientCred { get; set; }

        public string ClientPassword { get; set; }

        public Action DoOnClose { get; set; }

        public Action<X509Certificate2, string> DoCustomerSign { get; set; }

        private AddEventVM _addEventVM;
        private ILogs _log;
        private readonly ISmartCard _smartCardHandler;

        public UCCustomerSignatureInEvent(ILogs logs, ISmartCard smartCard)
        {
            InitializeComponent();
            _smartCardHandler = smartCard;
            cbUserId.Items.Clear();
            _log = logs;
            _addEventVM = Helper.GetUserControl<AddEventVM>();
            // A blank first entry lets the combo start with no ID chosen, which the OK handler
            // rejects as a missing ID.
            cbUserId.Items.Add("");
            foreach (var cust in _addEventVM.CustomersP)
            {
                cbUserId.Items.Add(cust.PersonalId);
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DoOnClose();
        }

        private async void btnOk_Click(object sender, RoutedEventArgs e)
        {
            errorText.Visibility = Visibility.Hidden;
            try
            {
                pbStatus.Visibility = Visibility.Visible;
                // Both early returns still pass through the finally block, so the progress bar is
                // hidden again.
                if (String.IsNullOrWhiteSpace(cbUserId.Text))
                {
                    tbErrorText.Text = "נא לבחור תעודת זהות";
                    errorText.Visibility = Visibility.Visible;
                    return;
                }

                if (String.IsNullOrWhiteSpace(pbPassword.Password))
                {
                    tbErrorText.Text = "נא להכניס סיסמת טוקן\\כרטיס";
                    errorText.Visibility = Visibility.Visible;
                    return;
                }

                await System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        // The certificate load and password check run through the dispatcher
                        // because they read cbUserId and pbPassword, which belong to the UI
                        // thread.
                        this.Dispatcher.Invoke(() =>
                        {
                            this.ClientCred = _smartCardHandler.LoadCertificate(cbUserId.Text, false);
                            this.ClientCredSucsess =
                                this._smartCardHandler.IsValidCertificatePassword(this.ClientCred, pbPassword.Password);
                        });

                    }
                    catch (Exception exception)
                    {
                        _log.Error("Error: " + exception);
                        // Rethrowing faults the awaited task, so the outer catch logs the error
                        // again and shows the message to the user.
                        throw;
                    }
                });

                if (this.ClientCredSucsess)
                {
                    this.ClientPassword = pbPassword.Password;
                    this.DoCustomerSign(this.ClientCred, this.ClientPassword);
                }
                else
                {
                    // The same message is shown whether the ID or the password was wrong.
                    tbErrorText.Text = "אחד או יותר מהנתונים שגויים. יש לנסות שנית";
                    errorText.Visibility = Visibility.Visible;
                }
            }
            catch (Exception exception)
            {
                this._log.Error("Error in btnOk_OnClick", exception);
                tbErrorText.Text = "אחד או יותר מהנתונים שגויים. יש לנסות שנית";
                errorText.Visibility = Visibility.Visible;
            }
            finally
            {
                pbStatus.Visibility = Visibility.Hidden;
            }
        }
    }
}
