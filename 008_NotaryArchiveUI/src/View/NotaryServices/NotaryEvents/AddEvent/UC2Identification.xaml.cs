/*
 * Drives the customer-identification step of adding an event: a row of tab buttons selects, adds
 * or removes customers, and each customer's approval files come from a file picker or a scanner.
 * Customer data lives in the AddEventVM returned by Helper.GetUserControl. This control reads and
 * writes that view model's properties, calls its methods, then redraws the tabs. Tab buttons are
 * built in Init for MaxCustomerTabsP slots, with each Tag holding the slot index.
 * RefreshCustomerTabs relabels and recolours them whenever CustomerAmountP or CurrentCustomerP
 * changes. The file list's last selected index is kept so the remove button can delete the
 * matching entry.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Common.Enums;
using Common.Interfaces;
using Microsoft.Win32;
using NotaryArchiveUI.ViewModel;
using NotaryArchiveUI.Extensions;

namespace NotaryArchiveUI.View.NotaryServices.NotaryEvents.AddEvent
{
    /// <summary>
    /// Interaction logic for UC2Identification.xaml
    /// </summary>
    public partial class UC2Identification : UserControl
    {
        ILogs _log;
        IBL _bl;
        private readonly IScannerFactory _scannerFactory;

        /// <summary>
        /// Fetched through Helper.GetUserControl, the same call the signing step and the draft
        /// popup use, so each step works against the instance that call returns.
        /// </summary>
        private AddEventVM addEventVM = Helper.GetUserControl<AddEventVM>();
        /// <summary>
        /// One button per tab slot, bound as the ItemsSource of icCustomersTabs; the button at
        /// index i in this list has Tag i.
        /// </summary>
        ObservableCollection<Button> _customersButtons;
        /// <summary>
        /// Last non-negative SelectedIndex of lbIdentification; it is not reset when the selection
        /// clears, and the remove button is hidden in that case instead.
        /// </summary>
        int _selectedIndex;

        public UC2Identification(ILogs log, IBL bl, IScannerFactory scannerFactory)
        {
            try
            {
                InitializeComponent();
                _log = log;
                _bl = bl;
                _scannerFactory = scannerFactory;
                // Init runs after the dependencies are assigned, because AddCustomerTab and
                // RefreshCustomerTabs log through _log when they fail.
                Init();

            }
            catch (Exception e)
            {
                _log.Error($"Something went wrong in event creation identification process: {e}");
            }

        }


        public void Init()
        {
            _customersButtons = new ObservableCollection<Button>();
            // Creates MaxCustomerTabsP buttons up front; tabs beyond the current customer count
            // stay in the list and are hidden by RefreshCustomerTabs rather than removed.
            for (int i = 0; i < addEventVM.MaxCustomerTabsP; i++)
            {
                AddCustomerTab(i);
                RefreshCustomerTabs();
            }
            icCustomersTabs.ItemsSource = _customersButtons;
            gridIdentityVerification.DataContext = addEventVM;
            
            gridNoScanner.Visibility = Visibility.Collapsed;

            tblkTitle.Text = "אימות זיהוי לקוח";
            tblkSubtitle.Text =
                "יש להמציא את האישורים הבאים לצורך אימות מבקש(י) השרות.";

            tbFirstName.Focus();

            // The remove button stays hidden until a file is selected in lbIdentification.
            btnRemove.Visibility = Visibility.Collapsed;
        }


        private void AddCustomerTab(int i)
        {
            try
            {
                Button bt = new Button();
                // The Tag carries the tab index, which the click handler converts back into a
                // customer index.
                bt.Tag = i;
                bt.Style = FindResource("CustomerTabButton") as Style;
                bt.SetValue(Grid.ColumnProperty, i);
                bt.Click += btnCustomerTabButton_Click;
                _customersButtons.Add(bt);

            }
            catch (Exception e)
            {
                _log.Error($"Something went wrong when adding a customer tab: {e}");
            }
         
        }

        /// <summary>
        /// Restyles every tab from CustomerAmountP and CurrentCustomerP: tabs below the count are
        /// customer tabs, the tab at the count becomes the add-customer tab, and tabs past it are
        /// hidden. With four slots, two customers and current customer 1, tabs 0 and 1 show
        /// customer labels and tab 1 is white. Tab 2 becomes the light-blue add tab, and tab 3 is
        /// hidden.
        /// </summary>
        private void RefreshCustomerTabs()
        {
            try
            {
                int customerAmount = addEventVM.CustomerAmountP;
                for (int i = 0; i < _customersButtons.Count(); i++)
                {
                    // Each pass first resets visibility, colour, label and style, so a tab that
                    // was hidden or was the add tab turns back into a plain customer tab once the
                    // count grows past it.
                    _customersButtons[i].Visibility = Visibility.Visible;
                    _customersButtons[i].Background = Brushes.LightGray;
                    _customersButtons[i].Content = " לקוח" + (i + 1).ToString();
                    _customersButtons[i].Style = FindResource("CustomerTabButton") as Style;
                    
                    if (i > customerAmount)
                    {
                        _customersButtons[i].Visibility = Visibility.Hidden;
                    }

                    if (i == addEventVM.CurrentCustomerP)
                    {
                        _customersButtons[i].Background = Brushes.White;
                    }

                    // Checked last, so the add-tab colour and style override the white current-tab
                    // background when both indices match.
                    if (i == customerAmount)
                    {
                        _customersButtons[i].Background = new SolidColorBrush(
                                                                     (Color)ColorConverter.ConvertFromString("#D1E9FF"));
                        _customersButtons[i].Content = "הוספת לקוח";
                        _customersButtons[i].Style = FindResource("CustomerTabButtonAddNew") as Style;
                    }
                }
            }
            catch (Exception e)
            {
                _log.Error($"Something went wrong when refreshing customers' tabs: {e}");
            }
          
        }

        private void btnNoScanner_OnClick(object sender, RoutedEventArgs e)
        {
            gridNoScanner.Visibility = Visibility.Visible;

        }

        private void btnNoScannerApprove_OnClick(object sender, RoutedEventArgs e)
        {
            gridNoScanner.Visibility = Visibility.Collapsed;
        }

        private void btnUpload_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenFileDialog ofd = new OpenFileDialog();
                ofd.Filter = "Files|*.pdf;*.JPG;*.JPEG";
                // ShowDialog returns a nullable bool; comparing it to true treats both cancel and
                // null as no file chosen.
                if (ofd.ShowDialog() == true)
                {
                    addEventVM.AddFileToCustomerApprovalFiles(ofd.FileName);
                }
            }
            catch (Exception exception)
            {
                _log.Error($"Something went wrong in add event when uploading a file: {exception}");
                CustomMessageBox.Show("בעייה בשמירת הקובץ", exception.Message, true);
            }
        }

        private void btnScan_OnClick(object sender, RoutedEventArgs e)
        {
            CustomMessageBoxOKCancelNonBlocking customMessageBoxOKCancelNonBlocking =
                new CustomMessageBoxOKCancelNonBlocking();
            customMessageBoxOKCancelNonBlocking.Show("סריקה", "אנא הכנס דף לסורק", false, "אישור",
                "ביטול");

            try
            {
                // Scanning starts only when the static Result of the message box class reads OK
                // after Show returns.
                if (CustomMessageBoxOKCancelNonBlocking.Result == MessageBoxResult.OK)
                {
                    ScanAction();
                }
            }
            catch (Exception exception)
            {
                _log.Error("Something went wrong in add event identification - scanning a document", exception);
            }
        }

        public void ScanAction()
        {
            try
            {
                byte[] file = _scannerFactory.GetScanner().Scan();
                // A null result from the scanner is reported as a failed scan; a byte array is
                // handed to AddFileToCustomerApprovalFiles.
                if (file != null)
                {
                    addEventVM.AddFileToCustomerApprovalFiles(file);
                }
                else
                {
                    CustomMessageBox.Show("שגיאה", "סריקה נכשלה", true);

                }


            }
            catch (Exception e)
            {
                _log.Error($"Something went wrong in add event - identification scanning: {e}");
            }
        }

        private void btnCustomerTabButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Button bt = (Button)sender;
                int customerAmount = addEventVM.CustomerAmountP;
                var customerId = Convert.ToInt32(bt.Tag);
                // Runs while CurrentCustomerP still holds the previously selected index, before
                // either branch changes it.
                addEventVM.UpdateCurrentCustomer();
                // A tag below the count switches to an existing customer, and a tag equal to the
                // count is the add tab. Tabs above the count are hidden and receive no clicks, so
                // any larger tag does nothing.
                if (customerId < customerAmount)
                {
                    addEventVM.CurrentCustomerP = customerId;
                    addEventVM.UpdateFieldsFromCustomer();
                    RefreshCustomerTabs();
                }
                else if (customerId == customerAmount)
                {
                    addEventVM.CustomerAmountP += 1;
                    // When the new count reaches MaxCustomerTabsP, one more slot is appended so an
                    // add tab still exists. With four slots and three customers, clicking tab 3
                    // raises the count to 4. Since 4 exceeds 3, the slot count becomes 5 and a tab
                    // with index 4 is created.
                    if (addEventVM.CustomerAmountP > (addEventVM.MaxCustomerTabsP - 1))
                    {
                        addEventVM.MaxCustomerTabsP += 1;
                        AddCustomerTab(addEventVM.MaxCustomerTabsP - 1);
                    }
                    RefreshCustomerTabs();

                    // The new customer is created with the clicked index, which equals the count
                    // before the increment.
                    addEventVM.CreateCustomer(customerId);
                }

            }
            catch (Exception exception)
            {
                _log.Error($"Something went wrong when clicking on a customer tab: {exception}");
            }
        }


        private void svIdentification_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollviewer = (ScrollViewer)sender;
            // Delta is positive when the wheel turns away from the user, so subtracting it scrolls
            // up; a typical notch of 120 moves the offset back by 120.
            scrollviewer.ScrollToVerticalOffset(scrollviewer.VerticalOffset - e.Delta);
            // Marking the event handled stops it from bubbling on to outer scroll viewers.
            e.Handled = true;
        }

        private void lbIdentification_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            btnRemove.Visibility = Visibility.Visible;
            // SelectedIndex is -1 when nothing is selected, for example after the selected entry
            // is removed; the button is then hidden again.
            if (lbIdentification.SelectedIndex != -1)
            {
                _selectedIndex = lbIdentification.SelectedIndex;
                return;
            }

            btnRemove.Visibility = Visibility.Hidden;

        }

        private void btnRemove_OnClick(object sender, RoutedEventArgs e)
        {
            AddEventVM vmAddEvent = addEventVM;
            // Files and file names are parallel lists and are cut at the same index to stay
            // aligned.
            vmAddEvent.CustomerApprovalFilesP.RemoveAt(_selectedIndex);
            vmAddEvent.CustomerApprovalFileNamesP.RemoveAt(_selectedIndex);
            // The trimmed list is written back to the current customer, and the names are then
            // rebuilt from each file's Title. If the customer's list is null, the null-conditional
            // chain sets the names to null.
            vmAddEvent.CustomersP[vmAddEvent.CurrentCustomerP].CustomerApprovalFiles = vmAddEvent.CustomerApprovalFilesP;
            vmAddEvent.CustomerApprovalFileNamesP = vmAddEvent.CustomersP[vmAddEvent.CurrentCustomerP].CustomerApprovalFiles?.Select(x => x.Title)
                .ToObservableCollection();
        }

        private void btnRemoveCustomer_OnClick(object sender, RoutedEventArgs e)
        {
            // This button never removes the last customer; with a count of 1 the user gets an
            // error message instead.
            if (addEventVM.CustomerAmountP > 1)
            {
                addEventVM.RemoveCurrentCustomer();
                RefreshCustomerTabs();
            }
            else
            {
                CustomMessageBox.Show("שגיאה", "לא ניתן להסיר את כל הלקוחות", true);
            }
        }
    }
}
