using System;
using System.IO;
using System.Linq;
using BackUp;
using Common.Enums;
using Common.Models;
using NotaryArchive.Tests.BL;
using Xunit;

namespace NotaryArchive.Tests.BackUp
{
    /// <summary>
    /// This collection holds every test class that sets the static Cache.DbFileName, so none of
    /// them runs in parallel with this one.
    /// </summary>
    [Collection("Cache.DbFileName")]
    public class BackUpTests
    {
        [Fact]
        public async System.Threading.Tasks.Task ExportThenImport_RestoresRecordAndFiles()
        {
            // A bare file name: the backup zips the db under this name and finds the live one as the context opens it.
            using var env = new BLEnv($"Notary_{Guid.NewGuid():N}.db");
            env.Settings.CreateOnceUserSettingsDB(new UserSettings { RootFilePath = env.Root, FirstName = "Dana" });
            var backUp = new BackUpHandler(new global::FileHandler.WindowsFileHandler(), env.RecordConnector, env.UserSettingsConnector, env.Logs, env.Mapper, env.Fs, env.Settings);
            var record = BLEnv.NewRecord(NotaryRecordStatus.Signed);
            Assert.True(env.Records.CreateNotaryRecordInHandler(record));

            var zip = Path.Combine(env.Root, "backup.zip");
            // A path ending in .txt is refused with InvalidOperationException. Only after that is
            // the real .zip export checked.
            await Assert.ThrowsAsync<InvalidOperationException>(() => backUp.BackupExport(Path.Combine(env.Root, "backup.txt")));
            Assert.True(await backUp.BackupExport(zip));

            Assert.True(env.Records.DeleteNotaryRecordInHandler(record.Id));
            Assert.Empty(env.Records.ReadNotaryRecordsInHandler());

            Assert.True(backUp.BackupImport(zip));
            var restored = env.Records.ReadNotaryRecordInHandler(new NotaryRecord { Id = record.Id });
            Assert.Equal("Dana", restored.ClientName);
            Assert.Equal(record.FileData.Bytes, restored.FileData.Bytes);
            // The record's single additional document must come back with its own file, not only
            // the record's main file.
            Assert.Equal(new byte[] { 1, 2 }, restored.AdditinalNotoryDocuments.Single().FileData.Bytes);
        }
    }
}
