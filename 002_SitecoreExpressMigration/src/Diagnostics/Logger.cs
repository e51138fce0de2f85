/*
 * Forwards error, warning and info messages, some with an exception attached, to a log4net logger
 * behind the ILogger interface.
 */
using System;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Diagnostics
{
  public class Logger : ILogger
  {
    public Logger()
    {
      // GetType() returns the runtime type, so a subclass logs under its own type name instead of
      // Logger's.
      log = log4net.LogManager.GetLogger(GetType());
    }

    public void Error(string message)
    {
      log.Error(message);
    }

    public void Error(string message, Exception exception)
    {
      log.Error(message, exception);
    }

    public void Info(string message)
    {
      log.Info(message);
    }

    public void Warn(string message)
    {
      log.Warn(message);
    }

    public void Warn(string message, Exception exception)
    {
      log.Warn(message, exception);
    }

    private readonly log4net.ILog log;
  }
}
