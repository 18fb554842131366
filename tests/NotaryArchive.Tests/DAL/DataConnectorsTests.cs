using Common.Enums;
using Common.Interfaces;
using Common.Models;
using DAL;
using DAL.Connectors;
using Microsoft.Data.Sqlite;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace NotaryArchive.Tests.DAL
{
    /// <summary>
    /// The connectors on a real SQLite file in a temporary folder, one fresh file per test.
    /// Cache.DbFileName is global, so every test class that sets it belongs in this collection.
    /// </summary>
    [Collection("Cache.DbFileName")]
    public class DataConnectorsTests : IDisposable
    {
        /// <summary>
        /// An ICaching kept in a dictionary. Minutes are ignored, so nothing expires. A missing key
        /// gives null and a present key gives a one-item list. Each connector gets its own
        /// instance, so no read in these tests is served from another connector's cache.
        /// </summary>
        private class DictionaryCaching : ICaching
        {
            private readonly Dictionary<string, object> _items = new Dictionary<string, object>();
            public void UpdateCache(string key, object obj, int minutes) => _items[key] = obj;
            public List<object> GetFromCache(string key) => _items.TryGetValue(key, out var o) ? new List<object> { o } : null;
        }

        /// <summary>
        /// A logger with no sinks: connector logging goes nowhere.
        /// </summary>
        private readonly ILogs _log = new Logs.SerilogLogsHandler(new Serilog.LoggerConfiguration().CreateLogger());
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder and database
        /// file.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "dal-tests-" + Guid.NewGuid().ToString("N"));

        public DataConnectorsTests()
        {
            Directory.CreateDirectory(_folder);
            // Cache.DbFileName is static and read by every NotaryDbContext, so it must be set
            // before FirstInit and before any connector is built.
            Cache.DbFileName = Path.Combine(_folder, "Notary.db");
            Cache.MemoryCacheUserSettingsKey = "UserSettings";
            // The schema is created here. Every test assumes it exists.
            Assert.True(new NotaryDbContext(_log).FirstInit());
        }

        public void Dispose()
        {
            // Pooled SQLite connections keep the file open, and Directory.Delete would then fail
            // with the file in use.
            SqliteConnection.ClearAllPools();
            Directory.Delete(_folder, true);
        }

        /// <summary>
        /// A new connector and context on every call, so each read sees what is stored, not
        /// entities tracked by an earlier context.
        /// </summary>
        private NotaryRecordDataConnector records() => new NotaryRecordDataConnector(_log, new NotaryDbContext(_log));

        private static NotaryRecord newRecord(string number, NotaryRecordStatus status, NotaryDataType type = NotaryDataType.NotaryBook, DateTime? created = null)
        {
            return new NotaryRecord
            {
                InternalNotoryNumber = number,
                Status = status,
                RecordType = type,
                EventType = type == NotaryDataType.Will ? TemplateType.WillApproval : TemplateType.SignatureValidation,
                ClientName = "Dana Levi",
                Copies = 2,
                Fee = 180.5f,
                CreationDate = created ?? new DateTime(2024, 5, 1, 10, 0, 0),
                CustomerApproval = new List<CustomerApproval>
                {
                    new CustomerApproval { InternalCustomerIndex = 0, FirstName = "Dana", PersonalId = "1", CustomerApprovalFiles = new List<CustomerApprovalFile> { new CustomerApprovalFile { Title = "id-dana" } } },
                    new CustomerApproval { InternalCustomerIndex = 1, FirstName = "Avi", PersonalId = "2", IdType = CustomerIdType.Passport, CustomerApprovalFiles = new List<CustomerApprovalFile> { new CustomerApprovalFile { Title = "id-avi" } } }
                },
                AdditinalNotoryDocuments = new List<AdditionalNotaryDocument>
                {
                    new AdditionalNotaryDocument { Title = "deed", Type = AdditionalDocumentType.Attachments },
                    new AdditionalNotaryDocument { Title = "map", Type = AdditionalDocumentType.Appendices }
                }
            };
        }

        [Fact]
        public void Record_IsCreatedReadFoundUpdatedAndDeleted()
        {
            var record = newRecord("2024-17", NotaryRecordStatus.Created);
            records().CreateNotaryRecord(record);
            // CreateNotaryRecord assigns the Id on the object passed in.
            Assert.NotEqual(Guid.Empty, record.Id);

            var read = records().ReadNotaryRecordInDb(new NotaryRecord { Id = record.Id });
            Assert.Equal(("2024-17", NotaryDataType.NotaryBook, 2, 180.5f), (read.InternalNotoryNumber, read.RecordType, read.Copies, read.Fee));
            Assert.Equal(new[] { "Avi", "Dana" }, read.CustomerApproval.Select(x => x.FirstName).OrderBy(x => x));
            Assert.All(read.CustomerApproval, x => Assert.Single(x.CustomerApprovalFiles));
            Assert.Equal(CustomerIdType.Passport, read.CustomerApproval.Single(x => x.FirstName == "Avi").IdType);
            Assert.Equal(new[] { "deed", "map" }, read.AdditinalNotoryDocuments.Select(x => x.Title).OrderBy(x => x));

            // The number "17" finds "2024-17", so the number filter matches part of the number.
            // The Will search below shows the type filter still applies.
            Assert.Equal(record.Id, Assert.Single(records().ReadNotaryRecordsInDb(new NotarySearchModel(NotaryDataType.NotaryBook) { NotaryInternalNumber = "17" })).Id);
            Assert.Empty(records().ReadNotaryRecordsInDb(new NotarySearchModel(NotaryDataType.Will) { NotaryInternalNumber = "17" }));

            // Keep "deed" and Dana, drop "map" and Avi, add "note"; then update again on the same connector.
            var deed = read.AdditinalNotoryDocuments.Single(x => x.Title == "deed");
            read.ClientName = "Dana Cohen";
            read.AdditinalNotoryDocuments = new List<AdditionalNotaryDocument> { deed, new AdditionalNotaryDocument { Title = "note", Type = AdditionalDocumentType.Cancellation } };
            read.CustomerApproval = read.CustomerApproval.Where(x => x.FirstName == "Dana").ToList();
            read.CustomerApproval.Single().CustomerApprovalFiles.Add(new CustomerApprovalFile { Title = "passport" });
            var connector = records();
            connector.UpdateNotaryRecordInDb(read);
            // Read through a different connector, so the second update hands the first connector
            // an object it has not tracked.
            var again = records().ReadNotaryRecordInDb(record);
            again.Remark = "second";
            connector.UpdateNotaryRecordInDb(again);

            var updated = records().ReadNotaryRecordInDb(record);
            Assert.Equal(("Dana Cohen", "second"), (updated.ClientName, updated.Remark));
            // The kept document keeps its Id: the update matches children by Id instead of
            // recreating them.
            Assert.Equal(deed.Id, updated.AdditinalNotoryDocuments.Single(x => x.Title == "deed").Id);
            Assert.Equal(new[] { "deed", "note" }, updated.AdditinalNotoryDocuments.Select(x => x.Title).OrderBy(x => x));
            // The approval that was dropped is gone, and the file added to the kept approval is
            // stored beside its old one.
            Assert.Equal(new[] { "id-dana", "passport" }, Assert.Single(updated.CustomerApproval).CustomerApprovalFiles.Select(x => x.Title).OrderBy(x => x));

            Assert.True(records().DeleteNotaryRecord(record.Id) > 0);
            Assert.Null(records().ReadNotaryRecordInDb(record));
            using var context = new NotaryDbContext(_log);
            // Deleting the record also removes all child rows. The sum is zero only if all three
            // child tables are empty.
            Assert.Equal(0, context.CustomerApprovalFiles.Count() + context.CustomerApprovals.Count() + context.AdditinalNotoryDocuments.Count());
        }

        [Fact]
        public void Search_FiltersByTypeAndDaysAndPagesNewestFirst()
        {
            var early = newRecord("1", NotaryRecordStatus.Signed, created: new DateTime(2024, 1, 10, 9, 0, 0));
            var will = newRecord("2", NotaryRecordStatus.Draft, NotaryDataType.Will, new DateTime(2024, 1, 11, 9, 0, 0));
            var late = newRecord("3", NotaryRecordStatus.Cancelled, created: new DateTime(2024, 1, 12, 23, 0, 0));
            foreach (var r in new[] { early, will, late })
            {
                records().CreateNotaryRecord(r);
            }
            Func<NotarySearchModel, string> numbers = m => string.Join(",", records().ReadNotaryRecordsInDb(m).Select(x => x.InternalNotoryNumber));

            // Newest first by CreationDate. The Will record is left out because its type differs.
            Assert.Equal("3,1", numbers(new NotarySearchModel(NotaryDataType.NotaryBook)));
            Assert.Equal("2", numbers(new NotarySearchModel(NotaryDataType.Will)));
            // SearchBoth also returns Will records even though the model asks for NotaryBook.
            Assert.Equal("3,2,1", numbers(new NotarySearchModel(NotaryDataType.NotaryBook) { SearchBoth = true }));
            // With both type flags set, the TemplateType filter alone drops record 2, which has
            // WillApproval.
            Assert.Equal("3,1", numbers(new NotarySearchModel(NotaryDataType.NotaryBook | NotaryDataType.Will) { TemplateType = TemplateType.SignatureValidation }));
            // Dates are compared by day. FromDate at 12:00 on the 11th still keeps record 2, made
            // at 09:00 that day. ToDate at 00:00 on the 12th still keeps record 3, made at 23:00
            // that day.
            Assert.Equal("3,2", numbers(new NotarySearchModel(NotaryDataType.NotaryBook) { SearchBoth = true, FromDate = new DateTime(2024, 1, 11, 12, 0, 0), ToDate = new DateTime(2024, 1, 12) }));
            // Paging runs after ordering: from "3,2,1", Skip 1 and Top 1 leave "2".
            Assert.Equal("2", numbers(new NotarySearchModel(NotaryDataType.NotaryBook) { SearchBoth = true, Skip = 1, Top = 1 }));
        }

        [Fact]
        public void Draft_ShowsInDraftsUntilSigned()
        {
            var draft = newRecord("7", NotaryRecordStatus.Draft);
            records().CreateNotaryRecord(draft);
            records().CreateNotaryRecord(newRecord("8", NotaryRecordStatus.Signed));
            // Only the Draft record is listed. The Signed one is not.
            Assert.Equal(draft.Id, Assert.Single(records().ReadDraftsInDb()).Id);

            var stored = records().ReadNotaryRecordInDb(draft);
            stored.Status = NotaryRecordStatus.Signed;
            records().UpdateNotaryRecordInDb(stored);
            Assert.Empty(records().ReadDraftsInDb());
        }

        [Fact]
        public void Template_RoundTripsAndIsFoundByNameSourceAndRemoteId()
        {
            var connector = new TemplateDataConnector(_log, new NotaryDbContext(_log));
            var mine = new Template { Name = "My power of attorney", TemplateSource = AddedTemplateSource.Manually, Type = TemplateType.Other };
            var remoteId = Guid.NewGuid();
            var remote = new Template { Name = "Signature validation", TemplateSource = AddedTemplateSource.Remote, RemoteServerTemplateId = remoteId, RemoteUpdateDate = new DateTime(2024, 2, 3) };
            connector.CreateTemplateInDb(mine);
            connector.CreateTemplateInDb(remote);
            Assert.NotEqual(Guid.Empty, mine.Id);

            mine.Name = "My deed";
            connector.UpdateTemplateOnDb(mine);
            var read = connector.ReadTemplateFromDb(new Template { Id = mine.Id });
            Assert.Equal(("My deed", AddedTemplateSource.Manually, TemplateType.Other), (read.Name, read.TemplateSource, read.Type));

            // GetTemplateFromDb matches the response Id against RemoteServerTemplateId, not the
            // local Id. An unknown id gives null.
            Assert.Equal(remote.Id, connector.GetTemplateFromDb(new TemplateResponse { Id = remoteId.ToString() }).Id);
            Assert.Null(connector.GetTemplateFromDb(new TemplateResponse { Id = Guid.NewGuid().ToString() }));
            Assert.Equal(2, connector.ReadTemplatesFromDb().Count());
            Assert.Equal(remote.Id, Assert.Single(connector.ReadTemplatesFromDb(searchTemplateSource: SearchTemplateSource.Remote)).Id);
            Assert.Equal(mine.Id, Assert.Single(connector.ReadTemplatesFromDb(searchTemplateSource: SearchTemplateSource.Manually)).Id);
            // The name search finds the renamed "My deed" by part of its name.
            Assert.Equal(mine.Id, Assert.Single(connector.ReadTemplatesFromDb("deed")).Id);

            connector.DeleteTemplateFromDb(mine);
            Assert.Null(connector.ReadTemplateFromDb(mine));
        }

        [Fact]
        public void SigningProfile_RoundTrips()
        {
            var connector = new SigningProfileDataConnector(_log, new NotaryDbContext(_log));
            // A fresh file has no profile, and the read gives null.
            Assert.Null(connector.ReadSigningProfile("start"));
            var profile = new SigningProfile { ProfileName = "Office" };
            // A new SigningProfile already carries SignatureImage and StampImage, so their
            // properties are set without creating them.
            profile.SignatureImage.PageSigningType = SignatureLocationType.SelectedPages;
            profile.SignatureImage.PageNumbers = "1,3";
            connector.Create(profile);
            Assert.NotEqual(Guid.Empty, profile.Id);

            profile.StampImage.Left = 123.5;
            connector.UpdateSigningProfileDB(profile);
            var read = connector.ReadSigningProfile("start");
            // Top is never set in this test, so 1000 is the value the profile holds by default.
            Assert.Equal((profile.Id, "Office", 123.5, 1000d), (read.Id, read.ProfileName, read.StampImage.Left, read.StampImage.Top));
            Assert.Equal((SignatureLocationType.SelectedPages, "1,3"), (read.SignatureImage.PageSigningType, read.SignatureImage.PageNumbers));
            Assert.Equal("Office", connector.ReadSigningProfile(new SigningProfile { Id = profile.Id }).ProfileName);

            connector.Delete(profile);
            Assert.Null(connector.ReadSigningProfile(profile));
        }

        [Fact]
        public void FirstInit_AddsMissingColumnsToAnOlderFile()
        {
            var record = newRecord("old-1", NotaryRecordStatus.Signed);
            records().CreateNotaryRecord(record);
            using (var old = new NotaryDbContext(_log))
            {
                // Dropping these columns makes the file look like an older one that lacks them.
                old.Database.ExecuteSqlRaw("ALTER TABLE NotaryRecord DROP COLUMN WillNumber; ALTER TABLE NotaryRecord DROP COLUMN WillDate; ALTER TABLE NotaryRecord DROP COLUMN Copies; ALTER TABLE CustomerApproval DROP COLUMN IdType;");
            }

            Assert.True(new NotaryDbContext(_log).FirstInit());
            // A second FirstInit on a file that already has the columns must also succeed.
            Assert.True(new NotaryDbContext(_log).FirstInit());

            var read = records().ReadNotaryRecordInDb(record);
            // The re-added columns come back as Copies 1, WillDate MinValue and WillNumber null.
            // The stored Copies of 2 is lost with the dropped column.
            Assert.Equal(("old-1", 1, DateTime.MinValue, null), (read.InternalNotoryNumber, read.Copies, read.WillDate, read.WillNumber));
            Assert.Equal(2, read.CustomerApproval.Count);
            // Both approvals read back as ID, including the one stored as Passport.
            Assert.All(read.CustomerApproval, x => Assert.Equal(CustomerIdType.ID, x.IdType));
        }

        [Fact]
        public void PdfFontSizeSetting_RoundTrips()
        {
            // Each call builds a new connector with an empty cache, so the value is read from the
            // database file.
            Func<string> readFontSize = () => new UserSettingsDataConnector(_log, new NotaryDbContext(_log), new DictionaryCaching())
                .ReadUserSettingsInDBOrCache("test").PdfFormFieldMinFontSize;
            new UserSettingsDataConnector(_log, new NotaryDbContext(_log), new DictionaryCaching())
                .CreateUserSettingsInDbAndCache(new UserSettings { RootFilePath = _folder, PdfFormFieldMinFontSize = "9" });
            Assert.Equal("9", readFontSize());

            var settings = new UserSettings { RootFilePath = _folder, PdfFormFieldMinFontSize = "10" };
            new UserSettingsDataConnector(_log, new NotaryDbContext(_log), new DictionaryCaching()).UpdateUserSettingsInCacheAndInDb(settings);
            Assert.Equal("10", readFontSize());

            // A key missing from the file (as in an older one) is stored with the value given.
            new UserSettingsDataConnector(_log, new NotaryDbContext(_log), new DictionaryCaching()).DeleteUserSettingsInDB();
            settings.PdfFormFieldMinFontSize = "11";
            new UserSettingsDataConnector(_log, new NotaryDbContext(_log), new DictionaryCaching()).UpdateUserSettingsInCacheAndInDb(settings);
            Assert.Equal("11", readFontSize());
        }
    }
}
