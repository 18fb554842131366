/*
 * Backup export runs asynchronously and import synchronously, both at a file path, each reporting
 * success as a bool.
 */
using System.Threading.Tasks;

namespace Common.Interfaces
{
    public interface IBackUp
    {
        Task<bool> BackupExport(string filePath);
        bool BackupImport(string filePath);
    }
}
