/*
 * Edits the name and address shown for each language and saves them. The view binds LanguagesP and
 * CurrentLanguageP. UpdateClicked writes the current language back into the list and makes sure
 * Cache.UserLanguages exists, seeding it from Cache.AllLanguages, which is fetched through
 * IUserLanguages when empty. It then copies names and addresses by index into the cache,
 * serialises the cache to JSON and raises DoneUpdate. A remote fetch error is returned through the
 * out parameter.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Common.Interfaces;
using Common.Models;
using NotaryArchiveUI.View;
using NotaryArchiveUI.ViewModel.Commands;

namespace NotaryArchiveUI.ViewModel
{
    public class LanguagesVM:INotifyPropertyChanged
    {
        readonly ILogs _log;
        readonly IBL _bl;
        readonly IUserLanguages _userLanguages;

        public UserLanguagesUpdateCommand CommandP { get; set; }
        private Language _currentLanguage;
        private ObservableCollection<Language> _languages;
        private System.Windows.Visibility _visibility_FetchNotaryDataFromWeb;

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }

        public LanguagesVM(ILogs log, IBL bl, IUserLanguages userLanguages)
        {
            _log = log;
            _bl = bl;
            _userLanguages = userLanguages;
            LanguagesP = new ObservableCollection<Language>();
            CommandP = new UserLanguagesUpdateCommand(this);
            // The fetch-from-web control starts hidden.
            Visibility_FetchNotaryDataFromWebP =
                System.Windows.Visibility.Collapsed;
        }

        public ObservableCollection<Language> LanguagesP
        {
            get { return _languages; }
            set
            {
                _languages = value;
                OnPropertyChanged("LanguagesP");
            }
        }

        public Language CurrentLanguageP
        {
            get { return _currentLanguage; }
            set
            {
                _currentLanguage = value;
                OnPropertyChanged("CurrentLanguageP");
            }
        }

        /// <summary>
        /// Matches on Code and replaces only the first match, then stops. For example, with codes
        /// en, fr, he and a current code of fr, index 1 is replaced, which raises a Replace change
        /// on the bound list. No match leaves the list unchanged. CurrentLanguageP must be
        /// non-null, or reading its Code throws.
        /// </summary>
        public void UpdateCurrentLanguageInLanguages()
        {
            for (int i = 0; i < LanguagesP.Count(); i++)
            {
                if (LanguagesP[i].Code == CurrentLanguageP.Code)
                {
                    LanguagesP[i] = CurrentLanguageP;
                    return;
                }
            }
        }

        public delegate void DoneUpdatingLanguagesEventAction();

        /// <summary>
        /// Raised only at the end of a successful UpdateClicked.
        /// </summary>
        public event DoneUpdatingLanguagesEventAction DoneUpdate;

        public System.Windows.Visibility Visibility_FetchNotaryDataFromWebP
        {
            get { return _visibility_FetchNotaryDataFromWeb; }
            set
            {
                _visibility_FetchNotaryDataFromWeb = value;
                OnPropertyChanged("Visibility_FetchNotaryDataFromWebP");
            }
        }
        
        
        
        // Actions
        public void UpdateClicked(out string remoteApiErrorMessage)
        {
            // Starting empty lets callers treat a non-empty message as a remote failure.
            remoteApiErrorMessage = string.Empty;
            _log.Info("User clicked update languages");
            try
            {
                // If user has nothing to update the data from - take it from the mediator - initial option
                if ((Cache.UserLanguages == null || Cache.UserLanguages.LanguagesInputs.Count() == 0))
                {
                    // The full language list is fetched only when the cache lacks it, so later
                    // clicks reuse the cached copy.
                    if (Cache.AllLanguages == null || Cache.AllLanguages.LanguagesInputs.Count() == 0)
                    {
                        Cache.AllLanguages = _userLanguages.GetLanguages(out remoteApiErrorMessage);
                        // When the fetch reports an error, the method returns before creating
                        // UserLanguages, so nothing is saved and DoneUpdate is not raised.
                        if (!string.IsNullOrEmpty(remoteApiErrorMessage))
                            return;
                    }                    
                    Cache.UserLanguages = new Languages(Cache.AllLanguages);
                }
                
                UpdateCurrentLanguageInLanguages();
                // Cache entry i takes its name and address from LanguagesP[i], so both lists must
                // be in the same order. LanguagesP must also have at least as many items;
                // otherwise indexing throws and the catch below logs the error.
                for (int i = 0; i < Cache.UserLanguages.LanguagesInputs.Count(); i++)
                {
                    Cache.UserLanguages.LanguagesInputs[i].Name = LanguagesP[i].Name;
                    Cache.UserLanguages.LanguagesInputs[i].Address = LanguagesP[i].Address;
                }
                
                // Serialising after the copy makes the saved file hold the edited names and
                // addresses.
                _userLanguages.SerializeFileFromCacheToJson();
                
                // Update at the end
                DoneUpdate?.Invoke();
            }
            catch (Exception e)
            {
                // Any failure is only logged. DoneUpdate is not raised, and remoteApiErrorMessage
                // stays empty unless the fetch set it.
                _log.Error("Error in UserLanguagesHandler UpdateData: " + e);
            }
        }
    }
}
