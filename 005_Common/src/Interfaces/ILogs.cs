/*
 * Declares five logging levels: Info, Debug, Warn, Error and Fatal. Each level has a message-only
 * overload and an overload that also takes an Exception.
 */
using System;

namespace Common.Interfaces
{
    public interface ILogs
    {
        void Info(string message);

        void Info(string message, Exception exception);

        void Debug(string message);

        void Debug(string message, Exception exception);

        void Warn(string message);

        void Warn(string message, Exception exception);

        void Error(string message);

        void Error(string message, Exception exception);

        void Fatal(string message);

        void Fatal(string message, Exception exception);
    }
}
