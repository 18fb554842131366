/*
 * Storage contract for license properties, split into per-call isolated operations and a Shareable
 * set on a separate database. In LiteDbConnector, a null or empty key on Read returns the whole
 * table, and Create and CreateBulk can clear rows before inserting.
 */
using Torrelia.License.DAL;

using System.Collections.Generic;

namespace Torrelia.License.Interfaces
{
    internal interface IDBConnector
    {
        void Create(string table, LicensePropertyDB data);

        void CreateBulk(string key, IEnumerable<LicensePropertyDB> data);

        void Delete(string tableName);

        IEnumerable<LicensePropertyDB> Read(string table, string key = null);

        void Update(string table, LicensePropertyDB data);

        #region Shareable

        void CreateShareable(string table, LicensePropertyDB data);

        void CreateBulkShareable(string table, IEnumerable<LicensePropertyDB> data);

        void DeleteShareable(string tableName);

        IEnumerable<LicensePropertyDB> ReadShareable(string table, string key = null);

        void UpdateShareable(string table, LicensePropertyDB data);

        #endregion Shareable
    }
}
