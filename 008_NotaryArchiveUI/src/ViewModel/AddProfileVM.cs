/*
 * Holds the form state for creating a signing profile: name, seal choices, stamp box geometry,
 * page selection flags, page numbers and integer type selectors. Each setter stores its value and
 * raises PropertyChanged under the property's own name, so bound controls refresh. Add copies the
 * name into the shared Cache.CurrentProfile before asking the business layer to create the
 * profile. ToActiveNotary builds a SigningProfile from the geometry, page numbers and name. The
 * file also declares NotaryArchiveVM, which only exposes an observable NotaryBook collection that
 * starts empty.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Common.Enums;
using Common.Interfaces;
using Common.Models;
using NotaryArchiveUI.Extensions;
using NotaryArchiveUI.Handlers;
using NotaryArchiveUI.Models;
using SigningProfile = Common.Models.SigningProfile;

namespace NotaryArchiveUI.ViewModel
{
    /// <summary>
    /// ViewModel for the Active profiles screen in Settings
    /// </summary>
    public class AddProfileVM : INotifyPropertyChanged
    {
        readonly ILogs _log;
        readonly IBL _bl;
        private string _profileName;
        private string _pagesNumbers;
        private string _sealUse;
        private string _graphicSealUse;
        private double _width;
        private double _height;
        private double _top;
        private double _left;
        private int _pageSigningType;
        private int _notaryProfileType;
        private int _profileImagesTypeP;
        private bool _isSettingSignatureSelect;
        private bool _isSealImageSelect;

        private bool _isFirstPageSelected;
        private bool _isAllPagesSelected;
        private bool _isLastPageSelected;
        private bool _isSelectedPages;
        private bool _isFirstAndLastPageSelectedP;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The null-conditional call makes raising with no subscribers a no-op. The string must
        /// match the property name exactly, or bindings listening for that name never refresh.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// No field is initialised here, so the strings start null, the doubles and ints start at 0
        /// and every flag starts false.
        /// </summary>
        public AddProfileVM(ILogs log, IBL bl)
        {
            _log = log;
            _bl = bl;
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



        public string SealUse
        {
            get { return _sealUse; }
            set
            {
                _sealUse = value;
                OnPropertyChanged("SealUse");
            }
        }

        public string GraphicSealUse
        {
            get { return _graphicSealUse; }
            set
            {
                _graphicSealUse = value;
                OnPropertyChanged("GraphicSealUse");
            }
        }

        public double WidthP
        {
            get { return _width; }
            set
            {
                _width = value;
                OnPropertyChanged("WidthP");
            }
        }

        public double HeightP
        {
            get { return _height; }
            set
            {
                _height = value;
                OnPropertyChanged("HeightP");
            }
        }

        public double TopP
        {
            get { return _top; }
            set
            {
                _top = value;
                OnPropertyChanged("TopP");
            }
        }

        public double LeftP
        {
            get { return _left; }
            set
            {
                _left = value;
                OnPropertyChanged("LeftP");
            }
        }

        public int NotaryProfileTypeP
        {
            get { return _notaryProfileType; }
            set
            {
                _notaryProfileType = value;
                OnPropertyChanged("NotaryProfileTypeP");
            }
        }

        public int ProfileImagesTypeP
        {
            get { return _profileImagesTypeP; }
            set
            {
                _profileImagesTypeP = value;
                OnPropertyChanged("ProfileImagesTypeP");
            }
        }


        public int PageSigningTypeP
        {
            get { return _pageSigningType; }
            set
            {
                _pageSigningType = value;
                OnPropertyChanged("PageSigningTypeP");
            }
        }

        public bool IsFirstPageSelectedP
        {
            get { return _isFirstPageSelected; }
            set
            {
                _isFirstPageSelected = value;
                OnPropertyChanged("IsFirstPageSelectedP");
            }
        }
        public bool IsLastPageSelectedP
        {
            get { return _isLastPageSelected; }
            set
            {
                _isLastPageSelected = value;
                OnPropertyChanged("IsLastPageSelectedP");
            }
        }
        public bool IsAllPagesSelectedP
        {
            get { return _isAllPagesSelected; }
            set
            {
                _isAllPagesSelected = value;
                OnPropertyChanged("IsAllPagesSelectedP");
            }
        }
        public bool IsSelectedPagesP
        {
            get { return _isSelectedPages; }
            set
            {
                _isSelectedPages = value;
                OnPropertyChanged("IsSelectedPagesP");
            }
        }
        public string PagesNumbersP
        {
            get { return _pagesNumbers; }
            set
            {
                _pagesNumbers = value;
                OnPropertyChanged("PagesNumbersP");
            }
        }
        public bool IsFirstAndLastPageSelectedP
        {
            get { return _isFirstAndLastPageSelectedP; }
            set
            {
                _isFirstAndLastPageSelectedP = value;
                OnPropertyChanged("IsFirstAndLastPageSelectedP");
            }
        }



        /// <summary>
        /// The copy into the cache runs first, because Create is called with no arguments. Swapping
        /// the two lines would let Create run before the cache holds the name entered on the form.
        /// </summary>
        public void Add()
        {
            loadFromVMToCacheProfile();
            _bl.SigningProfile.Create();
        }


        /// <summary>
        /// Only the profile name is copied. Any exception during the copy, such as
        /// Cache.CurrentProfile being null, is logged and swallowed, so Add still goes on to call
        /// Create.
        /// </summary>
        private void loadFromVMToCacheProfile()
        {
            try
            {
                Cache.CurrentProfile.ProfileName = ProfileNameP;
            }
            catch (Exception e)
            {
                _log.Error("Error loading profile properties: " + e);
            }
        }
    }



    public static class AddProfileVMExtension
    {

        /// <summary>
        /// Maps only the stamp geometry, page numbers and name. Seal choices, page flags and type
        /// selectors are not carried into the result. Because this is an extension method it can be
        /// called on a null reference, and it returns null instead of throwing.
        /// </summary>
        public static SigningProfile ToActiveNotary(this AddProfileVM addProfileVM)
        {
            if (addProfileVM == null)
                return null;

            // The values copy across one to one. For example, WidthP 120, HeightP 60, TopP 10 and
            // LeftP 5 become StampImage Width 120, Height 60, Top 10 and Left 5.
            return new SigningProfile()
            {
                StampImage = new StampOrSigImageSizeLocationAndPaging()
                {
                    Height = addProfileVM.HeightP,
                    Top = addProfileVM.TopP,
                    Left = addProfileVM.LeftP,
                    Width = addProfileVM.WidthP,
                    PageNumbers = addProfileVM.PagesNumbersP
                },
                ProfileName = addProfileVM.ProfileNameP
            };
        }

    }




    // Main VM
    public class NotaryArchiveVM : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The auto setter raises no PropertyChanged, so replacing NotaryBook is not seen by
        /// existing bindings. Adding to or removing from the collection is seen, through
        /// ObservableCollection's own notifications.
        /// </summary>
        public ObservableCollection<NotaryEntry> NotaryBook { get; set; }

        public NotaryArchiveVM()
        {
            NotaryBook = new ObservableCollection<NotaryEntry>();
        }

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
