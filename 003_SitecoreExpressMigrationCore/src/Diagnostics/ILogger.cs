/*
 * Logs at Debug, Info, Warn and Error levels. Warn and Error can also take an Exception, and
 * LogFilePath exposes a log file path.
 */
using System;

namespace Sitecore.ExpressMigration.Core.Diagnostics
{
    public interface ILogger
    {
        string LogFilePath { get; }

        void Debug(string message);

        void Error(string message);

        void Error(string message, Exception exception);

        void Info(string message);

        void Warn(string message);

        void Warn(string message, Exception exception);
    }
}
