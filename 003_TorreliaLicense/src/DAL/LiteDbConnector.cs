/*
 * Stores license properties as LicensePropertyDB documents in LiteDB collections, with one
 * collection per table name. It offers two parallel sets of create, bulk-create, delete, read and
 * update operations. The isolated methods open a new LiteDatabase from the static connection
 * string on each call and dispose it at the end, while the Shareable methods reuse the single
 * LiteDatabase built in the constructor. Key lookups compare lower-cased strings, so "MaxUsers"
 * and "maxusers" find the same row.
 */
using Torrelia.License.Interfaces;

using LiteDB;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Torrelia.License.DAL
{
    internal class LiteDbConnector : IDBConnector
    {
        /// <summary>
        /// Static, so every instance shares it; each construction with shareableDb false overwrites
        /// the string that all isolated calls use.
        /// </summary>
        private static ConnectionString _dbConnString;
        private readonly Action<string> _logger;
        private readonly LiteDatabase _databaseShareable;

        /// <summary>
        /// Exactly one branch runs: false fills only the static connection string, and true opens
        /// only this instance's database for the Shareable methods.
        /// </summary>
        public LiteDbConnector(string password, string dbPath, Action<string> loggerDebug, bool shareableDb)
        {
            if (!shareableDb)
            {
                // Shared mode lets LiteDB open and close the file around each operation instead of
                // holding it open.
                _dbConnString = new ConnectionString
                {
                    Filename = dbPath,
                    Password = password,
                    Connection = ConnectionType.Shared
                };
            }
            else
            {
                var connection = new ConnectionString
                {
                    Filename = dbPath,
                    Password = password,
                    Connection = ConnectionType.Direct
                };
                // Kept for the instance's lifetime and used by every Shareable method, so no
                // connection is opened per call.
                _databaseShareable = new LiteDatabase(connection);
            }
            this._logger = loggerDebug;
        }

        private LiteDbConnector()
        {
        }

        /// <summary>
        ///  CRUD on user database (isolated)
        /// </summary>
        /// <param name="table"> Table Name</param>
        /// <param name="data">Data to create</param>
        public void Create(string table, LicensePropertyDB data)
        {
            using (var db = new LiteDatabase(_dbConnString))
            {
                var col = db.GetCollection<LicensePropertyDB>(table);

                // A match on the new key clears the whole table, not only that row. For example,
                // with stored rows "Seats" and "Trial", inserting "seats" leaves just "seats". A
                // key with no match is appended beside the existing rows.
                if (col.FindOne(x => x.Key.ToLower() == data.Key.ToLower()) != null)
                    col.DeleteAll();

                col.Insert(data);
            }
        }

        public void CreateBulk(string table, IEnumerable<LicensePropertyDB> data)
        {
            using (var db = new LiteDatabase(_dbConnString))
            {
                var col = db.GetCollection<LicensePropertyDB>(table);

                // Any existing row triggers a full clear, so the call replaces the table's
                // contents with data; an empty data set leaves the table empty.
                if (col.FindAll().Any())
                    col.DeleteAll();

                col.InsertBulk(data);
            }
        }

        public void Delete(string table)
        {
            using (var db = new LiteDatabase(_dbConnString))
            {
                var col = db.GetCollection<LicensePropertyDB>(table);
                col.DeleteAll();
            }
        }

        public IEnumerable<LicensePropertyDB> Read(string table, string key)
        {
            List<LicensePropertyDB> returnData = new List<LicensePropertyDB>();
            using (var db = new LiteDatabase(_dbConnString))
            {
                var col = db.GetCollection<LicensePropertyDB>(table);
                // A null or empty key returns every row; otherwise it returns at most the first
                // case-insensitive match.
                if (!string.IsNullOrEmpty(key))
                {
                    var result = col.FindOne(x => x.Key.ToLower() == key.ToLower());

                    // When nothing matches, FindOne yields null and the list holds one null
                    // element rather than being empty.
                    returnData.Add(result);

                    return returnData;
                }
                else
                {
                    returnData.AddRange(col.FindAll());
                    return returnData;
                }
            }
        }

        public void Update(string table, LicensePropertyDB data)
        {
            using (var db = new LiteDatabase(_dbConnString))
            {
                var col = db.GetCollection<LicensePropertyDB>(table);
                // Copies the incoming fields onto the stored document so its existing id is kept
                // for col.Update; a key with no stored match is ignored without error.
                var feature = col.FindOne(x => x.Key.ToLower() == data.Key.ToLower());

                if (feature != null)
                {
                    // Key is overwritten too, so the stored casing becomes the caller's, e.g.
                    // "seats" replaces "Seats".
                    feature.Key = data.Key;
                    feature.Value = data.Value;
                    feature.Usage = data.Usage;
                    feature.ResetsEvery = data.ResetsEvery;
                    feature.LastResetDateTime = data.LastResetDateTime;
                    col.Update(feature);
                }
            }
        }

        /// <summary>
        ///  CRUD on user shared database (between different application)
        /// </summary>
        /// <param name="table"> Table Name</param>
        /// <param name="data">Data to create</param>
        public void CreateShareable(string table, LicensePropertyDB data)
        {
            var col = _databaseShareable.GetCollection<LicensePropertyDB>(table);

            // Same rules as Create: a key match clears every row of the table before the insert.
            if (col.FindOne(x => x.Key.ToLower() == data.Key.ToLower()) != null)
                col.DeleteAll();

            col.Insert(data);
        }

        public void CreateBulkShareable(string table, IEnumerable<LicensePropertyDB> data)
        {
            var col = _databaseShareable.GetCollection<LicensePropertyDB>(table);

            if (col.FindAll().Any())
                col.DeleteAll();

            col.InsertBulk(data);
        }

        public void DeleteShareable(string table)
        {
            var col = _databaseShareable.GetCollection<LicensePropertyDB>(table);
            col.DeleteAll();
        }

        public IEnumerable<LicensePropertyDB> ReadShareable(string table, string key)
        {
            List<LicensePropertyDB> returnData = new List<LicensePropertyDB>();
            var col = _databaseShareable.GetCollection<LicensePropertyDB>(table);
            if (!string.IsNullOrEmpty(key))
            {
                // As in Read, a key with no match yields a list holding one null entry.
                var result = col.FindOne(x => x.Key.ToLower() == key.ToLower());

                returnData.Add(result);

                return returnData;
            }
            else
            {
                returnData.AddRange(col.FindAll());
                return returnData;
            }
        }

        public void UpdateShareable(string table, LicensePropertyDB data)
        {
            var col = _databaseShareable.GetCollection<LicensePropertyDB>(table);
            var feature = col.FindOne(x => x.Key.ToLower() == data.Key.ToLower());

            if (feature != null)
            {
                feature.Key = data.Key;
                feature.Value = data.Value;
                feature.Usage = data.Usage;
                feature.ResetsEvery = data.ResetsEvery;
                feature.LastResetDateTime = data.LastResetDateTime;
                col.Update(feature);
            }
        }
    }
}
