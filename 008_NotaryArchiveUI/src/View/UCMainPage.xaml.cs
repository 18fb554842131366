/*
 * Builds the notary home page: a grid of quick-action tiles, one per template type, shown in one
 * of three layouts (plain, with a leading apostille tile, or disabled). The layout is chosen on
 * load from the apostille URL in Cache and the license flag on LmsVM. The constructor fills three
 * parallel button lists and their captions. RepopulateGrid lays out whichever grid is visible, so
 * a Show method must run before it, and quick search filters tiles by setting IsTabStop and laying
 * the grid out again. Clicking a tile checks the signing profile, then either opens the apostille
 * URL or moves to the events page with a new event of that tile's type.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Enums;
using Common.Extensions;
using Common.Interfaces;
using Common.Models;

namespace NotaryArchiveUI.View
{
    /// <summary>
    /// Interaction logic for UCMainPage.xaml
    /// </summary>
    public partial class UCMainPage : UserControl
    {
        private ILogs _log;
        private IBL _bl;
        private IUserSettings _userSettings;
        public NotarionData notarionData;
        private List<Button> menuButtons;
        private List<Button> menuButtonsDisabled;
        private List<Button> menuButtonsWithApostille;
        private NotaryServices.UCEvents _ucEvents = Helper.GetUserControl<NotaryServices.UCEvents>();
        private ViewModel.AddEventVM _addEventVM = Helper.GetUserControl<ViewModel.AddEventVM>();
        private ViewModel.LmsVM lmsVM = Helper.GetUserControl<ViewModel.LmsVM>();

        public UCMainPage(ILogs log, IBL bl)
        {
            InitializeComponent();
            notarionData = new NotarionData();
            _log = log;
            _bl = bl;
            // User settings are read once here, and later checks such as backup type and signature
            // image use this snapshot.
            _userSettings = _bl.Settings.ReadUserSettingsDB();
            notarionData.NotarionFirstName = _userSettings.FirstName;
            Loaded += UCMainPage_Loaded;
            // The plain list has 14 tiles, while the apostille and disabled lists have 15 because
            // index 0 is the apostille tile, so index i in the plain list matches index i + 1 in
            // the other two.
            menuButtons = new List<Button>
            {
                btn0,
                btn1,
                btn2,
                btn3,
                btn4,
                btn5,
                btn6,
                btn7,
                btn8,
                btn9,
                btn10,
                btn11,
                btn12,
                btn13
            };
            menuButtonsWithApostille = new List<Button>
            {
                btnApostille,
                btnA0,
                btnA1,
                btnA2,
                btnA3,
                btnA4,
                btnA5,
                btnA6,
                btnA7,
                btnA8,
                btnA9,
                btnA10,
                btnA11,
                btnA12,
                btnA13
            };
            menuButtonsDisabled = new List<Button>
            {
                btnApostilleDisabled,
                btn0Disabled,
                btn1Disabled,
                btn2Disabled,
                btn3Disabled,
                btn4Disabled,
                btn5Disabled,
                btn6Disabled,
                btn7Disabled,
                btn8Disabled,
                btn9Disabled,
                btn10Disabled,
                btn11Disabled,
                btn12Disabled,
                btn13Disabled
            };
            // Captions are set here before any search can run, since quick search reads every Tag
            // through ToString.
            AddNotaryButtonsCaptions();
            mainPageGrid.DataContext = notarionData;
            Cache.RootFilePath = _userSettings.RootFilePath;
            Cache.LastBackupDate = _userSettings.LastBackupDate;
        }

        /// <summary>
        /// Checks if the auto backup date is over 24 hours old
        /// Considers if auto backup is forced or not.
        /// </summary>
        /// <returns>True if the default backup type is auto and time has passed</returns>
        private bool IsTimeForAutoBackup()
        {
            // The 1/1/1900 value counts as no backup yet, and it has to be caught here because its
            // one-digit day and month would not match the two-digit format parsed below.
            if (string.IsNullOrWhiteSpace(Cache.LastBackupDate) || Cache.LastBackupDate == "1/1/1900" ||
                _userSettings.BackUpType == BackUpType.Manually)
                return false;
            var backUpDate = DateTime.ParseExact(Cache.LastBackupDate, "dd'/'MM'/'yyyy", null);
            // The parsed date has no time part, so it is midnight of that day: a backup stamped
            // today gives under 1 day and false, and one stamped yesterday gives at least 1 day
            // and true.
            var timeElapsedDays = (DateTime.Now - backUpDate).TotalDays;
            return timeElapsedDays >= 1;
        }

        /// <summary>
        /// Each Show method leaves exactly one of the three grids visible, and RepopulateGrid()
        /// relies on that to pick its target.
        /// </summary>
        private void ShowOnlyDisabledGrid()
        {
            gridMainButtonsWithApostille.Visibility = gridMainButtons.Visibility = Visibility.Hidden;
            gridMainButtonsDisabled.Visibility = Visibility.Visible;
        }

        private void ShowOnlyApostilleGrid()
        {
            gridMainButtonsWithApostille.Visibility = Visibility.Visible;
            gridMainButtons.Visibility = gridMainButtonsDisabled.Visibility = Visibility.Hidden;
        }
        
        private void ShowOnlyMainGrid()
        {
            gridMainButtonsDisabled.Visibility = gridMainButtonsWithApostille.Visibility = Visibility.Hidden;
            gridMainButtons.Visibility = Visibility.Visible;
        }

        private void UCMainPage_Loaded(object sender, RoutedEventArgs e)
        {
            // A missing or empty apostille URL selects the plain layout, a set URL selects the
            // apostille layout, and without the license flag both cases fall back to the disabled
            // layout.
            if (Cache.ApostilleURL == null || Cache.ApostilleURL == "")
            {
                if (lmsVM.IsLicenseAllowingNotaryBook)
                {
                    ShowOnlyMainGrid();
                }
                else ShowOnlyDisabledGrid();
            }
            else
            {
                if (lmsVM.IsLicenseAllowingNotaryBook)
                {
                    ShowOnlyApostilleGrid();
                }
                else ShowOnlyDisabledGrid();
            }
            // This runs after a Show call, so the grid picked by visibility is the one just shown.
            RepopulateGrid();
            if (IsTimeForAutoBackup())
            {
                // The shared flag is set before navigating, so it is already in place when the
                // settings page is reached.
                Cache.AutoBackup = true;
                var mainWindow = Helper.GetUserControl<MainWindow>();
                mainWindow.GoToSettings();
            }
        }

        private void AddNotaryButtonsCaptions()
        {
            // Index 0 of the apostille and disabled lists is the apostille tile, which gets a
            // fixed caption instead of a template type.
            menuButtonsWithApostille[0].Tag = menuButtonsDisabled[0].Tag = "תעודת אפוסטיל";
            // With 14 plain buttons, the loop covers types 1 to 13, and the last tile of each list
            // gets type 14 after the loop.
            var numOfButtons = menuButtons.Count();
            for (int i = 1; i < numOfButtons; i++)
            {
                // The plain list is read at i - 1 and the other two at i because of their leading
                // apostille tile, so i = 1 gives btn0, btnA0 and btn0Disabled the caption of
                // TemplateType 1.
                menuButtons[i - 1].Tag = ((TemplateType) i).GetDescription();
                menuButtonsWithApostille[i].Tag = ((TemplateType) i).GetDescription();
                menuButtonsDisabled[i].Tag = ((TemplateType) i).GetDescription();
            }

            menuButtons[numOfButtons - 1].Tag = ((TemplateType) numOfButtons).GetDescription();
            menuButtonsWithApostille[numOfButtons].Tag = ((TemplateType) numOfButtons).GetDescription();
            menuButtonsDisabled[numOfButtons].Tag = ((TemplateType) numOfButtons).GetDescription();
        }

        private void btnNotaryService_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The profile is read again on every click, so one created since the last click is
                // picked up.
                Cache.CurrentProfile = _bl.SigningProfile.ReadSigningProfileData("btnNotaryService_OnClick");
                if (Cache.CurrentProfile.ProfileName == "")
                {
                    CustomMessageBox.Show("עדכון פרופילי חיתום", "חסר פרופיל חיתום, נא ליצור אחד כדי להמשיך", true, null);
                    return;
                }

                // A missing seal or signature image only logs a warning and shows a message, and
                // the click still goes on to open the apostille URL or add the event.
                if (Cache.CurrentProfile.Seal == null)
                {
                    _log.Warn("Notary event shortcut click: No profile seal");
                    CustomMessageBox.Show("בעיה הפרופיל", "לא נמצא קובץ חותם עבור הפרופיל שלך\nנא לפנות לנוטריקס בבקשה", true, null);
                }
                else if (_userSettings.SignatureImageBytes == null)
                {
                    _log.Warn("Notary event shortcut click: No profile signature image");
                    CustomMessageBox.Show("בעיה הפרופיל",
                        "לא נמצא קובץ החתימה עבור הפרופיל שלך\nנא לפנות לנוטריקס בבקשה", true, null);
                }

                var currentButton = (Button) sender;
                if (currentButton.Name == "btnApostille")
                {
                    // An apostille tile with no URL does nothing but still returns, so it never
                    // reaches the template lookup.
                    if (Cache.ApostilleURL != "" && Cache.ApostilleURL != null)
                    {
                        var sInfo = new ProcessStartInfo(Cache.ApostilleURL);
                        sInfo.UseShellExecute = true;
                        Process.Start(sInfo);
                    }
                    return;
                }

                // Any other tile uses the number Helper takes from its name, cast to TemplateType,
                // and that type's description is passed on as the confirmation type.
                var buttonTemplateEnum = (TemplateType) Helper.GetBtnNumberFromName(currentButton.Name);
                AddEventFromQuickButton(buttonTemplateEnum, buttonTemplateEnum.GetDescription());
            }
            catch (Exception ex)
            {
                // Any failure in the steps above is logged and not rethrown, so the page stays
                // usable.
                _log.Error("Error in notary button click: " + ex);
            }
        }

        private void AddEventFromQuickButton(TemplateType templateType, string confirmationType)
        {
            var mainWindow = Helper.GetUserControl<MainWindow>();
            // The order is navigate, then set the event type, then start adding the event, all on
            // the _ucEvents instance held by this page.
            mainWindow.mainFrame.Navigate(_ucEvents);
            _ucEvents.SetEventType(templateType, confirmationType);
            _ucEvents.AddNotaryEvent(false, false, confirmationType);
        }

        private void RepopulateGrid()
        {
            // The grid is picked by visibility: the main grid first, then the apostille grid, and
            // the disabled grid when neither is visible.
            if (gridMainButtons.Visibility == Visibility.Visible)
                RepopulateGrid(gridMainButtons);
            else if (gridMainButtonsWithApostille.Visibility == Visibility.Visible)
                RepopulateGrid(gridMainButtonsWithApostille);
            else RepopulateGrid(gridMainButtonsDisabled);
        }

        private void RepopulateGrid(Grid grid)
        {
            try
            {
                // Clearing first lets the same Button objects be added back, since a WPF element
                // can have only one parent.
                grid.Children.Clear();
                var row = 0;
                // The count comes from the list that matches the grid, so every tile is walked.
                var count = grid.Name == "gridMainButtons" ? menuButtons.Count() : menuButtonsWithApostille.Count();
                for (var i = 0; i < count; i++)
                {
                    Button adjustedButton;
                    if (grid.Name == "gridMainButtons")
                        adjustedButton = menuButtons[i];
                    else if (grid.Name == "gridMainButtonsWithApostille")
                        adjustedButton = menuButtonsWithApostille[i];
                    else
                        adjustedButton = menuButtonsDisabled[i];

                    // IsTabStop serves as the search filter flag, so tiles set to false are left
                    // out and the matching tiles close up with no gaps; search never changes the
                    // disabled list.
                    if (adjustedButton.IsTabStop)
                    {
                        // Tiles fill five columns per row by their position among the shown tiles,
                        // so the 7th shown tile (position 6) goes to column 1, row 1.
                        Grid.SetColumn(adjustedButton, row % 5);
                        Grid.SetRow(adjustedButton, row / 5);
                        grid.Children.Add(adjustedButton);
                        row++;
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error("Error populating menu buttons grid: " + ex);
            }
        }

        private void mainPageGrid_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Focusing the grid takes focus from the search box, and the placeholder text comes
            // back only when the box is empty.
            mainPageGrid.Focus();
            if (tbQuickSearch.Text == "")
                txtQuickSearch.Visibility = Visibility.Visible;
        }

        private void svMainButtons_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = (ScrollViewer) sender;
            // Subtracting Delta makes a wheel turn away from the user (positive Delta, 120 per
            // notch) scroll up by 120 units, and marking the event handled stops the default
            // scrolling from also running.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        private void tbQuickSearch_OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the search box hides the placeholder text that lies over it.
            txtQuickSearch.Visibility = Visibility.Hidden;
        }

        private void tbQuickSearch_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                // The loop covers indices 0 to 13 of both lists, and the apostille list's 15th
                // tile is handled after it.
                for (int i = 0; i < menuButtons.Count(); i++)
                {
                    // An empty box shows every tile; otherwise the test is a case-sensitive
                    // substring match on the caption, so text found only in type 3's caption keeps
                    // btn2 and btnA3.
                    menuButtons[i].IsTabStop = tbQuickSearch.Text == "" ||
                                               menuButtons[i].Tag.ToString().Contains(tbQuickSearch.Text);
                    menuButtonsWithApostille[i].IsTabStop = tbQuickSearch.Text == "" ||
                                               menuButtonsWithApostille[i].Tag.ToString().Contains(tbQuickSearch.Text);
                }
                menuButtonsWithApostille[menuButtons.Count()].IsTabStop = tbQuickSearch.Text == "" ||
                                           menuButtonsWithApostille[menuButtons.Count()].Tag.ToString().Contains(tbQuickSearch.Text);

                // The visible grid is laid out again so that only the tiles still marked appear.
                RepopulateGrid();
            }
            catch (Exception ex)
            {
                _log.Error("Error while using quick search: " + ex);
            }
        }
    }
}
