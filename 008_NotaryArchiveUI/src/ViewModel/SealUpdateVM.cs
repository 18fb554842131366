/*
 * Carries only the log and business-layer references plus PropertyChanged plumbing, and has no
 * bindable properties of its own.
 */
using System.ComponentModel;
using Common.Interfaces;
using NotaryArchiveUI.Extensions;

namespace NotaryArchiveUI.ViewModel
{
    public class SealUpdateVM: INotifyPropertyChanged
    {
        readonly ILogs _log;
        readonly IBL _bl;

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }

        public SealUpdateVM(ILogs log, IBL bl)
        {
            _log = log;
            _bl = bl;
        }
    }
}
