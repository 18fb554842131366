/*
 * Backs a search-filter dialog for notary book or will records, and keeps its filters in the
 * static Cache models so that they carry over to the next time the dialog opens. The constructor
 * calls Init, which checks the parent control's tab colour to pick the notary-book or will model
 * and then fills the controls from it. OK builds a new cached model from the controls, Cancel only
 * sets IsCancelled, and both close the host window. Clear All replaces the cached model with a
 * default one and resets the controls. The pattern combo's indices and TemplateType values are
 * linked only through _itemsMapper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Enums;
using Common.Extensions;
using Common.Interfaces;
using Common.Models;
using log4net;
using Microsoft.Web.WebView2.Core;

namespace NotaryArchiveUI.View.NotaryServices
{
    public partial class UCNotaryBookSearch
    {
        #region private
        //##########  members

        private Common.Interfaces.ILogs _log;
        private Common.Interfaces.IBL _bl;
        private readonly UCNotaryBook _uCNotaryBook;
        /// <summary>
        /// Points at the cached model that was read when the dialog opened;
        /// setDataFromElementToSearchModel replaces the cached model without updating this field.
        /// </summary>
        private Common.Models.NotarySearchModel _activeSearchModel;
        /// <summary>
        /// Maps each pattern-combo index to its TemplateType, since the combo itself holds only
        /// description strings.
        /// </summary>
        private Dictionary<int, TemplateType> _itemsMapper;

        #endregion

        /// <summary>
        /// Set to true only by Cancel, so callers read it after the window closes to decide whether
        /// to apply the cached filters.
        /// </summary>
        public bool IsCancelled { get; internal set; }

        public UCNotaryBookSearch(Common.Interfaces.ILogs log, Common.Interfaces.IBL bl, UCNotaryBook uCNotaryBook)
        {
            InitializeComponent();
            _log = log;
            _bl = bl;
            _uCNotaryBook = uCNotaryBook;
            // Init needs the named controls, so it must run after InitializeComponent.
            Init();
        }

        #region private

        public void Init()
        {
            // If the notary-book tab carries the enabled colour, the dialog edits notary-book
            // filters; otherwise it edits will filters.
            if (_uCNotaryBook.txtNotaryBookTab.Foreground == App.TabEnabledResourceColor)
            {
                // Created lazily so that an earlier search's filters are reused if they exist.
                if (Common.Models.Cache.NotarySearchModel == null)
                {
                    Common.Models.Cache.NotarySearchModel = new Common.Models.NotarySearchModel(NotaryDataType.NotaryBook | NotaryDataType.NotaryBookPrinted);
                }

                _activeSearchModel = Common.Models.Cache.NotarySearchModel;
            }
            else
            {
                if (Common.Models.Cache.WillSearchModel == null)
                {
                    Common.Models.Cache.WillSearchModel = new Common.Models.NotarySearchModel(NotaryDataType.Will | NotaryDataType.WillPrinted);
                }

                _activeSearchModel = Common.Models.Cache.WillSearchModel;
            }

            // Template filtering is available only for notary-book searches.
            if (_activeSearchModel.NotaryDataType.HasFlag(NotaryDataType.Will) ||
                _activeSearchModel.NotaryDataType.HasFlag(NotaryDataType.WillPrinted))

            {
                cbPatternType.IsEnabled = false;
            }
            else
            {
                cbPatternType.IsEnabled = true;
            }
            
            setEventTypeIndex(_activeSearchModel.NotaryDataType);
            // The mapper must exist before loadComboBoxItems fills it.
            _itemsMapper = new Dictionary<int, Common.Enums.TemplateType>();
            loadComboBoxItems();
            
            readDataToElement();
        }

        /// <summary>
        /// Maps data-type flags to the event combo: both flags of a pair give 0, only NotaryBook or
        /// Will gives 1, and anything else gives 2. For example, NotaryBookPrinted alone passes
        /// neither check and gets 2.
        /// </summary>
        private void setEventTypeIndex(Common.Enums.NotaryDataType notaryDataType)
        {
            if ((notaryDataType.HasFlag(NotaryDataType.NotaryBook) && notaryDataType.HasFlag(NotaryDataType.NotaryBookPrinted)) 
                ||
                (notaryDataType.HasFlag(NotaryDataType.Will) && notaryDataType.HasFlag(NotaryDataType.WillPrinted))
                )
            {
                cbEventType.SelectedIndex = 0;
                return;
            }

            if (notaryDataType.HasFlag(NotaryDataType.NotaryBook) || notaryDataType.HasFlag(NotaryDataType.Will))
            {
                cbEventType.SelectedIndex = 1;
                return;
            }

            cbEventType.SelectedIndex = 2;
        }

        private void loadComboBoxItems()
        {
            // Clearing both keeps combo indices and mapper keys in step when the list is rebuilt.
            cbPatternType.Items.Clear();
            _itemsMapper.Clear();
            var counter = 0;
            // Leaves out the enum values whose descriptions match the two excluded strings.
            var typesList = Enum.GetValues(typeof(TemplateType)).Cast<TemplateType>()
                .Where(x => x.GetDescription() != "תעודת רופא" && x.GetDescription() != "הכל")
                .ToList();

            // TemplateType.All is always placed at index 0, ahead of the filtered values.
            _itemsMapper.Add(counter, TemplateType.All);
            // The post-increment means the combo index and the mapper key share each counter
            // value: 0 for All, then 1, 2 and so on.
            cbPatternType.Items.Insert(counter++, TemplateType.All.GetDescription());

            foreach (var item in typesList)
            {
                _itemsMapper.Add(counter, item);
                cbPatternType.Items.Insert(counter++, item.GetDescription());
            }

            // Takes the first key whose value matches the model's template, so the lowest index
            // wins; if nothing matches, SelectedIndex stays unchanged.
            foreach (var item in _itemsMapper)
            {
                if (item.Value == _activeSearchModel.TemplateType)
                {
                    cbPatternType.SelectedIndex = item.Key;
                    break;
                }
            }
        }

        /// <summary>
        /// Copies only the number and the dates; the template and event type were already set by
        /// loadComboBoxItems and setEventTypeIndex.
        /// </summary>
        private void readDataToElement()
        {
            tbNotaryNumber.Text = _activeSearchModel.NotaryInternalNumber;
            if (_activeSearchModel.FromDate.HasValue)
            {
                tbAdditionDateFrom.SelectedDate = _activeSearchModel.FromDate.Value;
            }

            if (_activeSearchModel.ToDate.HasValue)
            {
                tbAdditionDateTo.SelectedDate = _activeSearchModel.ToDate.Value;
            }
        }

        private void resetToDefault()
        {
            tbNotaryNumber.Text = "";
            tbOtherConfirmationType.Text = "";
            tbAdditionDateFrom.SelectedDate = null;
            tbAdditionDateTo.SelectedDate = null;
        }

        /// <summary>
        /// Reverses setEventTypeIndex: index 0 gives both flags, 1 gives the unprinted flag, and
        /// any other index gives the printed flag. It then builds a new cached model rather than
        /// changing the old one.
        /// </summary>
        private void setDataFromElementToSearchModel()
        {
            if (_activeSearchModel.NotaryDataType.HasFlag(NotaryDataType.NotaryBook) ||
                _activeSearchModel.NotaryDataType.HasFlag(NotaryDataType.NotaryBookPrinted))
            {
                if (cbEventType.SelectedIndex == 0)
                {
                    Common.Models.Cache.NotarySearchModel =
                        new Common.Models.NotarySearchModel(NotaryDataType.NotaryBook | NotaryDataType.NotaryBookPrinted);
                }
                else if (cbEventType.SelectedIndex == 1)
                {
                    Common.Models.Cache.NotarySearchModel =
                        new Common.Models.NotarySearchModel(NotaryDataType.NotaryBook);
                }
                else
                {
                    Common.Models.Cache.NotarySearchModel =
                        new Common.Models.NotarySearchModel(NotaryDataType.NotaryBookPrinted);
                }

                // Turns the selected combo index back into a TemplateType through the mapper.
                Common.Models.Cache.NotarySearchModel.TemplateType = _itemsMapper[cbPatternType.SelectedIndex];
                Common.Models.Cache.NotarySearchModel.FromDate = tbAdditionDateFrom.SelectedDate;
                Common.Models.Cache.NotarySearchModel.ToDate = tbAdditionDateTo.SelectedDate;
                Common.Models.Cache.NotarySearchModel.NotaryInternalNumber = tbNotaryNumber.Text;
            }
            else
            {
                // Any data type without a notary-book flag is treated as a will search.
                if (cbEventType.SelectedIndex == 0)
                {
                    Common.Models.Cache.WillSearchModel =
                        new Common.Models.NotarySearchModel(NotaryDataType.Will | NotaryDataType.WillPrinted);
                }
                else if (cbEventType.SelectedIndex == 1)
                {
                    Common.Models.Cache.WillSearchModel =
                        new Common.Models.NotarySearchModel(NotaryDataType.Will);
                }
                else
                {
                    Common.Models.Cache.WillSearchModel =
                        new Common.Models.NotarySearchModel(NotaryDataType.WillPrinted);
                }

                Common.Models.Cache.WillSearchModel.TemplateType = _itemsMapper[cbPatternType.SelectedIndex];
                Common.Models.Cache.WillSearchModel.FromDate = tbAdditionDateFrom.SelectedDate;
                Common.Models.Cache.WillSearchModel.ToDate = tbAdditionDateTo.SelectedDate;
                Common.Models.Cache.WillSearchModel.NotaryInternalNumber = tbNotaryNumber.Text;
            }
        }

        private void btnCancel_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            IsCancelled = true;
            // Closes whichever window hosts this control.
            System.Windows.Window.GetWindow(this).Close();
        }

        private void btnOk_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            IsCancelled = false;
            // The cache is written before the window closes, so the caller sees the new filters
            // once the dialog returns.
            setDataFromElementToSearchModel();
            System.Windows.Window.GetWindow(this).Close();
        }

        private void btnClearAll_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            // Clearing counts as not cancelled, and the reset model stays in the cache even if the
            // user then presses Cancel.
            IsCancelled = false;
            if (_activeSearchModel.NotaryDataType.HasFlag(NotaryDataType.NotaryBook) ||
                _activeSearchModel.NotaryDataType.HasFlag(NotaryDataType.NotaryBookPrinted))
            {
                Common.Models.Cache.NotarySearchModel =
                    new Common.Models.NotarySearchModel(NotaryDataType.NotaryBook | NotaryDataType.NotaryBookPrinted);
                // The field is repointed here, unlike in setDataFromElementToSearchModel, so the
                // selection loop below reads the new default template.
                _activeSearchModel = Common.Models.Cache.NotarySearchModel;
            }
            else
            {
                Common.Models.Cache.WillSearchModel =
                    new Common.Models.NotarySearchModel(NotaryDataType.Will | NotaryDataType.WillPrinted);
                _activeSearchModel = Common.Models.Cache.WillSearchModel;
            }

            foreach (var item in _itemsMapper)
            {
                if (item.Value == _activeSearchModel.TemplateType)
                {
                    cbPatternType.SelectedIndex = item.Key;
                    break;
                }
            }

            // Index 0 matches the both-flags model just created.
            cbEventType.SelectedIndex = 0;
            // Clears the text and date controls, which the fresh model's defaults do not update by
            // themselves.
            resetToDefault();
        }

        #endregion
    }
}
