/*
 * Forwards each ILogs level to the Serilog call of the same meaning: Info goes to Information and
 * Warn goes to Warning, while Debug, Error and Fatal keep their names.
 */
using Common.Interfaces;
using System;

namespace Logs
{
    /// <summary>
    /// ILogs over the Serilog logger the program registers (sinks and level from App.config
    /// serilog:* keys); each level maps to the Serilog level of the same meaning.
    /// </summary>
    public class SerilogLogsHandler : ILogs
    {
        private readonly Serilog.ILogger _logger;

        public SerilogLogsHandler(Serilog.ILogger logger)
        {
            _logger = logger;
        }

        public void Info(string message)
        {
            // The message is passed as a Serilog message template, so text inside braces is read
            // as a property placeholder.
            _logger.Information(message);
        }

        public void Info(string message, Exception exception)
        {
            // Serilog takes the exception first and the message second, so every overload with an
            // exception swaps the argument order.
            _logger.Information(exception, message);
        }

        public void Debug(string message)
        {
            _logger.Debug(message);
        }

        public void Debug(string message, Exception exception)
        {
            _logger.Debug(exception, message);
        }

        public void Warn(string message)
        {
            _logger.Warning(message);
        }

        public void Warn(string message, Exception exception)
        {
            _logger.Warning(exception, message);
        }

        public void Error(string message)
        {
            _logger.Error(message);
        }

        public void Error(string message, Exception exception)
        {
            _logger.Error(exception, message);
        }

        public void Fatal(string message)
        {
            _logger.Fatal(message);
        }

        public void Fatal(string message, Exception exception)
        {
            _logger.Fatal(exception, message);
        }
    }
}
