/*
 * Backs the notary details settings screen: the five bound text properties read and write straight
 * through to an IUserSettings object loaded from the business layer at construction. Saving runs
 * local format validation, then a comparison against the smart-card certificate, and then persists
 * the settings. It then refreshes other screens and downloads prices, languages and templates from
 * the remote service on a background task. Shared state passes through the static Cache and
 * through view models and controls fetched with Helper.GetUserControl.
 */
using Common.Interfaces;
using Common.Models;
using NotaryArchiveUI.Handlers;
using NotaryArchiveUI.View;
using NotaryArchiveUI.ViewModel.Commands;
using System;
using System.ComponentModel;
using System.Windows;
using System.Threading.Tasks;
using System.IO;
using FileHandler;
using NotaryArchiveUI.View.NotaryServices;
using NotaryArchiveUI.Extensions;
using NotaryArchiveUI.View.NotaryServices.Settings;

namespace NotaryArchiveUI.ViewModel
{
	public class UserSettingsVM : INotifyPropertyChanged
	{
		private readonly ILogs _log;
		private readonly IBL _bl;
		private readonly INotaryServiceAPIConnector _notaryServiceAPIConnector;
		private readonly ISmartCard _smartCardHandler;
		private readonly IUserLanguages _userLanguages;
		/// <summary>
		/// Loaded by ReadDataFromDB and used by every P property getter and setter; it stays null
		/// if the first load throws or returns null.
		/// </summary>
		private IUserSettings settings;
		private ValidatorHandler validatorHandler;
		private string _errorText;

		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged(string propertyName)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		//Commands
		public NotaryDetailsUpdateCommand CommandP { get; set; }

		public UserSettingsVM(ILogs log, IBL bl, INotaryServiceAPIConnector notaryServiceAPIConnector, ISmartCard smartCardHandler, IUserLanguages userLanguages)
		{
			_log = log;
			_bl = bl;
			_notaryServiceAPIConnector = notaryServiceAPIConnector;
			_smartCardHandler = smartCardHandler;
			_userLanguages = userLanguages;
			validatorHandler = new ValidatorHandler();
			// Loading in the constructor gives the bound properties their values before the view
			// reads them.
			ReadDataFromDB();
		}

		public void ReadDataFromDB()
		{
			try
			{
				// The command is created before the read, so it exists even when loading fails and
				// the catch below swallows the exception.
				CommandP = new NotaryDetailsUpdateCommand(this);
				settings = _bl.Settings.ReadUserSettingsDB();
				updateFromSettingsToVM();
			}
			catch(Exception e)
			{
				// Logged only; the view model keeps whatever settings it had, which is null on the
				// first load.
				_log.Error("Error loading data from settings: " + e?.ToString());
			}
		}
		/// <summary>
		/// Assigning through the properties writes each value back onto the same settings object
		/// and raises PropertyChanged for every field, so bound controls refresh. A null settings
		/// skips the refresh.
		/// </summary>
		private void updateFromSettingsToVM()
		{
			if (settings != null)
			{
				FirstNameP = settings.FirstName;
				LastNameP = settings.LastName;
				AddressP = settings.Address;
				PersonalIdP = settings.PersonalId;
				LicenseP = settings.LicenseNumber;
			}
		}

		private void updateFromVMToSettings()
		{
			settings.FirstName = FirstNameP;
			settings.LastName = LastNameP;
			settings.Address = AddressP;
			settings.PersonalId = PersonalIdP;
			settings.LicenseNumber = LicenseP;
			// The property setters already wrote into settings, so this line is the step with an
			// effect beyond it: the saved license number becomes visible through the shared cache.
			Cache.NotaryNumber = settings.LicenseNumber;
		}

		/// <summary>
		/// Each P property has no backing field of its own and reads and writes the settings object
		/// directly, so settings must be non-null before any binding touches it.
		/// </summary>
		public string FirstNameP
		{
			get { return settings.FirstName; }
			set
			{ 
				settings.FirstName = value;
				OnPropertyChanged("FirstNameP");
			}
		}
		public string LastNameP
		{
			get { return settings.LastName; }
			set
			{ 
				settings.LastName = value;
				OnPropertyChanged("LastNameP");
			}
		}
		public string AddressP
		{
			get { return settings.Address; }
			set
			{
				settings.Address = value;
				OnPropertyChanged("AddressP");
			}
		}
		public string PersonalIdP
		{
			get { return settings.PersonalId; }
			set
			{
				settings.PersonalId = value;
				OnPropertyChanged("PersonalIdP");
			}
		}
		public string LicenseP
		{
			get { return settings.LicenseNumber; }
			set
			{
				settings.LicenseNumber = value;
				OnPropertyChanged("LicenseP");
			}
		}

		public string ErrorTextP
		{
			get => _errorText;
			set
			{
				_errorText = value;
				OnPropertyChanged("ErrorTextP");
			}
		}

		/// <summary>
		/// The order is: local format checks, then the smart-card certificate check, then save,
		/// then a background refresh, awaited so that a failed download is reported. The catches
		/// at the end show any exception message in ErrorTextP.
		/// </summary>
		public async void UpdateNotaryDetails()
		{
			// Each remote call fills this through its out parameter, overwriting the previous
			// value; a non-empty value marks that call as failed.
			var remoteApiErrorMessage = string.Empty;
			try
			{
				// Any exception thrown by these checks skips saving entirely and lands in the
				// catches at the end.
				validatorHandler.ValidateNotEmpty(new string[] { FirstNameP, LastNameP, PersonalIdP, LicenseP, AddressP });
				validatorHandler.CheckNonNumericChars("תעודת זהות", PersonalIdP);
				validatorHandler.CheckNonNumericChars("מספר רשיון", LicenseP);
				validatorHandler.ValidateName(FirstNameP, false);
				validatorHandler.ValidateName(LastNameP, false);
				validatorHandler.ValidateIsraeliId(PersonalIdP);
				// The failing certificate check has already shown its own message box, so the
				// error text is only cleared.
				if (!isValidInputDetailsAgainstCertificateDetails())
				{
					ErrorTextP = "";
					return;
				}

				updateFromVMToSettings();
				Cache.IsValidSettings = true;

				// The signature image is copied only when one was chosen; otherwise the bytes and
				// extension already held in settings are saved unchanged.
				if (Cache.SettingsSignatureImage.Path != null)
				{
					settings.SignatureImageBytes = Cache.SettingsSignatureImage.Bytes;
					settings.SignatureImageExtention = Cache.SettingsSignatureImage.Extension;
				}

				_bl.Settings.UpdateUserSettingsDB(settings, false);

				ErrorTextP = "";
				CustomMessageBox.Show("עדכון נתונים", "הנתונים עודכנו בהצלחה", false, null);

				var systemSettingsVm = Helper.GetUserControl<SystemSettingsVM>();
				systemSettingsVm.ReadSystemSettings();
				// && binds tighter than ||, so the message clears on a first run, or on a later
				// run when the user is active and the profile has a seal. For example,
				// IsNotFirstRun true, IsUserActive true and Seal null keeps the message.
				if (!systemSettingsVm.IsNotFirstRun || systemSettingsVm.IsUserActive && Cache.CurrentProfile.Seal != null)
				{
					systemSettingsVm.MainWindowMessageP = "";
				}

				var mainWindow = Helper.GetUserControl<MainWindow>();
				mainWindow.VisualizeMainWindowByLicense();

				var languagesVM = Helper.GetUserControl<LanguagesVM>();
				// These locals are captured by the background lambda and read after the await,
				// carrying its outcome back to this method.
				bool isValid = true;
				string captionErrorHebText = string.Empty;
				string mainErrorHebText = string.Empty;

				// The steps run in order and each runs only while isValid is true, so the first
				// failure sets the caption and text shown later. For example, a price error stops
				// both the language download and the language file read.
				await Task.Run(() => {
					try
					{
						languagesVM.Visibility_FetchNotaryDataFromWebP = Visibility.Visible;
						Cache.AllPrices = _notaryServiceAPIConnector.GetPrices(out remoteApiErrorMessage);

						if (!string.IsNullOrEmpty(remoteApiErrorMessage))
						{
							captionErrorHebText = "בעיה הורדת מחירון";
							mainErrorHebText = "בעיה שרות מרוחק\nנא לפנות לדוגמטק בבקשה";
							isValid = false;
						}

						if (isValid)
						{
							Cache.AllLanguages = _notaryServiceAPIConnector.GetLanguages(out remoteApiErrorMessage);

							if (!string.IsNullOrEmpty(remoteApiErrorMessage))
							{
								captionErrorHebText = "בעיה הורדת שפות";
								mainErrorHebText = "בעיה שרות מרוחק\nנא לפנות לדוגמטק בבקשה";
								isValid = false;
							}
						}

						if (isValid && !_userLanguages.ReadFromLanguageFile())
						{
							captionErrorHebText = "בעיה בקריאה מקובץ שפות";
							mainErrorHebText = "נא לפנות לדוגמטק בבקשה";
							isValid = false;
						}
					}
					catch (Exception e)
					{
						// An exception here is only logged; isValid keeps its value, so the
						// finally block may still go on to load templates.
						_log.Error("Failed to Update Notarion languages from remote service", e);
					}
					finally
					{
						languagesVM.Visibility_FetchNotaryDataFromWebP = Visibility.Collapsed;

						if (isValid)
						{
							// The language list and current language are reset only when the
							// language download produced a list.
							if (Cache.AllLanguages != null)
							{
								languagesVM.LanguagesP = Cache.UserLanguages.LanguagesInputs.ToObservableCollection();
								languagesVM.CurrentLanguageP = languagesVM.LanguagesP[0];
							}


							try
							{
								// Templates are fetched only while every earlier step succeeded; a
								// failure here is still reported through isValid.
								_notaryServiceAPIConnector.ReadAndUpdateTemplates(out remoteApiErrorMessage);

								if (!string.IsNullOrEmpty(remoteApiErrorMessage))
								{
									captionErrorHebText = "בעיה הורדת תבניות";
									mainErrorHebText = "בעיה שרות מרוחק\nנא לפנות לדוגמטק בבקשה";
									isValid = false;
								}
							}
							catch (Exception e)
							{
								_log.Error("Failed to Update Notarion Templates from remote service", e);
							}
						}
					}
				});
				// By this point the settings are saved and the success message has been shown, so
				// a download failure only shows its error and skips the navigation below.
				if (!isValid)
				{
					CustomMessageBox.Show(captionErrorHebText, mainErrorHebText, true, null);
					return;
				}

				var ucNotaryDetails = Helper.GetUserControl<UCNotaryDetails>();
				// An editable ID box moves the user on to the profiles page by calling the
				// settings control's click handler with no sender or arguments.
				if (!ucNotaryDetails.idTextBox.IsReadOnly)
				{
					var ucSettings = Helper.GetUserControl<UCSettings>();
					ucSettings.btnProfiles_OnClick(null, null);
				}
			}
			catch(InvalidOperationException e)
			{
				// Both catches log with different prefixes and show the raw exception message to
				// the user.
				_log.Error("Error updating profile: " + e.Message);
				ErrorTextP = e.Message;
			}
			catch (Exception e)
			{
				_log.Error("Error in update profile details. " + e.Message);
				ErrorTextP = e.Message;
			}
		}

		private bool isValidInputDetailsAgainstCertificateDetails()
		{
			// All three certificate comparisons run before any result is checked. Only the first
			// mismatch, in the order ID, full name, license, is shown and logged, together with
			// the value read from the certificate.
			var isIdEqualToIdInCertificate = _smartCardHandler.IsIdExistInCertificate(Cache.Certificate, PersonalIdP, out string idInCertificate);
			var isFullNameEqualToIdFullNameCertificate = _smartCardHandler.IsFullNameExistInCertificate(Cache.Certificate, FirstNameP, LastNameP, out string fullNameInCertificate);
			var isNotaryLicenseIdEqualToIdInCertificate = _smartCardHandler.IsNotaryLicenseIdExistInCertificate(Cache.Certificate, LicenseP, out string licenseInCertificateSubject);

			if (!isIdEqualToIdInCertificate)
			{
				CustomMessageBox.Show("שגיאה", "תעודת זהות\nאינה תואמת לפרטי התעודה ", true, null);
				_log.Error($"Notary details : id = [{PersonalIdP}], not equals to certificate details.\nisIdEqualToIdInCertificate = [{isIdEqualToIdInCertificate}], Details from certificate: id = [{idInCertificate}]");
				return false;
			}

			if (!isFullNameEqualToIdFullNameCertificate)
			{
				CustomMessageBox.Show("שגיאה", "שם מלא\nאינו תואם לפרטי התעודה ", true, null);
				_log.Error($"Notary details : firstName = [{FirstNameP}], lastName = [{LastNameP}], not equals to certificate details.\nisFullNameEqualToIdFullNameCertificate = [{isFullNameEqualToIdFullNameCertificate}], Details from certificate: fullName = [{fullNameInCertificate}]");
				return false;
			}

			if (!isNotaryLicenseIdEqualToIdInCertificate)
			{
				CustomMessageBox.Show("שגיאה", "מספר רישיון\nאינו תואם לפרטי התעודה ", true, null);
				_log.Error($"Notary details : licenseId = [{LicenseP}], not equals to certificate details.\nisNotaryLicenseIdEqualToIdInCertificate= [{isNotaryLicenseIdEqualToIdInCertificate}], Details from certificate: license = [{licenseInCertificateSubject}]");
				return false;
			}

			return true;
		}
	}
}
