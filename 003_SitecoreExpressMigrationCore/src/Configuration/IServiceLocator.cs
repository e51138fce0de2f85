using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;
using Sitecore.ExpressMigration.Core.Diagnostics;

namespace Sitecore.ExpressMigration.Core.Configuration
{
  /// <summary>
  /// Single access point for the shared storage, localization, logging and pipeline services.
  /// </summary>
  public interface IServiceLocator
  {
    IFileOperationsStorage FileOperationsStorage { get; }
    IItemOperationsStorage ItemOperationsStorage { get; }
    ILocalizationService LocalizationService { get; }
    ILogger Logger { get; }
    IMigrationStorage MigrationStorage { get; }
    IPipelineService PipelineService { get; }
  }
}
