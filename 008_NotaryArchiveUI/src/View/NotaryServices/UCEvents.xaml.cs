/*
 * Runs the notary events screen, which switches between a new-event tab and a drafts tab that
 * share one set of buttons. Picking an event type writes the matching template type and its
 * description into the add-event view model, and picking a draft loads that record into
 * Cache.SelectedNotaryRecord. The add buttons run a chain of readiness checks against Cache and
 * the stored settings. AddNotaryEvent then points frameEvents at either the regular or the printed
 * add-event control. Deleting a draft asks for confirmation first; on OK it removes the cached
 * draft and reloads the events view model.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Common.Enums;
using Common.Extensions;
using Common.Interfaces;
using Common.Models;
using NotaryArchiveUI.View.NotaryServices.NotaryEvents;
using NotaryArchiveUI.View.NotaryServices.NotaryPrintedEvents;
using NotaryArchiveUI.ViewModel;

namespace NotaryArchiveUI.View.NotaryServices
{
    public partial class UCEvents : UserControl
    {
        private ILogs _log;
        private IBL _bl;
        private readonly ILMS _lms;
        private Brush brushEnabled;
        private Brush brushDisabled;
        /// <summary>
        /// True while the drafts tab is shown. Both selection handlers, the add button and the
        /// delete button branch on it, and after construction only the two tab click handlers
        /// change it.
        /// </summary>
        private bool _isInDraftsTab;
        /// <summary>
        /// Serves as the data context of gridEvents and is reloaded after a draft is deleted.
        /// </summary>
        private EventsVM eventsVM = Helper.GetUserControl<EventsVM>();
        /// <summary>
        /// Receives the template type and description each time a new-event row is selected.
        /// </summary>
        private AddEventVM addEventVM = Helper.GetUserControl<AddEventVM>();

        public UCEvents(ILogs log, IBL bl, ILMS lms)
        {
            InitializeComponent();
            _log = log;
            _bl = bl;
            _lms = lms;
            _log.Debug("UCEvents ctr");
            // The two brushes mark which tab header is active: enabled for the current tab and
            // disabled for the other.
            brushEnabled = (Brush)new BrushConverter().ConvertFromString("#2476FF");
            brushDisabled = (Brush)new BrushConverter().ConvertFromString("#A7A7A7");
            gridEvents.DataContext = eventsVM;
            // The constructor leaves the control in the same state that btnTabNewEvent_OnClick
            // sets up.
            dgAddEvent.SelectedIndex = -1;
            _isInDraftsTab = false;
            txtNewEventTab.Foreground = brushEnabled;
            txtDraftsTab.Foreground = brushDisabled;
            txtAddOrEditEvent.Text = "יצירת אירוע";
            btnDeleteDraft.Visibility = Visibility.Collapsed;
            svAddEvent.Visibility = Visibility.Visible;
            svDrafts.Visibility = Visibility.Collapsed;
        }

        private void dgAddEventRowSelected(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes are ignored while the drafts tab is shown, so addEventVM keeps its
            // last event type.
            if (_isInDraftsTab)
                return;

            TemplateType templateType = TemplateType.Other;
            // Row position maps to the enum value plus one, so row 0 maps to value 1 and row 2 to
            // value 3. Any value the enum does not define, including 0 from a cleared selection,
            // falls back to TemplateType.Other.
            if (Enum.IsDefined(typeof(TemplateType), dgAddEvent.SelectedIndex + 1))
                templateType = (TemplateType)(dgAddEvent.SelectedIndex + 1);

            // The enum's description text becomes the confirmation type.
            SetEventType(templateType, ResultCodeExtension.GetDescription(templateType));
        }

        public void SetEventType(TemplateType templateType, string confirmationType)
        {
            addEventVM.EventTypeP = templateType;
            addEventVM.ConfirmationTypeP = confirmationType;
        }

        private void btnTabNewEvent_OnClick(object sender, RoutedEventArgs e)
        {
            // The selection is cleared before _isInDraftsTab is reset. When coming from the drafts
            // tab, the selection change this fires is still ignored by dgAddEventRowSelected.
            dgAddEvent.SelectedIndex = -1;
            _isInDraftsTab = false;
            txtNewEventTab.Foreground = brushEnabled;
            txtDraftsTab.Foreground = brushDisabled;
            txtAddOrEditEvent.Text = "יצירת אירוע";
            // A chained assignment hides both the delete button and the drafts list.
            btnDeleteDraft.Visibility = svDrafts.Visibility = Visibility.Collapsed;
            svAddEvent.Visibility = Visibility.Visible;
        }

        private void btnTabDrafts_OnClick(object sender, RoutedEventArgs e)
        {
            // The selection is cleared before _isInDraftsTab is set. When coming from the
            // new-event tab, dgDraftsRowSelected returns early for this change and does not load a
            // record.
            dgDrafts.SelectedIndex = -1;
            _isInDraftsTab = true;
            txtDraftsTab.Foreground = brushEnabled;
            txtNewEventTab.Foreground = brushDisabled;
            txtAddOrEditEvent.Text = "עריכת אירוע";
            btnDeleteDraft.Visibility = svDrafts.Visibility = Visibility.Visible;
            svAddEvent.Visibility = Visibility.Collapsed;
        }

        private void btnAddOrEditPrintedEvent_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The printed flow checks only template readiness, the license number and a
                // selected type. It does not check the signing profile, seal or signature.
                if (!Cache.AllTemplatesAreReady)
                {
                    CustomMessageBox.Show("תבניות לא מוכנות", "ממתין להורדת נתונים מהשרת", true, null);
                    return;
                }

                if (string.IsNullOrEmpty(_bl.Settings.ReadUserSettingsDB().LicenseNumber))
                {
                    CustomMessageBox.Show("בעיה הנתונים של נוטריון", "לא נמצאו נתוני הנוטריון", true, null);
                    _log.Warn("AddOrEditPrintedEvent: No notary license number");
                    return;
                }

                if (dgAddEvent.SelectedIndex == -1)
                {
                    CustomMessageBox.Show("שגיאה", "יש לבחור בסוג אירוע", true, null);
                    return;
                }

                // A printed event is always started as a new record, never as a draft.
                AddNotaryEvent(false, true, (string)dgAddEvent.SelectedItem);
            }
            catch (Exception ex)
            {
                _log.Error("Something went wrong while starting the add printed event proccess: " + ex);
            }
        }

        private void btnAddOrEditEvent_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // The profile is re-read into Cache on every click, so the checks below see
                // current data. Each check shows a message and stops at the first failure.
                Cache.CurrentProfile = _bl.SigningProfile.ReadSigningProfileData("btnAddOrEditEvent_OnClick");

                if (!Cache.AllTemplatesAreReady)
                {
                    CustomMessageBox.Show("תבניות לא מוכנות", "ממתין להורדת נתונים מהשרת", true, null);
                    return;
                }

                if (Cache.CurrentProfile.ProfileName == "")
                {
                    CustomMessageBox.Show("עדכון פרופיל חיתום", "חסר פרופיל חיתום, יש ליצור פרופיל בהגדרות כדי להמשיך", true, null);
                    return;
                }

                if (Cache.CurrentProfile.Seal == null)
                {
                    CustomMessageBox.Show("בעיה הפרופיל", "לא נמצא קובץ חותם עבור הפרופיל שלך\nנא לפנות לחברת נורתוויל בבקשה", true, null);
                    _log.Warn("AddOrEditEvent: No profile seal");
                    return;
                }

                if (Cache.SettingsSignatureImage?.Bytes == null)
                {
                    CustomMessageBox.Show("בעיה הפרופיל", "לא נמצא קובץ החתימה עבור הפרופיל שלך\nנא לפנות לחברת נורתוויל בבקשה", true, null);
                    _log.Warn("AddOrEditEvent: No profile signature image");
                    return;
                }

                if (string.IsNullOrEmpty(_bl.Settings.ReadUserSettingsDB().LicenseNumber))
                {
                    CustomMessageBox.Show("בעיה הנתונים של נוטריון", "לא נמצאו נתוני הנוטריון", true, null);
                    _log.Warn("AddOrEditEvent: No notary license number");
                    return;
                }

                // The two selection checks depend on the active tab: a type row is required in the
                // new-event tab, and a draft row in the drafts tab.
                if (!_isInDraftsTab && dgAddEvent.SelectedIndex == -1)
                {
                    CustomMessageBox.Show("שגיאה", "יש לבחור בסוג אירוע", true, null);
                    return;
                }

                if (_isInDraftsTab && dgDrafts.SelectedIndex == -1)
                {
                    CustomMessageBox.Show("שגיאה", "יש לבחור בטיוטה כלשהי", true, null);
                    return;
                }

                AddNotaryEvent(_isInDraftsTab, false, (string)dgAddEvent.SelectedItem);
            }
            catch (Exception ex)
            {
                _log.Error("Something went wrong while starting the add event proccess: " + ex);
            }
        }

        public void AddNotaryEvent(bool isDraft, bool isPrinted, string eventName)
        {
            try
            {
                // New events start from a fresh NotaryRecord. Drafts keep the record that
                // dgDraftsRowSelected loaded into the cache.
                if (!isDraft)
                    Cache.SelectedNotaryRecord = new NotaryRecord();

                // The frame is made visible before navigation so the chosen add-event control
                // appears over the tab content.
                frameEvents.Visibility = Visibility.Visible;

                if (!isPrinted)
                {
                    UCAddEvent addEvent = Helper.GetUserControl<UCAddEvent>();
                    addEvent.frameAddEvent.Visibility = Visibility.Visible;
                    frameEvents.Navigate(addEvent);
                    // InitAddEvent runs after navigation and receives the draft flag and the
                    // selected row's text.
                    addEvent.InitAddEvent(isDraft, eventName);
                }
                else
                {
                    UCAddPrintedEvent addPrintedEvent = Helper.GetUserControl<UCAddPrintedEvent>();
                    addPrintedEvent.frameAddEvent.Visibility = Visibility.Visible;
                    frameEvents.Navigate(addPrintedEvent);
                    addPrintedEvent.InitAddEvent(eventName);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Something went wrong in AddEvent method: " + ex);
            }
        }

        private void dgAddEvent_OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            e.Column.Header = ((PropertyDescriptor)e.PropertyDescriptor)?.DisplayName ?? e.Column.Header;
        }

        private void svAddEvent_OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            // Delta is subtracted, so a positive wheel delta scrolls up. For example, offset 300
            // with delta 120 becomes 180. Setting Handled stops the default scroll from also
            // applying.
            scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - e.Delta);
            e.Handled = true;
        }

        private void btnDeleteDraft_OnClick(object sender, RoutedEventArgs e)
        {
            // The delete button is only visible in the drafts tab, so this mainly catches a click
            // with no draft selected.
            if (_isInDraftsTab && dgDrafts.SelectedIndex == -1)
            {
                CustomMessageBox.Show("שגיאה", "יש לבחור בטיוטה כלשהי", true, null);
                return;
            }

            DeleteDraft(_isInDraftsTab);
        }

        private void DeleteDraft(bool isDraft)
        {
            if (!isDraft)
                return;

            if (dgDrafts.SelectedIndex < 0)
                return;

            // Deletion is deferred to DeleteDraftRecord, which the message box calls only if the
            // user confirms.
            CustomMessageBoxOKCancel.Show("אישור מחיקה", "האם אתה בטוח שאתה רוצה למחוק את הטיוטה?", false, new Action(DeleteDraftRecord), null, "אישור", "ביטול");
        }

        protected void DeleteDraftRecord()
        {
            // Only a cached record whose status is Draft is deleted. After deletion the cache is
            // cleared and the drafts data is reloaded from the database.
            if (Cache.SelectedNotaryRecord != null && Cache.SelectedNotaryRecord.Status == NotaryRecordStatus.Draft)
            {
                _bl.NotaryBooks.DeleteNotaryRecordInHandler(Cache.SelectedNotaryRecord.Id);
                Cache.SelectedNotaryRecord = null;
                eventsVM.ReadDataFromDB();
            }
        }

        private void dgDraftsRowSelected(object sender, SelectionChangedEventArgs e)
        {
            if (!_isInDraftsTab)
                return;

            DataGrid dataGrid = (DataGrid)sender;
            if (dataGrid.Items.Count == 0)
                return;

            // The selected row is re-read through the business layer rather than used directly,
            // and the result replaces the cached record that AddNotaryEvent and DeleteDraftRecord
            // work on.
            Cache.SelectedNotaryRecord = _bl.NotaryBooks.ReadNotaryRecordInHandler((NotaryRecord)dataGrid.SelectedItem);
        }

        private void dgDrafts_OnAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            e.Column.Header = ((PropertyDescriptor)e.PropertyDescriptor)?.DisplayName ?? e.Column.Header;
        }

        private void svAddEvent_OnLoaded(object sender, RoutedEventArgs e)
        {
            ScrollViewer scrollViewer = (ScrollViewer)sender;
            // ScrollableWidth is the largest horizontal offset, so on load the viewer starts
            // scrolled fully to the right edge.
            scrollViewer.ScrollToHorizontalOffset(scrollViewer.ScrollableWidth);
        }
    }
}
