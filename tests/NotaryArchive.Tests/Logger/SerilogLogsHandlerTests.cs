/*
 * Checks that SerilogLogsHandler.Error writes both the error-level message and the exception text
 * through a file-backed Serilog logger in a temporary folder.
 */
using Logs;
using Serilog;
using System;
using System.IO;
using Xunit;

namespace NotaryArchive.Tests.Logger
{
    public class SerilogLogsHandlerTests
    {
        [Fact]
        public void Error_WritesMessageAndExceptionToLogFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            string logFile = Path.Combine(folder, "log.txt");
            try
            {
                // Disposing the logger flushes and closes the file before it is read below.
                using (var logger = new LoggerConfiguration().WriteTo.File(logFile).CreateLogger())
                {
                    new SerilogLogsHandler(logger).Error("Error to create new notary record", new InvalidOperationException("disk is full"));
                }

                string text = File.ReadAllText(logFile);
                Assert.Contains("[ERR] Error to create new notary record", text);
                Assert.Contains("System.InvalidOperationException: disk is full", text);
            }
            finally
            {
                // This runs even when an assert fails, so the temporary folder is removed either
                // way.
                Directory.Delete(folder, true);
            }
        }
    }
}
