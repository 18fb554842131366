/*
 * Keeps notary records in two places, with data rows going through a data connector and each
 * record's files going into a per-record directory tree on an injected file system. Create and
 * update first write the row, then read it back so that the stored child documents carry their
 * assigned Ids, and then write the incoming file bytes under those Ids. Reads do the reverse: they
 * fetch the rows and then attach file paths, and optionally bytes, by finding files whose names
 * contain each child's Id. Cancellation stamps a signed record's PDF and remark, stores the
 * cancellation attachments and marks the record cancelled. Export copies the main file, approvals
 * and attachments into a temporary folder, zips it and removes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common;
using Common.Enums;
using Common.Extensions;
using Common.Interfaces;
using Common.Models;
using Common.Enums.Results;
using System.IO.Abstractions;
using Common.Consts;
using System.Globalization;

namespace BL
{
    /// <summary>
    /// Business-layer implementation of INotaryBookData. Methods that return bool or null log the
    /// exception and report failure, while CancelNotaryRecord throws instead.
    /// </summary>
    public class NotaryRecordHandler: INotaryBookData
    {
        /// <summary>
        /// Holds the database side of every record. All file work goes through _fileSystem, using
        /// directory paths produced by _filesPathMapper.
        /// </summary>
        private readonly Common.Interfaces.IDAL.INotaryRecordDataConnector _notaryBookDataConnector;
        private readonly IFileSystem _fileSystem;
        private readonly IFilesPathMapper _filesPathMapper;
        private readonly IValidator _validator;
        private readonly ILogs _log;
        private readonly IPdf _pdf;
        private readonly string PDF = ".pdf";
        /// <summary>
        /// Compared against a lowercased extension, so an export path ending in ".ZIP" is also
        /// accepted.
        /// </summary>
        private readonly string ZIP = ".zip";

        /// <summary>
        /// Stores the injected collaborators as they are, without checking any of them.
        /// </summary>
        public NotaryRecordHandler(Common.Interfaces.IDAL.INotaryRecordDataConnector notaryRecordDataConnector, IValidator validator, ILogs log, IFileSystem fileSystem, IFilesPathMapper filesPathMapper, IPdf pdf)
        {
            _notaryBookDataConnector = notaryRecordDataConnector;
            _fileSystem = fileSystem;
            _filesPathMapper = filesPathMapper;
            _validator = validator;
            _log = log;
            _pdf = pdf;
        }

        public bool IsNotaryRecordFileSigned(NotaryRecord notaryRecord)
        {
            return false;
        }

        #region Search Notary Record

        /// <summary>
        /// Builds a NotarySearchModel from paging arguments and an internal-number key, then reuses
        /// the public search. Files are therefore attached as paths only, without their bytes.
        /// </summary>
        private IEnumerable<NotaryRecord> readNotaryRecordsInHandler(string key, NotaryDataType notaryDataType, int offset,
            int limit, bool searchBoth = false)
        {
            var searchModel = new NotarySearchModel(notaryDataType)
            {
                NotaryInternalNumber = key,
                Skip = offset,
                Top = limit,
                SearchBoth = searchBoth
            };

            return ReadNotaryRecordsInHandler(searchModel);
        }

        #endregion

        #region CRUD operations - create, read, update, delete
        /// <summary>
        /// Returns true only when the row, the record directory and all of the files were written.
        /// Any exception is logged and reported as false, and anything already written by then
        /// stays in place.
        /// </summary>
        public bool CreateNotaryRecordInHandler(NotaryRecord notaryRecord)
        {
            try
            {
                // An unset creation date is DateTime.MinValue, which is the default of the struct,
                // so it is replaced with the current local time.
                if (notaryRecord.CreationDate == DateTime.MinValue)
                {
                    notaryRecord.CreationDate = DateTime.Now;
                }
                if(notaryRecord.Status == NotaryRecordStatus.Signed)
                {
                    notaryRecord.CloseRecordDate = DateTime.Now;
                }
                // The row is created first and then read back, because the stored copy supplies
                // the Id used for the directory and the Ids of the child documents used for their
                // file names.
                _notaryBookDataConnector.CreateNotaryRecord(notaryRecord);
                var notaryRecordFromDb = _notaryBookDataConnector.ReadNotaryRecordInDb(notaryRecord);

                var directoryPath = _filesPathMapper.GetNotaryDirecrotyPath(notaryRecordFromDb.Id);
                _fileSystem.Directory.CreateDirectory(directoryPath);
                // The main file is written only when it has bytes and a non-blank extension.
                // Otherwise the directory is created but left without a main file.
                if (notaryRecord.FileData != null 
                    && notaryRecord.FileData.Bytes != null 
                    && !string.IsNullOrWhiteSpace(notaryRecord.FileData.Extension))
                {
                    // The file is named by the incoming record's Id plus its extension, for
                    // example "<id>.pdf". readAllInternalFilesData later takes the first file in
                    // this directory as the main file.
                    var filePath = _fileSystem.Path.Combine(directoryPath, $"{notaryRecord.Id}{notaryRecord.FileData.Extension}");

                    _fileSystem.File.WriteAllBytes(filePath, notaryRecord.FileData.Bytes);
                }
                
                // Pairs the caller's attachments and approval files with the stored ones and
                // writes their bytes.
                saveAllInternalFilesData(notaryRecord, notaryRecordFromDb);
                return true;
            }
            catch (Exception e)
            {
                _log.Error("Error to create new notary record", e);
                return false;
            }
          
        }
        /// <summary>
        /// Returns true also when no row has this Id, so false means only that an exception
        /// occurred.
        /// </summary>
        public bool DeleteNotaryRecordInHandler(Guid id)
        {
            try
            {
                if (_notaryBookDataConnector.ReadNotaryRecordInDb(new NotaryRecord { Id = id }) != null)
                {
                    var directoryPath = _filesPathMapper.GetNotaryDirecrotyPath(id);
                    // The directory is deleted recursively before the row. If this throws, for
                    // example because the directory is missing, the row is kept and the method
                    // returns false.
                    _fileSystem.Directory.Delete(directoryPath, true);
                    _notaryBookDataConnector.DeleteNotaryRecord(id);
                }
                return true;
            }
            catch (Exception e)
            {
                _log.Error("Error while trying to delete notary record", e);
                return false;
            }
        }
        /// <summary>
        /// Reads one record and loads the bytes of every attached file. Returns null both when the
        /// lookup finds nothing and when any step throws.
        /// </summary>
        public NotaryRecord ReadNotaryRecordInHandler(NotaryRecord notaryRecord)
        {
            try
            {
                var notaryData = _notaryBookDataConnector.ReadNotaryRecordInDb(notaryRecord);
                readAllInternalFilesData(notaryData, true);
                return notaryData;
            }
            catch (Exception e)
            {
                _log.Error("Error while trying to read notary record",e);
                return null;
            }
        }
        /// <summary>
        /// Search that attaches file paths and extensions but leaves Bytes null, which keeps large
        /// result lists light. A null result from the connector is returned as null after the loop
        /// is skipped.
        /// </summary>
        public IEnumerable<NotaryRecord> ReadNotaryRecordsInHandler(NotarySearchModel notarySearchModel)
        {
            try
            {
                var notaryRecords = _notaryBookDataConnector.ReadNotaryRecordsInDb(notarySearchModel);
                // Each record is filled in place, so the returned sequence is the one the
                // connector produced, now carrying file paths.
                foreach (var record in notaryRecords ?? Enumerable.Empty<NotaryRecord>())
                {
                    readAllInternalFilesData(record);
                }

                return notaryRecords;
            }
            catch (Exception e)
            {
                _log?.Error("Error while trying read notary records", e);
                return null;
            }
        }
        /// <summary>
        /// Passes straight through to the connector, with no file data attached and no exception
        /// handling.
        /// </summary>
        public IEnumerable<NotaryRecord> ReadDraftsInHandler()
        {
            return _notaryBookDataConnector.ReadDraftsInDb();
        }
        /// <summary>
        /// Returns every notary-book record, using an empty key, offset 0 and Int32.MaxValue as the
        /// limit. Passing true sets SearchBoth on the search model.
        /// </summary>
        public IEnumerable<NotaryRecord> ReadNotaryRecordsInHandler(bool includeWillRecords = false)
        {
            if (includeWillRecords)
            {
                return readNotaryRecordsInHandler(string.Empty, NotaryDataType.NotaryBook, 0, Int32.MaxValue, true);
            }
            else
            {
                return readNotaryRecordsInHandler(string.Empty, NotaryDataType.NotaryBook, 0, Int32.MaxValue);
            }
        }
        /// <summary>
        /// Only records whose stored status is Created or Draft can be edited. A Signed or
        /// Cancelled record is refused with false, and so is an Id with no row.
        /// </summary>
        public bool UpdateNotaryRecordInHandler(NotaryRecord record)
        {
            try
            {
                var notaryFromDB = _notaryBookDataConnector.ReadNotaryRecordInDb(new NotaryRecord() { Id = record.Id });

                if (notaryFromDB != null)
                {
                    // The status is checked on the stored copy and not on the incoming one, so a
                    // caller cannot unlock a signed record by sending a different status.
                    if (notaryFromDB.Status == NotaryRecordStatus.Created || notaryFromDB.Status == NotaryRecordStatus.Draft)
                    {
                        // if status is signed - set the date to now
                        if (record.Status == NotaryRecordStatus.Signed)
                        {
                            record.CloseRecordDate = DateTime.Now;
                        }
                        _notaryBookDataConnector.UpdateNotaryRecordInDb(record);
                        // Read again after the update so the child documents carry the Ids the
                        // store assigned, which saveAllInternalFilesData needs for the file names.
                        notaryFromDB = _notaryBookDataConnector.ReadNotaryRecordInDb(new NotaryRecord { Id = record.Id });

                        var directoryPath = _filesPathMapper.GetNotaryDirecrotyPath(notaryFromDB.Id);
                        _fileSystem.Directory.CreateDirectory(directoryPath);

                        if (record.FileData != null 
                            && record.FileData.Bytes != null 
                            && !string.IsNullOrWhiteSpace(record.FileData.Extension))
                        {
                            var mainFilePath = _fileSystem.Path.Combine(directoryPath, $"{record.Id}{record.FileData.Extension}");
                            _fileSystem.File.WriteAllBytes(mainFilePath, record.FileData.Bytes);
                            // After the new main file is written, every other file directly in the
                            // record directory is removed. This keeps a single main file, since
                            // reads pick the first file found. For example, replacing "<id>.docx"
                            // with "<id>.pdf" leaves only the PDF.
                            foreach (var oldMainFile in _fileSystem.Directory.GetFiles(directoryPath)
                                .Where(x => !string.Equals(x, mainFilePath, StringComparison.OrdinalIgnoreCase)))
                            {
                                _fileSystem.File.Delete(oldMainFile);
                            }
                        }

                        // Runs even when no new main file was supplied, so attachments and
                        // approvals can be updated on their own.
                        saveAllInternalFilesData(record, notaryFromDB);
                    }
                    else
                    {
                        _log.Error("Can't Edit Signed Notary Record");
                        return false;
                    }
                }
                else
                {
                    _log.Error("Notary Record in status Draft or Created was not found");
                    return false;
                }
                return true;
            }
            catch (Exception e)
            {
                _log.Error("Error while trying to update an exist notary record", e);
                return false;
            }
        }
        #endregion

        #region Cancellation

        /// <summary>
        /// Throws InvalidOperationException when the record cannot be read or is not Signed.
        /// Otherwise it appends the cancellation text, rewrites the main file, adds the
        /// cancellation documents, sets the status to Cancelled and writes any new attachment
        /// files.
        /// </summary>
        public void CancelNotaryRecord(NotaryRecord notaryRecord, DateTime cancellationDate, List<AdditionalNotaryDocument> cancellationAdditionalNotoryDocuments)
        {
            // Reads through the handler so the main file's bytes are loaded, which the PDF
            // stamping needs. A read that throws also comes back as null and is reported as a
            // missing record.
            var notaryRecordFromDb = ReadNotaryRecordInHandler(notaryRecord);

            if(notaryRecordFromDb == null)
            {
                throw new InvalidOperationException("Notary record doesn't exist");
            }

            if(notaryRecordFromDb.Status != NotaryRecordStatus.Signed)
            {
                throw new InvalidOperationException("Can't cancel notary record - not in status signed");
            }

            //add the cancellation text
            addCancellationTextToRecord(cancellationDate, notaryRecordFromDb);

            //update in fs
            saveCancelledRecordInFS(notaryRecordFromDb);

            // Only Title and FileData are copied from each supplied document, and Type is forced
            // to Cancellation. A null list adds nothing.
            foreach (var addDoc in cancellationAdditionalNotoryDocuments ?? Enumerable.Empty<AdditionalNotaryDocument>())
            {
                notaryRecordFromDb.AdditinalNotoryDocuments.Add(new AdditionalNotaryDocument
                {
                    Title = addDoc.Title,
                    Type = AdditionalDocumentType.Cancellation,
                    FileData = addDoc.FileData
                });
            }

            // The status is set only after the text and file have been applied, and it is saved
            // together with the new documents in one update.
            notaryRecordFromDb.Status = NotaryRecordStatus.Cancelled;
            _notaryBookDataConnector.UpdateNotaryRecordInDb(notaryRecordFromDb);
            
            var directoryPath = _filesPathMapper.GetNotaryDirecrotyPath(notaryRecordFromDb.Id, FileMapperType.AdditionalDocuments);
            _fileSystem.Directory.CreateDirectory(directoryPath);
            // The record is read again so the newly added documents have stored Ids. Their bytes
            // come from the in-memory copies, matched by Title and Type.
            foreach (var additinalDbDoc in _notaryBookDataConnector.ReadNotaryRecordInDb(notaryRecordFromDb).AdditinalNotoryDocuments ?? Enumerable.Empty<AdditionalNotaryDocument>())
            {
                var additinalDoc = notaryRecordFromDb.AdditinalNotoryDocuments.FirstOrDefault(x => x.Title == additinalDbDoc.Title && x.Type == additinalDbDoc.Type);
                if (additinalDoc?.FileData?.Bytes == null)
                {
                    continue;
                }
                var filePath = _fileSystem.Path.Combine(directoryPath, $"{additinalDbDoc.Id}{additinalDoc.FileData.Extension}");

                // Existing files are not overwritten, so attachments that were already on disk
                // before cancellation keep their content.
                if (!_fileSystem.File.Exists(filePath))
                {
                    _fileSystem.File.WriteAllBytes(filePath, additinalDoc.FileData.Bytes);
                }
            }
        }
        /// <summary>
        /// Overwrites the main file in the record directory with the stamped bytes. Unlike create,
        /// it does not create the directory first.
        /// </summary>
        private void saveCancelledRecordInFS(NotaryRecord notaryRecord)
        {
            var directoryPath = _filesPathMapper.GetNotaryDirecrotyPath(notaryRecord.Id);

            if (notaryRecord.FileData != null
                    && notaryRecord.FileData.Bytes != null
                    && !string.IsNullOrWhiteSpace(notaryRecord.FileData.Extension))
            {
                var filePath = _fileSystem.Path.Combine(directoryPath, $"{notaryRecord.Id}{notaryRecord.FileData.Extension}");

                _fileSystem.File.WriteAllBytes(filePath, notaryRecord.FileData.Bytes);
            }
        }
        /// <summary>
        /// The text goes both into the Remark, on a new line after the existing remark, and into
        /// the PDF through _pdf, which replaces the record's FileData with the returned value.
        /// </summary>
        private void addCancellationTextToRecord(DateTime cancellationDate, NotaryRecord notaryRecord)
        {
            // The slashes are quoted so they stay literal in every culture, and a one-digit day or
            // month gets a leading zero.
            var cancellationDateString = cancellationDate.ToString("dd'/'MM'/'yyyy", CultureInfo.InvariantCulture); ;
            var text = $"האישור הנוטריוני הזה בוטל בתאריך {cancellationDateString} בהתאם לאישור ביטול המצורף בנספחים.";
            notaryRecord.Remark += Environment.NewLine + text;
            notaryRecord.FileData = _pdf.AddCancellationText(notaryRecord.FileData, text);
        }

        #endregion

        #region Helpers

        /// <summary>
        /// The incoming record supplies the bytes and the stored record supplies the Ids. Each
        /// stored child is paired with an incoming one, and its file is written as "&lt;stored
        /// id&gt;&lt;extension&gt;" in that child type's directory.
        /// </summary>
        private void saveAllInternalFilesData(NotaryRecord notaryRecord, NotaryRecord notaryRecordFromDB)
        {
            //save the additional files
            var directoryPath = _filesPathMapper.GetNotaryDirecrotyPath(notaryRecordFromDB.Id, FileMapperType.AdditionalDocuments);
            _fileSystem.Directory.CreateDirectory(directoryPath);

            // Pairing is by Title and Type, so when two incoming attachments share both, the first
            // one's bytes are used for each matching stored entry. Entries without bytes are
            // skipped and their existing files are left alone.
            foreach (var additinalDbDoc in notaryRecordFromDB.AdditinalNotoryDocuments ?? Enumerable.Empty<AdditionalNotaryDocument>())
            {

                var additinalDoc = notaryRecord.AdditinalNotoryDocuments?
                                          .FirstOrDefault(x => x.Title == additinalDbDoc.Title && x.Type == additinalDbDoc.Type);
                if (additinalDoc?.FileData?.Bytes == null)
                {
                    continue;
                }

                var filePath = _fileSystem.Path.Combine(directoryPath, $"{additinalDbDoc.Id}{additinalDoc.FileData.Extension}");
                _fileSystem.File.WriteAllBytes(filePath, additinalDoc.FileData.Bytes);
                // The new path is written back to the incoming document, and the stored document
                // is given the same FileData object.
                additinalDoc.FileData.Path = filePath;
                additinalDbDoc.FileData = additinalDoc.FileData;
                
            }

            //save the approval records
            directoryPath = _filesPathMapper.GetNotaryDirecrotyPath(notaryRecordFromDB.Id, FileMapperType.CustomerApprovals);
            _fileSystem.Directory.CreateDirectory(directoryPath);    
            foreach (var customerApproval in notaryRecordFromDB.CustomerApproval ?? Enumerable.Empty<CustomerApproval>())
            {
                // Approvals are paired by FirstName, InternalCustomerIndex and PersonalId. Inside
                // a pair, files are matched by Title alone.
                var externalCustomerApproval = notaryRecord.CustomerApproval
                                            .FirstOrDefault(x => x.FirstName == customerApproval.FirstName && 
                                            x.InternalCustomerIndex == customerApproval.InternalCustomerIndex &&
                                            x.PersonalId == customerApproval.PersonalId);

                if (externalCustomerApproval != null)
                {
                    foreach (var customerApprovalFile in customerApproval.CustomerApprovalFiles ?? Enumerable.Empty<CustomerApprovalFile>())
                    {
                        // A file without bytes is skipped, which keeps the file already on disk
                        // for that Id.
                        var externalCustomerApprovalFile = externalCustomerApproval.CustomerApprovalFiles?.FirstOrDefault(x => x.Title == customerApprovalFile.Title);
                        if (externalCustomerApprovalFile?.FileData?.Bytes == null)
                        {
                            continue;
                        }
                        var filePath = _fileSystem.Path.Combine(directoryPath, $"{customerApprovalFile.Id}{externalCustomerApprovalFile.FileData.Extension}");
                        _fileSystem.File.WriteAllBytes(filePath, externalCustomerApprovalFile.FileData.Bytes);
                        externalCustomerApprovalFile.FileData.Path = filePath;
                    }
                }
            }
        }

        /// <summary>
        /// Fills the record and its children with FileData built from what is on disk. Bytes are
        /// read only when readFilesContent is true; otherwise Bytes stays null and only Path and
        /// Extension are set.
        /// </summary>
        private void readAllInternalFilesData(NotaryRecord notaryData, bool readFilesContent = false)
        {
            if (notaryData == null)
            {
                return;
            }

            var directoryPath = _filesPathMapper.GetNotaryDirecrotyPath(notaryData.Id);
            string[] filePaths = _fileSystem.Directory.GetFiles(directoryPath);
            // The first file found in the record directory is treated as the main file, which
            // relies on create and update keeping only one file there.
            if (filePaths.Any())
            {
                var filePath = filePaths.First();
                notaryData.FileData = new FileData
                {
                    Path = filePaths.First(),
                    Bytes = readFilesContent ? _fileSystem.File.ReadAllBytes(filePath) : null,
                    Extension = _fileSystem.Path.GetExtension(filePath)               
                };
            }

            // Attachments are matched to files whose path contains the attachment Id, because save
            // names each file "<id><extension>".
            directoryPath = _filesPathMapper.GetNotaryDirecrotyPath(notaryData.Id, FileMapperType.AdditionalDocuments);
            filePaths = _fileSystem.Directory.GetFiles(directoryPath);
            foreach (var additinalDoc in notaryData.AdditinalNotoryDocuments ?? Enumerable.Empty<AdditionalNotaryDocument>())
            {
                //file name is id
                var filePath = filePaths.FirstOrDefault(x => x.Contains(additinalDoc.Id.ToString()));
                if (!string.IsNullOrWhiteSpace(filePath))
                {
                    additinalDoc.FileData = new FileData
                    {
                        Path = filePath,
                        Bytes = readFilesContent ? _fileSystem.File.ReadAllBytes(filePath) : null,
                        Extension = _fileSystem.Path.GetExtension(filePath)
                    };
                }
            }

            // Approval files are located the same way, by their Id appearing in the file path. A
            // file that is not found leaves that entry's FileData unchanged.
            directoryPath = _filesPathMapper.GetNotaryDirecrotyPath(notaryData.Id, FileMapperType.CustomerApprovals);
            filePaths = _fileSystem.Directory.GetFiles(directoryPath);
            foreach (var approvalData in notaryData.CustomerApproval ?? Enumerable.Empty<CustomerApproval>())
            {
                foreach (var customerApprovalFile in approvalData.CustomerApprovalFiles ?? Enumerable.Empty<CustomerApprovalFile>())
                {
                    var filePath = filePaths.FirstOrDefault(x => x.Contains(customerApprovalFile.Id.ToString()));
                    if (!string.IsNullOrWhiteSpace(filePath))
                    {
                        customerApprovalFile.FileData = new FileData
                        {
                            Path = filePath,
                            Bytes = readFilesContent ? _fileSystem.File.ReadAllBytes(filePath) : null,
                            Extension = _fileSystem.Path.GetExtension(filePath)
                        };
                    }
                }
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Writes a zip to path containing the main file, a folder of approval files and a folder
        /// of attachments. Each file uses its in-memory bytes when present and otherwise reads them
        /// from its stored Path. Returns false on a bad path, a null record or any failure.
        /// </summary>
        public bool SaveNotaryRecordToFile(string path, NotaryRecord selectedNotaryRecord)
        {
            // Rejects a blank path or any extension other than .zip, ignoring case, before
            // touching the disk.
            if (string.IsNullOrWhiteSpace(path) || _fileSystem.Path.GetExtension(path).ToLower() != ZIP)
            {
                _log.Error($"SaveNotaryRecordToFile - InvalidOperationException: {ResultCode.InvalidInput.GetNumericString()}");
                return false;
            }

            if (selectedNotaryRecord == null)
            {
                _log.Error($"SaveNotaryRecordToFile - InvalidOperationException: {ResultCode.EmptySelectedNotartRecord.GetNumericString()}");
                return false;
            }

            var tempDirectory = "";
            try
            {
                // The work is staged in a fresh GUID-named folder under the system temp path, so
                // exports running at the same time do not collide.
                tempDirectory = createUniqueTempDirectory();
                var additionalDocsDirectory = _fileSystem.Path.Combine(tempDirectory, FilesPathMapperHandler.ADDITIONAL_DOCS);
                var customerApprovalsDirectory = _fileSystem.Path.Combine(tempDirectory, FilesPathMapperHandler.CUSTOMER_APPROVALS);

                _fileSystem.Directory.CreateDirectory(additionalDocsDirectory);
                _fileSystem.Directory.CreateDirectory(customerApprovalsDirectory);
                var filesNames = new List<string>();
                // Approval files are renamed to "<first>_<last>_<n>", where n counts from 0 within
                // each approval. Invalid file-name characters become underscores.
                foreach (var customerApproval in selectedNotaryRecord.CustomerApproval)
                {
                    var approvalIndex = 0;
                    foreach (var customerApprovalFile in customerApproval.CustomerApprovalFiles)
                    {
                        try
                        {
                            var fileName = $"{customerApproval.FirstName}_{customerApproval.LastName}_{approvalIndex++}";
                            fileName = replaceInvalidChars(fileName);

                            // Duplicate names get a suffix. If "A_B_0" is already used, the inner
                            // loop tries "A_B_0_1", then "A_B_0_2", and so on, until a free name
                            // is found. The outer loop then exits on its next check.
                            while (filesNames.Contains(fileName))
                            {
                                var suffixNumber = 1;
                                var tempFileName = fileName;
                                while (filesNames.Contains(tempFileName))
                                {
                                    tempFileName = $"{fileName}_{suffixNumber++}";
                                }
                                fileName = tempFileName;
                            }
                            filesNames.Add(fileName);

                            // Records read through the search carry a path but no bytes, so the
                            // file is read from disk in that case.
                            var bytes = customerApprovalFile.FileData.Bytes != null ? customerApprovalFile.FileData.Bytes
                                                                                    : _fileSystem.File.ReadAllBytes(customerApprovalFile.FileData.Path);

                            _fileSystem.File.WriteAllBytes(_fileSystem.Path.Combine(customerApprovalsDirectory,
                                fileName + customerApprovalFile.FileData.Extension), bytes);
                        }
                        catch (Exception e)
                        {
                            _log.Error($"SaveNotaryRecordToFile - failed to get file data of file from CustomerApprovalFiles: id = [{customerApprovalFile.Id}], title = [{customerApprovalFile.Title}]", e);
                            return false;
                        }
                    }
                }

                // The name list is reset because attachments go to a different folder, so their
                // names cannot clash with approval names.
                filesNames = new List<string>();
                foreach (var additionalDoc in selectedNotaryRecord.AdditinalNotoryDocuments)
                {
                    try
                    {
                        var bytes = additionalDoc.FileData.Bytes != null ? additionalDoc.FileData.Bytes
                                                                         : _fileSystem.File.ReadAllBytes(additionalDoc.FileData.Path);
                        var fileName = additionalDoc.Title;
                        fileName = replaceInvalidChars(fileName);

                        // Attachments are named after their Title, with the same underscore
                        // suffixing when titles repeat.
                        while (filesNames.Contains(fileName))
                        {
                            var suffixNumber = 1;
                            var tempFileName = fileName;
                            while (filesNames.Contains(tempFileName))
                            {
                                tempFileName = $"{fileName}_{suffixNumber++}";
                            }
                            fileName = tempFileName;
                        }
                        filesNames.Add(fileName);

                        _fileSystem.File.WriteAllBytes(_fileSystem.Path.Combine(additionalDocsDirectory,
                            fileName + additionalDoc.FileData.Extension), bytes);
                    }
                    catch (Exception e)
                    {
                        _log.Error($"SaveNotaryRecordToFile - failed to get file data of file from AdditinalNotoryDocuments: id = [{additionalDoc.Id}], title = [{additionalDoc.Title}]", e);
                        return false;
                    }
                }
                // The main file goes in the root of the archive, named after the internal notary
                // number with invalid characters replaced.
                if (selectedNotaryRecord.FileData != null)
                {
                    var bytes = selectedNotaryRecord.FileData.Bytes != null ? selectedNotaryRecord.FileData.Bytes
                                                                            : _fileSystem.File.ReadAllBytes(selectedNotaryRecord.FileData.Path);
                    _fileSystem.File.WriteAllBytes(_fileSystem.Path.Combine(tempDirectory, 
                        string.Join("_", selectedNotaryRecord.InternalNotoryNumber.Split(Path.GetInvalidFileNameChars()))
                        + selectedNotaryRecord.FileData.Extension), bytes);
                }



                // Throws when path already exists, and the catch then reports false.
                System.IO.Compression.ZipFile.CreateFromDirectory(tempDirectory, path); //create zip

                return true;
            }
            catch(Exception e)
            {
                _log.Error($"Failed to Save Notary Record {selectedNotaryRecord.Id} to path {path}", e);
                return false;
            }
            finally
            {
                // Runs on every return path, including the early false returns inside the loops,
                // so the staging folder never remains after the export.
                if (!string.IsNullOrWhiteSpace(tempDirectory)
                    && _fileSystem.Directory.Exists(tempDirectory))
                {
                    _fileSystem.Directory.Delete(tempDirectory, true);
                }
            }
        }

        /// <summary>
        /// Splits on each invalid file-name character and rejoins with "_", so "a/b:c" becomes
        /// "a_b_c", subject to the platform's set of invalid characters.
        /// </summary>
        private string replaceInvalidChars(string filename)
        {
            return string.Join("_", filename.Split(Path.GetInvalidFileNameChars()));
        }

        /// <summary>
        /// Returns the full path of a new temp directory named by a fresh GUID, creating it if it
        /// does not already exist.
        /// </summary>
        private string createUniqueTempDirectory()
        {
            var uniqueTempDir = _fileSystem.Path.GetFullPath(_fileSystem.Path.Combine(_fileSystem.Path.GetTempPath(), Guid.NewGuid().ToString()));
            if (!_fileSystem.Directory.Exists(uniqueTempDir))
            {
                _fileSystem.Directory.CreateDirectory(uniqueTempDir);
            }
            _log.Debug($"Created temp root directory {uniqueTempDir}");
            return uniqueTempDir;
        }

        #endregion

    }
}
