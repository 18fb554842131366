/*
 * Lets the user choose between the TWAIN and WIA scanner drivers and saves that choice in the user
 * settings. The constructor reads the settings record once and checks the matching radio button.
 * OK writes the chosen driver type back into that same record through the business layer, then
 * shows a confirmation. Clicking WIA first asks the factory's WIA scanner to select a device, and
 * the button is checked only if that succeeds.
 */
using Common.Interfaces;
using System;
using System.Windows;
using System.Windows.Controls;
using Common.Enums;

namespace NotaryArchiveUI.View.NotaryServices.Settings
{
    /// <summary>
    /// Interaction logic for UCScannerOptions.xaml
    /// </summary>
    public partial class UCScannerOptions : System.Windows.Controls.UserControl
    {
        private ILogs _log;
        private readonly IScannerFactory _scannerFactory;
        private IBL _bl;
        /// <summary>
        /// Settings record read in the constructor and kept for the control's lifetime;
        /// updateScannerSettings changes and saves this same instance, so its other fields are
        /// written back as they were read.
        /// </summary>
        private Common.Models.UserSettings settings;

        public UCScannerOptions(ILogs log, IBL bl,IScannerFactory scannerFactory)
        {
            try
            {
                InitializeComponent();
                this._bl = bl;
                this._log = log;
                this._scannerFactory = scannerFactory;
                settings = bl.Settings.ReadUserSettingsDB();
                // Any stored type other than Twain falls through to the WIA button, so WIA is the
                // default selection.
                if (settings.ScannerType == ScanDriverType.Twain
                    || settings.ScannerType == ScanDriverType.Twain)
                {
                    rbTwain.IsChecked = true;
                }
                else
                {
                    rbWIA.IsChecked = true;
                }
            }
            catch (Exception e)
            {
                _log.Error("Error in UCScannerOptions ctor", e);
            }
        }


        private void btnOk_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // IsChecked is a bool?, and GetValueOrDefault treats null as unchecked, so
                // anything but a checked TWAIN button saves WIA.
                if (rbTwain.IsChecked.GetValueOrDefault())
                {
                    updateScannerSettings(ScanDriverType.Twain);
                }
                else
                {
                    updateScannerSettings(ScanDriverType.WIA);
                }

                // updateScannerSettings logs its own exceptions and does not rethrow, so this
                // confirmation is shown once either update call returns.
                CustomMessageBox.Show("סוג סורק", "סוג סורק נבחר בהצלחה", false, null);
            }
            catch (Exception ex)
            {
                _log.Error("Error in btnOk_OnClick", ex);
            }
        }

        private void updateScannerSettings(ScanDriverType scannerType)
        {
            try
            {
                settings.ScannerType = scannerType;
                _bl.Settings.UpdateUserSettingsDB(settings, false);
            }
            catch (Exception ex)
            {
                _log.Error("Error updating scanner settings: " + ex);
            }
        }

        private void rbWIA_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Marking the event handled stops the radio button from checking itself on the click;
            // its state is set below only from the selection result.
            e.Handled = true;
            RadioButton radioButton = sender as RadioButton;
            // SelectScanner reports whether a WIA device was chosen; a default IntPtr is passed as
            // the handle.
            if (_scannerFactory.GetScannerByType(ScanDriverType.WIA).SelectScanner(new IntPtr()))
            {
                radioButton.IsChecked = true;
            }
            else
            {
                CustomMessageBox.Show("WIA", "שגיאה בעת קביעת סורק", true, null);
                radioButton.IsChecked = false;
            }
        }
    }
}
