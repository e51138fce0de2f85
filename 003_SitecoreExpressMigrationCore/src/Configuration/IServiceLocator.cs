/*
 * Every property is get-only, so consumers cannot replace a service through this contract. Which
 * implementations are returned, and whether they are shared between calls, is up to the
 * implementing class.
 */
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Database.SqlServer;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Configuration
{
  /// <summary>
  /// Single access point for the shared storage, localization, logging, pipeline and SQL Server services.
  /// </summary>
  public interface IServiceLocator
  {
    /// <summary>
    /// A factory rather than a single inserter, because each bulk inserter is tied to its own
    /// connection string.
    /// </summary>
    IBulkInsertFactory BulkInsertFactory { get; }
    IFileOperationsStorage FileOperationsStorage { get; }
    IItemOperationsStorage ItemOperationsStorage { get; }
    ILocalizationService LocalizationService { get; }
    ILogger Logger { get; }
    IMigrationStorage MigrationStorage { get; }
    IPipelineService PipelineService { get; }
    ISqlServerConnectionFactory SqlServerConnectionFactory { get; }
  }
}
