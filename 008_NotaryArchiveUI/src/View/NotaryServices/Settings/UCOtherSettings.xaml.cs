/*
 * Shows and edits the minimum font size for PDF form fields, which is stored as a string in the
 * user settings. The constructor reads the settings once and keeps the same object, and the OK
 * button writes the numeric control's value back into it and saves it. Each method logs its
 * exceptions and does not rethrow them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Common.Interfaces;

namespace NotaryArchiveUI.View.NotaryServices.Settings
{
    public partial class UCOtherSettings : UserControl
    {
        #region Private Properties

        private ILogs _log;
        private IBL _bl;
        private Common.Models.UserSettings settings;

        #endregion

        #region Ctor

        public UCOtherSettings(ILogs log, IBL bl)
        {
            try
            {
                InitializeComponent();
                
                _bl = bl;
                _log = log;
                // If this read throws, settings stays null, so a later save fails inside
                // updatePdfFieldMinFontSizeSettings and is only logged there.
                settings = bl.Settings.ReadUserSettingsDB();
                // The stored string is parsed here, so "12" becomes 12 and a null string becomes
                // 0.
                ucNumericUpDown.NumValue = Convert.ToInt32(settings.PdfFormFieldMinFontSize);
            }
            catch (Exception err)
            {
                _log.Error("Error in UCOtherSettings ctor", err);
            }
        }

        #endregion
        
        #region Button Events

        private void btnOk_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                updatePdfFieldMinFontSizeSettings(ucNumericUpDown.NumValue);
                CustomMessageBox.Show("גודל גופן מינימלי", $"גודל גופן מינימלי נבחר בהצלחה", false, null);
            }
            catch (Exception err)
            {
                _log.Error("Error in UCOtherSettings btnOk_OnClick", err);
            }
        }

        #endregion
        
        private void updatePdfFieldMinFontSizeSettings(int minSize)
        {
            try
            {
                // The int is stored back as text, so 12 becomes "12", the same form the
                // constructor parses.
                settings.PdfFormFieldMinFontSize = $"{minSize}";
                _bl.Settings.UpdateUserSettingsDB(settings, false);
            }
            catch (Exception e)
            {
                _log.Error("Error updating PDF font size settings: "+e);
            }
        }
    }
}
