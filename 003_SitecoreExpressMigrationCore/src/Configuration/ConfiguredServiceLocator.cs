/*
 * Mutable holder for the shared services, implementing IServiceLocator. Whoever builds it assigns
 * each property. A property stays null until it is assigned, and nothing here checks that every
 * service was set. The static ServiceLocator exposes an instance of this through its Container.
 */
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Database.SqlServer;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

namespace Sitecore.ExpressMigration.Core.Configuration
{
    public class ConfiguredServiceLocator : IServiceLocator
    {
        public IBulkInsertFactory BulkInsertFactory { get; set; }

        public IFileOperationsStorage FileOperationsStorage { get; set; }

        public IItemOperationsStorage ItemOperationsStorage { get; set; }

        public ILocalizationService LocalizationService { get; set; }

        public ILogger Logger { get; set; }

        public IMigrationStorage MigrationStorage { get; set; }

        public IPipelineService PipelineService { get; set; }

        public ISqlServerConnectionFactory SqlServerConnectionFactory { get; set; }
    }
}
