/*
 * Backs a multi-page wizard that builds a notary book or will record. It holds the form fields
 * bound to the pages, a list of customers edited one at a time through shared name, ID and file
 * fields, and the confirmation document with its attachments and appendices. Init resets
 * everything and, for a draft, loads the record held in Cache.SelectedNotaryRecord through
 * UpdateFromRecordToVM. Each page is checked by IsInfoValid or IsInfoValidPrinted according to
 * PageNum, and NextClicked does per-page work such as loading the signing profile. The shared
 * customer fields must be written back with UpdateCurrentCustomer before the customer list is read
 * or another customer is loaded. At the end, AddAsDraft, AddToNotaryBook or AddToPrintedNotaryBook
 * copies the state into one NotaryRecord and creates or updates it through INotaryBookData.
 */
using Common;
using Common.Enums;
using Common.Extensions;
using Common.Interfaces;
using Common.Models;
using NotaryArchiveUI.Extensions;
using NotaryArchiveUI.Handlers;
using NotaryArchiveUI.View;
using NotaryArchiveUI.View.NotaryServices;
using NotaryArchiveUI.View.NotaryServices.NotaryEvents.AddEvent;
using NotaryArchiveUI.View.NotaryServices.Templates;
using NotaryArchiveUI.ViewModel.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;

namespace NotaryArchiveUI.ViewModel
{

    public class AddEventVM: INotifyPropertyChanged
    {
        #region event & OnPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given name so bound views refresh; every setter below
        /// passes its own property name, and FeeP also passes FeeVATP.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        private ILogs _log;
        private IBL _bl;
        private INotaryBookData _notaryBookData;
        private IPdf _pdf;
        private ValidatorHandler _validatorHandler;
        /// <summary>
        /// Fetched in Init and used by CloseFrame to reload the events list.
        /// </summary>
        private EventsVM eventsVM;
        /// <summary>
        /// The record the save methods fill. Init replaces it with a new instance, and
        /// UpdateFromRecordToVM replaces it with the cached draft, so the draft's Id is kept and
        /// AddAsDraft or AddToNotaryBook update that record instead of creating a new one.
        /// </summary>
        private NotaryRecord _notaryRecord;
        public int SelectedCustomerAttachmentIndex { get; set; } = -1;
        public TemplateViewMode TemplateViewModeP { get; internal set; }
        public Template TemplateP { get; set; }
        /// <summary>
        /// The confirmation document as chosen or scanned; ConcatenateAll reads it but stamps
        /// remarks only into a copy.
        /// </summary>
        public FileData NotaryConfirmationFileP;
        public List<FileData> ConcatenatedFilesP { get; set; }

        /// <summary>
        /// Copy of NotaryConfirmationFileP made by ConcatenateAll, with RemarksP stamped in when
        /// remarks are not blank.
        /// </summary>
        public FileData NotaryConfirmationFileWithNotesP;
        public FileData ConcatenatedPdfP { get; set; }
        /// <summary>
        /// Guid.Empty marks a document not taken from a stored template; UpdateFromRecordToVM then
        /// uses the record's own file instead of reading a template.
        /// </summary>
        public Guid TemplateIdP { get; set; }
        public AddEventCommand CommandP { get; set; }
        /// <summary>
        /// One entry per customer tab. The tab being edited is CurrentCustomerP, and its values
        /// live in FirstNameP, LastNameP, IdP, IdTypeSelected and CustomerApprovalFilesP until
        /// UpdateCurrentCustomer writes them back.
        /// </summary>
        public List<CustomerApproval> CustomersP { get; set; }
        public List<CustomerApprovalFile> CustomerApprovalFilesP { get; set; }
        /// <summary>
        /// Attachments are concatenated after the confirmation document by ConcatenateAll;
        /// appendices are stored with the record but are not concatenated.
        /// </summary>
        public List<AdditionalNotaryDocument> AttachmentsP { get; set; }
        public List<AdditionalNotaryDocument> AppendicesP { get; set; }

        private bool _isDraft;
        private string _confirmationType;
        private string _notaryNumber;
        private string _clientName;
        private string _fee;
        private string _feeVAT;
        private string _copies;
        private string _remarks;
        private string _firstName;
        private string _lastName;
        private string _id;
        private string _notaryConfirmationFileName;
        private string _errorText;
        private string _date;
        private string _willNumber;
        /// <summary>
        /// Zero-based index into CustomersP.
        /// </summary>
        private int _currentCustomer;
        private int _customerAmount;
        private int _maxCustomerTabs;
        private int _pageNum;
        private CustomerIdType _idTypeSelected;
        private double _fontSize;
        private DateTime _willDate;
        private DateTime _notaryDate;
        private ObservableCollection<string> _customerApprovalFileNames;
        private ObservableCollection<string> _attachmentsFileNames;
        private ObservableCollection<string> _appendicesFileNames;
        private string _eventName;

        /// <summary>
        /// Set in Init from the confirmation type text and in UpdateFromRecordToVM from the
        /// record's event type. It switches validation between the will number and the copies
        /// count, and it selects the record type written on save.
        /// </summary>
        public bool IsWill { get; set; }
        public bool IsPrinted { get; set; }

        /// <summary>
        /// Constructor for new event
        /// </summary>
        public AddEventVM(ILogs log, IBL bl, INotaryBookData notaryBookData, IPdf pdf, ICalculator calculator)
        {
            _log = log;
            _bl = bl;
            _notaryBookData = notaryBookData;
            _pdf = pdf;
            CommandP = new AddEventCommand(this);
            // Init sets InProcess to true and does not clear it, so the constructor resets it
            // afterwards.
            Init(false);
            InProcess = false;
        }

        /// <summary>
        /// Resets the wizard for a new event. IsWill is decided from ConfirmationTypeP before
        /// anything else happens, since ConfirmationTypeP itself is not reset here; a draft load
        /// then sets IsWill again from the record.
        /// </summary>
        public void Init(bool isPrinted)
        {
            InProcess = true;
            IsWill = false;
            IsPrinted = isPrinted;
            // The comparison is with an exact literal, so any other text leaves IsWill false.
            if (ConfirmationTypeP == "אישור צוואה")
                IsWill = true;
            _notaryRecord = new NotaryRecord();
            CustomersP = new List<CustomerApproval>();
            CustomerApprovalFilesP = new List<CustomerApprovalFile>();
            AttachmentsP = new List<AdditionalNotaryDocument>();
            AppendicesP = new List<AdditionalNotaryDocument>();
            NotaryConfirmationFileP = new FileData();
            ConcatenatedPdfP = new FileData();
            ConcatenatedFilesP = new List<FileData>();
            CustomerApprovalFileNamesP = new ObservableCollection<string>();
            AttachmentsFileNamesP = new ObservableCollection<string>();
            AppendicesFileNamesP = new ObservableCollection<string>();
            TemplateP = new Template();
            // The slashes are quoted in the format, so the separator is a slash whatever the
            // culture.
            DateP = DateTime.Now.ToString("dd'/'MM'/'yyyy");
            WillDateP = DateTime.Now;
            NotaryDateP = DateTime.Now;
            CopiesP = "1";
            TemplateIdP = Guid.Empty;
            IsSignSuccess = false;
            // Fetched again on each Init; CloseFrame depends on it.
            eventsVM = Helper.GetUserControl<EventsVM>();
            _validatorHandler = new ValidatorHandler();
            CurrentCustomerP = 0;
            // Starts at page 1 with one customer. The tab limit is 8 unless a draft has more
            // customers.
            PageNum = CustomerAmountP = 1;
            MaxCustomerTabsP = 8;
            WillNumberP = FeeP = NotaryConfirmationFileNameP = ErrorTextP = LastNameP = FirstNameP = IdP = RemarksP = CopiesP = ClientNameP = NotaryNumberP = "";
            // IsDraftP must be set before Init is called, and Cache.SelectedNotaryRecord must hold
            // the draft, since UpdateFromRecordToVM reads it.
            if (IsDraftP)
            {
                UpdateFromRecordToVM();
                TempSourceP = SearchTemplateSource.GenerateByAnswers;

            }
            else
            {
                // A new event starts with one blank customer at index 0, matching CurrentCustomerP
                // and CustomerAmountP above.
                CreateCustomer(0);
            }

            // Shrinks the title font by one point per three characters of the type text, using
            // integer division. A 14-character type gives 30 - 4 = 26, and a 2-character type
            // gives 30. Wills keep whatever FontSizeP already holds.
            if (ConfirmationTypeP != null && !IsWill)
                FontSizeP = 30 - ConfirmationTypeP.Length / 3;
        }

        /// <summary>
        /// Builds one PDF from the confirmation document followed by every attachment in
        /// AttachmentsP order. The result is stored in ConcatenatedPdfP and TemplateP.FileData.
        /// Appendices are not included.
        /// </summary>
        public void ConcatenateAll()
        {
            ConcatenatedFilesP.Clear();
            // A new FileData is made so that stamping remarks replaces Bytes on the copy and not
            // on NotaryConfirmationFileP. Running this twice therefore starts from the unstamped
            // document each time.
            NotaryConfirmationFileWithNotesP = new FileData()
            {
                Bytes = NotaryConfirmationFileP.Bytes,
                Extension = NotaryConfirmationFileP.Extension,
                Path = NotaryConfirmationFileP.Path
            };
            // The copy is added before the remarks are stamped, but it is the same object, so
            // ConcatenatedFilesP sees the stamped bytes too.
            ConcatenatedFilesP.Add(NotaryConfirmationFileWithNotesP);

            // The attachments' FileData objects are added by reference.
            ConcatenatedFilesP.AddRange(AttachmentsP.Select(x => x.FileData));

            if (!string.IsNullOrWhiteSpace(RemarksP))
                NotaryConfirmationFileWithNotesP.Bytes = _pdf.AddNotesToDocument(NotaryConfirmationFileWithNotesP.Bytes, RemarksP);
            // allFilesList gets fresh FileData objects. An attachment with null FileData
            // contributes an entry whose Bytes, Extension and Path are all null.
            List<FileData> allFilesList = new List<FileData>();
            allFilesList.Add(new FileData()
            {
                Bytes = NotaryConfirmationFileWithNotesP.Bytes,
                Extension = NotaryConfirmationFileWithNotesP.Extension,
                Path = NotaryConfirmationFileWithNotesP.Path
            });
            foreach (AdditionalNotaryDocument ad in AttachmentsP)
            {
                allFilesList.Add(new FileData()
                {
                    Bytes = ad.FileData?.Bytes,
                    Extension = ad.FileData?.Extension,
                    Path = ad.FileData?.Path
                });
            }
            // ConcatenatePDFs receives the copies, not the FileData objects held in AttachmentsP.
            ConcatenatedPdfP = _pdf.ConcatenatePDFs(allFilesList);

            TemplateP.FileData = ConcatenatedPdfP;
        }

        /// <summary>
        /// Loads a template file from disk, and nothing here catches a failed read.
        /// File.ReadAllBytes runs after TemplateIdP and the file name are set, so a failure leaves
        /// those two changed while the file and TemplateP keep their old values.
        /// </summary>
        public void UpdateTemplate(string path, Guid templateId = default)
        {
            TemplateIdP = templateId;
            NotaryConfirmationFileNameP = Path.GetFileName(path);
            NotaryConfirmationFileP = new FileData()
            {
                Path = path,
                Bytes = File.ReadAllBytes(path),
                Extension = Path.GetExtension(path),
            };
            TemplateP = new Template()
            {
                Name = NotaryConfirmationFileNameP,
                FileData = NotaryConfirmationFileP,
            };
        }

        /// <summary>
        /// Scanned content has no path and no extension. The fixed name is enough to pass the page
        /// 5 check in IsInfoValid, which only needs a non-empty file name.
        /// </summary>
        public void UpdateTemplate(byte[] data, Guid templateId = default)
        {
            TemplateIdP = templateId;
            NotaryConfirmationFileNameP = "ScannedDocument";
            NotaryConfirmationFileP = new FileData()
            {
                Bytes = data
            };
            TemplateP = new Template()
            {
                Name = NotaryConfirmationFileNameP,
                FileData = NotaryConfirmationFileP,
            };
        }

        #region Properties

        /// <summary>
        /// Saved as the record's TemplateName and loaded from it for drafts.
        /// </summary>
        public string DraftNameP { get; set; }
        /// <summary>
        /// Written to the record unchanged; UpdateFromRecordToVM sets it from a draft.
        /// </summary>
        public TemplateType EventTypeP { get; set; }
        /// <summary>
        /// True from the start of Init until the constructor finishes or a draft save succeeds.
        /// </summary>
        public bool InProcess { get; set; }
        /// <summary>
        /// Decides whether Init loads a cached record, whether the duplicate-number check runs, and
        /// whether AddToNotaryBook updates or creates.
        /// </summary>
        public bool IsDraftP
        {
            get { return _isDraft; }
            set
            {
                _isDraft = value;
                OnPropertyChanged("IsDraftP");
            }
        }

        public string EventNameP
        {
            get { return _eventName; }
            set
            {
                _eventName = value;
                OnPropertyChanged("EventNameP");
            }
        }
        public string WillNumberP
        {
            get { return _willNumber; }
            set
            {
                _willNumber = value;
                OnPropertyChanged("WillNumberP");
            }
        }

        public DateTime WillDateP
        {
            get { return _willDate; }
            set
            {
                _willDate = value;
                OnPropertyChanged("WillDateP");
            }
        }
        public DateTime NotaryDateP
        {
            get { return _notaryDate; }
            set
            {
                _notaryDate = value;
                OnPropertyChanged("NotaryDateP");
            }
        }

        public bool IsSignSuccess { get; set; }

        /// <summary>
        /// Set to GenerateByAnswers only when Init loads a draft; otherwise it keeps its previous
        /// value.
        /// </summary>
        public SearchTemplateSource TempSourceP { get; set; }

        /// <summary>
        /// Held as text. Init writes dd/MM/yyyy, while a draft load writes the record's creation
        /// date in the current culture's short date pattern.
        /// </summary>
        public string DateP
        {
            get { return _date; }

            set
            {
                _date = value;
                OnPropertyChanged("DateP");
            }
        }

        /// <summary>
        /// Selects which checks IsInfoValid runs; only pages 1, 2, 5 and 7 have checks.
        /// </summary>
        public int PageNum
        {
            get { return _pageNum; }

            set
            {
                _pageNum = value;
                OnPropertyChanged("PageNum");
            }
        }

        public ObservableCollection<string> CustomerApprovalFileNamesP
        {
            get { return _customerApprovalFileNames; }

            set
            {
                _customerApprovalFileNames = value;
                OnPropertyChanged("CustomerApprovalFileNamesP");
            }
        }

        public ObservableCollection<string> AttachmentsFileNamesP
        {
            get { return _attachmentsFileNames; }

            set
            {
                _attachmentsFileNames = value;
                OnPropertyChanged("AttachmentsFileNamesP");
            }
        }

        public ObservableCollection<string> AppendicesFileNamesP
        {
            get { return _appendicesFileNames; }

            set
            {
                _appendicesFileNames = value;
                OnPropertyChanged("AppendicesFileNamesP");
            }
        }

        public string NotaryConfirmationFileNameP
        {
            get { return _notaryConfirmationFileName; }

            set
            {
                _notaryConfirmationFileName = value;
                OnPropertyChanged("NotaryConfirmationFileNameP");
            }
        }

        /// <summary>
        /// Setting this index does not load that customer into the form, so
        /// UpdateFieldsFromCustomer must follow, after UpdateCurrentCustomer has saved the previous
        /// one.
        /// </summary>
        public int CurrentCustomerP
        {
            get { return _currentCustomer; }

            set
            {
                _currentCustomer = value;
                OnPropertyChanged("CurrentCustomerP");
            }
        }

        public int MaxCustomerTabsP
        {
            get { return _maxCustomerTabs; }

            set
            {
                _maxCustomerTabs = value;
                OnPropertyChanged("MaxCustomerTabsP");
            }
        }

        /// <summary>
        /// Kept by hand. CreateCustomer does not change it, RemoveCurrentCustomer decrements it,
        /// and a draft load sets it to the record's customer count.
        /// </summary>
        public int CustomerAmountP
        {
            get { return _customerAmount; }

            set
            {
                _customerAmount = value;
                OnPropertyChanged("CustomerAmountP");
            }
        }

        public string ConfirmationTypeP
        {
            get { return _confirmationType; }

            set
            {
                _confirmationType = value;
                OnPropertyChanged("ConfirmationTypeP");
            }
        }

        public double FontSizeP
        {
            get { return _fontSize; }

            set
            {
                _fontSize = value;
                OnPropertyChanged("FontSizeP");
            }
        }

        public string NotaryNumberP
        {
            get { return _notaryNumber; }

            set
            {
                _notaryNumber = value;
                OnPropertyChanged("NotaryNumberP");
            }
        }

        public string ClientNameP
        {
            get { return _clientName; }

            set
            {
                _clientName = value;
                OnPropertyChanged("ClientNameP");
            }
        }

        public string CopiesP
        {
            get { return _copies; }

            set
            {
                _copies = value;
                OnPropertyChanged("CopiesP");
            }
        }

        /// <summary>
        /// FeeVATP is derived from _fee, so it is notified too.
        /// </summary>
        public string FeeP
        {
            get { return _fee; }

            set
            {
                _fee = value;
                OnPropertyChanged("FeeP");
                OnPropertyChanged("FeeVATP");
            }
        }

        /// <summary>
        /// Returns only the VAT amount, fee times Cache.AllPrices.VAT, computed in decimal; a fee
        /// of 100 at a rate of 0.17 gives 17. A fee that does not parse as a double gives an empty
        /// string.
        /// </summary>
        public string FeeVATP
        {
            get
            {
                double fee;
                if (Double.TryParse(_fee, out fee))
                {
                    decimal vat = (decimal)fee * (decimal)Cache.AllPrices.VAT;
                    return vat.ToString();
                }
                return "";
            }

            set
            {
                double fee;
                if (Double.TryParse(value, out fee))
                {
                    _feeVAT = value;
                    OnPropertyChanged("FeeVATP");
                }
                else
                {
                    _feeVAT = "";
                    OnPropertyChanged("FeeVATP");
                }
            }
        }

        public string RemarksP
        {
            get { return _remarks; }

            set
            {
                _remarks = value;
                OnPropertyChanged("RemarksP");
            }
        }

        public string FirstNameP
        {
            get { return _firstName; }

            set
            {
                _firstName = value;
                OnPropertyChanged("FirstNameP");
            }
        }

        public string LastNameP
        {
            get { return _lastName; }

            set
            {
                _lastName = value;
                OnPropertyChanged("LastNameP");
            }
        }

        /// <summary>
        /// Unlike the other setters, this one raises PropertyChanged only when the value actually
        /// changes.
        /// </summary>
        public CustomerIdType IdTypeSelected
        {
            get
            {
                return _idTypeSelected;
            }
            set
            {
                if (_idTypeSelected != value)
                {
                    _idTypeSelected = value;
                    OnPropertyChanged("IdTypeSelected");
                }
            }
        }

        public string IdP
        {
            get { return _id; }

            set
            {
                _id = value;
                OnPropertyChanged("IdP");
            }
        }

        public string ErrorTextP
        {
            get { return _errorText; }

            set
            {
                _errorText = value;
                OnPropertyChanged("ErrorTextP");
            }
        }

        public bool CanProcessClickOnRadioButtonEvent { get; internal set; }
        #endregion

        #region More Methods
        /// <summary>
        /// Writes the shared form fields into the customer at CurrentCustomerP. The approval file
        /// list is assigned by reference, so later additions to CustomerApprovalFilesP also reach
        /// that customer. Call it before changing CurrentCustomerP, or the edits are lost when the
        /// next customer is loaded.
        /// </summary>
        public void UpdateCurrentCustomer()
        {
            CustomersP[CurrentCustomerP].FirstName = FirstNameP;
            CustomersP[CurrentCustomerP].LastName = LastNameP;
            CustomersP[CurrentCustomerP].PersonalId = IdP;
            CustomersP[CurrentCustomerP].CustomerApprovalFiles = CustomerApprovalFilesP;
            CustomersP[CurrentCustomerP].IdType = IdTypeSelected;
        }

        /// <summary>
        /// Loads the customer at CurrentCustomerP into the form. The file list is copied with
        /// ToList. When the customer has no list, both the list and the titles become null; the Add
        /// methods recreate them on the next file.
        /// </summary>
        public void UpdateFieldsFromCustomer()
        {
            var customer = CustomersP[CurrentCustomerP];
            FirstNameP = customer.FirstName;
            LastNameP = customer.LastName;
            IdP = customer.PersonalId;
            IdTypeSelected = customer.IdType;
            CustomerApprovalFilesP = customer.CustomerApprovalFiles?.ToList();
            CustomerApprovalFileNamesP = customer.CustomerApprovalFiles?.Select(x => x.Title).ToObservableCollection();
        }

        /// <summary>
        /// Appends a blank customer with Regular signing. The index is stored as
        /// InternalCustomerIndex, which a draft's customers are sorted by on reload.
        /// CustomerAmountP and CurrentCustomerP are left to the caller.
        /// </summary>
        public void CreateCustomer(int index)
        {
            CustomersP.Add(new CustomerApproval()
            {
                InternalCustomerIndex = index,
                SigningType = CustomerSigningType.Regular,
                FirstName = "",
                LastName = "",
                PersonalId = "",
                CustomerApprovalFiles = new List<CustomerApprovalFile>()
            });
        }
        /// <summary>
        /// Removes the customer being edited and shows its predecessor. With three customers and
        /// CurrentCustomerP 2, two remain and index 1 is loaded; with CurrentCustomerP 0, the
        /// former second customer moves to index 0 and is loaded. Removing the only customer leaves
        /// an empty list, and UpdateFieldsFromCustomer then throws ArgumentOutOfRangeException.
        /// </summary>
        public void RemoveCurrentCustomer()
        {
            CustomersP.RemoveAt(CurrentCustomerP);

            CustomerAmountP--;
            if (CurrentCustomerP > 0)
                CurrentCustomerP--;
            UpdateFieldsFromCustomer();
        }


        /// <summary>
        /// Stores non-empty content as the confirmation PDF; null or empty content changes nothing.
        /// The file name and TemplateP are not touched here.
        /// </summary>
        public void SaveFromByteArrayToNotaryConfirmationFileP(byte[] content, Guid templateId)
        {
            if (content != null)
            {
                if (content.Any())
                {
                    NotaryConfirmationFileP = new FileData
                    {
                        Bytes = content,
                        Extension = ".pdf"
                    };

                    if (templateId != Guid.NewGuid())
                        TemplateIdP = templateId;
                }
            }
        }

        /// <summary>
        /// Adds a file read from disk as an attachment or appendix, keeping each document list and
        /// its name collection in the same order. The title falls back to the file name only when
        /// title is exactly empty. If the read fails, the error is logged and nothing is added,
        /// since the document is built before either list changes.
        /// </summary>
        public void AddFileToAdditionalNotaryDocuments(Guid id, string path, bool isAttachment, string title = "")
        {
            try
            {
                // Any null list is recreated here so the Add calls below cannot fail on it.
                AttachmentsP = AttachmentsP ?? new List<AdditionalNotaryDocument>();
                AppendicesP = AppendicesP ?? new List<AdditionalNotaryDocument>();
                AttachmentsFileNamesP = AttachmentsFileNamesP ?? new ObservableCollection<string>();
                AppendicesFileNamesP = AppendicesFileNamesP ?? new ObservableCollection<string>();

                var document = new AdditionalNotaryDocument
                {
                    Id = id,
                    Type = isAttachment ? AdditionalDocumentType.Attachments : AdditionalDocumentType.Appendices,
                    Title = title == "" ? Path.GetFileName(path) : title,
                    FileData = new FileData
                    {
                        Path = path,
                        Bytes = File.ReadAllBytes(path),
                        Extension = Path.GetExtension(path),
                    },
                };

                if (isAttachment)
                {
                    AttachmentsP.Add(document);
                    AttachmentsFileNamesP.Add(document.Title);
                }
                else
                {
                    AppendicesP.Add(document);
                    AppendicesFileNamesP.Add(document.Title);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Something went wrong while adding a file to notary event's additional documents: " + ex);
            }
        }

        /// <summary>
        /// Adds scanned bytes as a PDF attachment or appendix, with no Id and no path. The title is
        /// a fixed word followed by the next position in its own list; with two attachments
        /// already, the new one is numbered 3.
        /// </summary>
        public void AddFileToAdditionalNotaryDocuments(byte[] file, bool isAttachment)
        {
            try
            {
                AttachmentsP = AttachmentsP ?? new List<AdditionalNotaryDocument>();
                AppendicesP = AppendicesP ?? new List<AdditionalNotaryDocument>();
                AttachmentsFileNamesP = AttachmentsFileNamesP ?? new ObservableCollection<string>();
                AppendicesFileNamesP = AppendicesFileNamesP ?? new ObservableCollection<string>();
                string title = isAttachment? " קובץ" + (AttachmentsFileNamesP.Count+1).ToString() : " קובץ" + (AppendicesFileNamesP.Count+1).ToString();
                var document = new AdditionalNotaryDocument
                {
                    Type = isAttachment ? AdditionalDocumentType.Attachments : AdditionalDocumentType.Appendices,
                    Title = title,
                    FileData = new FileData
                    {
                        Bytes = file,
                        Extension = ".pdf",
                    },
                };

                if (isAttachment)
                {

                    AttachmentsP.Add(document);
                    AttachmentsFileNamesP.Add(title);
                }
                else
                {
                    AppendicesP.Add(document);
                    AppendicesFileNamesP.Add(title);
                }
            }
            catch (Exception ex)
            {
                _log.Error("Something went wrong while adding a file to notary event's additional documents: " + ex);
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when NotaryNumberP equals the number of any stored
        /// record, and IsInfoValid shows that message through ErrorTextP. Drafts skip the check,
        /// and a null result from the data layer means nothing is checked.
        /// </summary>
        public void CheckIfNotaryNumberExists()
        {
            if (!IsDraftP)
            {
                // Reads the will records too, so a number used in either register is found.
                var records = _notaryBookData.ReadNotaryRecordsInHandler(true);
                if (records == null)
                    return;
                var recordFound = records.ToList().FirstOrDefault(x => x.InternalNotoryNumber == NotaryNumberP);
                if (recordFound != null)
                    throw new InvalidOperationException("רשומה עם מספר סידורי נוטריוני זהה כבר קיימת במערכת");
            }
        }

        /// <summary>
        /// Adds a file from disk to the current customer's approval files. The list is assigned to
        /// the customer at once, and the name collection is rebuilt from the customer's titles,
        /// which replaces the bound collection instead of adding to it. A failed read is logged and
        /// nothing is added.
        /// </summary>
        public void AddFileToCustomerApprovalFiles(string path)
        {
            try
            {
                CustomerApprovalFilesP = CustomerApprovalFilesP ?? new List<CustomerApprovalFile>();
                CustomerApprovalFileNamesP = CustomerApprovalFileNamesP ?? new ObservableCollection<string>();
                _log.Debug($"Adding approval file to approval files property");
                CustomerApprovalFilesP.Add(new CustomerApprovalFile
                {
                    Title = Path.GetFileName(path),
                    FileData = new FileData
                    {
                        Path = path,
                        Bytes = File.ReadAllBytes(path),
                        Extension = Path.GetExtension(path),
                    },
                });
                CustomersP[CurrentCustomerP].CustomerApprovalFiles = CustomerApprovalFilesP;
                CustomerApprovalFileNamesP = CustomersP[CurrentCustomerP].CustomerApprovalFiles?.Select(x => x.Title).ToObservableCollection();
            }
            catch (Exception ex)
            {
                _log.Error("Something went wrong while adding a file to the files property CustomerApprovalFilesP: " + ex);
            }
        }


        /// <summary>
        /// Checks the fields of the current page and throws InvalidOperationException on the first
        /// problem, after copying its message into ErrorTextP; callers must catch it. Other
        /// exception types pass through without setting ErrorTextP, and pages without a branch
        /// always pass.
        /// </summary>
        public void IsInfoValid()
        {
            ErrorTextP = string.Empty;
            try
            {
                if (PageNum == 1)
                {
                    // Wills need a will number and skip the copies check.
                    if (IsWill)
                    {
                        _validatorHandler.ValidateNotEmpty(WillNumberP);
                        _validatorHandler.CheckNonNumericCharsAllowSlashAndHyphen("מספר צוואה", WillNumberP);
                    }
                    _validatorHandler.ValidateNotEmpty(FeeP);
                    _validatorHandler.CheckFloat(FeeP);
                    if (!IsWill)
                    {
                        _validatorHandler.ValidateNotEmpty(CopiesP);
                        _validatorHandler.CheckInt(CopiesP);
                    }
                    // CheckIfNotaryNumberExists runs last, so a duplicate number is reported only
                    // once every other page 1 field is valid.
                    _validatorHandler.ValidateNotEmpty(NotaryNumberP, ClientNameP);
                    _validatorHandler.ValidateName(ClientNameP, true);
                    _validatorHandler.CheckNonNumericCharsAllowSlashAndHyphen("מספר נוטריון", NotaryNumberP);
                    CheckIfNotaryNumberExists();
                }
                else if (PageNum == 2)
                {
                    // The customer on screen is written back first, so the loop also checks edits
                    // not yet stored in CustomersP.
                    UpdateCurrentCustomer();
                    foreach (var c in CustomersP)
                    {
                        _validatorHandler.ValidateNotEmpty(c.FirstName, c.LastName);
                        _validatorHandler.ValidateName(c.FirstName, true);
                        _validatorHandler.ValidateName(c.LastName, true);
                        // ID numbers must be digits and pass the Israeli ID check, and passports
                        // get their own check; any other ID type has no number check.
                        if (c.IdType == CustomerIdType.ID)
                        {
                            _validatorHandler.CheckNonNumericChars("תעודת זהות", c.PersonalId);
                            _validatorHandler.ValidateIsraeliId(c.PersonalId);
                        }
                        else if (c.IdType == CustomerIdType.Passport)
                        {
                            _validatorHandler.ValidatePassportNum(c.PersonalId, true);
                        }
                    }
                }
                else if (PageNum == 5)
                {
                    if (string.IsNullOrEmpty(NotaryConfirmationFileNameP))
                    {
                        throw new InvalidOperationException("יש לבחור תבנית");
                    }
                }
                else if (PageNum == 7)
                {
                    // The profile is loaded into Cache.CurrentProfile by NextClicked on page 6; a
                    // null profile or an empty profile name fails.
                    if (Cache.CurrentProfile == null || Cache.CurrentProfile.ProfileName == "")
                    {
                        throw new InvalidOperationException("יש לבחור פרופיל");
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                ErrorTextP = ex.Message;
                throw;
            }

        }
        /// <summary>
        /// Runs the same page 1 checks as IsInfoValid; every other page passes.
        /// </summary>
        public void IsInfoValidPrinted() // printed
        {
            ErrorTextP = string.Empty;
            try
            {
                if (PageNum == 1)
                {
                    if (IsWill)
                    {
                        _validatorHandler.ValidateNotEmpty(WillNumberP);
                        _validatorHandler.CheckNonNumericCharsAllowSlashAndHyphen("מספר צוואה", WillNumberP);
                    }
                    _validatorHandler.ValidateNotEmpty(FeeP);
                    _validatorHandler.CheckFloat(FeeP);
                    if (!IsWill)
                    {
                        _validatorHandler.ValidateNotEmpty(CopiesP);
                        _validatorHandler.CheckInt(CopiesP);
                    }
                    _validatorHandler.ValidateNotEmpty(NotaryNumberP, ClientNameP);
                    _validatorHandler.ValidateName(ClientNameP, true);
                    _validatorHandler.CheckNonNumericCharsAllowSlashAndHyphen("מספר נוטריון", NotaryNumberP);
                    CheckIfNotaryNumberExists();
                }
            }
            catch (InvalidOperationException ex)
            {
                ErrorTextP = ex.Message;
                throw;
            }

        }

        /// <summary>
        /// Adds scanned bytes as a PDF approval file for the current customer, titled with a fixed
        /// word and the next position; with one file already, the new one is numbered 2. Like the
        /// path overload, it assigns the list to the customer and rebuilds the name collection.
        /// </summary>
        public void AddFileToCustomerApprovalFiles(byte[] file)
        {
            try
            {
                CustomerApprovalFilesP = CustomerApprovalFilesP ?? new List<CustomerApprovalFile>();
                CustomerApprovalFileNamesP = CustomerApprovalFileNamesP ?? new ObservableCollection<string>();
                _log.Debug($"Adding approval file to approval files property");
                CustomerApprovalFilesP.Add(
                    new CustomerApprovalFile
                    {
                        Title = "קובץ " + (CustomerApprovalFileNamesP.Count + 1).ToString(),
                        FileData = new FileData
                        {
                            Bytes = file,
                            Extension =  ".pdf",
                        },
                    }
                );
                CustomersP[CurrentCustomerP].CustomerApprovalFiles = CustomerApprovalFilesP;
                CustomerApprovalFileNamesP = CustomersP[CurrentCustomerP].CustomerApprovalFiles?.Select(x => x.Title).ToObservableCollection();
            }
            catch (Exception ex)
            {
                _log.Error("Something went wrong while adding a file to the files property CustomerApprovalFilesP: " + ex);
            }
        }



        /// <summary>
        /// Reads the stored template that matches the given one; callers in this class pass a
        /// template with only Id set.
        /// </summary>
        public Template GetTemplate(Template template)
        {
            return _bl.Templates.ReadTemplate(template);
        }

        /// <summary>
        /// Loads Cache.SelectedNotaryRecord into the form and adopts it as _notaryRecord. Any
        /// exception, such as a null record or a record with no customers, is logged and leaves the
        /// form partly loaded. Init creates empty document lists before calling this, so reloaded
        /// attachments and appendices are not doubled.
        /// </summary>
        public void UpdateFromRecordToVM()
        {
            try
            {
                var record = Cache.SelectedNotaryRecord;
                _notaryRecord = record;
                ClientNameP = record.ClientName;
                FeeP = record.Fee.ToString();
                CopiesP = record.Copies.ToString();
                NotaryNumberP = record.InternalNotoryNumber;
                RemarksP = record.Remark;
                ConfirmationTypeP = record.EventType.GetDescription();
                // "d" is the current culture's short date pattern, not the fixed pattern Init
                // uses.
                DateP = record.CreationDate.ToString("d");

                // Customer draft
                CustomersP = record.CustomerApproval.OrderBy(x => x.InternalCustomerIndex).ToList();
                CustomerAmountP = record.CustomerApproval.Count();
                // Keeps room for at least 8 tabs: 3 customers give 8, and 10 customers give 10.
                MaxCustomerTabsP = CustomerAmountP < 8 ? 8 : CustomerAmountP;
                CurrentCustomerP = 0;
                DraftNameP = record.TemplateName;
                EventTypeP = record.EventType;
                IsWill = record.EventType == TemplateType.WillApproval;
                if (IsWill)
                {
                    WillDateP = record.WillDate;

                    if (record.WillNumber != null)
                        WillNumberP = record.WillNumber;
                }

                TemplateIdP = record.TemplateId;


                // Without a template id, the record's file is used, and its name is shown only
                // when the stored path still exists on disk. Otherwise the stored template
                // supplies both the file and the name.
                if (TemplateIdP == Guid.Empty)
                {
                    NotaryConfirmationFileP = record.FileData;
                    if (NotaryConfirmationFileP != null)
                    {
                        if (record.FileData.Path != null)
                        {
                            if (File.Exists(record.FileData.Path))
                            {
                                NotaryConfirmationFileNameP = Path.GetFileName(record.FileData.Path);
                            }
                        }
                    }
                }
                else
                {
                    TemplateP = GetTemplate(new Template() { Id = TemplateIdP });
                    NotaryConfirmationFileP = TemplateP.FileData;
                    NotaryConfirmationFileNameP = TemplateP.Name;
                }

                if (ConcatenatedFilesP != null)
                    ConcatenatedFilesP.Clear();

                // When the record has its own file, it replaces whatever the template branch set,
                // but the template's name stays in NotaryConfirmationFileNameP.
                if (record.FileData != null)
                {
                    NotaryConfirmationFileP = record.FileData;
                    ConcatenatedPdfP = record.FileData;
                }

                

                // The first customer is shown, matching CurrentCustomerP 0. Its files are copied
                // with ToList, so edits reach the customer only after UpdateCurrentCustomer
                // assigns the copy back.
                FirstNameP = CustomersP[0].FirstName;
                LastNameP = CustomersP[0].LastName;
                IdP = CustomersP[0].PersonalId;
                IdTypeSelected = CustomersP[0].IdType;
                CustomerApprovalFilesP = CustomersP[0].CustomerApprovalFiles.ToList();
                CustomerApprovalFileNamesP = CustomersP[0].CustomerApprovalFiles.Select(x => x.Title).ToObservableCollection();

                // Each document is read again from its stored path, keeping its Id and title; a
                // file that cannot be read is logged inside AddFileToAdditionalNotaryDocuments and
                // left out.
                foreach (var ad in record.AdditinalNotoryDocuments)
                {
                    AddFileToAdditionalNotaryDocuments(ad.Id, ad.FileData.Path, ad.Type == AdditionalDocumentType.Attachments, ad.Title);
                }

            }
            catch (Exception ex)
            {
                _log.Error($"Something went wrong while retrieving values from the local record variable: " + ex);
            }
        }

        /// <summary>
        /// Copies the wizard state into _notaryRecord. A draft may be saved before page 1 is
        /// checked, so an empty or unparsable fee or copies count is stored as 0. The record
        /// shares the CustomersP list instance. Attachments are stored before appendices.
        /// </summary>
        private void updateFromVMToRecord()
        {
            try
            {
                _notaryRecord.InternalNotoryNumber = NotaryNumberP;
                _notaryRecord.ClientName = ClientNameP;
                _notaryRecord.Remark = RemarksP;
                _notaryRecord.TemplateName = DraftNameP;
                _notaryRecord.EventType = EventTypeP;
                // Only the two unprinted record types are set here; updatePrintedFromVMToRecord
                // adds the printed ones.
                _notaryRecord.RecordType = IsWill ? NotaryDataType.Will : NotaryDataType.NotaryBook;
                if (IsWill)
                {
                    _notaryRecord.WillDate = WillDateP;
                    _notaryRecord.WillNumber = WillNumberP;
                }
                // A fee of 12.5 is stored as 12.5, and an empty fee as 0.
                _notaryRecord.Fee = float.TryParse(FeeP, out var fee) ? fee : 0;
                // Wills always store 0 copies.
                _notaryRecord.Copies = (IsWill || !int.TryParse(CopiesP, out var copies)) ? 0 : copies;
                _notaryRecord.CustomerApproval = CustomersP;
                _notaryRecord.FileData = NotaryConfirmationFileP;
                _notaryRecord.TemplateId = TemplateIdP;
                List<AdditionalNotaryDocument> list = new List<AdditionalNotaryDocument>();
                list.AddRange(AttachmentsP);
                list.AddRange(AppendicesP);
                _notaryRecord.AdditinalNotoryDocuments = list;
            }
            catch (Exception ex)
            {
                _log.Error($"Something went wrong while assigning values to the local record variable: " + ex);
            }
        }
        /// <summary>
        /// Works like updateFromVMToRecord, but picks one of four record types from IsWill and
        /// IsPrinted, and for events other than wills stores NotaryDateP as the creation date.
        /// </summary>
        private void updatePrintedFromVMToRecord()
        {
            try
            {
               
                _notaryRecord.InternalNotoryNumber = NotaryNumberP;
                _notaryRecord.ClientName = ClientNameP;
                _notaryRecord.Remark = RemarksP;
                _notaryRecord.TemplateName = DraftNameP;
                _notaryRecord.EventType = EventTypeP;
                if (IsWill)
                {
                    _notaryRecord.WillDate = WillDateP;
                    _notaryRecord.WillNumber = WillNumberP;
                    
                    if (IsPrinted)
                    {
                        _notaryRecord.RecordType = NotaryDataType.WillPrinted;
                    }
                    else
                    {
                        _notaryRecord.RecordType = NotaryDataType.Will;
                    }
                }
                else
                {
                    _notaryRecord.CreationDate = NotaryDateP;

                    if (IsPrinted)
                    {
                        _notaryRecord.RecordType = NotaryDataType.NotaryBookPrinted;
                    }
                    else
                    {
                        _notaryRecord.RecordType = NotaryDataType.NotaryBook;
                    }
                }
                // These parses expect the page 1 checks in IsInfoValidPrinted to have passed. A
                // parse failure is caught below and logged, leaving copies, customers, files and
                // documents unassigned.
                _notaryRecord.Fee = float.Parse(FeeP);
                _notaryRecord.Copies = (IsWill) ? 0 : int.Parse(CopiesP);
                _notaryRecord.CustomerApproval = CustomersP;
                _notaryRecord.FileData = NotaryConfirmationFileP;
                _notaryRecord.TemplateId = TemplateIdP;
                List<AdditionalNotaryDocument> list = new List<AdditionalNotaryDocument>();
                list.AddRange(AttachmentsP);
                list.AddRange(AppendicesP);
                _notaryRecord.AdditinalNotoryDocuments = list;
            }
            catch (Exception ex)
            {
                _log.Error($"Something went wrong while assigning values to the local record variable: " + ex);
            }
        }

        /// <summary>
        /// Saves the wizard as a draft, creating the record while its Id is still Guid.Empty and
        /// updating it otherwise. The result message is shown from finally, after either return. On
        /// success InProcess is cleared and CloseFrame runs as the message callback; an exception
        /// is logged and the error message is shown.
        /// </summary>
        public void AddAsDraft()
        {
            var saved = false;
            try
            {
              
                // Writes back the customer on screen so the saved record includes its edits.
                UpdateCurrentCustomer();
                updateFromVMToRecord();
                _notaryRecord.Status = NotaryRecordStatus.Draft;
                if (_notaryRecord.Id == Guid.Empty)
                    saved = _notaryBookData.CreateNotaryRecordInHandler(_notaryRecord);
                else
                    saved = _notaryBookData.UpdateNotaryRecordInHandler(_notaryRecord);
                return;
            }
            catch (Exception ex)
            {
                _log.Error("Failed to create or update event as a draft: " + ex);
                return;
            }
            finally
            {
                if (saved)
                {
                    InProcess = false;
                    if (IsDraftP)
                    {
                        CustomMessageBox.Show("עדכון טיוטה", "הטיוטה עודכנה בהצלחה", false, CloseFrame);
                    }
                    else 
                        CustomMessageBox.Show("הוספת טיוטה", "הטיוטה נוספה בהצלחה", false, CloseFrame);
                }
                else
                {
                    // A failed save leaves the event open, so the notary can try again or cancel.
                    CustomMessageBox.Show("שגיאה שמירת טיוטה", ".log נא להתייץ עם קובץ", true, null);
                }
            }
        }

        /// <summary>
        /// Always creates a new signed record, even when a draft was loaded, and shows a message
        /// only on failure.
        /// </summary>
        public void AddToPrintedNotaryBook()
        {
            updatePrintedFromVMToRecord();
            _notaryRecord.Status = NotaryRecordStatus.Signed;
            if (!_notaryBookData.CreateNotaryRecordInHandler(_notaryRecord))
            {
                CustomMessageBox.Show("שגיאה יצירת רשומה בספר הנותריון", ".log נא להתייץ עם קובץ", true, null);
            }
        }
        /// <summary>
        /// Saves the event as signed. A new event creates a record, while a draft updates its own
        /// stored record, keeping the Id it was loaded with.
        /// </summary>
        public void AddToNotaryBook()
        {
            updateFromVMToRecord();
            _notaryRecord.Status = NotaryRecordStatus.Signed;
            _notaryRecord.RecordType = IsWill ? NotaryDataType.Will : NotaryDataType.NotaryBook;
            if (!IsDraftP)
            {
                if (!_notaryBookData.CreateNotaryRecordInHandler(_notaryRecord))
                {
                    CustomMessageBox.Show("שגיאה יצירת רשומה בספר הנותריון", ".log נא להתייץ עם קובץ", true, null);
                    return;
                }
            }
            else if (!_notaryBookData.UpdateNotaryRecordInHandler(_notaryRecord))
            {
                CustomMessageBox.Show("שגיאה עידכון רשומה בספר הנותריון", ".log נא להתייץ עם קובץ", true, null);
            }
        }

        /// <summary>
        /// Runs per-page work when the user moves past pageNum. Leaving page 3 writes back the
        /// customer on screen. Leaving page 6 loads the signing profile that the page 7 check needs
        /// and shows the signing control's template frame. Other pages do nothing.
        /// </summary>
        public void NextClicked(int pageNum)
        {
            switch (pageNum)
            {
                case 3:
                    {
                        UpdateCurrentCustomer();
                        break;
                    }
                case 5:
                    {

                        break;
                    }
                case 6:
                    {
                        Cache.CurrentProfile = _bl.SigningProfile.ReadSigningProfileData($"NextClicked: {pageNum}");
                        Helper.GetUserControl<UC6Signing>().frameTemplate.Visibility = Visibility.Visible;
                        break;
                    }
                default:
                    break;
            }
        }


        /// <summary>
        /// Refreshes the events list through eventsVM, which Init sets, then hides the events frame
        /// of UCEvents.
        /// </summary>
        public void CloseFrame()
        {
            eventsVM.ReadDataFromDB();
            Helper.GetUserControl<UCEvents>().frameEvents.Visibility = Visibility.Hidden;
        }
        #endregion
    }
}
