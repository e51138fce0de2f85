/*
 * Extension methods that forward to ILogger's Debug, Info, Warn and Error after putting a
 * bracketed tag in front of the message. Each one first requires a non-null logger and a non-empty
 * tag; the message itself is not checked.
 */
using JetBrains.Annotations;

namespace Sitecore.ExpressMigration.Core.Diagnostics
{
  public static class LoggerExtensions
  {
    public static void DebugTagged([NotNull]this ILogger logger, [NotNull]string tag, string message)
    {
      Assert.ArgumentNotNull(logger, "logger");
      Assert.ArgumentNotNullOrEmpty(tag, "tag");
      logger.Debug(GetTaggedMessage(tag, message));
    }

    public static void ErrorTagged([NotNull]this ILogger logger, [NotNull]string tag, string message, [CanBeNull]System.Exception ex)
    {
      Assert.ArgumentNotNull(logger, "logger");
      Assert.ArgumentNotNullOrEmpty(tag, "tag");
      logger.Error(GetTaggedMessage(tag, message), ex);
    }

    public static void InfoTagged([NotNull]this ILogger logger, [NotNull]string tag, string message)
    {
      Assert.ArgumentNotNull(logger, "logger");
      Assert.ArgumentNotNullOrEmpty(tag, "tag");
      logger.Info(GetTaggedMessage(tag, message));
    }

    public static void WarnTagged([NotNull]this ILogger logger, [NotNull]string tag, string message)
    {
      Assert.ArgumentNotNull(logger, "logger");
      Assert.ArgumentNotNullOrEmpty(tag, "tag");
      logger.Warn(GetTaggedMessage(tag, message));
    }

    public static void WarnTagged([NotNull]this ILogger logger, [NotNull]string tag, string message, System.Exception ex)
    {
      Assert.ArgumentNotNull(logger, "logger");
      Assert.ArgumentNotNullOrEmpty(tag, "tag");
      logger.Warn(GetTaggedMessage(tag, message), ex);
    }

    private static string GetTaggedMessage([NotNull]string tag, string message)
    {
      // For tag "Sync" and message "done" this gives "[Sync] done"; a null message concatenates as
      // empty, giving "[Sync] ".
      return "[" + tag + "] " + message;
    }
  }
}
