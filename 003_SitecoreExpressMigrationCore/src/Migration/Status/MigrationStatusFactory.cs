/*
 * Creates one status object per runner key. Each status gets the caller's messages collector
 * factory, plus the exception formatter and logger that this factory shares across every status it
 * makes.
 */
namespace Sitecore.ExpressMigration.Core.Migration.Status
{
  using Diagnostics;
  using ServiceLocator = Configuration.ServiceLocator;

  public class MigrationStatusFactory : IMigrationStatusFactory
  {
    private readonly ILogger logger;

    /// <summary>
    /// Uses a new ExceptionFormatter and the logger from the ServiceLocator.
    /// </summary>
    public MigrationStatusFactory()
      : this(new ExceptionFormatter(), ServiceLocator.Logger)
    {
    }

    public MigrationStatusFactory(IExceptionFormatter exceptionFormatter, ILogger logger)
    {
      this.ExceptionFormatter = exceptionFormatter;
      Assert.ArgumentNotNull(exceptionFormatter, nameof(exceptionFormatter));
      Assert.ArgumentNotNull(logger, nameof(logger));

      this.logger = logger;
    }

    private IExceptionFormatter ExceptionFormatter { get; }

    public IMigrationStatus CreateMigrationStatus(string runnerKey, IMigrationMessagesCollectorFactory messagesCollectorFactory)
    {
      Assert.ArgumentNotNullOrEmpty(runnerKey, nameof(runnerKey));
      Assert.ArgumentNotNull(messagesCollectorFactory, nameof(messagesCollectorFactory));

      var status = new MigrationStatus(runnerKey, messagesCollectorFactory, this.ExceptionFormatter, this.logger);
      return status;
    }
  }
}
