/*
 * Wraps another migration context builder. Results pass through untouched. Any exception from
 * building a context is logged as an error under the "InstanceParametersStep" tag and then
 * rethrown unchanged.
 */
namespace Sitecore.ExpressMigration.Wizard.Steps.Start.InstanceParameters
{
  using System;
  using System.Diagnostics.CodeAnalysis;

  using Sitecore.ExpressMigration.Core;
  using Sitecore.ExpressMigration.Core.Configuration;
  using Sitecore.ExpressMigration.Core.Diagnostics;
  using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
  using Sitecore.ExpressMigration.Core.Migration.Context;

  public class LoggingMigrationContextBuilder : IMigrationContextBuilder
  {
    #region Constants

    private const string LogTag = "InstanceParametersStep";

    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Takes the logger from the service locator; the other constructor accepts it explicitly.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public LoggingMigrationContextBuilder([NotNull] IMigrationContextBuilder originalBuilder)
      : this(originalBuilder, ServiceLocator.Logger)
    {
    }

    public LoggingMigrationContextBuilder([NotNull] IMigrationContextBuilder originalBuilder, [NotNull] ILogger logger)
    {
      Assert.ArgumentNotNull(originalBuilder, nameof(originalBuilder));
      Assert.ArgumentNotNull(logger, nameof(logger));

      this.OriginalBuilder = originalBuilder;
      this.Logger = logger;
    }

    #endregion

    #region Properties

    private ILogger Logger { get; }

    private IMigrationContextBuilder OriginalBuilder { get; }

    #endregion

    #region Public Methods and Operators

    public MigrationContext BuildMigrationContext(Migration migration)
    {
      try
      {
        return this.OriginalBuilder.BuildMigrationContext(migration);
      }
      catch (Exception e)
      {
        this.Logger.ErrorTagged(LogTag, "Unable to build migration context.", e);
        // A bare throw rethrows the same exception with its original stack trace, so logging never
        // hides the failure from the caller.
        throw;
      }
    }

    #endregion
  }
}
