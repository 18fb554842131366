/*
 * Starts the WPF desktop app and builds its Autofac container. OnStartup checks that no other
 * instance is running for the Windows user, loads app settings into the static Cache, and picks
 * the database file name from the assembly file version. It then prepares the database and user
 * settings, checks the license, and shows the MainWindow resolved from the container.
 * BuildContainer holds every service and view registration. Helper is given the container early so
 * that the dispatcher exception handler can log failures that happen during startup.
 */
using System;
using Autofac;
using Serilog;
using Logs;
using System.Configuration;
using System.Reflection;
using System.IO;
using System.Net;
using Common.Models;
using System.Windows;
using NotaryArchiveUI.Handlers;
using System.Threading;
using Common;
using System.Security.Principal;
using Sign;
using Serilog.Formatting;
using NotaryArchiveUI.View.NotaryServices;
using System.Diagnostics;
using System.Windows.Threading;
using FileHandler;
using System.Windows.Media;
using NotaryArchiveUI.View;
using Common.Interfaces;

namespace NotaryArchiveUI
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Static so the mutex stays referenced for the life of the process. Other launches keep
        /// seeing the name as taken for as long as this instance runs.
        /// </summary>
        static Mutex _mutex;
        /// <summary>
        /// Root container built in OnStartup. Singleton registrations live here and outlive the
        /// lifetime scope used during startup.
        /// </summary>
        IContainer _container;

        /// <summary>
        /// Filled from the "TabEnabled" application resource just before the main window is shown.
        /// Code that reads it earlier gets null.
        /// </summary>
        public static SolidColorBrush TabEnabledResourceColor;

        public App()
        {
            // Hooked in the constructor so that exceptions thrown from OnStartup, including the
            // rethrown configuration error, reach app_dispatcherUnhandledException.
            Dispatcher.UnhandledException += app_dispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
        }

        /// <summary>
        /// Last-chance handler for exceptions outside the WPF dispatcher. It only shows the message
        /// and writes whether the runtime is terminating. It does not set anything that would keep
        /// the process alive.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            MessageBox.Show(((Exception)args.ExceptionObject).Message, "App domain exception", MessageBoxButton.OK, MessageBoxImage.Error);
            Console.WriteLine("Runtime terminating: {0}", args.IsTerminating);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // A fixed identifier, combined below with the Windows account so that each user can
            // run one instance.
            string mutexName = "390EC6A1-AC29-478A-BD81-ABA17EEC4145";
            string mutexNameForUser = mutexName + '-' + WindowsIdentity.GetCurrent().Name.Replace("\\", "-");
            bool result = false;
            try
            {
                // The out flag is true only when this call created the mutex. If the name already
                // exists, another instance owns it.
                _mutex = new Mutex(true, mutexNameForUser, out result);
            }
            catch
            {
                // If the per-user name cannot be used, the plain name is used instead. One
                // instance is then allowed across all users sharing that name.
                _mutex = new Mutex(true, mutexName, out result);
            }

            // A second launch exits before the container is built or any window is created.
            if (!result) { Application.Current.Shutdown(); return; }

            _container = BuildContainer();
            // Must come before the settings block. Helper.GetUserControl in the dispatcher handler
            // depends on this container to log configuration errors.
            Helper.SetContainer(_container);

            try
            {
                Cache.RootFilePath = ConfigurationManager.AppSettings["rootFilePath"];
                Cache.NotaryApprovalApiURL = ConfigurationManager.AppSettings["NotatyAPIURL"];
                Cache.ValidationApiURL = ConfigurationManager.AppSettings["ValidationApiURL"];
                Cache.LogPath = ConfigurationManager.AppSettings["serilog:write-to:File.path"];
                // bool.Parse accepts only "true" or "false" (any case), so any other text throws.
                // A missing key falls back to the given default.
                Cache.RotateScanPage = bool.Parse(ConfigurationManager.AppSettings["RotateScanPage"] ?? "false");
                Cache.SealInternalNameCharsCountInARow = int.Parse(ConfigurationManager.AppSettings["SealInternalNameCharsCountInARow"] ?? "16");
                Cache.UserLanguagesPath = ConfigurationManager.AppSettings["UserLanguagesPath"];
                Cache.ValidateCert = bool.Parse(ConfigurationManager.AppSettings["ValidateCert"] ?? "false");
                Cache.GuidingVideos = ConfigurationManager.AppSettings["GuidingVideos"];
                Cache.ApostilleURL = ConfigurationManager.AppSettings["ApostilleURL"];
                Cache.MemoryCacheUserSettingsKey = ConfigurationManager.AppSettings["MemoryCacheUserSettingsKey"];
                // This key has no default. A missing value makes int.Parse throw, and the catch
                // below tags and rethrows that exception.
                Cache.MemoryCacheStoringDuration = int.Parse(ConfigurationManager.AppSettings["MemoryCacheStoringDuration"]);
                Cache.AllTemplatesAreReady = false;
            }
            catch (Exception ex)
            {
                // The "NotaryMessage" tag lets app_dispatcherUnhandledException log this text and
                // show the configuration-file message instead of the generic fatal one.
                ex.Data.Add("NotaryMessage", "An error occurred while trying to parse app configuration file. Please, check the configuration file.");
                throw;
            }

            // Outside the try above, so a malformed value here reaches the dispatcher handler
            // without the tag and is reported as an unexpected error.
            var ignoreSSLTLS = bool.Parse(ConfigurationManager.AppSettings["IgnoreSSLTLS"] ?? "false");
            if (ignoreSSLTLS)
            {
                ServicePointManager.Expect100Continue = true;
                // Sets the process-wide protocol list for later ServicePointManager-based
                // connections. It is applied only when the IgnoreSSLTLS setting is true.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            }

            NotaryConfig.Load(AppDomain.CurrentDomain.BaseDirectory);

            // Services resolved for startup that are not singletons are released when this scope
            // ends. MainWindow is a singleton owned by the root container, so it stays alive.
            using (var scope = _container.BeginLifetimeScope())
            {
                var log = scope.Resolve<ILogger>();

                // Write to log version of notary app
                Cache.AppVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
                log.Information("Version: " + Cache.AppVersion);

                // The checks below need at least major, minor and revision, so a version with
                // fewer than three dot-separated parts stops startup.
                string[] versionArr = Cache.AppVersion.Split('.');

                if (versionArr.Length < 3)
                {
                    log.Error("Notary app version is wrong: " + Cache.AppVersion);
                    CustomMessageBox.Show("שגיאה", "אירעה תקלה תוך כדי עליה של אפליקאציה (גרסת האפליקציה לא נכונה) - פרטים נוספים בקובץ הלוג", true);
                    // Returning here only skips showing MainWindow; the process is not shut down
                    // on this path.
                    return;
                }

                // Convert.ToInt32 throws on a part that is not a number. That exception is not
                // caught here and goes to the dispatcher handler.
                int majorVersion = Convert.ToInt32(versionArr[0]);
                int minorVersion = Convert.ToInt32(versionArr[1]);
                int revision = Convert.ToInt32(versionArr[2]);

                // Versions 2.0.5 and later use "Notary.db", and older versions use "Notory.db".
                // For example, 2.0.4 gives Notory.db, 2.0.5 and 2.1.0 give Notary.db, and 3.0.0
                // gives Notary.db.
                Cache.DbFileName = (majorVersion == 2 && minorVersion == 0 && revision >= 5 || (majorVersion == 2 && minorVersion > 0) || majorVersion > 2) ? "Notary.db" : "Notory.db";

                // Same condition with the names swapped, giving the file name that this version
                // must not find next to the executable.
                string unnecessayDBPath = (majorVersion == 2 && minorVersion == 0 && revision >= 5 || (majorVersion == 2 && minorVersion > 0) || majorVersion > 2) ? "Notory.db" : "Notary.db";

                // GetFiles with the exact name as the pattern matches only that file in the
                // executable's folder. If the other version's database is present, startup stops.
                if (Directory.GetFiles(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), unnecessayDBPath).Length > 0)
                {
                    CustomMessageBox.Show("שגיאה", "אירעה תקלה תוך כדי עליה של אפליקאציה - קובץ מסד הנתונים שגוי", true);
                    return;
                }

                // The database must be initialised and the settings filled in before the license
                // check and before MainWindow is resolved.
                if (!handleDBCreateAndDefaultSettings(scope, log))
                {
                    CustomMessageBox.Show("שגיאה", "אירעה תקלה (1) תוך כדי עליה של אפליקאציה - פרטים נוספים בקובץ הלוג", true);
                    return;
                }

                // Fails only when the license check throws. An invalid license still returns true
                // and only sets Cache.IsLicenseValid to false.
                if (!loadLicense(scope, log))
                {
                    CustomMessageBox.Show("שגיאה", "אירעה תקלה (2) תוך כדי עליה של אפליקאציה - פרטים נוספים בקובץ הלוג", true);
                    return;
                }

                TabEnabledResourceColor = Resources["TabEnabled"] as SolidColorBrush;

                // Resolving MainWindow also builds the singleton views and view models it depends
                // on, so everything above must already be in Cache.
                scope.Resolve<MainWindow>().Show();
            }
        }

        /// <summary>
        /// Setting Handled keeps the dispatcher running after any UI-thread exception. Exceptions
        /// tagged with "NotaryMessage" get the configuration message, and all others are logged as
        /// fatal.
        /// </summary>
        private void app_dispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var logger = Helper.GetUserControl<ILogs>();
            e.Handled = true;
            if (e.Exception.Data.Contains("NotaryMessage"))
            {
                logger.Error(e.Exception.Data["NotaryMessage"].ToString(), e.Exception);
                CustomMessageBox.Show("שגיאה", "אירעה תקלה בקובץ הקונפיגורציה - פרטים נוספים בקובץ הלוג", true);
            }
            else
            {
                logger.Fatal("Unhandled exception occurred:", e.Exception);
                CustomMessageBox.Show("שגיאה", "אירעה תקלה בלתי צפויה - פרטים נוספים בקובץ הלוג", true);
            }
        }

        private bool loadLicense(ILifetimeScope scope, ILogger log)
        {
            try
            {
                var license = scope.Resolve<ILicense>();
                // This method never sets IsLicenseValid to true. Its value for a valid license
                // comes from elsewhere.
                if (!license.ValidateLicenseBelongToCurrentMachine())
                {
                    log.Error("License doesn't exist or is invalid for the given machine");
                    Cache.IsLicenseValid = false;
                }
                // Reached for both valid and invalid licenses, because an invalid license does not
                // block startup.
                return true;
            }
            catch(Exception ex)
            {
                log.Error(ex, "Failed to load license");
                Cache.IsLicenseValid = false;
                return false;
            }
        }

        /// <summary>
        /// Returns false on a failed FirstInit or on any exception, which makes OnStartup stop with
        /// error (1). Otherwise it leaves the user settings row complete and Cache.CurrentProfile
        /// loaded.
        /// </summary>
        private bool handleDBCreateAndDefaultSettings(ILifetimeScope scope, ILogger log)
        {
            try
            {
                // FirstInit must succeed before any settings are read, since the settings come
                // from this database.
                if (!scope.Resolve<DAL.INotaryDbContext>().FirstInit())
                {
                    log.Error("Cannot start app (FirstInit). Please consult the log.");
                    return false;
                }

                var bl = scope.Resolve<IBL>();
                // Null means no settings row exists yet, as on a first run, so defaults are
                // created.
                var settings = bl.Settings.ReadUserSettingsDB();

                if (settings == null)
                {
                    log.Debug("HandleDBCreateAndDefualtSettings: settings is null, creating from scratch");
                    // Uses the configured root path when it is not blank, and a fixed default
                    // otherwise. The backup date uses quoted slashes so the culture's date
                    // separator cannot change the stored text.
                    var userSettings = new UserSettings
                    {
                        RootFilePath = !string.IsNullOrWhiteSpace(ConfigurationManager.AppSettings["rootFilePath"]) ? ConfigurationManager.AppSettings["rootFilePath"] : @"c:\torrelia\NotaryArchive",
                        BackUpType = Common.Enums.BackUpType.Auto,
                        LastBackupDate = DateTime.UtcNow.ToString("dd'/'MM'/'yyyy"),
                        BackupPath = @"c:\torrelia\NotaryArchiveBackup",
                        BackupWarningInDays = "14",
                        ScannerType = Common.Enums.ScanDriverType.Twain
                    };
                    bl.Settings.CreateOnceUserSettingsDB(userSettings);
                }
                else
                {
                    log.Debug("HandleDBCreateAndDefualtSettings: settings is not null, going to CreateDefaultForNewEntries()");
                    // An empty value or "1/1/1900" is treated as never backed up and replaced with
                    // today's UTC date, so the backup warning counts from now.
                    if (string.IsNullOrWhiteSpace(settings.LastBackupDate) || settings.LastBackupDate == "1/1/1900")
                    {
                        settings.LastBackupDate = DateTime.UtcNow.ToString("dd'/'MM'/'yyyy");
                    }

                    if (string.IsNullOrWhiteSpace(settings.BackupPath))
                    {
                        settings.BackupPath = @"c:\torrelia\NotaryArchiveBackup";
                    }

                    if (string.IsNullOrWhiteSpace(settings.BackupWarningInDays))
                    {
                        settings.BackupWarningInDays = "14";
                    }
                    // ScanDriverType.None counts as unset and becomes Twain, the same default used
                    // for new settings.
                    if (settings.ScannerType == Common.Enums.ScanDriverType.None)
                    {
                        settings.ScannerType = Common.Enums.ScanDriverType.Twain;
                    }
                    // Saves only the filled-in gaps. Fields that already have values stay as they
                    // were read.
                    bl.Settings.UpdateUserSettingsDB(settings, false);

                    // Assigned after the update call, so this value changes only the object in
                    // memory.
                    settings.NotFirstRun = true;
                    
                }

                // Runs on both paths, so the current signing profile is loaded whether the
                // settings were just created or already existed.
                Common.Models.Cache.CurrentProfile = bl.SigningProfile.ReadSigningProfileData("handleDBCreateAndDefaultSettings");

                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex, "Cannot start app. Please consult the log.");
                return false;
            }
        }

        /// <summary>
        /// Public and static, so it can build a container outside OnStartup as well. Autofac
        /// creates a new instance on each resolve unless a registration adds SingleInstance.
        /// </summary>
        public static IContainer BuildContainer()
        {
            var containerBuilder = new ContainerBuilder();

            #region UI

            // UI - SingleInstance
            containerBuilder.RegisterType<MainWindow>().SingleInstance();
            containerBuilder.RegisterType<UCLogin>().SingleInstance();
            containerBuilder.RegisterType<UCMainPage>().SingleInstance();
            containerBuilder.RegisterType<UCLoginCredentials>().SingleInstance();
            containerBuilder.RegisterType<UCEvents>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.NotaryEvents.UCAddEvent>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.NotaryPrintedEvents.UCAddPrintedEvent>().SingleInstance();
            // No SingleInstance here, so every resolve gives a fresh control. The singleton views,
            // by contrast, are reused and keep their state between uses.
            containerBuilder.RegisterType<View.NotaryServices.UCDocumentSigning>();
            containerBuilder.RegisterType<UCNotaryBook>().SingleInstance();
            containerBuilder.RegisterType<UCNotaryBookSearch>().SingleInstance();
            containerBuilder.RegisterType<UCSettings>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.PDF.UCPdfViewer>();
            // Registered as a singleton under its interface, so all PDF viewer controls that
            // resolve IPdfViewerData share one data object.
            containerBuilder.RegisterType<View.NotaryServices.PDF.PdfViewerData>().As<View.NotaryServices.PDF.IPdfViewerData>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.Templates.UCTemplates>();
            containerBuilder.RegisterType<View.NotaryServices.Templates.UCTemplateSearch>();
            containerBuilder.RegisterType<View.NotaryServices.Settings.UCNotaryDetails>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.Settings.UCProfiles>();
            containerBuilder.RegisterType<View.NotaryServices.Settings.UCScannerOptions>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.Settings.UCOtherSettings>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.Settings.UCSystemSettings>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.Settings.UCAddNewProfile>();
            containerBuilder.RegisterType<View.NotaryServices.Settings.License.UCLicenseSettings>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.Settings.License.LicensePolicy>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.Settings.License.UCGenerateLicense>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.Settings.UCSetSigPosition>();
            containerBuilder.RegisterType<View.NotaryServices.Settings.UCSealUpdate>();
            containerBuilder.RegisterType<View.NotaryServices.NotaryEvents.UCCalc>().SingleInstance();

            containerBuilder.RegisterType<View.NotaryServices.NotaryEvents.AddEvent.UC1OpenEvent>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.NotaryPrintedEvents.AddPrintedEvent.UC1OpenPrintedEvent>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.NotaryEvents.AddEvent.UC2Identification>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.NotaryEvents.AddEvent.UC3Attachments>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.NotaryEvents.AddEvent.UC4Appendices>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.NotaryPrintedEvents.AddPrintedEvent.UC4AppendicesPrinted>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.NotaryEvents.AddEvent.UC5NotaryConfirmation>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.NotaryEvents.AddEvent.UC6Signing>().SingleInstance();

            containerBuilder.RegisterType<View.NotaryServices.Templates.UCViewTemplate>();
            containerBuilder.RegisterType<View.NotaryServices.Templates.UCSaveNewTemplateName>().SingleInstance();

            containerBuilder.RegisterType<View.NotaryServices.VerifyPDF.UCVerifyPDF>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.VerifyPDF.UCVerifyPDFSummary>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.NotaryEvents.AddEvent.UCAddDraftPopup>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.NotaryEvents.AddEvent.UCSignDigitally>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.Settings.UCUserGuide>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.Templates.UCWizard>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.Settings.UCLanguages>().SingleInstance();
            containerBuilder.RegisterType<View.NotaryServices.UCSignautePad>();
            containerBuilder.RegisterType<View.NotaryServices.UCCustomerSignatureInEvent>();
            containerBuilder.RegisterType<View.NotaryServices.UCNotaryRecordViewer>();
            containerBuilder.RegisterType<View.NotaryServices.PDFViewr.UCPDFDocumentViewer>();

            // View models are singletons, so every view that resolves one shares the same state.
            containerBuilder.RegisterType<NotaryArchiveUI.ViewModel.UserSettingsVM>().SingleInstance();
            containerBuilder.RegisterType<NotaryArchiveUI.ViewModel.SystemSettingsVM>().SingleInstance();
            containerBuilder.RegisterType<NotaryArchiveUI.ViewModel.EventsVM>().SingleInstance();
            containerBuilder.RegisterType<NotaryArchiveUI.ViewModel.AddEventVM>().SingleInstance();
            containerBuilder.RegisterType<NotaryArchiveUI.ViewModel.ProfilesVM>().SingleInstance();
            containerBuilder.RegisterType<NotaryArchiveUI.ViewModel.AddProfileVM>().SingleInstance();
            containerBuilder.RegisterType<NotaryArchiveUI.ViewModel.SealUpdateVM>().SingleInstance();
            containerBuilder.RegisterType<NotaryArchiveUI.ViewModel.NotaryArchiveVM>().SingleInstance();
            containerBuilder.RegisterType<NotaryArchiveUI.ViewModel.LmsVM>().SingleInstance();
            containerBuilder.RegisterType<NotaryArchiveUI.ViewModel.WizardVM>().SingleInstance();
            containerBuilder.RegisterType<NotaryArchiveUI.ViewModel.LanguagesVM>().SingleInstance();

            #endregion

            #region Files

            // Files
            containerBuilder.RegisterType<System.IO.Abstractions.FileSystem>().As<System.IO.Abstractions.IFileSystem>();
            // File access goes through interfaces, which lets handlers use the IFileSystem
            // abstraction rather than static System.IO calls.
            containerBuilder.RegisterType<WindowsFileHandler>().As<IFileHandler>();
            containerBuilder.RegisterType<BL.FilesPathMapperHandler>().As<IFilesPathMapper>().SingleInstance();

            #endregion

            #region Infrastructure

            // Logging
            var logger = new LoggerConfiguration()
                .ReadFrom.AppSettings()
                .CreateLogger();
            // The logger is created once, when BuildContainer runs, from the serilog keys in app
            // config, and every ILogger resolve returns that same object.
            containerBuilder.Register((c, p) => logger).As<Serilog.ILogger>().SingleInstance();

            // Logs
            containerBuilder.RegisterType<Logs.SerilogLogsHandler>().As<ILogs>();

            #endregion

            #region Common components

            // Not a singleton, so each resolve, such as the one in
            // handleDBCreateAndDefaultSettings, gets its own context.
            containerBuilder.RegisterType<DAL.NotaryDbContext>().As<DAL.INotaryDbContext>();

            // DB 
            containerBuilder.RegisterType<DAL.Connectors.UserSettingsDataConnector>().As<Common.Interfaces.IDAL.IUserSettingsConnector>();
            containerBuilder.RegisterType<DAL.Connectors.TemplateDataConnector>().As<Common.Interfaces.IDAL.ITemplateDataConnector>();
            containerBuilder.RegisterType<DAL.Connectors.SigningProfileDataConnector>().As<Common.Interfaces.IDAL.ISigningProfileDataConnector>();
            containerBuilder.RegisterType<DAL.Connectors.NotaryRecordDataConnector>().As<Common.Interfaces.IDAL.INotaryRecordDataConnector>();

            // License
            containerBuilder.RegisterType<License.LicenseHandler>().As<Common.Interfaces.ILicense>();
            containerBuilder.RegisterType<License.LicenseWrapperHandler>().As<Common.Interfaces.ILicenseWrapper>();

            // BL
            containerBuilder.RegisterType<BL.BLHandler>().As<Common.Interfaces.IBL>();
            containerBuilder.RegisterType<BL.NotaryRecordHandler>().As<Common.Interfaces.INotaryBookData>();
            containerBuilder.RegisterType<BL.SettingsHandler>().As<Common.Interfaces.ISettings>();
            containerBuilder.RegisterType<BL.SigningProfileDataHandler>().As<Common.Interfaces.ISigningProfileData>();

            // Sign
            containerBuilder.RegisterType<Sign.SmartCardHandler>().As<Common.Interfaces.ISmartCard>();
            containerBuilder.RegisterType<BL.ValidatorHandler>().As<Common.Interfaces.IValidator>();

            // APIs
            containerBuilder.RegisterType<BL.NotaryServiceAPIConnectorHandler>().As<Common.Interfaces.INotaryServiceAPIConnector>().SingleInstance();

            // Templates
            containerBuilder.RegisterType<BL.TemplateHandler>().As<Common.Interfaces.ITemplate>();

            // ContentViewer
            containerBuilder.RegisterType<BL.ValidationPDFHandler>().As<Common.Interfaces.IValidationPDF>();
            containerBuilder.RegisterType<Pdf.PdfHandler>().As<Common.Interfaces.IPdf>();

            // Scan
            containerBuilder.RegisterType<Scan.Factory.ScannerFactoryHandler>().As<Common.Interfaces.IScannerFactory>();

            // Seal
            containerBuilder.RegisterType<BL.SealManipulatorHandler>().As<Common.Interfaces.ISealManipulator>();

            // BackUp
            containerBuilder.RegisterType<BackUp.BackUpHandler>().As<Common.Interfaces.IBackUp>();

            // CTPdfSigner
            containerBuilder.RegisterType<Sign.SigningHandler>().As<Common.Interfaces.ISigning>();
            containerBuilder.RegisterType<CTPdfSigner.PDFSigner>().As<CTInterfaces.IPDFSign>();
            containerBuilder.RegisterType<CTPdfSigner.PDFImage>().As<CTInterfaces.IImage>();
            containerBuilder.RegisterType<CTHashSigner.CSign>().As<CTInterfaces.ISign>();
            containerBuilder.RegisterType<BL.SealManipulatorHandler>().As<Common.Interfaces.ISealManipulator>();

            containerBuilder.RegisterType<Handlers.LMSHandler>().As<Common.Interfaces.ILMS>();

            //CAD
            containerBuilder.RegisterType<BL.Encryptor>().As<Common.Interfaces.IEncryptor>();

            //CAD_ACTIVATION_DLL
            containerBuilder.RegisterType<Common.Handlers.LicenseActivationAPIWrapperHandler>().As<Common.Interfaces.ILicenseActivationAPIWrapper>();

            // CAD_VALIDATE_SIGNATURE
            containerBuilder.RegisterType<Sign.SigningValidationHandler>().As<Common.Interfaces.ISigningValidation>();

            //Costs
            containerBuilder.RegisterType<CalcHandler>().As<Common.Interfaces.ICalculator>();

            //Languages
            containerBuilder.RegisterType<LanguagesHandler>().As<ILanguages>();
            containerBuilder.RegisterType<UserLanguagesHandler>().As<IUserLanguages>();
            // One caching handler shared across the app, so cached entries persist between
            // resolves.
            containerBuilder.RegisterType<BL.CachingHandler>().As<Common.Interfaces.ICaching>().SingleInstance();
            #endregion

            // Build freezes the registrations. The result is stored by OnStartup and passed to
            // Helper.SetContainer.
            return containerBuilder.Build();
        }
    }
}
