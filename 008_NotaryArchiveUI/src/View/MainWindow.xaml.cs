/*
 * This is the application's main window. The constructor first starts an AutoUpdater.NET check,
 * which can close the process if an update is downloaded, and only then builds the UI. Startup
 * hides the main grid, shows the login screen in a full-window frame, and sets which menu buttons
 * are enabled from the license and the Cache flags. Every menu button uses one click handler,
 * which switches on the button's Name and shows the chosen page in mainFrame. prevBtn remembers
 * which tab is highlighted, and navigation is blocked while an AddEvent is in process. guideFrame
 * and mainFrame share the page area, and they are switched so that only one is visible at a time.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using AutoUpdaterDotNET;
using Common;
using Common.Enums;
using Common.Interfaces;
using Common.Models;
using log4net;
using Microsoft.Web.WebView2.Wpf;
using Microsoft.Win32;
using NotaryArchiveUI.View.NotaryServices;
using NotaryArchiveUI.View.NotaryServices.Settings;
using NotaryArchiveUI.View.NotaryServices.Templates;
using NotaryArchiveUI.View.NotaryServices.VerifyPDF;
using NotaryArchiveUI.ViewModel;

namespace NotaryArchiveUI.View
{
    public partial class MainWindow
    {
        /// <summary>
        /// Set by a field initializer, so it exists before the constructor body runs. init makes it
        /// the DataContext of the documents-count grid.
        /// </summary>
        private LmsVM lmsVM = Helper.GetUserControl<LmsVM>();

        /// <summary>
        /// Becomes the DataContext of gridError in init.
        /// </summary>
        private SystemSettingsVM systemSettingsVM = Helper.GetUserControl<SystemSettingsVM>();

        /// <summary>
        /// Assigned inside autoUpdate rather than directly in the constructor. autoUpdate must
        /// therefore run before anything logs, including init's catch block.
        /// </summary>
        private ILogs _log;
        private IBL _bl;
        /// <summary>
        /// The menu button currently shown with the clicked style. It is null on the home page,
        /// after a blocked or failed tab, and before any tab has been chosen.
        /// </summary>
        private Button prevBtn;
        private ILMS _lms;
        /// <summary>
        /// These three styles are looked up in init. If a resource key is missing, the exception is
        /// logged there and the styles after it stay null.
        /// </summary>
        private Style MenuButtonStyle;
        private Style MenuButtonClickedStyle;
        private Style MenuButtonDisabledStyle;
        /// <summary>
        /// Set only by cancelUpdate, which the update prompt calls when the user chooses cancel.
        /// </summary>
        private bool _updateCancelled;

        public MainWindow(ILogs log, IBL bl, ILMS lms)
        {
            // Cleared before autoUpdate registers the handler that reads it.
            _updateCancelled = false;
            //Making sure we're using the latest stable version
            autoUpdate(log);
            // InitializeComponent must come before init, because init uses named elements such as
            // gridMainWindow and the frames.
            InitializeComponent();
            _bl = bl;
            _lms = lms;
            init();
        }

        /// <summary>
        /// Passed to the update prompt as its cancel action.
        /// </summary>
        private void cancelUpdate()
        {
            _updateCancelled = true;
        }
        private void autoUpdate(ILogs log)
        {
            _log = log;
            _log.Info("Attempting to run auto updater");
            //AUTO UPDATE
            AutoUpdater.InstalledVersion = new Version(FileVersionInfo.GetVersionInfo(
                System.Reflection.Assembly.GetExecutingAssembly().Location)
                .FileVersion);

            // Runs when the update check finishes and does nothing unless an update is available.
            // The user is asked whether to update, and the download is tried only if they did not
            // cancel.
            AutoUpdater.CheckForUpdateEvent += args =>
            {
                if (args.IsUpdateAvailable)
                {
                    CustomMessageBoxOKCancel.Show("Notary auto update",
                        "קיים עדכון תוכנה, האם תרצה לעדכן?", false, null,
                        cancelUpdate,
                        "אישור", "ביטול");

                    // Read after Show returns. If the cancel callback ran, no download is
                    // attempted.
                    if (_updateCancelled)
                    {
                        return;
                    }

                    try
                    {
                        // When DownloadUpdate returns true, the window is closed and the process
                        // exits with code 0.
                        if (AutoUpdater.DownloadUpdate(args))
                        {
                            Close();
                            Environment.Exit(0);
                        }
                    }
                    catch (Exception exception)
                    {
                        // A failed download is shown with the exception type as the caption, and
                        // the app keeps running.
                        MessageBox.Show(@"There's a problem in auto-update: " + exception.Message,
                                        exception.GetType().ToString(),
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Error);
                    }
                }
            };
            // Starts the update check against the XML feed at this address.
            AutoUpdater.Start("https://updates.example/NotaryAutoUpdater.xml");
            AutoUpdater.AppTitle = "נוטריון";
            AutoUpdater.Proxy = WebRequest.DefaultWebProxy;
        }

        private void init()
        {
            // Registered for the whole process. Any exception that reaches it is logged and the
            // application is shut down.
            AppDomain.CurrentDomain.UnhandledException += currentDomain_UnhandledException;
            try
            {
                MenuButtonStyle = FindResource("MainMenuButton") as Style;
                MenuButtonClickedStyle = FindResource("MainMenuButtonClicked") as Style;
                MenuButtonDisabledStyle = FindResource("MainMenuButtonDisabled") as Style;
                // Kept collapsed while the login page fills frameFullWindow. The login flow later
                // calls CloseLoginFrameAndShowMainWindow.
                gridMainWindow.Visibility = Visibility.Collapsed;

                // Set true at startup, so the first menu-enabling pass depends only on
                // Cache.IsLicenseValid.
                Cache.IsValidSettings = true;

                //navigate to login screen
                var login = Helper.GetUserControl<UCLogin>();
                frameFullWindow.NavigationService.Navigate(login);

                // Called only for what Helper does with it; the returned control is discarded.
                Helper.GetUserControl<UCProfiles>();

                gridNumberOfDocuments.DataContext = lmsVM;
                // Hidden until VisualizeMainWindowByLicense finds the license valid.
                gridNumberOfDocuments.Visibility = Visibility.Hidden;

                gridError.DataContext = systemSettingsVM;

                VisualizeMainWindowByLicense();
            }
            catch (Exception exception)
            {
                _log.Error($"Something went wrong in main window init: {exception?.ToString()}");
            }
        }

        private void currentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            _log.Error("Domain unhandled exception: ", (Exception)e.ExceptionObject);
            System.Windows.Application.Current.Shutdown(0);
        }

        //used when main window is initialized and when license locked sign is closed (success, fail)
        public void VisualizeMainWindowByLicense()
        {
            // First every button takes the value of license valid AND settings valid. Then, only
            // when that value is true, per-feature license flags narrow it down.
            ArchiveAndSigningLicense licenseFeatures = _lms.LoadLicenseInfoWithProperties();

            // if license feature is locked - make menu item disable
            // if license is not valid - all menu disabled
            btnNotaryBook.IsEnabled = btnHome.IsEnabled = Cache.IsLicenseValid && Cache.IsValidSettings;
            // For example, with an invalid license all six buttons end up disabled, and the block
            // below is skipped.
            btnAddEvent.IsEnabled = btnNotaryBook.IsEnabled;
            btnDocumentSigning.IsEnabled = btnNotaryBook.IsEnabled;
            btnConfirmationTemplates.IsEnabled = btnNotaryBook.IsEnabled;
            btnDocumentValidation.IsEnabled = btnNotaryBook.IsEnabled;

            //only if btnHome is enabled show all option
            if (btnHome.IsEnabled)
            {
                gridNumberOfDocuments.Visibility = Visibility.Visible;
                // A chained assignment: with AllowNotaryBook false, Notary Book, Add Event and
                // Templates are all disabled. Validation follows AllowValidation alone. Document
                // Signing keeps the value it was given above.
                btnNotaryBook.IsEnabled = btnAddEvent.IsEnabled = btnConfirmationTemplates.IsEnabled =
                                              licenseFeatures.AllowNotaryBook && btnHome.IsEnabled;
                btnDocumentValidation.IsEnabled = licenseFeatures.AllowValidation;

                if (btnNotaryBook.IsEnabled == false)
                {
                    btnNotaryBook.Style = MenuButtonDisabledStyle;
                }
                if (btnAddEvent.IsEnabled == false)
                {
                    btnAddEvent.Style = MenuButtonDisabledStyle;
                }
                if (btnConfirmationTemplates.IsEnabled == false)
                {
                    btnConfirmationTemplates.Style = MenuButtonDisabledStyle;
                }
                if (btnDocumentValidation.IsEnabled == false)
                {
                    btnDocumentValidation.Style = MenuButtonDisabledStyle;
                }

                // if available documents is -1 it means that it's not the license that was bought, hide gridNumberOfDocuments
                if (licenseFeatures.NumberOfDocumentsTotal < 0)
                {
                    gridNumberOfDocuments.Visibility = Visibility.Hidden;
                }
            }
        }

        public void CloseLoginFrameAndShowMainWindow()
        {
            try
            {
                // After login the user goes to the main page if license and settings are valid,
                // and to Settings otherwise.
                if (Cache.IsLicenseValid && Cache.IsValidSettings)
                {
                    var main = Helper.GetUserControl<UCMainPage>();
                    mainFrame.Navigate(main);
                }
                else
                {
                    var settings = Helper.GetUserControl<UCSettings>();
                    mainFrame.Navigate(settings);
                }
            }
            catch (Exception e)
            {
                _log.Error("Error in CloseLoginFrameAndShowMainWindow", e);
            }
        }

        private void MainWindow_OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing the window ends the whole application, not just the window.
            System.Windows.Application.Current.Shutdown();
        }

        /// <summary>
        /// Called when signing finishes. It moves the highlight from Add Event to Notary Book
        /// directly, without the InProcess check that btnMenu_OnClick does.
        /// </summary>
        public void ActivateNotaryBookFromAddEvent()
        {
            _log.Debug("Notary Book will be activated (after finishing sign)");
            btnAddEvent.Style = MenuButtonStyle;
            prevBtn = btnNotaryBook;
            prevBtn.Style = MenuButtonClickedStyle;

            var notaryBookPage = Helper.GetUserControl<UCNotaryBook>();

            var addEventVm = Helper.GetUserControl<AddEventVM>();

            // Whether the event was a will decides which saved search model from Cache loads the
            // book.
            if (addEventVm.IsWill)
            {
                notaryBookPage.InitWill(Cache.WillSearchModel, true, false);
            }
            else
            {
                notaryBookPage.InitNotaryBook(Cache.NotarySearchModel, true, false);
            }

            mainFrame.Navigate(notaryBookPage);
        }

        /// <summary>
        /// Shared by every menu button. The case is chosen by the button's x:Name, so renaming a
        /// button in XAML silently skips its page.
        /// </summary>
        private void btnMenu_OnClick(object sender, RoutedEventArgs e)
        {
            var btnClicked = (Button)sender;
            var addEventVm = Helper.GetUserControl<AddEventVM>();
            try
            {
                // if user pressed the current tab again
                if (prevBtn != null && prevBtn == btnClicked)
                {
                    guideFrame.Visibility = Visibility.Collapsed;
                    mainFrame.Visibility = Visibility.Visible;
                    return;
                }

                // Is there an open event - can't move
                if (addEventVm.InProcess)
                {
                    CustomMessageBox.Show("הודעה", "יש לסיים את האירוע או לשמור כטיוטה לפני היציאה", true);
                    return;
                }

                // The highlight is applied before the switch. Cases that refuse to navigate undo
                // it and clear prevBtn, so the next click is not treated as a repeat.
                btnClicked.Style = MenuButtonClickedStyle;

                if (prevBtn != null)
                {
                    prevBtn.Style = MenuButtonStyle;
                }

                prevBtn = btnClicked;

                guideFrame.Visibility = Visibility.Collapsed;
                mainFrame.Visibility = Visibility.Visible;


                switch (btnClicked.Name)
                {
                    case "btnNotaryBook":
                        {
                            _log.Debug("User clicked on Notary Book");
                            var notaryBook = Helper.GetUserControl<UCNotaryBook>();

                            //are we looking at a notary record?
                            //yes -> close it
                            if (notaryBook.frameEventView.Content != null && notaryBook.frameEventView.Content.GetType() == typeof(UCNotaryRecordViewer)
                                && notaryBook.frameEventView.Visibility == Visibility.Visible)
                            {
                                UCNotaryRecordViewer recordViewer = Helper.GetUserControl<UCNotaryRecordViewer>();
                                Button btnClose = (Button)recordViewer.FindName("btnClose");
                                recordViewer.btnCloseEventShow(btnClose, null);
                            }

                            // On first use, a search model is created covering both the NotaryBook
                            // and NotaryBookPrinted types, and it is kept in Cache for later
                            // visits.
                            if (Cache.NotarySearchModel == null)
                            {
                                Cache.NotarySearchModel = new NotarySearchModel(NotaryDataType.NotaryBook | NotaryDataType.NotaryBookPrinted);
                            }

                            notaryBook.InitNotaryBook(Cache.NotarySearchModel, true, true);
                            mainFrame.Navigate(notaryBook);
                            break;
                        }
                    case "btnAddEvent":
                        {
                            _log.Debug("User clicked on Add Event");
                            var addEvent = Helper.GetUserControl<UCEvents>();
                            mainFrame.Navigate(addEvent);
                            break;
                        }
                    case "btnConfirmationTemplates":
                        {
                            _log.Debug("User clicked on Confirmation Templates");

                            // Templates are blocked until Cache reports that they are ready.
                            if (!Cache.AllTemplatesAreReady)
                            {
                                CustomMessageBox.Show("תבניות לא מוכנות", "ממתין להורדת נתונים מהשרת", true);
                                btnClicked.Style = MenuButtonStyle;
                                prevBtn = null;
                                break;
                            }

                            var templates = Helper.GetUserControl<UCTemplates>();
                            templates.InitViewByMode(TemplateViewMode.TemplatesEditView, "");
                            mainFrame.Navigate(templates);
                            break;
                        }
                    case "btnDocumentValidation":
                        {
                            _log.Debug("User clicked on Document validation");
                            var verifyPdf = Helper.GetUserControl<UCVerifyPDF>();
                            verifyPdf.Init();
                            mainFrame.Navigate(verifyPdf);
                            break;
                        }
                    case "btnDocumentSigning":
                        {
                            _log.Debug("User clicked on Document signing");

                            //sometimes the profile isn't loaded yet - load it, alert if not found
                            Cache.CurrentProfile = _bl.SigningProfile.ReadSigningProfileData("btnDocumentSigning clicked");

                            //there is no default profile
                            if (Cache.CurrentProfile.ProfileName == "")
                            {
                                _log.Warn("MainWindow btnMenu_OnClick: No profile found");
                                CustomMessageBox.Show("עדכון פרופיל חיתום", "חסר פרופיל, יש ליצור אחד כדי להמשיך", true);
                                btnClicked.Style = MenuButtonStyle;
                                prevBtn = null;
                                break;
                            }

                            // Make sure we have a signature for the profile chosen
                            if (Cache.SettingsSignatureImage?.Bytes == null)
                            {
                                _log.Warn("MainWindow btnMenu_OnClick: No profile signature image");
                                CustomMessageBox.Show("בעיה הפרופיל", "לא נמצא קובץ החתימה עבור הפרופיל שלך\nנא לפנות לתמיכה בבקשה", true);
                                btnClicked.Style = MenuButtonStyle;
                                prevBtn = null;
                                break;
                            }

                            var documentSigning = Helper.GetUserControl<UCDocumentSigning>();
                            documentSigning.Init();
                            mainFrame.Navigate(documentSigning);
                            break;
                        }
                    case "btnSettings":
                        {
                            _log.Debug("User clicked on Settings");
                            var settings = Helper.GetUserControl<UCSettings>();
                            // Opens the Settings page on its notary-details section.
                            settings.btnNotaryDetails_OnClick(null, null);
                            mainFrame.Navigate(settings);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                CustomMessageBox.Show("שגיאה", "תקלה בטעינת המודול - פרטים נוספים בקובץ הלוג", true);
                _log.Error($"Error while clicking on menu button {btnClicked.Name}: {ex?.ToString()}");
                // prevBtn is cleared, so the next click on any tab goes through full navigation.
                prevBtn = null;
            }
        }

        /// <summary>
        /// Opens Settings on a different section from the menu's Settings button, and does not
        /// change any menu highlight.
        /// </summary>
        public void GoToSettings()
        {
            var settings = Helper.GetUserControl<UCSettings>();
            settings.btnSettings_Click(null, null);
            mainFrame.Navigate(settings);
        }

        private void btnMovie_Click(object sender, RoutedEventArgs e)
        {
            // Opens the address held in Cache.GuidingVideos with the shell's default handler.
            Process.Start(new ProcessStartInfo(Cache.GuidingVideos) { UseShellExecute = true });
        }

        private void btnGuide_Click(object sender, RoutedEventArgs e)
        {
            var userGuide = Helper.GetUserControl<UCUserGuide>();
            // guideFrame and mainFrame share row 2, and only one is visible at a time.
            // btnHome_OnClick and the menu tabs switch them back.
            guideFrame.Visibility = Visibility.Visible;
            mainFrame.Visibility = Visibility.Collapsed;

            guideFrame.Navigate(userGuide);
        }
        private void btnHome_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                var addEventVm = Helper.GetUserControl<AddEventVM>();

                // if the user is on AddEvent - need to ask if he's sure he wants to leave
                if (addEventVm.InProcess)
                {
                    CustomMessageBox.Show("הודעה", "יש לסיים את האירוע או לשמור כטיוטה לפני היציאה", true);
                    return;
                }

                var main = Helper.GetUserControl<UCMainPage>();
                guideFrame.Visibility = Visibility.Collapsed;
                mainFrame.Visibility = Visibility.Visible;
                mainFrame.Navigate(main);

                // With the home page shown, no tab stays highlighted, so prevBtn is reset.
                if (prevBtn != null)
                {
                    prevBtn.Style = MenuButtonStyle;
                }

                prevBtn = null;
            }
            catch (Exception exception)
            {
                _log.Error($"Error while clicking on the home button: {exception?.ToString()}");
            }
        }
    }
}
