/*
 * Shows the notary's personal details bound to UserSettingsVM and locks the identity fields once a
 * license number is stored. LoadData binds the grid, reloads the view model from the database,
 * then applies the read-only state, which reads the settings again for the license check.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Common.Interfaces;
using Common.Models;
using NotaryArchiveUI.Extensions;
using NotaryArchiveUI.ViewModel;
using Logs;

namespace NotaryArchiveUI.View.NotaryServices.Settings
{
    /// <summary>
    /// Interaction logic for UCNotaryDetails.xaml
    /// </summary>
    public partial class UCNotaryDetails : UserControl
    {
        private readonly ILogs _log;
        private readonly IBL _bl;
        private readonly UserSettingsVM _userSettingsVM;

        public UCNotaryDetails(ILogs log, IBL bl, UserSettingsVM userSettingsVM)
        {
            try
            {
                InitializeComponent();
                _log = log;
                _bl = bl;
                _userSettingsVM = userSettingsVM;

            }
            catch (Exception ex)
            {
                _log.Error("Error in UCNotaryDetails ctor", ex);
            }
        }

        /// <summary>
        /// setting the UI
        /// </summary>
        public void setNotaryDetailsUI()
        {
            // An empty or null license number means the details are not yet registered, so every
            // field is editable; otherwise first name, last name, ID and license number are
            // locked.
            if (string.IsNullOrEmpty(_bl.Settings.ReadUserSettingsDB().LicenseNumber))
            {
                firstNameTextBox.IsReadOnly = false;
                lastNameTextBox.IsReadOnly = false;
                idTextBox.IsReadOnly = false;
                licenseNumberTextBox.IsReadOnly = false;
                addressTextBox.IsReadOnly = false;
            }
            else
            {
                firstNameTextBox.IsReadOnly = true;
                lastNameTextBox.IsReadOnly = true;
                idTextBox.IsReadOnly = true;
                licenseNumberTextBox.IsReadOnly = true;
                // The address stays editable in both branches.
                addressTextBox.IsReadOnly = false;
            }
        }

        public void LoadData()
        {
            gridNotaryDetails.DataContext = _userSettingsVM;
            _userSettingsVM.ReadDataFromDB();
            setNotaryDetailsUI();
        }
    }
}
