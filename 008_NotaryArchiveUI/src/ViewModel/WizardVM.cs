/*
 * Builds the list of wizard fields from the PDF document held in the shared Cache, ordered by each
 * field's Order. Init clears the current list and then refills it from the PDF layer. When
 * Cache.PdfDocument is null, nothing is read and the list stays empty.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Common.Interfaces;
using Common.Models;
using NotaryArchiveUI.Extensions;

namespace NotaryArchiveUI.ViewModel
{
    class WizardVM: INotifyPropertyChanged
    {
        readonly ILogs _log;
        readonly IBL _bl;
        readonly IPdf _pdf;
        

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }

        public WizardVM(ILogs log, IBL bl, IPdf pdf)
        {
            _log = log;
            _bl = bl;
            _pdf = pdf;
            WizFieldsP = new ObservableCollection<WizardField>();
        }

        /// <summary>
        /// Assigning this public field directly raises no PropertyChanged; only assigning through
        /// WizFieldsP notifies bindings.
        /// </summary>
        public ObservableCollection<WizardField> wizFields;

        public ObservableCollection<WizardField> WizFieldsP
        {
            get { return wizFields; }
            set
            {
                wizFields = value;
                OnPropertyChanged("WizFieldsP");
            }
        }

        public void Init()
        {
            // Clearing first means a missing document leaves an empty list rather than the
            // previous document's fields.
            WizFieldsP.Clear();
            FromCacheToFields();
        }

        public void FromCacheToFields()
        {
            if (Cache.PdfDocument != null)
            {
                WizFieldsP=new ObservableCollection<WizardField>();
                _pdf.GetFieldsForWizard(Cache.PdfDocument).ForEach(x => 
                    WizFieldsP.Add(x) );
                
                // OrderBy is stable, so fields with equal Order keep the order the PDF layer
                // returned. For example, Orders 3, 1, 2 become 1, 2, 3. The sorted copy replaces
                // the collection and raises PropertyChanged again.
                WizFieldsP = WizFieldsP.OrderBy(x => x.Order).ToList().ToObservableCollection();
            }
        }
    }
}
