/*
 * A rolling file appender that adds a timestamp from its own DatePattern to the configured file
 * name before activation.
 */
using log4net.Appender;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Diagnostics
{
  public class DateNameFileAppender : RollingFileAppender
  {
    private readonly DateBasedNameResolveStrategy nameStrategy;

    public DateNameFileAppender()
      : this(new DateBasedNameResolveStrategy())
    {
    }

    public DateNameFileAppender(DateBasedNameResolveStrategy nameStrategy)
    {
      Assert.ArgumentNotNull(nameStrategy, "nameStrategy");
      this.nameStrategy = nameStrategy;
    }

    public override void ActivateOptions()
    {
      // This must run before base.ActivateOptions, which opens the file using the File value.
      File = this.nameStrategy.GetFileName(File, DatePattern);
      base.ActivateOptions();
    }
  }
}
