/*
 * Declares handler-level operations on NotaryRecord. Create, update, delete and save-to-file
 * return bool, while reads return a single record or sequences of records or drafts. A record can
 * also be cancelled with a date and extra documents.
 */
using System;
using System.Collections.Generic;
using Common.Models;

namespace Common.Interfaces
{
    public interface INotaryBookData
    {
        bool CreateNotaryRecordInHandler(NotaryRecord notaryBookData);

        NotaryRecord ReadNotaryRecordInHandler(NotaryRecord notaryRecord);

        /// <summary>
        /// When omitted, includeWillRecords defaults to false; a second overload filters by a
        /// NotarySearchModel instead.
        /// </summary>
        IEnumerable<NotaryRecord> ReadNotaryRecordsInHandler(bool includeWillRecords = false);

        IEnumerable<NotaryRecord> ReadDraftsInHandler();

        /// <summary>
        /// Besides the record, cancellation takes its date and a list of AdditionalNotaryDocument
        /// items.
        /// </summary>
        void CancelNotaryRecord(NotaryRecord notaryRecord, DateTime cancellationDate, List<AdditionalNotaryDocument> cancellationAdditinalNotoryDocuments);

        IEnumerable<NotaryRecord> ReadNotaryRecordsInHandler(NotarySearchModel notarySearchModel);

        bool UpdateNotaryRecordInHandler(NotaryRecord notaryBookData);

        bool DeleteNotaryRecordInHandler(Guid id);

        bool SaveNotaryRecordToFile(string path, NotaryRecord selectedRow);
    }
}
