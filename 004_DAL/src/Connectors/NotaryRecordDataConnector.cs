using DAL.DAOs;
using DAL.Extensions;
using Common;
using Common.Enums;
using Common.Interfaces;
using Common.Interfaces.IDAL;
using Common.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Connectors
{
    /// <summary>
    /// Reads and writes notary records together with their customer approvals, the approvals'
    /// files and the additional documents. File contents live on disk and are handled by the
    /// callers.
    /// </summary>
    public class NotaryRecordDataConnector : INotaryRecordDataConnector
    {
        private readonly ILogs _log;
        private readonly INotaryDbContext _notoryDbContext;

        public NotaryRecordDataConnector(ILogs log, INotaryDbContext notoryDbContext)
        {
            _log = log;
            _notoryDbContext = notoryDbContext;
        }
        #region Private methodes
        private IQueryable<NotaryRecordDAO> notaryRecordsWithChildren()
        {
            return _notoryDbContext.NotaryRecords
                .Include(x => x.CustomerApproval).ThenInclude(x => x.CustomerApprovalFiles)
                .Include(x => x.AdditinalNotaryDocuments);
        }

        /// <summary>
        /// Rows whose Id is no longer in the model are removed, rows still there get the model's
        /// values and model items without a stored Id are added.
        /// </summary>
        private void updateChildren<TDAO, TModel>(ICollection<TDAO> childrenDAO, IEnumerable<TModel> children, Func<TDAO, Guid> daoId,
            Func<TModel, Guid> modelId, Func<TModel, TDAO> toDAO, Action<TDAO, TModel> update) where TDAO : class
        {
            children = children ?? Enumerable.Empty<TModel>();

            foreach (var childDAO in childrenDAO.Where(x => !children.Any(c => modelId(c) == daoId(x))).ToList())
            {
                // The parent link is required, so a child taken out of the collection is deleted.
                childrenDAO.Remove(childDAO);
            }

            foreach (var child in children)
            {
                var childDAO = childrenDAO.FirstOrDefault(x => modelId(child) != Guid.Empty && daoId(x) == modelId(child));
                if (childDAO == null)
                {
                    childrenDAO.Add(toDAO(child));
                }
                else
                {
                    update(childDAO, child);
                }
            }
        }
        #endregion

        /// <summary>
        /// Writes the generated Id back into the record; the children get their Ids in the database
        /// and are read back by the caller.
        /// </summary>
        public void CreateNotaryRecord(NotaryRecord notaryBookData)
        {
            _log.Debug("Create notary record: " + notaryBookData.InternalNotoryNumber);
            NotaryRecordDAO notaryRecordDAO = new NotaryRecordDAO(notaryBookData);

            _notoryDbContext.NotaryRecords.Add(notaryRecordDAO);
            _notoryDbContext.SaveChanges();
            _notoryDbContext.ChangeTracker.Clear();

            notaryBookData.Id = notaryRecordDAO.Id;
        }

        /// <summary>
        /// Record types are stored one lower than the flag, so each flag asked for is matched as
        /// its value minus one. SearchBoth drops the type filter; no status is filtered out. The
        /// date range is by day, both ends included, newest first.
        /// </summary>
        public ICollection<NotaryRecord> ReadNotaryRecordsInDb(NotarySearchModel notarySearchModel)
        {
            _log.Debug($"Read notary records: type {notarySearchModel.NotaryDataType}, number [{notarySearchModel.NotaryInternalNumber}], skip {notarySearchModel.Skip}, top {notarySearchModel.Top}");
            IQueryable<NotaryRecordDAO> notaryRecords = notaryRecordsWithChildren();

            if (!notarySearchModel.SearchBoth)
            {
                List<int> recordTypes = Helpers.GetFlags(notarySearchModel.NotaryDataType).Select(x => Convert.ToInt32(x) - 1).ToList();
                notaryRecords = notaryRecords.Where(x => recordTypes.Contains(x.RecordType));
            }

            if (notarySearchModel.TemplateType != TemplateType.All)
            {
                notaryRecords = notaryRecords.Where(x => x.EventType == notarySearchModel.TemplateType);
            }

            if (!String.IsNullOrWhiteSpace(notarySearchModel.NotaryInternalNumber))
            {
                notaryRecords = notaryRecords.Where(x => x.InternalNotoryNumber.Contains(notarySearchModel.NotaryInternalNumber));
            }

            if (notarySearchModel.FromDate.HasValue)
            {
                DateTime fromDate = notarySearchModel.FromDate.Value.Date;
                notaryRecords = notaryRecords.Where(x => x.CreationDate >= fromDate);
            }

            if (notarySearchModel.ToDate.HasValue)
            {
                DateTime toDate = notarySearchModel.ToDate.Value.Date.AddDays(1);
                notaryRecords = notaryRecords.Where(x => x.CreationDate < toDate);
            }

            return notaryRecords.OrderByDescending(x => x.CreationDate)
                .Skip(notarySearchModel.Skip)
                .Take(notarySearchModel.Top)
                .ToList()
                .Select(x => x.ToNotaryRecord())
                .ToList();
        }

        public ICollection<NotaryRecord> ReadDraftsInDb()
        {
            _log.Debug("Read drafts");
            return notaryRecordsWithChildren()
                .Where(x => x.Status == NotaryRecordStatus.Draft)
                .OrderByDescending(x => x.CreationDate)
                .ToList()
                .Select(x => x.ToNotaryRecord())
                .ToList();
        }

        /// <summary>
        /// Returns null when no row has the record's Id.
        /// </summary>
        public NotaryRecord ReadNotaryRecordInDb(NotaryRecord notaryRecordData)
        {
            _log.Debug("Read notary record: " + notaryRecordData.Id);
            return notaryRecordsWithChildren().FirstOrDefault(x => x.Id == notaryRecordData.Id).ToNotaryRecord();
        }

        /// <summary>
        /// The approvals, their files and the documents go with the record. Returns the count of
        /// rows written, 0 when the record is not found.
        /// </summary>
        public int DeleteNotaryRecord(Guid id)
        {
            _log.Debug("Delete notary record: " + id);
            NotaryRecordDAO notaryRecordDAO = notaryRecordsWithChildren().AsTracking().FirstOrDefault(x => x.Id == id);

            if (notaryRecordDAO == null)
            {
                return 0;
            }

            _notoryDbContext.NotaryRecords.Remove(notaryRecordDAO);
            int result = _notoryDbContext.SaveChanges();
            _notoryDbContext.ChangeTracker.Clear();

            return result;
        }

        /// <summary>
        /// Copies the record's values onto the stored row; children keep their Ids while they are
        /// still in the model.
        /// </summary>
        public void UpdateNotaryRecordInDb(NotaryRecord notaryRecordData)
        {
            _log.Debug("Update notary record: " + notaryRecordData.Id);
            NotaryRecordDAO notaryRecordDAO = notaryRecordsWithChildren().AsTracking().FirstOrDefault(x => x.Id == notaryRecordData.Id);

            if (notaryRecordDAO == null)
            {
                _log.Error("Notary record to update was not found: " + notaryRecordData.Id);
                return;
            }

            _notoryDbContext.NotaryRecords.Entry(notaryRecordDAO).CurrentValues.SetValues(new NotaryRecordDAO(notaryRecordData) { Id = notaryRecordDAO.Id });

            updateChildren(notaryRecordDAO.AdditinalNotaryDocuments, notaryRecordData.AdditinalNotoryDocuments, x => x.Id, x => x.Id,
                x => new AdditionalNotaryDocumentDAO(x),
                (documentDAO, document) =>
                {
                    documentDAO.Title = document.Title;
                    documentDAO.Type = document.Type;
                });

            updateChildren(notaryRecordDAO.CustomerApproval, notaryRecordData.CustomerApproval, x => x.Id, x => x.Id,
                x => new CustomerApprovalDAO(x),
                (approvalDAO, approval) =>
                {
                    _notoryDbContext.CustomerApprovals.Entry(approvalDAO).CurrentValues
                        .SetValues(new CustomerApprovalDAO(approval) { Id = approvalDAO.Id, NorotyRecordID = approvalDAO.NorotyRecordID });

                    updateChildren(approvalDAO.CustomerApprovalFiles, approval.CustomerApprovalFiles, x => x.Id, x => x.Id,
                        x => new CustomerApprovalFileDAO(x),
                        (fileDAO, file) => fileDAO.Title = file.Title);
                });

            _notoryDbContext.SaveChanges();
            _notoryDbContext.ChangeTracker.Clear();
        }
    }
}
