/*
 * Static access point that forwards each service lookup to the current IServiceLocator in
 * Container. Container must be assigned before any service property is read. Each read goes
 * through the container at that moment, so assigning a new container redirects all later lookups.
 */
using System;
using Sitecore.ExpressMigration.Core.Database;
using Sitecore.ExpressMigration.Core.Database.SqlServer;
using Sitecore.ExpressMigration.Core.Globalization;
using Sitecore.ExpressMigration.Core.LocalStorage;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

namespace Sitecore.ExpressMigration.Core.Configuration
{
    public static class ServiceLocator
    {
        private static IServiceLocator container;

        public static IServiceLocator Container
        {
            // The getter returns null before assignment without throwing, unlike the service
            // properties below.
            get { return container; }
            set
            {
                // Container cannot be reset to null once it has been set.
                Assert.ArgumentNotNull(value, nameof(value));
                container = value;
            }
        }

        /// <summary>
        /// Returns whatever the container holds, which can be null if the container never had that
        /// service assigned.
        /// </summary>
        public static IBulkInsertFactory BulkInsertFactory => GetContainerAsserted().BulkInsertFactory;

        public static IFileOperationsStorage FileOperationsStorage => GetContainerAsserted().FileOperationsStorage;

        public static IItemOperationsStorage ItemOperationsStorage => GetContainerAsserted().ItemOperationsStorage;

        public static ILocalizationService LocalizationService => GetContainerAsserted().LocalizationService;

        public static ILogger Logger => GetContainerAsserted().Logger;

        public static IMigrationStorage MigrationStorage => GetContainerAsserted().MigrationStorage;

        public static IPipelineService PipelineService => GetContainerAsserted().PipelineService;

        public static ISqlServerConnectionFactory SqlServerConnectionFactory => GetContainerAsserted().SqlServerConnectionFactory;

        private static IServiceLocator GetContainerAsserted()
        {
            // Every service property reaches this check, so reading one before Container is set
            // throws InvalidOperationException.
            if (container == null)
            {
                throw new InvalidOperationException("Service locator is not initialized.");
            }

            return container;
        }
    }
}
