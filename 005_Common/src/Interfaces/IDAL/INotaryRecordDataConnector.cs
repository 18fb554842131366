/*
 * Declares persistence operations for NotaryRecord. Create and update take a whole record, delete
 * takes a Guid and returns an int, and reads return one record, the drafts, or records matching a
 * NotarySearchModel.
 */
using System;
using System.Collections.Generic;
using Common.Models;

namespace Common.Interfaces.IDAL
{
    public interface INotaryRecordDataConnector
    {
        void CreateNotaryRecord(NotaryRecord notaryBookData);

        ICollection<NotaryRecord> ReadNotaryRecordsInDb(NotarySearchModel notarySearchModel);

        ICollection<NotaryRecord> ReadDraftsInDb();

        NotaryRecord ReadNotaryRecordInDb(NotaryRecord notaryRecordData);

        int DeleteNotaryRecord(Guid id);

        void UpdateNotaryRecordInDb(NotaryRecord notaryRecordData);
    }
}
