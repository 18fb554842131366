/*
 * Holds the profile name for the settings profiles screen with change notification. HasProfilesP
 * is a plain auto property, so changing it after binding does not refresh the view.
 */
using System.ComponentModel;
using System.Windows;
using Common.Interfaces;

namespace NotaryArchiveUI.ViewModel
{
    /// <summary>
    /// ViewModel for the Active profiles screen in Settings
    /// </summary>
    class ProfilesVM:INotifyPropertyChanged
    {
        readonly ILogs _log;
        readonly IBL _bl;

        public bool HasProfilesP { get; set; }

        private string _profileName;

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }
        public ProfilesVM(ILogs log,IBL bl)
        {
            _bl=bl;
            _log=log;
        }

        
        public string ProfileNameP
        {
            get { return _profileName; }
            set
            {
                _profileName = value;
                OnPropertyChanged("ProfileNameP");
            }
        }
    }
}
