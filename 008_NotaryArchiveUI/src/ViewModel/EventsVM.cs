/*
 * Supplies the events screen with draft notary records and with a list of template-type
 * descriptions for a selector. The constructor builds the template list from the TemplateType
 * enum's descriptions, minus two excluded entries, and then loads the drafts from the notary-book
 * data source. A read failure is logged and leaves DraftsP as the empty collection created in the
 * constructor.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Common.Enums;
using Common.Extensions;
using Common.Interfaces;
using Common.Models;
using NotaryArchiveUI.Extensions;
using NotaryArchiveUI.ViewModel.Commands;

namespace NotaryArchiveUI.ViewModel
{
    public class EventsVM : INotifyPropertyChanged
    {
        readonly ILogs _log;
        readonly IBL _bl;
        readonly INotaryBookData _notaryBookData;

        private ObservableCollection<NotaryRecord> _drafts;
        private int _dgAddEventHeightP;

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }

        public EventsVM(INotaryBookData notaryBookData, ILogs log, IBL bl)
        {
            _log = log;
            _bl = bl;
            TemplatesTypesP = new ObservableCollection<string>();
            // Starting with an empty collection gives bindings a non-null list even if
            // ReadDataFromDB fails.
            DraftsP=new ObservableCollection<NotaryRecord>();
            _notaryBookData = notaryBookData;
            // Each enum value is mapped to its description, and two descriptions are dropped by
            // exact text match. The rest keep the order Enum.GetValues returns them in. Because
            // TemplatesTypesP raises no notification, it must be set here, before any binding
            // reads it.
            TemplatesTypesP = System.Enum.GetValues(typeof(TemplateType)).Cast<System.Enum>().Select(x => x.GetDescription()).Where(x => x != "הכל" && x!= "תעודת רופא").ToObservableCollection();
            
            // This runs last so that _notaryBookData is already assigned when it is used.
            ReadDataFromDB();
        }
  
        public int DGAddEventHeightP
        {
            get { return _dgAddEventHeightP; }
            set
            {
                _dgAddEventHeightP = value;
                OnPropertyChanged("DGAddEventHeightP");
            }
        }



        public ObservableCollection<NotaryRecord> DraftsP
        {
            get { return _drafts; }
            set
            {
                _drafts = value;
                OnPropertyChanged("DraftsP");
            }
        }

        public ObservableCollection<string> TemplatesTypesP { get; set; }

        public void ReadDataFromDB()
        {
            try
            {
                // The whole collection is replaced, not filled item by item, so the DraftsP setter
                // notifies bindings that a new list has arrived.
                DraftsP = _notaryBookData.ReadDraftsInHandler().ToObservableCollection();
            }
            catch (Exception e)
            {
                _log.Error("Error reading events data from db: " + e);
            }
        }
    }
}
