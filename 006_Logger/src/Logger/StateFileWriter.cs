/*
 * Appends monitor state lines to a daily text file under a root directory, using IFileHandler for
 * all disk access. A per-instance lock serializes the writes, and any failure is logged rather
 * than thrown.
 */
using Common.Interfaces;
using FileHandler;
using System;

namespace Logger
{
    public class StateFileWriter : IStateFileWriter
    {
        private ILogs _log;
        private IFileHandler _fileHandler;
        /// <summary>
        /// Private lock object, so only calls on this same instance are serialized.
        /// </summary>
        private object _mutex;
        private string _rootPath;

        public StateFileWriter(ILogs log, IFileHandler fileHandler, string rootPath)
        {
            this._log = log;
            this._fileHandler = fileHandler;
            this._mutex = new Object();
            this._rootPath = rootPath;
        }

        public void WriteState(string msgLine)
        {
            try
            {
                // Turns the two-character text \t into a real tab. A null msgLine throws here, and
                // the catch below logs it.
                if (msgLine.Contains("\\t"))
                {
                    msgLine = msgLine.Replace("\\t", "\t");
                }

                // The directory check, the creation and the append run under one lock, so
                // concurrent callers neither race to create the directory nor interleave lines.
                lock (_mutex)
                {
                    if(!_fileHandler.DirectoryExists(this._rootPath))
                    {
                        _fileHandler.CreateDirectory(this._rootPath);
                    }

                    var fileName = GetFileName();
                    _fileHandler.AppendAllText(fileName, msgLine);
                }
            }
            catch (Exception e)
            {
                // Failures are swallowed after logging, so a caller of WriteState never sees an
                // exception.
                _log.Error(String.Format("Failed to write file state to {0}, state {1}", this._rootPath, msgLine), e);
            }
        }

        private string GetFileName()
        {
            // The file name uses the local date as day, month and four-digit year, so a new file
            // starts each local day.
            return _fileHandler.Combine(this._rootPath, "Monitor_" + DateTime.Now.ToString("ddMMyyyy") + ".txt");
        }
    }
}
