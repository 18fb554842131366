/*
 * Hosts two record grids, a notary book and a will notebook, in one WPF user control, and lets the
 * user switch between them, search, view a record and save it as a ZIP file. The tab handlers
 * build or reuse a search model kept in Cache. InitNotaryBook or InitWill then shows one grid and
 * colours the tab headers, and updateUIGrid loads records through the injected business layer and
 * restores the row selection. The record actions find the current grid from the will grid's
 * visibility, while btnSearch_OnClick and CloseNotaryViewer find it from the notary tab's
 * foreground brush. A search control and a record viewer are fetched from Helper and shown in a
 * popup window and a frame.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using Common;
using Common.Enums;
using Common.Extensions;
using Common.Interfaces;
using Microsoft.Win32;
using NotaryArchiveUI.Extensions;
using System.IO.Abstractions;
using System.Collections.ObjectModel;
using System.Windows.Media.Animation;
using Common.Models;

namespace NotaryArchiveUI.View.NotaryServices
{
    /// <summary>
    /// Interaction logic for UCNotaryBook.xaml
    /// </summary>
    public partial class UCNotaryBook
    {
        private ILogs _log;
        private IBL _bl;
        private IFileSystem _fileSystem;

        /// <summary>
        /// Holds the list loaded by the most recent rebind, for whichever tab was rebound; it is
        /// null when the business layer returned no list.
        /// </summary>
        private ObservableCollection<NotaryRecord> _entries;
        /// <summary>
        /// Set to true around grid rebinding and tab switches and reset to false once they finish.
        /// </summary>
        private bool _disableGridSelectedChanged;
        /// <summary>
        /// Stays true until the first click on the will tab, so that first click does not raise
        /// _disableGridSelectedChanged.
        /// </summary>
        private bool _firstTimePressOnWillTab;

        /// <summary>
        /// All three dependencies are stored as given; no record is loaded until a tab handler or
        /// an Init method runs.
        /// </summary>
        public UCNotaryBook(ILogs log, IBL bl, IFileSystem fileSystem)
        {
            InitializeComponent();
            _log = log;
            _bl = bl;
            _fileSystem = fileSystem;
            _disableGridSelectedChanged = false;
            _firstTimePressOnWillTab = true;
        }

        /// <summary>
        /// Shows the notary grid and hides the will grid; the record actions later treat the notary
        /// grid as current because the will grid is not visible.
        /// </summary>
        public void InitNotaryBook(NotarySearchModel notarySearchModel, bool rebind, bool fromMainWindow = false)
        {
            dgNotaryBook.Visibility = Visibility.Visible;
            dgWillNotebook.Visibility = Visibility.Hidden;
            // The tab header colours are also state: the notary tab's foreground is what
            // btnSearch_OnClick and CloseNotaryViewer test to learn which tab is active.
            txtWillNotebookTab.Foreground = Application.Current.Resources["TabDisabled"] as System.Windows.Media.SolidColorBrush;
            txtNotaryBookTab.Foreground = Application.Current.Resources["TabEnabled"] as System.Windows.Media.SolidColorBrush;
            updateUIGrid(notarySearchModel, rebind, fromMainWindow);
        }

        /// <summary>
        /// Mirror of InitNotaryBook for the will tab: only the grid visibilities and header colours
        /// are swapped before the shared refresh.
        /// </summary>
        public void InitWill(NotarySearchModel notarySearchModel, bool rebind, bool fromMainWindow = false)
        {
            dgNotaryBook.Visibility = Visibility.Hidden;
            dgWillNotebook.Visibility = Visibility.Visible;
            txtWillNotebookTab.Foreground = Application.Current.Resources["TabEnabled"] as System.Windows.Media.SolidColorBrush;
            txtNotaryBookTab.Foreground = Application.Current.Resources["TabDisabled"] as System.Windows.Media.SolidColorBrush;
            updateUIGrid(notarySearchModel, rebind, fromMainWindow);
        }

        /// <summary>
        /// With rebind true this reloads records into the grid chosen by the model's flags; with
        /// rebind false it only restores the current selection of that grid.
        /// </summary>
        private void updateUIGrid(NotarySearchModel notarySearchModel, bool rebind, bool fromMainWindow = false)
        {

            if (rebind)
            {
                // The loaded list is stored before the branch so the selection step below can
                // check its count.
                _entries = getNotaryEntries(notarySearchModel);
                // A model with NotaryBook or NotaryBookPrinted set feeds the notary grid; any
                // other model, such as Will or WillPrinted, feeds the will grid.
                if (notarySearchModel.NotaryDataType.HasFlag(NotaryDataType.NotaryBook) ||
                    notarySearchModel.NotaryDataType.HasFlag(NotaryDataType.NotaryBookPrinted))
                {
                    // The flag is raised here only when the call comes from the main window and
                    // the grid already has a row past the first selected.
                    if (fromMainWindow && dgNotaryBook.SelectedIndex > 0)
                    {
                        _disableGridSelectedChanged = true;
                    }
                    dgNotaryBook.ItemsSource = _entries;
                  
                }
                else
                {
                    if (fromMainWindow && dgWillNotebook.SelectedIndex > 0)
                    {
                        _disableGridSelectedChanged = true;
                    }
                    dgWillNotebook.ItemsSource = _entries;
                   
                }

                // The flag is cleared again right after ItemsSource is assigned, whatever value it
                // had before.
                _disableGridSelectedChanged = false;

            }

            // This uses the same flag test as the rebind branch. NotaryBook or NotaryBookPrinted picks the
            // notary grid and anything else picks the will grid, so the tests must stay in step.
            var gridIndex = notarySearchModel.NotaryDataType.HasFlag(NotaryDataType.NotaryBook) ||
                            notarySearchModel.NotaryDataType.HasFlag(NotaryDataType.NotaryBookPrinted)
                ? dgNotaryBook.SelectedIndex
                : dgWillNotebook.SelectedIndex;
               
            // Picks the same grid as gridIndex by the same flag test, so the selection is restored
            // on the grid whose index was read.
            var dataGrid = notarySearchModel.NotaryDataType.HasFlag(NotaryDataType.NotaryBook) ||
                         notarySearchModel.NotaryDataType.HasFlag(NotaryDataType.NotaryBookPrinted)
                ? dgNotaryBook
                : dgWillNotebook;

            // Nothing is restored when the list is null or empty, or when the grid has no
            // selection (index -1). When rebind is false, the count check uses whichever list was
            // loaded last, for either tab.
            if (_entries is { Count: > 0 } && gridIndex >= 0)
            {
                dataGridSetSelectedRowUI(gridIndex, dataGrid);
            }
        }

        /// <summary>
        /// Fetches records for the model from the business layer and returns them as a new
        /// observable collection, or null when the business layer returns null.
        /// </summary>
        private ObservableCollection<NotaryRecord> getNotaryEntries(NotarySearchModel notarySearchModel)
        {
            var source = _bl.NotaryBooks.ReadNotaryRecordsInHandler(notarySearchModel);
            if (source != null)
            {
                // Only Signed and Cancelled records are listed. Records with any other status
                // never reach either grid.
                return source.Where(x => (x.Status == NotaryRecordStatus.Signed) ||
                                         (x.Status == NotaryRecordStatus.Cancelled))
                    .ToList()
                    .ToObservableCollection();
            }

            return null;
        }

        /// <summary>
        /// Opens the shared search control in a borderless popup placed next to the clicked button,
        /// then refreshes the active tab from the cached search model unless the search was
        /// cancelled.
        /// </summary>
        private void btnSearch_OnClick(object sender, RoutedEventArgs e)
        {
            // Retrieve the UCNotaryBookSearch instance
            UCNotaryBookSearch searchControl = Helper.GetUserControl<UCNotaryBookSearch>();

            searchControl.Init();

            // The button's top-left corner is mapped into main window coordinates, then shifted by
            // the window's Left and Top so the popup can be placed in screen terms.
            Point pointToWindow = ((Button)sender).TransformToAncestor(Application.Current.MainWindow).Transform(new Point(0, 0));
            pointToWindow.X = pointToWindow.X + Application.Current.MainWindow.Left;
            pointToWindow.Y = pointToWindow.Y + Application.Current.MainWindow.Top;
            // The popup sits half a button width right of and one and a half button heights below
            // the button's corner. For example, a button at (100, 40) in a window at (200, 100),
            // 80 wide and 30 high, gives Left 340 and Top 185.
            var wsearch = new Window
            {
                Title = "",
                Content = searchControl,

                Height = 480,
                Width = 700,
                ShowInTaskbar = false,
                Topmost = true,
                ResizeMode = ResizeMode.NoResize,
                Owner = Application.Current.MainWindow,
                WindowStyle = WindowStyle.None,
                Left = pointToWindow.X + ((Button)sender).ActualWidth / 2,
                Top = pointToWindow.Y + ((Button)sender).ActualHeight * 1.5
            };
            // ShowDialog blocks until the search control closes the window, so the reads of
            // IsCancelled and the cache below see the finished search.
            wsearch.ShowDialog();
            // The search control is a single instance; the closed window lets it go so the next
            // search window can host it.
            wsearch.Content = null;

            bool isCancelled = searchControl.IsCancelled;
            // The notary tab counts as active only when its foreground is the enabled tab brush;
            // any other brush sends control to the will branch.
            if (txtNotaryBookTab.Foreground == App.TabEnabledResourceColor)
            {
                // A cancelled search only returns focus to the grid and leaves its contents as
                // they were.
                if (isCancelled)
                {
                    dgNotaryBook.Focus();
                    return;
                }

                // The cached model is read after the dialog closes, so a search run in the popup
                // is applied here with a full rebind.
                if (Cache.NotarySearchModel != null)
                {
                    updateUIGrid(Cache.NotarySearchModel, true, false);
                }
            }
            else
            {
                if (isCancelled)
                {
                    dgWillNotebook.Focus();
                    return;
                }

                if (Cache.WillSearchModel != null)
                {
                    updateUIGrid(Cache.WillSearchModel, true, false);
                }
            }

        }

        /// <summary>
        /// Saves the selected record of the visible grid to a ZIP file the user picks; nothing
        /// happens when no row is selected.
        /// </summary>
        private void btnSave_OnClick(object sender, RoutedEventArgs e)
        {
            var notaryRecord = dgWillNotebook.Visibility == Visibility.Visible
                ? dgWillNotebook.SelectedItem as NotaryRecord
                : dgNotaryBook.SelectedItem as NotaryRecord;

            if (notaryRecord is not null)
            {
                var targetFilePath = "";
                var saveFileDialog = new SaveFileDialog { DefaultExt = ".zip", Filter = "ZIP Folders (.ZIP)|*.zip" };
                // If the dialog is dismissed the path stays empty and the save below is skipped.
                if (saveFileDialog.ShowDialog() == true)
                {
                    targetFilePath = saveFileDialog.FileName;
                }

                if (!string.IsNullOrWhiteSpace(targetFilePath))
                {
                    // The business layer reports failure by returning false; only then is an error
                    // message box shown.
                    if (!_bl.NotaryBooks.SaveNotaryRecordToFile(targetFilePath, notaryRecord))
                    {
                        _ = CustomMessageBox.Show("שמירה לקובץ zip", "בעיה שמירה לקובץ zip. נא להתייץ עם קובץ log", true);
                    }
                }
            }
        }

        private void btnTabNotaryBook_OnClick(Object sender, RoutedEventArgs e)
        {
            _log.Debug("User clicked on Notary events tab");

            // The first visit creates a default model covering both the NotaryBook and NotaryBookPrinted flags.
            // Later visits reuse the cached search.
            Cache.NotarySearchModel ??= new NotarySearchModel(NotaryDataType.NotaryBook | NotaryDataType.NotaryBookPrinted);
            // The flag is raised for the whole switch and cleared in finally, so it is reset even
            // if loading the records throws.
            _disableGridSelectedChanged = true;
            try
            {
                InitNotaryBook(Cache.NotarySearchModel, true);
            }
            finally
            {
                _disableGridSelectedChanged = false;
            }
        }

        private void btnTabWillNotebook_OnClick(object sender, RoutedEventArgs e)
        {
            _log.Debug("User clicked on Will events tab");
            // The first visit to the will tab creates a default model covering both Will and
            // WillPrinted; later visits reuse the cached search.
            Cache.WillSearchModel ??= new NotarySearchModel(NotaryDataType.Will | NotaryDataType.WillPrinted);

            // Only clicks after the first one raise the flag before loading; the finally block
            // clears it in both cases.
            if (!_firstTimePressOnWillTab)
            {
                _disableGridSelectedChanged = true;
            }
            else
            {
                _firstTimePressOnWillTab = false;
            }
            try
            {
                InitWill(Cache.WillSearchModel, true);
            }
            finally
            {
                _disableGridSelectedChanged = false;
            }
        }


        /// <summary>
        /// Opens the record viewer in the frame for the row selected in the visible grid, or shows
        /// a message when no row is selected.
        /// </summary>
        private void btnViewNotaryRecord_Click(object sender, RoutedEventArgs e)
        {

            // The index and grid are captured before navigation so the same row can be reselected
            // after the viewer is shown.
            var selectedIndex = dgWillNotebook.Visibility == Visibility.Visible ? dgWillNotebook.SelectedIndex : dgNotaryBook.SelectedIndex;
            var selected = dgWillNotebook.Visibility == Visibility.Visible ? dgWillNotebook.SelectedItem as NotaryRecord : dgNotaryBook.SelectedItem as NotaryRecord;
            var grid = dgWillNotebook.Visibility == Visibility.Visible ? dgWillNotebook : dgNotaryBook;
            if (selected is not null)
            {
                try
                {
                    // show
                    frameEventView.Visibility = Visibility.Visible;
                    var ucNotaryRecordViewer = Helper.GetUserControl<UCNotaryRecordViewer>();
                    ucNotaryRecordViewer.Init(selected);
                    frameEventView.Navigate(ucNotaryRecordViewer);
                }
                finally
                {
                    // Runs in finally so the grid's row selection is restored even if Init or
                    // Navigate throws.
                    dataGridSetSelectedRowUI(selectedIndex, grid);
                }
            }
            else
            {
                _ = CustomMessageBox.Show("ספר הנוטריון", "יש לבחור רשומה", true);
            }
        }

        /// <summary>
        /// Lets the user save the selected record as a ZIP file named after the record's Id. Errors
        /// are logged and shown in a message box.
        /// </summary>
        private void btnDownloadNotaryRecord_Click(object sender, RoutedEventArgs e)
        {
            var selectedIndex = dgWillNotebook.Visibility == Visibility.Visible ? dgWillNotebook.SelectedIndex : dgNotaryBook.SelectedIndex;
            var selected = dgWillNotebook.Visibility == Visibility.Visible ? dgWillNotebook.SelectedItem as NotaryRecord : dgNotaryBook.SelectedItem as NotaryRecord;
            var grid = dgWillNotebook.Visibility == Visibility.Visible ? dgWillNotebook : dgNotaryBook;
            try
            {
                if (selected is not null)
                {
                    // A record with no file data and an empty additional document list has nothing
                    // to save, so the user is told and the selection is restored without opening a
                    // dialog.
                    if (selected.FileData == null && selected.AdditinalNotoryDocuments.Count == 0)
                    {
                        _ = CustomMessageBox.Show("ספר הנוטריון", "לא נמצא קובץ נתוני רשומה של נוטריון", true);
                        dataGridSetSelectedRowUI(selectedIndex, grid);
                        return;
                    }

                    try
                    {
                        var saveFileDialog = new SaveFileDialog { Filter = "ZIP Files|*.zip", Title = "Save an ZIP File", FileName = selected.Id.ToString() };
                        if (saveFileDialog.ShowDialog() == true)
                        {
                            // The extension is forced to .zip, compared without regard to case.
                            // For example, "rec.txt" becomes "rec.zip", "123" becomes "123.zip",
                            // and "rec.ZIP" is kept.
                            saveFileDialog.FileName = _fileSystem.Path.GetExtension(saveFileDialog.FileName).ToLower() != ".zip" ? _fileSystem.Path.ChangeExtension(saveFileDialog.FileName, ".zip") : saveFileDialog.FileName;
                            // Success and failure each get their own message box, chosen by the
                            // business layer's return value.
                            if (!_bl.NotaryBooks.SaveNotaryRecordToFile(saveFileDialog.FileName ?? "", selected))
                            {
                                _ = CustomMessageBox.Show("שמירה לקובץ zip", "בעיה שמירה לקובץ zip. נא להתייץ עם קובץ log", true);
                            }
                            else
                            {
                                _ = CustomMessageBox.Show("הורדת מסמך", "ההורדה בוצעה בהצלחה", false);
                            }
                        }
                    }
                    finally
                    {
                        // The inner finally restores the selection before the outer catch runs, so
                        // the row stays selected even when saving throws.
                        dataGridSetSelectedRowUI(selectedIndex, grid);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from the dialog, the extension fix or the save lands here; the
                // user sees the exception message.
                _log.Error("Error in btnDownloadNotaryRecord_Click", ex);
                _ = CustomMessageBox.Show("בעייה בשמירת הקובץ", ex.Message, true);
            }
        }

        /// <summary>
        /// Set selected row in UI
        /// </summary>
        /// <param name="selectedIndex"></param>
        private void dataGridSetSelectedRowUI(int selectedIndex, DataGrid bookGrid)
        {
            if (selectedIndex == -1 || selectedIndex > bookGrid.Items.Count - 1)
            {
                return;
            }

            if (!bookGrid.IsFocused)
            {
                // The grid takes focus first so the row focus move at the end works inside it.
                bookGrid.Focus();
            }

            // Get the row that needs to be selected in future
            var futureRowToSelect = (DataGridRow)bookGrid.ItemContainerGenerator.ContainerFromIndex(selectedIndex);

            // If the future row could not be found
            if (futureRowToSelect == null)
            {
                // Update UI
                bookGrid.UpdateLayout();


                // Make sure the row that needs to selected is visible 
                bookGrid.ScrollIntoView(bookGrid.Items[selectedIndex]);

                // Under WPF row virtualization a row out of view has no container; the layout
                // update and ScrollIntoView create it so this second lookup can succeed.
                futureRowToSelect = (DataGridRow)bookGrid.ItemContainerGenerator.ContainerFromIndex(selectedIndex);

            }

            // If Selected Row could not be found
            if (futureRowToSelect == null)
            {
                // When no row container exists even after scrolling, only the selected index is
                // set, without scrolling or focus.
                if (bookGrid.SelectedIndex != selectedIndex)
                {
                    bookGrid.SelectedIndex = selectedIndex;
                }

                return;
            }

            var objectToScrollTo = bookGrid.Items[selectedIndex];
            bookGrid.SelectedItem = objectToScrollTo;
            bookGrid.ScrollIntoView(objectToScrollTo);

            // focus to hightlight the row
            futureRowToSelect.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

        }


        /// <summary>
        /// Scrolls the viewer by the raw wheel delta, so one standard notch of 120 moves 120 units.
        /// Marking the event handled keeps other elements from scrolling as well.
        /// </summary>
        private void svNotaryBook_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scroller = (ScrollViewer)sender;
            scroller.ScrollToVerticalOffset(scroller.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        private void svNotaryBook_OnLoaded(object sender, RoutedEventArgs e)
        {
            var myScrollViewer = (ScrollViewer)sender;
            // ScrollableWidth is the largest horizontal offset, so the viewer opens scrolled fully
            // to the right.
            myScrollViewer.ScrollToHorizontalOffset(myScrollViewer.ScrollableWidth);
        }

        private void dgNotaryBook_OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            e.Column.Header = ((PropertyDescriptor)e.PropertyDescriptor)?.DisplayName ?? e.Column.Header;
        }

        private void dgNotaryBookRowSelected(object sender, SelectionChangedEventArgs e)
        {
        }

        private void dgWillNotebook_OnRowSelected(object sender, SelectionChangedEventArgs e)
        {
        }

        private void dgWillNotebook_OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            e.Column.Header = ((PropertyDescriptor)e.PropertyDescriptor)?.DisplayName ?? e.Column.Header;
        }

        /// <summary>
        /// Hides the record viewer and refreshes the active tab. After an add the search is cleared
        /// and the records reloaded; otherwise only the previous selection is restored.
        /// </summary>
        public void CloseNotaryViewer(bool fromAddEvent)
        {
            frameEventView.Visibility = Visibility.Hidden;

            UCNotaryBookSearch searchControl = Helper.GetUserControl<UCNotaryBookSearch>();
            if (txtNotaryBookTab.Foreground == App.TabEnabledResourceColor)
            {
                if (fromAddEvent)
                {
                    // Raising the Click event on the search control's clear button runs its clear
                    // logic before the cached model is used for the reload.
                    searchControl.btnClearAll.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                    updateUIGrid(Cache.NotarySearchModel, true, false);
                }
                else
                {
                    // With rebind false the model only decides which grid gets its selection
                    // restored; the fallback default model is not stored in Cache.
                    var model = Cache.NotarySearchModel == null
                        ? new NotarySearchModel(NotaryDataType.NotaryBook | NotaryDataType.NotaryBookPrinted)
                        : Cache.NotarySearchModel;
                    updateUIGrid(model, false, false);
                }
            }
            else
            {
                if (fromAddEvent)
                {
                    searchControl.btnClearAll.RaiseEvent(new RoutedEventArgs(ButtonBase.ClickEvent));
                    updateUIGrid(Cache.WillSearchModel, true, false);
                }
                else
                {
                    var model = Cache.WillSearchModel == null
                        ? new NotarySearchModel(NotaryDataType.Will | NotaryDataType.WillPrinted)
                        : Cache.WillSearchModel;
                    updateUIGrid(model, false, false);
                }
            }
        }
    }

    /// <summary>
    /// Value converter that shows an enum value as the text returned by the GetDescription
    /// extension; the cast to Enum throws for null or non-enum values.
    /// </summary>
    public class EnumConverter : System.Windows.Data.IValueConverter
    {
        public Object Convert(Object value, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            return ((Enum)value).GetDescription();
        }

        public Object ConvertBack(Object value, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Conversion back is not supported, so the converter fits one-way bindings only.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Value converter that turns a NotaryDataType into a printed or digital label for display.
    /// </summary>
    public class RecordTypeEnumConverter : System.Windows.Data.IValueConverter
    {
        public Object Convert(Object value, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Unboxing throws for null or for any type other than NotaryDataType.
            var recordType = (NotaryDataType)value;

            // Only NotaryBookPrinted and WillPrinted map to the printed label. Every other NotaryDataType
            // value is shown as digital.
            return recordType == NotaryDataType.NotaryBookPrinted ||
                   recordType == NotaryDataType.WillPrinted
                ? "מודפס"
                : "דיגיטלי";
        }

        /// <summary>
        /// As with EnumConverter, only display is supported; a two-way binding would throw here.
        /// </summary>
        public Object ConvertBack(Object value, System.Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
