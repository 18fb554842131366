/*
 * Exposes license usage counts as display strings, with each setter raising PropertyChanged.
 * IsLicenseAllowingNotaryBook can only be set inside the assembly and raises no notification, so a
 * view sees the value present when the binding reads it. Both counts start null until assigned.
 */
using System.ComponentModel;
using System.Windows;
using Common.Interfaces;

namespace NotaryArchiveUI.ViewModel
{
    public class LmsVM:INotifyPropertyChanged
    {
        readonly ILogs _log;
        readonly IBL _bl;
        readonly ILMS _lms;
        private string numOfDocsUsed;
        private string numOfDocsTotal;

        public bool IsLicenseAllowingNotaryBook { get; internal set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }

        public LmsVM(ILogs log, IBL bl, ILMS lms)
        {
            _log = log;
            _bl = bl;
            _lms = lms;
        }

        public string NumOfDocsUsedP
        {
            get
            {
                return numOfDocsUsed;
            }
            set
            {
                numOfDocsUsed = value;
                OnPropertyChanged("NumOfDocsUsedP");
            }
        }

        public string NumOfDocsTotalP
        {
            get
            {
                return numOfDocsTotal;
            }
            set
            {
                numOfDocsTotal = value;
                OnPropertyChanged("NumOfDocsTotalP");
            }
        }
    }
}
