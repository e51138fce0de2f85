/*
 * Wraps a log4net logger behind ILogger and passes each message, with its optional exception,
 * straight to the matching level. It also exposes the path that the first file appender writes to.
 */
using System;
using System.Linq;
using System.Reflection;
using log4net;
using log4net.Appender;
using log4net.Config;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Diagnostics
{
  public class Log4NetLogger : ILogger
  {
    private readonly ILog log;

    public Log4NetLogger()
    {
      // Loads the XML configuration into the executing assembly's repository before the logger is
      // taken, so appenders exist when the first message is written.
      XmlConfigurator.Configure(LogManager.GetRepository(Assembly.GetExecutingAssembly()));
      this.log = LogManager.GetLogger(this.GetType());
    }

    /// <summary>
    /// Null when no file appender is configured.
    /// </summary>
    public string LogFilePath => LogManager.GetRepository().GetAppenders().OfType<FileAppender>().FirstOrDefault()?.File;

    public void Debug(string message)
    {
      this.log.Debug(message);
    }

    public void Error(string message)
    {
      this.log.Error(message);
    }

    public void Error(string message, Exception exception)
    {
      this.log.Error(message, exception);
    }

    public void Info(string message)
    {
      this.log.Info(message);
    }

    public void Warn(string message)
    {
      this.log.Warn(message);
    }

    public void Warn(string message, Exception exception)
    {
      this.log.Warn(message, exception);
    }
  }
}
