/*
 * Builds a MigrationContext for a stored migration by running the InitializeMigrationContext
 * pipeline. The migration is wrapped in InitializeMigrationContextArgs, the pipeline is expected
 * to set args.MigrationContext, and the builder returns whatever was set there.
 */
using Sitecore.ExpressMigration.Core.Configuration;
using Sitecore.ExpressMigration.Core.Diagnostics;
using Sitecore.ExpressMigration.Core.LocalStorage.Migrations;
using Sitecore.ExpressMigration.Core.Pipelines.Initialize.InitializeMigrationContext;
using Sitecore.ExpressMigration.Core.Pipelines;
using Sitecore.ExpressMigration.Core.Pipelines.PipelinesService;

namespace Sitecore.ExpressMigration.Core.Migration.Context
{
    /// <summary>
    /// Default <see cref="IMigrationContextBuilder"/> implementation
    /// </summary>
    public class MigrationContextBuilder : IMigrationContextBuilder
    {
        /// <summary>
        /// This parameterless form takes the pipeline service from ServiceLocator.
        /// </summary>
        public MigrationContextBuilder()
            : this(ServiceLocator.PipelineService)
        {
        }

        public MigrationContextBuilder(IPipelineService pipelineService)
        {
            Assert.ArgumentNotNull(pipelineService, nameof(pipelineService));
            this.pipelineService = pipelineService;
        }

        public MigrationContext BuildMigrationContext(LocalStorage.Migrations.Migration migration)
        {
            Assert.ArgumentNotNull(migration, nameof(migration));

            var initializeArgs = new InitializeMigrationContextArgs(migration);

            pipelineService.RunPipeline().Initialize.InitializeMigrationContext(initializeArgs);

            // Fails through Assert when nothing set the context, so callers never receive null.
            Assert.IsNotNull(initializeArgs.MigrationContext, "Migration context is not created.");

            return initializeArgs.MigrationContext;
        }

        private readonly IPipelineService pipelineService;
    }
}
