/*
 * Builds the program's business-layer objects over a fresh temp folder and SQLite file, then runs
 * record, settings, profile, template, validator, encryptor and price-calculator tests against
 * them. BLEnv writes the static Cache fields before it opens any database context, and its Dispose
 * releases pooled SQLite connections before deleting the database and the folder. Because those
 * Cache fields are process-wide, the test class sits in a named xUnit collection, whose tests do
 * not run in parallel with each other. Each test builds its own BLEnv or its own objects, so no
 * data carries over between tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.IO.Compression;
using System.Linq;
using BL;
using Common.Enums;
using Common.Interfaces;
using Common.Models;
using DAL;
using DAL.Connectors;
using Serilog;
using Xunit;

namespace NotaryArchive.Tests.BL
{
    /// <summary>The program's BL graph (as App.xaml.cs joins it) on a temp root folder and SQLite file.</summary>
    internal sealed class BLEnv : IDisposable
    {
        /// <summary>
        /// A GUID in "N" format gives each environment its own folder, so runs never share files;
        /// Dispose removes it.
        /// </summary>
        public readonly string Root = Path.Combine(Path.GetTempPath(), "bltest_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// A Serilog configuration with no sinks, so log events are dropped and tests write no log
        /// files.
        /// </summary>
        public readonly ILogs Logs = new global::Logs.SerilogLogsHandler(new LoggerConfiguration().CreateLogger());
        public readonly IFileSystem Fs = new FileSystem();
        public readonly UserSettingsDataConnector UserSettingsConnector;
        public readonly NotaryRecordDataConnector RecordConnector;
        public readonly TemplateDataConnector TemplateConnector;
        public readonly ValidatorHandler Validator;
        public readonly SettingsHandler Settings;
        public readonly FilesPathMapperHandler Mapper;
        public readonly NotaryRecordHandler Records;

        public BLEnv(string dbFileName = null)
        {
            Directory.CreateDirectory(Root);
            Cache.DbFileName = dbFileName ?? Path.Combine(Root, "Notary.db");
            Cache.RootFilePath = Root;
            Cache.MemoryCacheUserSettingsKey = Guid.NewGuid().ToString();
            Cache.MemoryCacheStoringDuration = 60;
            using (var init = new NotaryDbContext(Logs)) // App.xaml.cs runs FirstInit in a scope that disposes the context
                Assert.True(init.FirstInit());
            // Each connector gets its own NotaryDbContext, as in the program, instead of sharing
            // one context.
            UserSettingsConnector = new UserSettingsDataConnector(Logs, new NotaryDbContext(Logs), new CachingHandler(Logs));
            RecordConnector = new NotaryRecordDataConnector(Logs, new NotaryDbContext(Logs));
            TemplateConnector = new TemplateDataConnector(Logs, new NotaryDbContext(Logs));
            Validator = new ValidatorHandler(UserSettingsConnector);
            Settings = new SettingsHandler(UserSettingsConnector, Validator, Fs, Logs);
            Mapper = new FilesPathMapperHandler(Fs, Settings, Validator);
            // The real PdfHandler, so record operations that touch the main PDF yield real PDF
            // bytes, as the cancel test checks.
            Records = new NotaryRecordHandler(RecordConnector, Validator, Logs, Fs, Mapper, new global::Pdf.PdfHandler(Logs, Settings));
        }

        /// <summary>
        /// A one-page PDF holding the text. Close must come before ToArray, because the document's
        /// end is written then; MemoryStream.ToArray still works after the writer closes the
        /// stream.
        /// </summary>
        public static byte[] Pdf(string text)
        {
            using var ms = new MemoryStream();
            var doc = new iTextSharp.text.Document();
            iTextSharp.text.pdf.PdfWriter.GetInstance(doc, ms);
            doc.Open();
            doc.Add(new iTextSharp.text.Paragraph(text));
            doc.Close();
            return ms.ToArray();
        }

        /// <summary>
        /// The byte contents differ per file ({1,2} attachment, {3} approval, a PDF main file), so
        /// each test can tell which file came back. PersonalId "000000018" is an ID that
        /// ValidateIsraeliId accepts.
        /// </summary>
        public static NotaryRecord NewRecord(NotaryRecordStatus status) => new NotaryRecord
        {
            InternalNotoryNumber = "12/2026",
            RecordType = NotaryDataType.NotaryBook,
            EventType = TemplateType.CopyConfirmation,
            Status = status,
            ClientName = "Dana",
            FileData = new FileData { Bytes = Pdf("record"), Extension = ".pdf" },
            AdditinalNotoryDocuments = new List<AdditionalNotaryDocument> {
                new AdditionalNotaryDocument { Title = "Att", Type = AdditionalDocumentType.Attachments, FileData = new FileData { Bytes = new byte[] { 1, 2 }, Extension = ".txt" } } },
            CustomerApproval = new List<CustomerApproval> { new CustomerApproval { FirstName = "Avi", LastName = "Cohen", PersonalId = "000000018",
                CustomerApprovalFiles = new List<CustomerApprovalFile> { new CustomerApprovalFile { Title = "Id", FileData = new FileData { Bytes = new byte[] { 3 }, Extension = ".png" } } } } }
        };

        /// <summary>
        /// ClearAllPools frees pooled SQLite connections that would keep the file open.
        /// Path.Combine returns the second path when it is rooted, so the default database inside
        /// Root is deleted where it lies, and a bare file name is resolved against the test
        /// binaries' folder.
        /// </summary>
        public void Dispose()
        {
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            foreach (var f in new[] { "", "-wal", "-shm" }.Select(x => Path.Combine(AppContext.BaseDirectory, Cache.DbFileName + x)).Where(File.Exists))
                File.Delete(f);
            // A failed folder delete is ignored so that cleanup never fails a test that passed.
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// Tests in one xUnit collection run one after another, which the shared static Cache fields
    /// need.
    /// </summary>
    [Collection("Cache.DbFileName")]
    public class BLJobsTests
    {
        [Fact]
        public void NotaryRecord_CreateReadSearchUpdateDelete_OnlyCreatedOrDraftUpdatable()
        {
            using var env = new BLEnv();
            var record = BLEnv.NewRecord(NotaryRecordStatus.Created);
            Assert.True(env.Records.CreateNotaryRecordInHandler(record));
            Assert.NotEqual(Guid.Empty, record.Id);

            // A record holding only the Id is enough for the read; the handler fills in every
            // file's bytes.
            var read = env.Records.ReadNotaryRecordInHandler(new NotaryRecord { Id = record.Id });
            Assert.Equal(record.FileData.Bytes, read.FileData.Bytes);
            Assert.Equal(new byte[] { 1, 2 }, read.AdditinalNotoryDocuments.Single().FileData.Bytes);
            Assert.Equal(new byte[] { 3 }, read.CustomerApproval.Single().CustomerApprovalFiles.Single().FileData.Bytes);

            Assert.Equal(record.Id, env.Records.ReadNotaryRecordsInHandler().Single().Id);
            // The search by Will finds nothing, since the record's type is NotaryBook.
            Assert.Empty(env.Records.ReadNotaryRecordsInHandler(new NotarySearchModel(NotaryDataType.Will)));

            read.ClientName = "Dana Levi";
            read.Status = NotaryRecordStatus.Signed;
            // Moving to Signed is still accepted, because the record was Created; the same update
            // sets CloseRecordDate.
            Assert.True(env.Records.UpdateNotaryRecordInHandler(read));
            var signed = env.Records.ReadNotaryRecordInHandler(new NotaryRecord { Id = record.Id });
            Assert.Equal("Dana Levi", signed.ClientName);
            Assert.NotEqual(DateTime.MinValue, signed.CloseRecordDate);
            signed.ClientName = "changed";
            // Once Signed, updates are refused and the stored name stays as it was.
            Assert.False(env.Records.UpdateNotaryRecordInHandler(signed));
            Assert.Equal("Dana Levi", env.Records.ReadNotaryRecordInHandler(new NotaryRecord { Id = record.Id }).ClientName);

            Assert.True(env.Records.DeleteNotaryRecordInHandler(record.Id));
            Assert.Null(env.RecordConnector.ReadNotaryRecordInDb(new NotaryRecord { Id = record.Id }));
            // Deleting removes both the database row and the record's folder under
            // Root/NotaryRecords.
            Assert.False(Directory.Exists(Path.Combine(env.Root, "NotaryRecords", record.Id.ToString())));
        }

        [Fact]
        public void UpdateNotaryRecord_ListedRecordWithoutBytes_NewMainFileTypeReplacesOld()
        {
            using var env = new BLEnv();
            var record = BLEnv.NewRecord(NotaryRecordStatus.Created);
            env.Records.CreateNotaryRecordInHandler(record);
            // A record taken from the list, then updated as is, must not wipe the stored
            // attachment and approval files.
            var listed = env.Records.ReadNotaryRecordsInHandler().Single();
            Assert.True(env.Records.UpdateNotaryRecordInHandler(listed));
            var read = env.Records.ReadNotaryRecordInHandler(new NotaryRecord { Id = record.Id });
            Assert.Equal(new byte[] { 1, 2 }, read.AdditinalNotoryDocuments.Single().FileData.Bytes);
            Assert.Equal(new byte[] { 3 }, read.CustomerApproval.Single().CustomerApprovalFiles.Single().FileData.Bytes);

            read.FileData = new FileData { Bytes = new byte[] { 4 }, Extension = ".png" };
            Assert.True(env.Records.UpdateNotaryRecordInHandler(read));
            Assert.Equal(new byte[] { 4 }, env.Records.ReadNotaryRecordInHandler(new NotaryRecord { Id = record.Id }).FileData.Bytes);
            // The .png main file replaced the .pdf one: the top level of the record folder holds a
            // single file.
            Assert.Single(Directory.GetFiles(Path.Combine(env.Root, "NotaryRecords", record.Id.ToString())));
        }

        [Fact]
        public void CancelNotaryRecord_StampsPdfAddsCancellationDocument_OnlyWhenSigned()
        {
            using var env = new BLEnv();
            var draft = BLEnv.NewRecord(NotaryRecordStatus.Draft);
            env.Records.CreateNotaryRecordInHandler(draft);
            // Cancelling is refused while the record is a Draft.
            Assert.Throws<InvalidOperationException>(() => env.Records.CancelNotaryRecord(draft, DateTime.Now, null));

            var record = BLEnv.NewRecord(NotaryRecordStatus.Signed);
            env.Records.CreateNotaryRecordInHandler(record);
            var cancelDoc = new AdditionalNotaryDocument { Title = "Cancel", FileData = new FileData { Bytes = new byte[] { 9 }, Extension = ".pdf" } };
            // Only the Id is passed; the handler loads the stored record itself.
            env.Records.CancelNotaryRecord(new NotaryRecord { Id = record.Id }, new DateTime(2026, 3, 4), new List<AdditionalNotaryDocument> { cancelDoc });

            var read = env.Records.ReadNotaryRecordInHandler(new NotaryRecord { Id = record.Id });
            Assert.Equal(NotaryRecordStatus.Cancelled, read.Status);
            // The date is written day first: 4 March 2026 shows as "04/03/2026".
            Assert.Contains("04/03/2026", read.Remark);
            Assert.NotEqual(record.FileData.Bytes, read.FileData.Bytes);
            // The main file was rewritten but still starts with the %PDF header.
            Assert.StartsWith("%PDF", System.Text.Encoding.ASCII.GetString(read.FileData.Bytes, 0, 4));
            var cancellation = read.AdditinalNotoryDocuments.Single(d => d.Type == AdditionalDocumentType.Cancellation);
            Assert.Equal(new byte[] { 9 }, cancellation.FileData.Bytes);
            // The earlier attachment plus the new cancellation document make two.
            Assert.Equal(2, read.AdditinalNotoryDocuments.Count);
        }

        [Fact]
        public void SaveNotaryRecordToFile_ZipsMainApprovalsAndAttachments()
        {
            using var env = new BLEnv();
            var record = BLEnv.NewRecord(NotaryRecordStatus.Signed);
            env.Records.CreateNotaryRecordInHandler(record);
            var read = env.Records.ReadNotaryRecordsInHandler().Single();
            var zip = Path.Combine(env.Root, "out.zip");
            // A path not ending in .zip is refused and returns false.
            Assert.False(env.Records.SaveNotaryRecordToFile(Path.Combine(env.Root, "out.txt"), read));
            Assert.True(env.Records.SaveNotaryRecordToFile(zip, read));

            using var archive = ZipFile.OpenRead(zip);
            var names = archive.Entries.Select(e => e.FullName.Replace('\\', '/')).OrderBy(n => n).ToList();
            // Entry names, with separators normalised to '/': the main file is named from
            // InternalNotoryNumber ("12/2026" becomes "12_2026.pdf"), attachments by title under
            // AdditinalDocs, and approval files as First_Last_index under CustomerApprovals.
            Assert.Equal(new[] { "12_2026.pdf", "AdditinalDocs/Att.txt", "CustomerApprovals/Avi_Cohen_0.png" }, names);
        }

        [Fact]
        public void Settings_CreateReadUpdate_WithSignatureImage()
        {
            using var env = new BLEnv();
            // Before any settings are created the read may give null, hence the ?. operator.
            Assert.Null(env.Settings.ReadUserSettingsDB()?.FirstName);
            env.Settings.CreateOnceUserSettingsDB(new UserSettings { RootFilePath = env.Root, FirstName = "Dana", LastName = "Levi", PersonalId = "000000018", LicenseNumber = "12345", BackUpType = BackUpType.Auto });
            var read = env.Settings.ReadUserSettingsDB();
            Assert.Equal("Dana", read.FirstName);
            Assert.True(env.Settings.IsValidSettings());

            read.LastName = "Cohen";
            read.SignatureImageBytes = new byte[] { 7, 7 };
            read.SignatureImageExtention = ".png";
            Assert.True(env.Settings.UpdateUserSettingsDB(read, true));
            // A new cache key makes the next read skip the cached settings and load them from the
            // database.
            Cache.MemoryCacheUserSettingsKey = Guid.NewGuid().ToString();
            var again = env.Settings.ReadUserSettingsDB();
            Assert.Equal("Cohen", again.LastName);
            Assert.Equal(new byte[] { 7, 7 }, again.SignatureImageBytes);
            // The signature image is also written to disk under the root folder.
            Assert.True(File.Exists(Path.Combine(env.Root, "UserSignatureImage", "userSignature.png")));
        }

        [Fact]
        public void SigningProfile_CreateReadWithSeal_DeleteAllProfiles()
        {
            using var env = new BLEnv();
            // The profile handler works on Cache.CurrentProfile; Create stores it and gives it its
            // Id.
            var profiles = new SigningProfileDataHandler(env.Logs, new SigningProfileDataConnector(env.Logs, new NotaryDbContext(env.Logs)), env.Mapper, env.Validator, env.Fs);
            Cache.CurrentProfile = new SigningProfile { ProfileName = "Main", Seal = new FileData { Bytes = new byte[] { 5, 6 }, Extension = ".png" } };
            profiles.Create();
            var id = Cache.CurrentProfile.Id;
            Assert.NotEqual(Guid.Empty, id);

            var read = profiles.ReadSigningProfileData("test");
            Assert.Equal("Main", read.ProfileName);
            Assert.Equal(new byte[] { 5, 6 }, read.Seal.Bytes);
            Cache.CurrentProfile.Seal = new FileData { Bytes = new byte[] { 8 }, Extension = ".jpg" };
            profiles.UpdateSigningProfileOverall(Cache.CurrentProfile);
            Assert.Equal(new byte[] { 8 }, profiles.ReadSigningProfileData("test").Seal.Bytes);
            // The new .jpg seal replaced the .png one, leaving one file in the profile's seal
            // folder.
            Assert.Single(Directory.GetFiles(Path.Combine(env.Root, "ProfileSeals", id.ToString())));

            profiles.DeleteAllProfiles();
            // After all profiles are deleted, the read returns a profile with an empty name, not
            // null.
            Assert.Equal("", profiles.ReadSigningProfileData("test").ProfileName);
            Assert.False(Directory.Exists(Path.Combine(env.Root, "ProfileSeals", id.ToString())));
        }

        [Fact]
        public void Templates_CreateDuplicateUpdateDelete_RemoteCannotBeDeleted()
        {
            using var env = new BLEnv();
            var templates = new TemplateHandler(env.TemplateConnector, env.Logs, env.Fs, env.Settings, env.Mapper);
            // The template's file data has no extension.
            var created = templates.CreateTempalte(new Template { Name = "Copy", Type = TemplateType.CopyConfirmation, FileData = new FileData { Bytes = new byte[] { 1 } } });

            var copy = templates.DuplicateTemplate("Copy 2", created);
            Assert.Equal(TemplateType.CopyConfirmation, templates.ReadTemplate(new Template { Id = copy.Id }).Type);
            Assert.Equal(new byte[] { 1 }, copy.FileData.Bytes);

            templates.UpdateTemplate(new Template { Id = copy.Id, Name = "Copy B", FileData = new FileData { Bytes = new byte[] { 2 }, Extension = ".pdf" } });
            var updated = templates.ReadTemplate(new Template { Id = copy.Id });
            // Name and file given in the update are applied, while Type and TemplateSource, left
            // unset there, keep their stored values.
            Assert.Equal(("Copy B", TemplateType.CopyConfirmation, AddedTemplateSource.Manually), (updated.Name, updated.Type, updated.TemplateSource));
            Assert.Equal(new byte[] { 2 }, updated.FileData.Bytes);
            Assert.Equal(2, templates.ReadTemplates().Count());

            templates.DeleteTempalte(created);
            Assert.Equal(copy.Id, templates.ReadTemplates().Single().Id);
            Assert.False(Directory.Exists(Path.Combine(env.Root, "Templates", created.Id.ToString())));

            // A remote template is written straight through the connector; the handler then
            // refuses to delete it and both templates remain.
            var remote = new Template { Name = "R", TemplateSource = AddedTemplateSource.Remote, RemoteServerTemplateId = Guid.NewGuid(), UpdateDate = DateTime.Now };
            env.TemplateConnector.CreateTemplateInDb(remote);
            Assert.Throws<InvalidOperationException>(() => templates.DeleteTempalte(remote));
            Assert.Equal(2, templates.ReadTemplates().Count());
        }

        [Fact]
        public void Validators_Rules()
        {
            // A null connector is passed; the validator calls made here run without it.
            var v = new ValidatorHandler(null);
            // "000000018" passes, "000000019" differs only in the last digit and fails, and the
            // 8-digit "12345678" fails.
            v.ValidateIsraeliId("000000018");
            Assert.Throws<InvalidOperationException>(() => v.ValidateIsraeliId("000000019"));
            Assert.Throws<InvalidOperationException>(() => v.ValidateIsraeliId("12345678"));
            v.ValidateIsDigitsOnly("0123");
            Assert.Throws<InvalidOperationException>(() => v.ValidateIsDigitsOnly("12a"));
            v.ValidateEmail("dana.levi@mail.co.il");
            Assert.Throws<InvalidOperationException>(() => v.ValidateEmail("dana@mail"));
            // Pages are digits separated by single commas: empty items, ranges and spaces are all
            // rejected.
            v.ValidatePagesFormat("1,3,10");
            foreach (var bad in new[] { "", "1,,2", "1-3", "1, 2" })
                Assert.Throws<InvalidOperationException>(() => v.ValidatePagesFormat(bad));
            var pages = new List<int>();
            // Unlike ValidatePagesFormat, this accepts a space after a comma and checks the range
            // 1..5: "1, 3" gives [1, 3], while 0 and 6 fail.
            Assert.True(Helpers.ValidatePagesText("1, 3", 5, ref pages));
            Assert.Equal(new[] { 1, 3 }, pages);
            foreach (var bad in new[] { "0", "6" })
                Assert.False(Helpers.ValidatePagesText(bad, 5, ref pages));
            v.ValidateNotaryLicense("0000000");
            v.ValidateNotaryLicense("12345");
            // Licenses must be digits only: empty, letters, a minus sign and the 11-digit
            // "99999999999" are all rejected.
            foreach (var bad in new[] { "", "12a", "-5", "99999999999" })
                Assert.Throws<InvalidOperationException>(() => v.ValidateNotaryLicense(bad));
        }

        [Fact]
        public void Encryptor_RoundTripsLongText()
        {
            var encryptor = new Encryptor();
            // About 15,000 characters ("key0;key1;…key1999;"), to cover text far longer than a
            // single block.
            var text = string.Concat(Enumerable.Range(0, 2000).Select(i => $"key{i};"));
            var cipher = encryptor.Encrypt(text, "pass phrase");
            Assert.Equal(text, encryptor.Decrypt(cipher, "pass phrase"));
            // A wrong pass phrase makes Decrypt return an empty string instead of throwing.
            Assert.Equal("", encryptor.Decrypt(cipher, "wrong"));
        }

        [Fact]
        public void Calculator_EventTypePricesExtraSignersAndVat()
        {
            // Cache.AllPrices is static and is what the calculator reads prices from, so it is set
            // before CalcHandler is built.
            Cache.AllPrices = new CalcCommonFixedPrices
            {
                VAT = 1.17f, OusideWorkFirstHour = 100, OusideWorkEveryExtraHalfHour = 50, RestHoursFactor = 0.5f,
                FixedPrices = new List<FixedPrices> {
                    new FixedPrices { EventType = TemplateType.SignatureValidation, FirstSignerPrice = 200, EveryOtherSignerPrice = 80, AdditionalConfirmationPrice = 70 },
                    new FixedPrices { EventType = TemplateType.CopyConfirmation, FirstSignerPrice = 999 } }
            };
            ICalculator calc = new CalcHandler();
            // Only the SignatureValidation entry comes back, hence Single.
            var prices = calc.GetPricesByEventType(TemplateType.SignatureValidation);
            var fixedPrices = prices.FixedPrices.Single();
            calc.SetFixedPrices(fixedPrices, prices.VAT, prices.OusideWorkFirstHour, prices.OusideWorkEveryExtraHalfHour, prices.RestHoursFactor);
            var inputs = new CalcUserInputs { FirstSignerPrice = fixedPrices.FirstSignerPrice, EveryOtherSignerPrice = fixedPrices.EveryOtherSignerPrice, NumberOfSigners = 3, NumberOfAdditionalConfirmations = 1 };
            // 200 for the first signer + 2 × 80 for the other two + 70 for one extra confirmation
            // = 430; with VAT, 430 × 1.17.
            Assert.Equal(430f, calc.CalculatePrice(inputs));
            Assert.Equal(430f * 1.17f, calc.CalculatePrice(inputs, prices.VAT), 3);
            var outsideWork = new CalcUserInputs { FirstSignerPrice = fixedPrices.FirstSignerPrice, NumberOfSigners = 1, OutSideWorkHours = 1, OutSideWorkMinutes = 30 };
            // One signer at 200, plus 100 for the first outside-work hour and 50 for the extra
            // half hour, gives 350.
            Assert.Equal(200f + 100 + 50, calc.CalculatePrice(outsideWork));
        }
    }
}
